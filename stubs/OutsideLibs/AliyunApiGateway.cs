// Stands in for the Aliyun API Gateway signing demo (aliyun_api_gateway_sdk.Util): HttpGet sends a
// GET signed by the gateway's published scheme (X-Ca-Key, X-Ca-Timestamp, X-Ca-Nonce,
// X-Ca-Signature-Headers, X-Ca-Signature = Base64(HmacSHA256(secret, stringToSign))), plus the small
// helpers the program uses from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace aliyun_api_gateway_sdk.Util
{
    public class DictionaryUtil
    {
        public static string Pop(Dictionary<string, string> dic, string key)
        {
            string value = null;
            if (dic.TryGetValue(key, out value))
            {
                dic.Remove(key);
            }
            return value;
        }
    }

    public class DateUtil
    {
        /// <summary>Milliseconds since 1970-01-01 UTC, as a 13-digit string.</summary>
        public static string ConvertDateTimeInt(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeMilliseconds().ToString();
        }
    }

    public class MessageDigestUtil
    {
        public static string Utf8ToIso88591(string src)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.UTF8.GetBytes(src));
        }
    }

    public class HttpUtil
    {
        public static HttpWebResponse HttpGet(string host, string path, string appKey, string appSecret, int timeout,
            Dictionary<string, string> headers, Dictionary<string, string> querys, List<string> signHeaderPrefixList)
        {
            headers["X-Ca-Timestamp"] = DateUtil.ConvertDateTimeInt(DateTime.Now);
            headers["X-Ca-Nonce"] = Guid.NewGuid().ToString();
            headers["X-Ca-Key"] = appKey;
            headers["X-Ca-Signature"] = Sign(path, "GET", appSecret, headers, querys, signHeaderPrefixList);

            string url = host + path;
            if (querys != null && querys.Count > 0)
            {
                url += "?" + string.Join("&", querys.Select(q => q.Key + "=" + HttpUtility.UrlEncode(q.Value ?? "", Encoding.UTF8)));
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Timeout = timeout;
            foreach (var h in headers)
            {
                if (h.Key == "Accept") request.Accept = h.Value;
                else if (h.Key == "Content-Type") request.ContentType = h.Value;
                else if (h.Key == "Date") request.Date = Convert.ToDateTime(h.Value);
                else request.Headers.Add(h.Key, h.Value);
            }
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        // METHOD\nAccept\nContent-MD5\nContent-Type\nDate\n + "name:value\n" for each signed header
        // (X-Ca-* and the listed prefixes, sorted) + path[?sorted k=v&...]. Adds X-Ca-Signature-Headers.
        private static string Sign(string path, string method, string secret, Dictionary<string, string> headers,
            Dictionary<string, string> querys, List<string> signHeaderPrefixList)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(method.ToUpper()).Append("\n");
            foreach (string name in new[] { "Accept", "Content-MD5", "Content-Type", "Date" })
            {
                string value;
                headers.TryGetValue(name, out value);
                sb.Append(value).Append("\n");
            }
            List<string> prefixes = (signHeaderPrefixList ?? new List<string>())
                .Where(p => p != "X-Ca-Signature" && p != "Accept" && p != "Content-MD5" && p != "Content-Type" && p != "Date").ToList();
            List<string> signed = new List<string>();
            foreach (var h in new SortedDictionary<string, string>(headers, StringComparer.Ordinal))
            {
                if (h.Key.StartsWith("X-Ca-") || prefixes.Any(p => h.Key.StartsWith(p)))
                {
                    sb.Append(h.Key).Append(":").Append(h.Value).Append("\n");
                    signed.Add(h.Key);
                }
            }
            headers["X-Ca-Signature-Headers"] = string.Join(",", signed);
            sb.Append(path);
            if (querys != null && querys.Count > 0)
            {
                sb.Append("?").Append(string.Join("&", new SortedDictionary<string, string>(querys, StringComparer.Ordinal)
                    .Select(q => string.IsNullOrEmpty(q.Value) ? q.Key : q.Key + "=" + q.Value)));
            }
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString())));
            }
        }
    }
}
