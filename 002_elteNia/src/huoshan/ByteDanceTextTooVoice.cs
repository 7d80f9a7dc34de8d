using Newtonsoft.Json;
using RestSharp;
using System;
using System.IO;
using elteNia.api;
using elteNia.model;

namespace elteNia.huoshan {
    class ByteDanceTextTooVoice {
        /// <summary>
        /// The field is static, so a token given once is shared by all instances for later calls
        /// that arrive without one.
        /// </summary>
        private static string token;
        private ServerKeyAndSecret skas;

        public ByteDanceTextTooVoice(ServerKeyAndSecret skas) {
            this.skas = skas;
        }

        internal void Synthesis(Payload payload , string newName) {
            // A non-blank token replaces the shared one. A blank one is filled from it, and it
            // stays null until some instance has supplied a token.
            if(!string.IsNullOrWhiteSpace(skas.token)) {
                token = skas.token;
            } else {
                skas.token = token;
            }
            //合成
            var client = new RestClient(Properties.Settings.Default.ByteDanceTtsUrl + "/api/v1/invoke?namespace=TTS&token=" + skas.token + "&appkey=" + skas.appKey);
            var synthesisRequest = new RestRequest(Method.POST);
            synthesisRequest.AddHeader("content-type", "application/json");
            // The payload is itself a JSON string inside the outer object, so it is serialised twice.
            // wav, 16000 Hz and timestamps off are fixed here regardless of audio_config.
            string synthesisBodyStr = JsonConvert.SerializeObject(new { payload = JsonConvert.SerializeObject(new { text = payload.text, ssml = (string)null, speaker = payload.speaker, audio_config = new { format = "wav", sample_rate = 16000, speech_rate = payload.audio_config.speech_rate, pitch_rate = payload.audio_config.pitch_rate, enable_timestamp = false } }) });
            synthesisRequest.AddParameter("application/json", synthesisBodyStr, ParameterType.RequestBody);
            IRestResponse response = client.Execute(synthesisRequest);
            ResposeBody resposeBody = JsonConvert.DeserializeObject<ResposeBody>(response.Content);
            // Only status 20000000 writes the file, with data decoded from Base64. Any other status,
            // or no reply at all, is thrown to the caller.
            if(resposeBody?.status_code == 20000000) {
                byte[] bytes;
                //写入文件
                bytes = Convert.FromBase64String(resposeBody.data);

                using(FileStream fs = new FileStream(newName,FileMode.Create)) {
                    fs.Write(bytes,0,bytes.Length);
                    fs.Flush();
                }
            } else {
                throw new Exception(resposeBody?.status_text ?? response.ErrorMessage);
            }
        }
    }
}
