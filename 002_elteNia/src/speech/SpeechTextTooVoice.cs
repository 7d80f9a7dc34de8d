using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using elteNia.model;

namespace elteNia.speech
{
    /// <summary>
    /// 思必驰 DUI synthesis with the user's own Product ID (skas.appId) and APIKEY (skas.appKey).
    /// A refusal comes back as an HTTP error and throws.
    /// </summary>
    class SpeechTextTooVoice
    {
        private ServerKeyAndSecret skas;

        public SpeechTextTooVoice(ServerKeyAndSecret skas)
        {
            this.skas = skas;
        }

        /// <summary>
        /// k is the speed and f the pitch, both 1.0 for normal. Writes MP3.
        /// </summary>
        public void Synthesis(string text, string outputPath, string voice, int volume, float k, float f)
        {
            string url = Properties.Settings.Default.SpeechTtsUrl + "/runtime/v2/synthesize?productId=" + Uri.EscapeDataString(skas.appId) + "&apikey=" + Uri.EscapeDataString(skas.appKey);
            var body = new
            {
                context = new { productId = skas.appId },
                request = new
                {
                    requestId = Guid.NewGuid().ToString("N"),
                    audio = new { audioType = "mp3", sampleRate = 16000, sampleBytes = 2 },
                    tts = new { text = text, textType = "text", voiceId = voice, speed = k, volume = volume, pitch = f }
                }
            };
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                byte[] data = client.UploadData(url, "POST", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
                File.WriteAllBytes(outputPath, data);
            }
        }
    }
}
