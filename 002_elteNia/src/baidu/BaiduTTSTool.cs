using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using elteNia.model;

namespace elteNia.baidu
{
    /// <summary>
    /// Baidu speech synthesis with a ready access token (skas.token): one form post to
    /// {BaiduTtsUrl}/text2audio. An MP3 reply is written to the output path; a JSON reply is the
    /// refusal and throws.
    /// </summary>
    class BaiduTTSTool
    {
        private ServerKeyAndSecret skas;

        public BaiduTTSTool(ServerKeyAndSecret skas)
        {
            this.skas = skas;
        }

        /// <summary>
        /// options carries spd, vol, pit and per.
        /// </summary>
        public void Synthesis(string text, Dictionary<string, object> options, string outputPath)
        {
            string form = "tex=" + HttpUtility.UrlEncode(text, Encoding.UTF8)
                + "&tok=" + HttpUtility.UrlEncode(skas.token)
                + "&cuid=" + HttpUtility.UrlEncode(Environment.MachineName)
                + "&ctp=1&lan=zh&aue=3";
            foreach (KeyValuePair<string, object> option in options)
            {
                form += "&" + option.Key + "=" + option.Value;
            }
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                byte[] data = client.UploadData(Properties.Settings.Default.BaiduTtsUrl + "/text2audio", "POST", Encoding.ASCII.GetBytes(form));
                string type = client.ResponseHeaders[HttpResponseHeader.ContentType] ?? "";
                if (!type.StartsWith("audio"))
                {
                    throw new Exception(Encoding.UTF8.GetString(data));
                }
                File.WriteAllBytes(outputPath, data);
            }
        }
    }
}
