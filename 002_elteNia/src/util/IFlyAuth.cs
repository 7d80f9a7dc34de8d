using System;
using System.Security.Cryptography;
using System.Text;

namespace elteNia.util
{
    /// <summary>
    /// iFlytek WebAPI v2 authentication: the WebSocket URL signed with HMAC-SHA256.
    /// </summary>
    static class IFlyAuth
    {
        /// <summary>
        /// url + "?authorization=..&amp;date=..&amp;host=..": the signature covers
        /// "host: {host}\ndate: {date}\nGET {path of url} HTTP/1.1" with an RFC 1123 date.
        /// </summary>
        public static string getAuthUrl(string url, string apiSecret, string apiKey, string host)
        {
            string date = DateTime.UtcNow.ToString("r");
            string signatureOrigin = "host: " + host + "\ndate: " + date + "\nGET " + new Uri(url).AbsolutePath + " HTTP/1.1";
            string signature;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(apiSecret)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureOrigin)));
            }
            string authorizationOrigin = string.Format("api_key=\"{0}\", algorithm=\"hmac-sha256\", headers=\"host date request-line\", signature=\"{1}\"", apiKey, signature);
            string authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes(authorizationOrigin));
            return url + "?authorization=" + Uri.EscapeDataString(authorization) + "&date=" + Uri.EscapeDataString(date) + "&host=" + Uri.EscapeDataString(host);
        }
    }
}
