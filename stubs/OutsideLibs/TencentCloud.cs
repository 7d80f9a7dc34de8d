// Stands in for the Tencent Cloud SDK (TencentCloud.Common, .Common.Profile, .Aai.V20180522 and its
// Models): the AaiClient sends TextToVoice as a POST of the request JSON signed with TC3-HMAC-SHA256
// and throws when the reply carries an Error.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutsideLibs;
using TencentCloud.Aai.V20180522.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;

namespace TencentCloud.Common
{
    public class Credential
    {
        public string SecretId { get; set; }
        public string SecretKey { get; set; }
        public string Token { get; set; }
    }

    public abstract class AbstractModel
    {
        public static T FromJsonString<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

namespace TencentCloud.Common.Profile
{
    public class HttpProfile
    {
        public string ReqMethod { get; set; }
        public string Endpoint { get; set; }
    }

    public class ClientProfile
    {
        public HttpProfile HttpProfile { get; set; } = new HttpProfile();
    }
}

namespace TencentCloud.Aai.V20180522.Models
{
    public class TextToVoiceRequest : AbstractModel
    {
        public string Text { get; set; }
        public string SessionId { get; set; }
        public long? ModelType { get; set; }
        public float? Volume { get; set; }
        public float? Speed { get; set; }
        public ulong? ProjectId { get; set; }
        public long? VoiceType { get; set; }
        public ulong? PrimaryLanguage { get; set; }
        public ulong? SampleRate { get; set; }
        public string Codec { get; set; }
    }

    public class TextToVoiceResponse : AbstractModel
    {
        public string Audio { get; set; }
        public string SessionId { get; set; }
        public string RequestId { get; set; }
    }
}

namespace TencentCloud.Aai.V20180522
{
    public class AaiClient
    {
        private readonly Credential credential;
        private readonly string region;
        private readonly ClientProfile profile;

        public AaiClient(Credential credential, string region, ClientProfile profile)
        {
            this.credential = credential;
            this.region = region;
            this.profile = profile;
        }

        /// <summary>
        /// Synchronous here, returning the response itself; in the Tencent Cloud SDK, TextToVoice
        /// returns a Task and TextToVoiceSync is the blocking call.
        /// </summary>
        public TextToVoiceResponse TextToVoice(TextToVoiceRequest req)
        {
            // A null Endpoint throws here, unlike the Tencent Cloud SDK, which then uses the
            // service's own endpoint.
            string endpoint = profile.HttpProfile.Endpoint;
            Uri uri = new Uri(endpoint.Contains("://") ? endpoint.TrimEnd('/') + "/" : "https://" + endpoint + "/");
            string body = JsonConvert.SerializeObject(req, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            string contentType = "application/json; charset=utf-8";
            long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string date = DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string scope = date + "/aai/tc3_request";
            string canonicalRequest = "POST\n/\n\ncontent-type:" + contentType + "\nhost:" + uri.Authority + "\n\ncontent-type;host\n" + Shared.Sha256Hex(body);
            string stringToSign = "TC3-HMAC-SHA256\n" + timestamp + "\n" + scope + "\n" + Shared.Sha256Hex(canonicalRequest);
            byte[] key = Shared.HmacSha256(Encoding.UTF8.GetBytes("TC3" + credential.SecretKey), date);
            key = Shared.HmacSha256(key, "aai");
            key = Shared.HmacSha256(key, "tc3_request");
            string signature = Shared.Hex(Shared.HmacSha256(key, stringToSign));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            // Always a POST, since ReqMethod is ignored; the Tencent Cloud SDK also sends GET when
            // ReqMethod asks for it.
            request.Method = "POST";
            request.ContentType = contentType;
            request.Headers.Add("X-TC-Action", "TextToVoice");
            request.Headers.Add("X-TC-Version", "2018-05-22");
            request.Headers.Add("X-TC-Region", region);
            request.Headers.Add("X-TC-Timestamp", timestamp.ToString());
            if (!string.IsNullOrEmpty(credential.Token))
            {
                request.Headers.Add("X-TC-Token", credential.Token);
            }
            request.Headers.Add("Authorization", "TC3-HMAC-SHA256 Credential=" + credential.SecretId + "/" + scope
                + ", SignedHeaders=content-type;host, Signature=" + signature);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            request.ContentLength = bytes.Length;
            using (Stream s = request.GetRequestStream())
            {
                s.Write(bytes, 0, bytes.Length);
            }
            string reply;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                reply = reader.ReadToEnd();
            }
            JObject result = (JObject)JObject.Parse(reply)["Response"];
            JToken error = result["Error"];
            if (error != null)
            {
                // A plain Exception carrying the reply's Code and Message, where the Tencent Cloud
                // SDK throws a TencentCloudSDKException.
                throw new Exception(error.Value<string>("Code") + ": " + error.Value<string>("Message"));
            }
            return result.ToObject<TextToVoiceResponse>();
        }
    }
}
