/*
 * Turns text into an audio file through a remote speech service, in one of two sign-in modes fixed
 * by the constructor from a ServerKeyAndSecret. Synthesis serialises a RequestBodyHW to JSON and
 * either posts it with an X-Auth-Token header or hands it to SynthesisUseKey, which signs the
 * request with the stored key and secret. Both paths end in SaveToFile, which parses the JSON
 * reply and writes its Base64 audio or throws the service's error. The other helpers build
 * query-string requests and check certificates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Aliyun.Acs.Core.Utils;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using System.Net.Http;
using elteNia.model;
using APIGATEWAY_SDK;
using elteNia.util;

namespace elteNia.huawei {
    /// <summary>
    /// 华为的合成调用规则比较奇怪
    /// 
    ///            token方式采用HttpClient实现，在请求头中添加X-Auth-Token
    ///            AppKey/AppSecret方式通过API网关签名实现
    /// </summary>
    class HuaWeiTTS {
        /// <summary>
        /// Set once by the constructor; true sends every call through SynthesisUseKey, false
        /// through the token header.
        /// </summary>
        private bool isKey;
        private string appid = "";
        private string appkey = "";
        private string projectId = "";
        private string token = string.Empty;

        public HuaWeiTTS(ServerKeyAndSecret serverKeyAndSecret) {
            if(serverKeyAndSecret != null) {
                // Token mode applies only when both appId and appKey are blank; the token then
                // comes from token, or from secretKey when token is blank too. Otherwise key mode
                // maps appId to appid, secretKey to appkey and appKey to projectId, and projectId
                // becomes the URL path segment. A null argument leaves token mode with an empty
                // token.
                if(string.IsNullOrWhiteSpace(serverKeyAndSecret.appId) && string.IsNullOrWhiteSpace(serverKeyAndSecret.appKey)) {
                    token = serverKeyAndSecret.token;
                    if(string.IsNullOrWhiteSpace(token)) {
                        token = serverKeyAndSecret.secretKey;
                    }
                } else {
                    isKey = true;
                    appid = serverKeyAndSecret.appId;
                    appkey = serverKeyAndSecret.secretKey;
                    projectId = serverKeyAndSecret.appKey;
                }
            }
        }
        public void Synthesis(RequestBodyHW requestBody, string audioSaveFile) {
            if(isKey) {
                SynthesisUseKey(requestBody,audioSaveFile);
                return;
            }
            string url = Properties.Settings.Default.HuaweiTtsUrl + "/v1/PROJECT_ID/tts";
            using(StringContent content = new StringContent(JsonConvert.SerializeObject(requestBody),Encoding.UTF8))
            using(HttpClient httpClient = new HttpClient()) {
                // SecurityProtocol is process-wide, so the previous value is saved and put back
                // afterwards, in finally so that a failed request puts it back too. Other requests
                // made in the meantime also see TLS 1.2 only.
                SecurityProtocolType secPType = ServicePointManager.SecurityProtocol;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                try {
                    httpClient.DefaultRequestHeaders.Add("X-Auth-Token",token);
                    // StringContent labels the body text/plain by default; this replaces the label
                    // so the service reads the body as JSON.
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    // Blocks on both async calls through Result, so the calling thread waits for
                    // the whole reply, and a failed request surfaces as an AggregateException. The
                    // body is read whatever the status, so an error reply reaches SaveToFile and
                    // is thrown as its error_code.
                    string result = httpClient.PostAsync(url,content).Result.Content.ReadAsStringAsync().Result;
                    SaveToFile(result,audioSaveFile);
                } finally {
                    ServicePointManager.SecurityProtocol = secPType;
                }
            }
        }

        private void SynthesisUseKey(RequestBodyHW requestBody,string audioSaveFile) {
            SecurityProtocolType secPType = ServicePointManager.SecurityProtocol;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // The Signer gets appid as its key and appkey as its secret. It signs a request built
            // from the method, the URL, the JSON body and the Content-Type header.
            Signer signer = new Signer(); // API网关控制台上获取到的AppKey和AppSecret 
                signer.Key = appid;
            signer.Secret = appkey;
            // projectId, taken from appKey, is the path segment here; for "p1" the URL ends in
            // "/v1/p1/tts".
            string url = Properties.Settings.Default.HuaweiTtsUrl + "/v1/" + projectId + "/tts";
            string bodyJson = JsonConvert.SerializeObject(requestBody);
            HttpRequest req = new HttpRequest("POST",new Uri(url),null,null);
            req.body = bodyJson;
                req.headers.Add("Content-Type","application/json");
            HttpWebRequest httpWebR = signer.Sign(req);
            try {
                //writebody 
                using(StreamWriter streamWriter = new StreamWriter(httpWebR.GetRequestStream())) {
                    // What is written here is req.body, the same JSON given to the signer, so the
                    // body that is sent matches the body that was signed.
                    streamWriter.Write(req.body);
                    streamWriter.Flush();
                }
                //readbody 
                using(HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebR.GetResponse())
                using(StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream())) {
                    string result = streamReader.ReadToEnd();
                    SaveToFile(result,audioSaveFile);
                }
            }catch(WebException wExc) {
                HttpWebResponse httpWResponse = (HttpWebResponse)wExc.Response;

                // An error status's body is read like any other, so SaveToFile throws its error_code
                // and error_msg; with no response at all the error itself is thrown.
                if(httpWResponse != null) {
                    using(httpWResponse)
                    using(StreamReader streamReader = new StreamReader(httpWResponse.GetResponseStream())) {
                        SaveToFile(streamReader.ReadToEnd(),audioSaveFile);
                    }
                } else {
                    throw;
                }
            }
            finally {
                ServicePointManager.SecurityProtocol = secPType;
            }
        }
        private void SaveToFile(string str,string audioSaveFile) {
            try {
                ResponseBody b = JsonConvert.DeserializeObject<ResponseBody>(str);
                // A missing error_code counts as success, and result.data must then hold Base64
                // audio. An error_code, or a failure to parse or decode, leaves no file and is thrown.
                if(b.error_code == null) {
                    byte[] bytes;
                    //写入文件
                    bytes = Convert.FromBase64String(b.result.data);
                    // The file is opened only after decoding succeeds, so a bad Base64 string
                    // leaves any existing file untouched; otherwise FileMode.Create replaces it.
                    using(FileStream fs = new FileStream(audioSaveFile,FileMode.Create)) {
                        fs.Write(bytes,0,bytes.Length);
                        fs.Flush();
                    }
                } else {
                    throw new Exception(b.error_code + " " + b.error_msg);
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
            // A WebException that carries no reply, such as a timeout, makes this return null, so
            // a caller must check the result before reading it.
            HttpWebResponse response = null;
            try {
                response = (HttpWebResponse)httpRequest.GetResponse();
            }catch(WebException autoEx) {
                response = (HttpWebResponse)autoEx.Response;
            }
            return response;
        }

        /// <summary>
        /// A header set that holds only the token, under X-Auth-Token.
        /// </summary>
        private Dictionary<string,string> InitialBasicHeader() {
            return new Dictionary<string,string>(){
               {"X-Auth-Token",token}
            };
        }

        /// <summary>
        /// 初始化httprequest 进行https设置
        /// </summary>
        /// <param name="host"></param>
        /// <param name="path"></param>
        /// <param name="method"></param>
        /// <param name="timeout"></param>
        /// <param name="headers"></param>
        /// <param name="querys"></param>
        /// <returns></returns>
        private HttpWebRequest InitHttpRequest(string host,string path,string method,int timeout,Dictionary<string,string> headers,Dictionary<string,string> querys) {
            //对url的处理
            HttpWebRequest httpRequest = null;
            // The URL is host then path, then "?" and the query pairs joined by "&", with each
            // value passed through UrlEncode. For host H, path "/p" and {a: "x y"} the result is
            // "H/p?a=%78%20%79". A key whose value is null still gives "key=".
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
            // For an https host the certificate callback is installed for the whole process before
            // the request is created, so it applies to every later https request, not just this
            // one.
            if(host.Contains("https://")) {
                //ssl证书校验
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                httpRequest = (HttpWebRequest)WebRequest.CreateDefault(new System.Uri(url));
            }else {
                httpRequest = (HttpWebRequest)WebRequest.Create(url);
            }
            // Turning off Expect100Continue makes a POST send its body at once instead of waiting
            // for the server's 100 Continue reply.
            httpRequest.ServicePoint.Expect100Continue = false;
            httpRequest.Method = method;
            httpRequest.KeepAlive = true;
            httpRequest.Timeout = timeout;
            // HttpWebRequest refuses Accept and Date through Headers.Add, so they go to their own
            // properties; the remaining entries are added as they are.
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
        /// Accepts a certificate only when there are no SSL policy errors, which is the same
        /// outcome as the default check.
        /// </summary>
        private bool CheckValidationResult(object sender,X509Certificate certificate,X509Chain chain,System.Net.Security.SslPolicyErrors errors) {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Each UTF-8 byte is written as "%" plus two lowercase hex digits, so a tab gives "%09" and
        /// "中" gives "%e4%b8%ad".
        /// </summary>
        private string UrlEncode(string str) {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            for(int i = 0; i < bytes.Length; i++) {
                builder.Append("%" + bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
