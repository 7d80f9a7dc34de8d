/*
 * Synthesises text into an audio file with one POST to the JdTtsUrl service. The constructor
 * settles sign and timeStamp from a ServerKeyAndSecret, computing an MD5 sign when only a secret
 * is given. Synthesis then sends appkey, timestamp and sign in the query, the voice settings as a
 * JSON Property header, and the raw UTF-8 text as the body. GetResponse keeps error replies
 * readable, and SaveToFile writes the Base64 audio only on code "10000" and throws msg otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using aliyun_api_gateway_sdk.Util;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using Newtonsoft.Json;
using elteNia.model;
using elteNia.util;

namespace elteNia.jd {
    class JdTTS {

        private string SecretKey = "";
        private string appkey = "";
        /// <summary>
        /// sign and timeStamp are fixed by the constructor and reused unchanged in every Synthesis
        /// call.
        /// </summary>
        private string sign = string.Empty;
        private string timeStamp = string.Empty;

        public JdTTS(ServerKeyAndSecret serverKeyAndSecret) {
            if(serverKeyAndSecret !=null) {
                SecretKey = serverKeyAndSecret.secretKey;
                appkey = serverKeyAndSecret.appKey;
                sign = serverKeyAndSecret.appId;
            }
            //判断，有的人可能把accesstoken直接作为sign了……这样的用户也碰见两个，再添加个判断吧
            if(sign.Length == 13) {
                timeStamp = sign;
                sign = SecretKey;
            }
            // The sign is computed only when no sign is left and a secret is present. An appId of
            // any other length is sent as the sign as it is, with an empty timestamp.
            if(string.IsNullOrWhiteSpace(sign) && !string.IsNullOrWhiteSpace(SecretKey)) {
                sign = GenerateSign(serverKeyAndSecret);
            }
        }

        /// <summary>
        /// The Property header carries the serialised PropertyModel, and the body holds only the
        /// UTF-8 text. The response is read whatever its HTTP status, so an error reply reaches
        /// SaveToFile and is thrown as its msg.
        /// </summary>
        public void Synthesis(PropertyModel property, string audioSaveFile, string text) {
            string propertyStr = JsonConvert.SerializeObject(property);
            Dictionary<string, string> headers = InitialBasicHeader(propertyStr);
            Dictionary<string, string> querys = new Dictionary<string, string>();
            querys.Add("appkey",appkey);
            querys.Add("timestamp",timeStamp);
            querys.Add("sign", sign);           
            HttpWebRequest httpRequest = InitHttpRequest(Properties.Settings.Default.JdTtsUrl, "/jdai/tts_vip", "POST", 30000, headers, querys);
            byte[] requestBody = Encoding.UTF8.GetBytes(text);
            using(Stream reqStream = httpRequest.GetRequestStream()) {
                reqStream.Write(requestBody, 0, requestBody.Length);
            }

            using(HttpWebResponse httpResponse = GetResponse(httpRequest)) {
                Stream respStream = httpResponse.GetResponseStream();
                StreamReader reader = new StreamReader(respStream, Encoding.GetEncoding("utf-8"));
                string str = reader.ReadToEnd();
                SaveToFile(str,audioSaveFile);
                reader.Close();
                respStream.Flush();
                respStream.Close();
            }
        }
        private void SaveToFile(string str,string audioSaveFile) {
            try {
                // Only code "10000" writes the file. Any other code, or a parse or Base64 failure,
                // leaves no file and is thrown to the caller.
                ResponseBody b = JsonConvert.DeserializeObject<ResponseBody>(str);
                if("10000".Equals(b.code)) {
                    byte[] bytes;
                    //写入文件
                    bytes = Convert.FromBase64String(b.result.audio);
                    // The file is opened only after decoding succeeds, and FileMode.Create
                    // replaces any existing file at audioSaveFile.
                    using(FileStream fs = new FileStream(audioSaveFile,FileMode.Create)) {
                        fs.Write(bytes,0 ,bytes.Length);
                        fs.Flush();
                    }
                } else {
                    throw new Exception(b.msg);
                }
            }catch(Exception) {
                throw;
            }
        }

        /// <summary>
        /// 解决非正常http status时返回body解析问题
        /// </summary>
        /// <param name="httpRequest"></param>
        /// <returns></returns>
        private HttpWebResponse GetResponse(HttpWebRequest httpRequest) {
            HttpWebResponse response = null;
            try {
                response = (HttpWebResponse)httpRequest.GetResponse();
            }
            catch(WebException autoEx) {
                // With no response at all (a timeout or a failed connection) the error itself is thrown.
                if(autoEx.Response == null) {
                    throw;
                }
                response = (HttpWebResponse)autoEx.Response;
            }
            return response;
        }

        /// <summary>
        /// Called once per Synthesis, so each request gets a fresh Request-Id GUID. Every value
        /// other than Property is a constant.
        /// </summary>
        private Dictionary<string, string> InitialBasicHeader(string propertyStr) {
            return new Dictionary<string, string>() {
               {"Service-Type","synthesis" },
               {"Request-Id",Guid.NewGuid().ToString() },
               {"Sequence-Id","-1" },
               {"Protocol","1"},
               {"Net-State","1" },
               {"Applicator","1" },
               {"Property",propertyStr }
            };
        }
        /// <summary>
        /// Builds host plus path plus a "?" query of "key=value" pairs joined by "&amp;", with each
        /// value passed through UrlEncode. For example, appkey "k", timestamp "t" and sign "s" give
        /// "?appkey=%6b&amp;timestamp=%74&amp;sign=%73". Accept and Date go to their own properties
        /// because Headers.Add refuses them.
        /// </summary>
        private HttpWebRequest InitHttpRequest(string host,string path,string method, int timeout,Dictionary<string, string> headers,Dictionary<string, string> querys) {
            //对url的处理
            HttpWebRequest httpRequest = null;
            string url = host;
            if(path != null) {
                url = url + path;
            }

            if(querys != null && 0 < querys.Count) {
                StringBuilder sbUrl = new StringBuilder();
                foreach(var query in querys) {
                    if(0 < sbUrl.Length) {
                        sbUrl.Append("&");
                    }
                    if(query.Value != null && query.Key == null) {
                        sbUrl.Append(query.Value);
                    }
                    if(query.Key != null) {
                        sbUrl.Append(query.Key).Append("=");
                        //url编码一下
                        if(query.Value != null) {
                            sbUrl.Append(UrlEncode(query.Value));
                        }
                    }
                }
                if(0 < sbUrl.Length) {
                    url = url + "?" + sbUrl.ToString();
                }
            }
            // The callback is set for the whole process before the request is created, so it stays
            // in force for every later https request.
            if(host.Contains("https://")) {
                //ssl证书校验
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new System.Uri(url));
            }
            else {
                httpRequest = (HttpWebRequest)WebRequest.Create(url);
            }
            // Without 100-continue, the POST body goes out at once instead of after the server's
            // interim reply.
            httpRequest.ServicePoint.Expect100Continue = false;
            httpRequest.Method = method;
            httpRequest.KeepAlive = true;
            httpRequest.Timeout = timeout;
            if(headers.ContainsKey("Accept")) {
                httpRequest.Accept = DictionaryUtil.Pop(headers,"Accept");
            }
            if(headers.ContainsKey("Date")) {
                httpRequest.Date = Convert.ToDateTime(DictionaryUtil.Pop(headers,"Date"));
            }
            foreach(var head in headers) {
                httpRequest.Headers.Add(head.Key,head.Value);
            }
            return httpRequest;
        }

        /// <summary>
        /// Public, unlike the other helpers; accepts a certificate only when the SSL policy errors
        /// are None.
        /// </summary>
        public  bool CheckValidationResult(object sender,X509Certificate certificate,X509Chain chain,System.Net.Security.SslPolicyErrors errors) {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Every UTF-8 byte is written as "%" plus two lowercase hex digits, unreserved characters
        /// included. For example, "A" gives "%41", a tab "%09" and "中" gives "%e4%b8%ad".
        /// </summary>
        private string UrlEncode(string str) {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            for(int i = 0; i < bytes.Length; i++) {
                builder.Append("%" + bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }

        #region  内部运算 
        /// <summary>
        /// Sets timeStamp as a side effect, so the query carries the same value that was hashed.
        /// The sign is EncryptUtil.MD5 of SecretKey followed by the timestamp from
        /// DateUtil.ConvertDateTimeInt. This runs only in the constructor, so later calls reuse
        /// that timestamp.
        /// </summary>
        private string GenerateSign(ServerKeyAndSecret serverKeyAndSecret) {
            timeStamp = DateUtil.ConvertDateTimeInt(DateTime.Now);
            return EncryptUtil.MD5(SecretKey + timeStamp);
        }
        #endregion
    }
}
