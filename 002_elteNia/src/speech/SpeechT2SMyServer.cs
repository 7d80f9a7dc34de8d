using System.Collections.Generic;
using elteNia.api;

namespace elteNia.speech
{
    /// <summary>
    /// 思必驰 voices through the program's own server relay: the reply is the MP3 itself.
    /// </summary>
    static class SpeechT2SMyServer
    {
        public static void T2S(float speed, int volume, string text, string voice, string outputPath)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("text", text);
            dic.Add("speed", speed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            dic.Add("volume", volume.ToString());
            dic.Add("voiceName", voice);
            ApiUtil.postAndDownload("/speechDub/tts", dic, outputPath);
        }
    }
}
