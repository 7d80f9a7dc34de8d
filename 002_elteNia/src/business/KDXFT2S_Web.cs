/*
 * Turns one text part into an audio file by one of two routes. WebTTSWS opens a websocket to a
 * speech service. Websocket_Opened sends the text in a single JSON frame, and
 * Websocket_MessageReceived appends each audio chunk to a 16 kHz mono WAV file. Meanwhile WebTTSWS
 * blocks on a semaphore until Websocket_Closed or Websocket_Error releases it. T2S instead posts
 * the text to the app's own API, either downloading the file at once or, for some voice prefixes,
 * through T2S_X, which gets a request id and polls for the result. The static fields carry one
 * websocket call's state between WebTTSWS and the handlers, so one such call must finish before
 * the next starts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Aliyun.OSS.Samples;
using NAudio.Wave;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.ClientEngine;
using WebSocket4Net;
using elteNia.api;
using elteNia.model;
using elteNia.util;
using elteNia.model.ifly;
using ErrorEventArgs = SuperSocket.ClientEngine.ErrorEventArgs;
namespace elteNia.business
{
    class KDXFT2S_Web
    {

        /// <summary>
        /// Set by WebTTSWS before the socket opens and read by the handlers; the handlers clear
        /// writer and semaphore when the connection ends.
        /// </summary>
        private static WebSocket websocket;
        private static Semaphore semaphore;
        /// <summary>
        /// Created on the first audio frame rather than when the socket opens, so a reply with no
        /// audio never creates the file here.
        /// </summary>
        private static WaveFileWriter writer;
        private static KDXFText2SoundParamter kDXFText2SoundParamter;

        /// <summary>
        /// Target path for the handler that creates the writer and for the cleanup that deletes a
        /// broken file.
        /// </summary>
        private static string fileName_;


        public static void WebTTSWS(KDXFText2SoundParamter paramter,Part part ,string fileName)
        {
            try
            {
                // Count 0 and maximum 1, so the WaitOne below blocks until one handler calls
                // Release once.
                semaphore = new Semaphore(0, 1);

                string url = Properties.Settings.Default.IFlyTtsUrl;
                // A part's own parameters win over the shared ones. Whichever object is chosen
                // gets the part's text written into its Ptext, so that object itself is changed.
                if (part.param != null) {
                    kDXFText2SoundParamter = part.param;
                } else {
                    kDXFText2SoundParamter = paramter;
                }
                kDXFText2SoundParamter.Ptext = part.Text;
                fileName_ = fileName;
                string iFly_tts_APISecret = Config.iFly_tts_APISecret;
                string iFly_tts_APIKey = Config.iFly_tts_APIKey;

                // Key and secret come from the object picked above, as the app id does in
                // Websocket_Opened.
                if (kDXFText2SoundParamter.ServerKeyAndSecret != null)
                {
                    iFly_tts_APISecret = kDXFText2SoundParamter.ServerKeyAndSecret.secretKey;
                    iFly_tts_APIKey = kDXFText2SoundParamter.ServerKeyAndSecret.appKey;
                }


                string host = new Uri(url).Authority;
                String authUrl = IFlyAuth.getAuthUrl(url, iFly_tts_APISecret, iFly_tts_APIKey, host);             

                websocket = new WebSocket(authUrl);

                // Handlers are attached before Open so no event of this connection can arrive
                // unhandled.
                websocket.Opened += new EventHandler(Websocket_Opened);
                websocket.Error += new EventHandler<ErrorEventArgs>(Websocket_Error);
                websocket.Closed += new EventHandler(Websocket_Closed);
                websocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(Websocket_MessageReceived);
                websocket.Open();

                // WaitOne has no timeout here, so the call goes on only after Websocket_Closed or
                // Websocket_Error has run.
                semaphore.WaitOne();
                // A call that ends without audio (an error reply, a socket error) fails here.
                if (!IsRightFile(fileName))
                {
                    throw new Exception("WebTTSWS: no audio for " + fileName);
                }
            }
            catch {
                throw;
            
            
            }

        }

        /// <summary>
        /// Each frame carries a base64 chunk of raw audio, and a data status of "2" marks the last
        /// one. A non-zero code closes the socket without writing anything, and Websocket_Closed
        /// releases the caller.
        /// </summary>
        private static void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {try
            {
            // Each of code, sid and message must be present. A missing one makes GetValue return
            // null and ToString throw, which lands in the catch below.
            JObject wsResp = JObject.Parse(e.Message);
            string code = wsResp.GetValue("code").ToString();
            string sid = wsResp.GetValue("sid").ToString();
            string message = wsResp.GetValue("message").ToString();
            if (!"0".Equals(code)) {
                websocket.Close();
                return;
            }
            JObject data = JObject.Parse(wsResp.GetValue("data").ToString());
            byte[] bytes = Convert.FromBase64String(data.GetValue("audio").ToString());
            if (writer == null)
            {
                // The header says 16000 Hz, 16-bit mono, and the chunks are written unchanged, so
                // this must match the raw audio asked for in Websocket_Opened.
                writer = new WaveFileWriter(fileName_,new WaveFormat(16000, 16, 1));
            }
            writer.Write(bytes,0,bytes.Length);
            writer.Flush();
            string status = data.GetValue("status").ToString();
            // On the last frame both socket and writer close, but writer stays non-null here;
            // Websocket_Closed then disposes and clears it.
            if ("2".Equals(status))
            {
                websocket.Close();
                writer.Close();
            }
            }catch (Exception ex)
            {
                // A frame that can't be read or written fails the whole call: no partial file is
                // left, and closing the socket releases the caller, which then reports the failure.
                writer?.Dispose();
                writer = null;
                if (File.Exists(fileName_)) File.Delete(fileName_);
                websocket.Close();
            }
        }

        /// <summary>
        /// Disposes the writer and nulls it, so the next call starts a new file. Nulling the
        /// semaphore with its one Release keeps a second handler, such as Error followed by Closed,
        /// from releasing a semaphore that is already full.
        /// </summary>
        private static void Websocket_Closed(object sender, EventArgs e)
        {
            try
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
                if (semaphore != null)
                {
                    // Cleared before the release: the released caller may already have set the
                    // next call's semaphore, which must not be nulled.
                    Semaphore released = semaphore;
                    semaphore = null;
                    released.Release();
                }
               
            }
            catch (Exception ex) {
            }
        }

        /// <summary>
        /// Does the same cleanup as Websocket_Closed, so a connection that fails still releases the
        /// waiting WebTTSWS. Exceptions are swallowed so they never reach the socket's event
        /// source.
        /// </summary>
        private static void Websocket_Error(object sender, ErrorEventArgs e)
        {
            try
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
                if (semaphore != null)
                {
                    // Cleared before the release: the released caller may already have set the
                    // next call's semaphore, which must not be nulled.
                    Semaphore released = semaphore;
                    semaphore = null;
                    released.Release();
                }
               
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs once the connection is up and sends the whole request as one frame: common holds
        /// the app id, business the voice and audio options, data the text.
        /// </summary>
        private static void Websocket_Opened(object sender, EventArgs e)
        {try
            {
		    JObject frame = new JObject();
		    JObject business = new JObject();
		    JObject common = new JObject();
		    JObject data = new JObject();
            string iFly_tts_APPID = Config.iFly_tts_APPID;
            if (kDXFText2SoundParamter.ServerKeyAndSecret != null)
            {
                iFly_tts_APPID = kDXFText2SoundParamter.ServerKeyAndSecret.appId;
            }            
            // Replace removes the substring wherever it occurs, e.g. "WebTTSWS_abc" becomes "abc".
            string vcn = kDXFText2SoundParamter.Voice_name.Replace("WebTTSWS_", "");

		    common.Add ("app_id", iFly_tts_APPID);
		    // Raw audio is asked for because MessageReceived writes the chunks straight into a PCM
		    // WAV file; tte names the UTF-8 encoding used for the text below.
		    business.Add ("aue", "raw");
		    business.Add ("tte", "UTF8");
		    business.Add ("ent", "intp65");
		    business.Add ("vcn", vcn);
            business.Add("pitch", kDXFText2SoundParamter.Pitch);
            business.Add("speed", kDXFText2SoundParamter.Speed);

            string text = kDXFText2SoundParamter.Ptext;
            // Only these two markers are rewritten from parentheses to brackets, e.g. "a(p500)b"
            // becomes "a[p500]b"; other parenthesized text goes out as written.
            text = text.Replace("(p1000)", "[p1000]").Replace("(p500)", "[p500]");
		    // The only frame sent carries status 2, the same value the replies use to mark their
		    // last frame.
		    data.Add("status", 2);
		    try{
			    // If this encoding throws, the message is logged and the frame is sent without a
			    // text field.
			    data.Add("text", Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
		    }catch(Exception ex){
			    Console.WriteLine(ex.Message);
		    }
		    
		
		    frame.Add("common", common);
		    frame.Add("business", business);
		    frame.Add("data", data);
		websocket.Send(frame.ToString());
            }
            catch
            {
                
            }
        }


        /// <summary>
        /// Chooses an API route by the voice name's prefix and reads only paramter and part.Text;
        /// part.param is not consulted on this path.
        /// </summary>
        public static void T2S(KDXFText2SoundParamter paramter, Part part, string fileName)
        {
            // Each CR and each LF becomes "。" separately, so a Windows line break "\r\n" turns
            // into "。。".
            string text = Regex.Replace(part.Text, @"[\r\n]", "。");
            string url = string.Empty;
            if (paramter.Voice_name.StartsWith("base_"))
            {
                url = "/xfDub/ttsBase";             
            }
            else if (paramter.Voice_name.StartsWith("my_"))
            {
                url = "/xfDub/ttsMy";
                // The my_ route puts "[n2]" at the start and "[n1]" after every 电话 and 热线, e.g.
                // "热线123" becomes "[n2]热线[n1]123".
                text = "[n2]" + text;
                text = text.Replace("电话", "电话[n1]").Replace("热线", "热线[n1]");
            }else if (paramter.Voice_name.StartsWith("x_"))
            {
                // x_, x2_ and aloud_ leave for the request-id route in T2S_X, which rebuilds the
                // text from part.Text, so the my_ markers never reach it.
                T2S_X(paramter,part, fileName);
                return;
            }
            else if (paramter.Voice_name.StartsWith("x2_"))
            {
                T2S_X(paramter,part, fileName);
                return;
            }
            else if (paramter.Voice_name.StartsWith("aloud_"))
            {
                T2S_X(paramter,part, fileName);
                return;
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Trim removes surrounding whitespace but not the "。" added above, so a trailing line
            // break still ends the text with "。".
            dic.Add("text", text.Trim());
            dic.Add("speed", paramter.Speed.ToString());
            dic.Add("volume", paramter.Volume.ToString());
            dic.Add("pitch", paramter.Pitch.ToString());
            dic.Add("voiceName", paramter.Voice_name);
            dic.Add("registerCode", elteNia.Properties.Settings.Default.RegisterCode);
            dic.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());
            ApiUtil.postAndDownload(url, dic, fileName);
        }


        /// <summary>
        /// Posts the same form fields as T2S, but to a route whose reply is a request id, not
        /// audio; the audio is then fetched by that id.
        /// </summary>
        private static void T2S_X(KDXFText2SoundParamter paramter,Part part,string fileName) {
            string url = "/xfDub/tts2.0";
            Dictionary<string, string> dic = new Dictionary<string, string>();

            string text = Regex.Replace(part.Text, @"[\r\n]", "。");
            dic.Add("text", text.Trim());
            dic.Add("speed", paramter.Speed.ToString());
            dic.Add("volume", paramter.Volume.ToString());
            dic.Add("pitch", paramter.Pitch.ToString());
            dic.Add("voiceName", paramter.Voice_name);
            dic.Add("registerCode", elteNia.Properties.Settings.Default.RegisterCode);
            dic.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());
            string reqId = ApiUtil.post(url,dic);
            // aloud_ voices poll for a URL and download from it directly; the others poll the
            // download route until the file itself passes IsRightFile.
            if (paramter.Voice_name.StartsWith("aloud_")){
                downLoadMediaFile(GetDownLoadUrl(reqId), fileName);
            }
            else {
                DownLoadFile_T2S_X(reqId, fileName);
            }
        }

        /// <summary>
        /// Polls every 10 s until message is "OK" and tts_status is "2". After 11 retries (110 s of
        /// sleeping) it stops and returns the URL from the last reply, whatever its state; a last
        /// reply without a body throws with its message.
        /// </summary>
        private static string GetDownLoadUrl(string reqId) {
            string downLoadUrl = "/xfDub/tts_download";

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("reqId", reqId);

            TTSResponse downLoadResponse = JsonConvert.DeserializeObject<TTSResponse>(ApiUtil.post(downLoadUrl, dic));
            int downCount = 0;
            // The || short-circuits, so body is read only once message is "OK".
            while (!"OK".Equals(downLoadResponse.message) || !"2".Equals(downLoadResponse.body.tts_status))
            {
                Thread.Sleep(10000);
                downLoadResponse = JsonConvert.DeserializeObject<TTSResponse>(ApiUtil.post(downLoadUrl, dic));
                downCount++;
                // Only retries are counted: the first request plus 11 retries gives at most 12
                // requests.
                if (downCount > 10)
                {
                    break;
                }
            }
            if (downLoadResponse.body == null)
            {
                throw new Exception(downLoadResponse.message);
            }
            return downLoadResponse.body.url;
        }

        /// <summary>
        /// Downloads again every 10 s until IsRightFile accepts the result. After 11 retries, as
        /// GetDownLoadUrl, it throws.
        /// </summary>
        private static void DownLoadFile_T2S_X(string reqId, string fileName)
        {
            string downLoadUrl = "/xfDub/tts_download";

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("reqId", reqId);

            // The check runs before any sleep, so a good first download returns at once; otherwise
            // up to 11 more downloads follow, 12 in all, before the throw.
            ApiUtil.postAndDownload(downLoadUrl, dic, fileName);
            int downCount = 0;
            while (!IsRightFile(fileName))
            {
                if (downCount > 10)
                {
                    throw new Exception("tts_download: no audio for " + reqId);
                }
                Thread.Sleep(10000);
                ApiUtil.postAndDownload(downLoadUrl, dic, fileName);
                downCount++;
            }

        }

        /// <summary>
        /// The file must exist and be larger than 100 bytes. A path that FileInfo rejects returns
        /// false instead of throwing. The callers' backslash paths are read with this system's
        /// separator.
        /// </summary>
        public static bool IsRightFile(string fileName) {
            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(fileName.Replace('\\', Path.DirectorySeparatorChar));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            if (fileInfo != null && fileInfo.Exists && fileInfo.Length > 100)
            {
                return true;
            }
            return false;
        }




        /// <summary>
        /// Maps a numeric Speed onto five named bands: up to 20 x-slow, above 20 to 40 slow, above
        /// 40 to 60 medium, above 60 to 80 fast, above 80 x-fast. For example, Speed 50 gives
        /// "medium", and Volume 50 gives vol "5".
        /// </summary>
        private static Dictionary<string, string> getSynthParamter(KDXFText2SoundParamter paramter)
        {
            string speed = "medium";
            if (paramter.Speed <= 20)
            {
                speed = "x-slow";
            }
            else if (paramter.Speed > 20 && paramter.Speed <= 40)
            {
                speed = "slow";
            }
            else if (paramter.Speed > 40 & paramter.Speed <= 60)
            {
                speed = "medium";
            }
            else if (paramter.Speed > 60 && paramter.Speed <= 80)
            {
                speed = "fast";
            }
            else if (paramter.Speed > 80)
            {
                speed = "x-fast";
            }
            return new Dictionary<string, string>() { { "vcn", paramter.Voice_name }, { "vol", (paramter.Volume / 10).ToString() }, { "spd", speed }, { "text_put", paramter.Ptext }, { "text_type", "cn" } };
        }


        /// <summary>
        /// DownloadFile writes the response body to fileName, replacing any existing file; the
        /// using block disposes the client even when the download throws.
        /// </summary>
        static void downLoadMediaFile(string downUrl, string fileName)
        {
            using (WebClient myWebClient = new WebClient())
            {
                myWebClient.DownloadFile(downUrl, fileName);
            }
        }

        /// <summary>
        /// Sends stringDict as a multipart/form-data POST and returns the response body read as
        /// UTF-8. timeOut is in milliseconds, the unit HttpWebRequest.Timeout takes.
        /// </summary>
        private static string HttpPostData(string url, int timeOut, Dictionary<string, string> stringDict)
        {
            string result;
            System.IO.MemoryStream oStream = new System.IO.MemoryStream();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // The boundary ends with the current tick count in hex, so it differs from call to
            // call.
            string boundary = "---------------" + DateTime.Now.Ticks.ToString("x");
            byte[] endBoundary = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
            request.Method = "POST";
            request.Timeout = timeOut;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.KeepAlive = true;
            request.AllowAutoRedirect = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/52.0.2743.116 Safari/537.36";
            // The Host header is fixed whatever url is passed.
            request.Host = "www.xfyun.cn";
            // With one field {"a": "1"} and boundary B, the body becomes
            // "\r\n--B\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1\r\n--B--\r\n".
            string stringKeyHeader = "\r\n--" + boundary +
                                    "\r\nContent-Disposition: form-data; name=\"{0}\"" +
                                    "\r\n\r\n{1}\r\n";
            foreach (byte[] formitembytes in stringDict.Keys.Cast<string>().Select(key => string.Format(stringKeyHeader, key, stringDict[key])).Select(formitem => Encoding.UTF8.GetBytes(formitem)))
            {
                oStream.Write(formitembytes, 0, formitembytes.Length);
            }
 
        	oStream.Write(endBoundary, 0, endBoundary.Length);

            // The whole body is built in memory first so its length is known before the request
            // stream is opened.
            request.ContentLength = oStream.Length;
            Stream requestStream = request.GetRequestStream();
            oStream.Position = 0;
            byte[] tempBuffer = new byte[oStream.Length];
            oStream.Read(tempBuffer, 0, tempBuffer.Length);
            oStream.Close();
            requestStream.Write(tempBuffer, 0, tempBuffer.Length);
            requestStream.Close();
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")))
            {
                result = sr.ReadToEnd();
            }
            response.Close();
            request.Abort();
            return result;
        }
    }
}
