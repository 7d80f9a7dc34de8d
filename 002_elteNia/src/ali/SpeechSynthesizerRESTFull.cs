/*
 * Turns text into an MP3 file through Aliyun's speech service with two HTTP calls per synthesis.
 * Synthesis first asks GetToken for a new token. GetToken signs a sorted query with HMAC-SHA1,
 * using PercentEncode for every part. Synthesis then posts the text and its settings as JSON and
 * writes the reply bytes to disk. The only shared state is the credentials object passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using elteNia.model;

namespace dub.ali
{
    /// <summary>
    /// Aliyun NLS RESTful synthesis: a token from CreateToken (POP RPC signed with the
    /// AccessKeyId skas.appId and secret skas.secretKey), then the tts post with the Appkey
    /// skas.appKey. A refusal comes back as an HTTP error and throws.
    /// </summary>
    class SpeechSynthesizerRESTFull
    {
        private ServerKeyAndSecret skas;

        public SpeechSynthesizerRESTFull(ServerKeyAndSecret skas)
        {
            this.skas = skas;
        }

        /// <summary>
        /// volume 0..100, speechRate and pitchRate -500..500. Writes MP3.
        /// </summary>
        public void Synthesis(string text, string outputPath, string voice, int volume, int speechRate, int pitchRate)
        {
            // A new token is requested on every call. The anonymous object's property names become
            // the JSON keys exactly as written.
            var body = new { appkey = skas.appKey, token = GetToken(), text = text, format = "mp3", sample_rate = 16000, voice = voice, volume = volume, speech_rate = speechRate, pitch_rate = pitchRate };
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                byte[] data = client.UploadData(elteNia.Properties.Settings.Default.AliTtsUrl + "/stream/v1/tts", "POST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
                // Reached only when UploadData returned without throwing.
                File.WriteAllBytes(outputPath, data);
            }
        }

        private string GetToken()
        {
            // Ordinal sorting orders the keys by character code, which the canonical string needs.
            // The signed order and the sent order match because both come from this dictionary.
            SortedDictionary<string, string> query = new SortedDictionary<string, string>(StringComparer.Ordinal);
            query.Add("AccessKeyId", skas.appId);
            query.Add("Action", "CreateToken");
            query.Add("Format", "JSON");
            query.Add("RegionId", "cn-shanghai");
            query.Add("SignatureMethod", "HMAC-SHA1");
            // The random nonce and the current UTC time make each signed request different.
            query.Add("SignatureNonce", Guid.NewGuid().ToString());
            query.Add("SignatureVersion", "1.0");
            query.Add("Timestamp", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));
            query.Add("Version", "2019-02-28");
            string canonical = "";
            foreach (KeyValuePair<string, string> kv in query)
            {
                // Each pair is encoded here, and the joined string is encoded again below: a value
                // "a b" appears as a%20b here and as a%2520b in stringToSign.
                canonical += (canonical.Length > 0 ? "&" : "") + PercentEncode(kv.Key) + "=" + PercentEncode(kv.Value);
            }
            string stringToSign = "GET&" + PercentEncode("/") + "&" + PercentEncode(canonical);
            string signature;
            // The HMAC key is the secret followed by '&'. The Base64 signature is percent-encoded
            // again for the URL.
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(skas.secretKey + "&")))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            }
            using (WebClient client = new WebClient())
            {
                string reply = client.DownloadString(elteNia.Properties.Settings.Default.AliTokenUrl + "/?Signature=" + PercentEncode(signature) + "&" + canonical);
                // A reply without Token.Id makes this indexing throw.
                return JObject.Parse(reply)["Token"]["Id"].ToString();
            }
        }

        /// <summary>
        /// UTF-8 percent-encoding with upper-case hex that keeps only A-Z a-z 0-9 - _ . ~.
        /// </summary>
        private static string PercentEncode(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                // The cast to char is exact for ASCII. Every byte of a multi-byte character is 128
                // or more, so it misses all the ranges and is escaped: 'é' becomes %C3%A9 and '/'
                // becomes %2F.
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("%").Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }
    }
}
