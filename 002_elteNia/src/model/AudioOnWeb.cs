/*
 * Holds plain data for audio offerings: AudioOnWeb pairs a name with a url, and AuditionPerson
 * gathers a person's descriptive, identifier, key, pricing and selection fields. AuditionPerson
 * also carries a list of AudioOnWeb works and a list of AuditionPersonEmotion entries, and each
 * emotion is three strings.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using elteNia.windows;

namespace elteNia.model
{
	using System.Collections.Generic;
	
	public class AudioOnWeb
	{
		public string name { get; set; }
		public string url { get; set; }
		public AudioOnWeb() { }
		
	}

	public class AuditionPerson
	{
		/// <summary>
		/// Sets only name, remark and works; every other property keeps its default (null, false or
		/// 0) until it is assigned.
		/// </summary>
		public AuditionPerson(string name, string remark, List<AudioOnWeb> li) 
		{
			this.name = name;
			this.remark = remark;
			this.works = li;
		}

		public string id { get; set; }
		 
		 public string name { get; set; }
		 
		 public string remark { get; set; }
		
		 public string remark2 { get; set; }
		 
		 public bool isOnline { get; set; }
		 
		 public string appId { get; set; }
		 
		 public string secretKey { get; set; }
		 
		 public string appKey { get; set; }
		 
		 public bool ischecked { get; set; }
		 
		 public string type { get; set; }
		 
		 public string scene { get; set; }
		 
		 public float price { get; set; }

		 public float minPrice { get; set; }
		 
		 public List<AudioOnWeb> works { get; set; }
		 
		 public List<AuditionPersonEmotion> emotions { get; set; }
		
		 public string emotion { get; set; }
	}

	public class AuditionPersonEmotion
	{
		public string name { get; set; }
		public string category { get; set; }
		public string intensity { get; set; }
	}
}
