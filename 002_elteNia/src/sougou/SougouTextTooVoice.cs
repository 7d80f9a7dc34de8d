using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using elteNia.model;
using elteNia.sougou.Model;

namespace elteNia.sougou
{
    /// <summary>
    /// Sogou (知音) synthesis: the request body as JSON with the token and app id in headers.
    /// A refusal comes back as an HTTP error and throws.
    /// </summary>
    class SougouTextTooVoice
    {
        private ServerKeyAndSecret skas;

        public SougouTextTooVoice(ServerKeyAndSecret skas)
        {
            this.skas = skas;
        }

        public void Synthesis(RequestBody body, string outputPath)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.Headers[HttpRequestHeader.Authorization] = "Bearer " + skas.token;
                client.Headers["Appid"] = skas.appId;
                byte[] data = client.UploadData(Properties.Settings.Default.SogouTtsUrl + "/apis/tts/v1/synthesize", "POST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
                File.WriteAllBytes(outputPath, data);
            }
        }
    }
}
