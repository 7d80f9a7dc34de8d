/*
 * Synthesises one text part by calling ApiUtil.post on the relative /xfDub/ttsMy endpoint instead
 * of calling the service directly. It posts the text with line breaks turned into 。, the speed,
 * volume, pitch, voice name and the stored registration code. It then decodes the JSON reply into
 * an audio file at fileName.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using elteNia.model;
using elteNia.Properties;
using elteNia.api;

namespace elteNia.jd {
    class JdTTSWeb {
        private ServerKeyAndSecret serverKeyAndSecret;

        public JdTTSWeb(ServerKeyAndSecret serverKeyAndSecret) {
            this.serverKeyAndSecret = serverKeyAndSecret;
        }

        internal void Synthesis(KDXFText2SoundParamter paramter,Part part,string fileName) {
            // The replacement comes before Trim, so "a\nb\n" is sent as "a。b。" with the trailing
            // mark kept.
            string str = Regex.Replace(part.Text,"[\\r\\n]","。");
            string url = "/xfDub/ttsMy";
            Dictionary<string,string> postBodyDic = new Dictionary<string,string>();
            //post的编码是自动的，怀疑传到后台时文本已经变了
            postBodyDic.Add("text",str.Trim());
            postBodyDic.Add("speed",paramter.Speed.ToString());
            postBodyDic.Add("volume",paramter.Volume.ToString());
            postBodyDic.Add("pitch",paramter.Pitch.ToString());
            postBodyDic.Add("voiceName",paramter.Voice_name);
            postBodyDic.Add("registerCode", Settings.Default.RegisterCode);
            string strBack = ApiUtil.post(url,postBodyDic);
            try {
                // The reply is parsed like a direct response. Only code "10000" writes the decoded
                // audio; any other code or failure leaves no file and is thrown to the caller.
                ResponseBody b = JsonConvert.DeserializeObject<ResponseBody>(strBack);
                if("10000".Equals(b.code)) {
                    byte[] bytes;
                    //写入文件
                    bytes = Convert.FromBase64String(b.result.audio);
                    // The file is created only after Base64 decoding succeeds, and any existing
                    // file at fileName is replaced.
                    using(System.IO.FileStream fs = new System.IO.FileStream(fileName,System.IO.FileMode.Create)) {
                        fs.Write(bytes,0,bytes.Length);
                        fs.Flush();
                    }
                } else {
                    throw new Exception(b.msg);
                }
            }catch(Exception) {
                throw;
            }
        }
    }
}
