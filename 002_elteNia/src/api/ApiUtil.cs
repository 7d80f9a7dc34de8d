/*
 * Sends form-encoded GET and POST requests to the server whose base address comes from settings.
 * get puts the encoded pairs in the query string. post and postAndDownload both call Post, which
 * sends the pairs as a UTF-8 body and returns the raw reply. post decodes that reply as UTF-8
 * text, and postAndDownload saves it to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using elteNia.Properties;

namespace elteNia.api
{
    /// <summary>
    /// Calls the program's server: every path is relative to Settings.SiteUrl. A failed request
    /// throws (WebException); the callers catch it.
    /// </summary>
    static class ApiUtil
    {
        public static string get(string url, Dictionary<string, string> query)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                // The '?' is added even for an empty dictionary, so the URL then ends with it.
                return client.DownloadString(Settings.Default.SiteUrl + url + "?" + ToForm(query));
            }
        }

        public static string post(string url, Dictionary<string, string> form)
        {
            return Encoding.UTF8.GetString(Post(url, form));
        }

        /// <summary>
        /// Writes the reply bytes, whatever they are, to fileName.
        /// </summary>
        public static void postAndDownload(string url, Dictionary<string, string> form, string fileName)
        {
            File.WriteAllBytes(fileName, Post(url, form));
        }

        private static byte[] Post(string url, Dictionary<string, string> form)
        {
            using (WebClient client = new WebClient())
            {
                // The charset matches the UTF-8 bytes sent below.
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded; charset=UTF-8";
                return client.UploadData(Settings.Default.SiteUrl + url, "POST", Encoding.UTF8.GetBytes(ToForm(form)));
            }
        }

        private static string ToForm(Dictionary<string, string> values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in values)
            {
                if (sb.Length > 0) sb.Append('&');
                // HttpUtility.UrlEncode turns a space into '+' and '&' into %26, so {a: "x y", b:
                // "&"} gives a=x+y&b=%26. A null dictionary throws in the foreach.
                sb.Append(HttpUtility.UrlEncode(kv.Key)).Append('=').Append(HttpUtility.UrlEncode(kv.Value));
            }
            return sb.ToString();
        }
    }
}
