// Stands in for the Huawei API Gateway request signer (APIGATEWAY_SDK): Sign adds X-Sdk-Date, Host
// and an "SDK-HMAC-SHA256" Authorization header over the request and returns an HttpWebRequest whose
// body the caller then writes.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using OutsideLibs;

namespace APIGATEWAY_SDK
{
    public class HttpRequest
    {
        public string method;
        public Uri uri;
        public WebHeaderCollection headers;
        public string body;

        public HttpRequest(string method = "GET", Uri url = null, WebHeaderCollection headers = null, string body = null)
        {
            this.method = method;
            uri = url;
            this.headers = headers ?? new WebHeaderCollection();
            this.body = body ?? "";
        }
    }

    public class Signer
    {
        public string Key { get; set; }
        public string Secret { get; set; }

        public HttpWebRequest Sign(HttpRequest r)
        {
            string date = DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            r.headers.Set("X-Sdk-Date", date);
            r.headers.Set("Host", r.uri.Authority);
            string[] names = r.headers.AllKeys.Select(k => k.ToLowerInvariant()).OrderBy(k => k, StringComparer.Ordinal).ToArray();
            string signedHeaders = string.Join(";", names);
            string path = r.uri.AbsolutePath.EndsWith("/") ? r.uri.AbsolutePath : r.uri.AbsolutePath + "/";
            // Unlike Huawei's published signer, which sorts query parameters by name and
            // URI-encodes each name and value, this stub sorts whole k=v pairs as they stand in
            // the Uri's escaped query, with no re-encoding. The two can differ when one key is a
            // prefix of another, e.g. "a-b=1" sorts before "a=2" here, or when a character is left
            // unescaped by Uri.
            string query = string.Join("&", r.uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(q => q, StringComparer.Ordinal));
            string canonicalHeaders = string.Concat(names.Select(n => n + ":" + r.headers[n].Trim() + "\n"));
            string canonicalRequest = r.method + "\n" + path + "\n" + query + "\n" + canonicalHeaders + "\n" + signedHeaders + "\n" + Shared.Sha256Hex(r.body ?? "");
            string stringToSign = "SDK-HMAC-SHA256\n" + date + "\n" + Shared.Sha256Hex(canonicalRequest);
            string signature = Shared.Hex(Shared.HmacSha256(Encoding.UTF8.GetBytes(Secret), stringToSign));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(r.uri);
            request.Method = r.method;
            foreach (string name in r.headers.AllKeys)
            {
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = r.headers[name];
                else if (!name.Equals("Host", StringComparison.OrdinalIgnoreCase)) request.Headers.Add(name, r.headers[name]);
            }
            request.Headers.Add("Authorization", "SDK-HMAC-SHA256 Access=" + Key + ", SignedHeaders=" + signedHeaders + ", Signature=" + signature);
            if (!string.IsNullOrEmpty(r.body))
            {
                request.ContentLength = Encoding.UTF8.GetByteCount(r.body);
            }
            return request;
        }
    }
}
