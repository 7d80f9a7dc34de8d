using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using elteNia.model;

namespace CognitiveServicesTTS
{
    /// <summary>
    /// Azure Speech REST synthesis: key = skas.appId, region = skas.appKey. Writes 16 kHz 16-bit
    /// mono WAV. A refusal comes back as an HTTP error and throws.
    /// </summary>
    static class MicrosoftTextToSpeech
    {
        /// <summary>
        /// speed is the rate (1.0 normal); degree is the style degree and sets the pitch
        /// (1.0 normal, 2.0 gives +50%).
        /// </summary>
        public static void tts(ServerKeyAndSecret skas, string text, string outputPath, string voiceName, string style, float speed, float degree)
        {
            string pitch = ((int)((degree - 1) * 50)).ToString("+0;-0") + "%";
            string ssml = "<speak version=\"1.0\" xmlns=\"http://www.w3.org/2001/10/synthesis\" xmlns:mstts=\"https://www.w3.org/2001/mstts\" xml:lang=\"zh-CN\">"
                + "<voice name=\"" + voiceName + "\"><mstts:express-as style=\"" + style + "\" styledegree=\"" + degree.ToString(CultureInfo.InvariantCulture) + "\">"
                + "<prosody rate=\"" + speed.ToString(CultureInfo.InvariantCulture) + "\" pitch=\"" + pitch + "\">" + SecurityElement.Escape(text) + "</prosody>"
                + "</mstts:express-as></voice></speak>";
            using (WebClient client = new WebClient())
            {
                client.Headers["Ocp-Apim-Subscription-Key"] = skas.appId;
                client.Headers[HttpRequestHeader.ContentType] = "application/ssml+xml";
                client.Headers["X-Microsoft-OutputFormat"] = "riff-16khz-16bit-mono-pcm";
                byte[] data = client.UploadData(string.Format(elteNia.Properties.Settings.Default.MicrosoftTtsUrl, skas.appKey) + "/cognitiveservices/v1", "POST", Encoding.UTF8.GetBytes(ssml));
                File.WriteAllBytes(outputPath, data);
            }
        }
    }
}
