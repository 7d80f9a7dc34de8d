// The program's own server: the routes ApiUtil, OperateHttpWeb, AlibabaLog and the rest call.
// Lists come from data.json; tasks, feedback, logs, relay requests, pay orders and OSS objects are
// kept in memory while it runs. Licence checks always refuse, payment stays unpaid. A real-person
// task is dubbed (spoken by espeak-ng) by its second poll; /share.html plays an uploaded object.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace DubServer
{
    public partial class Server
    {
        private readonly object appLock = new object();
        private readonly Dictionary<string, JObject> appTasks = new Dictionary<string, JObject>();
        private readonly Dictionary<string, NameValueCollection> appTtsRequests = new Dictionary<string, NameValueCollection>();
        private readonly Dictionary<string, byte[]> appTtsAudio = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, JObject> appPayOrders = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> appObjects = new Dictionary<string, byte[]>();
        private readonly List<JObject> appFeedback = new List<JObject>();
        private readonly List<JObject> appLogs = new List<JObject>();

        /// <summary>"试听" as it appears in request paths.</summary>
        private static readonly string SamplesDir = "/" + Uri.EscapeDataString("试听") + "/";

        private void RegisterAppRoutes()
        {
            // Licence checks: always refused, in the form every caller reads as a refusal.
            Map("/Verification", ex => ex.Reply(LicenceRefusal(ex)));
            Map("/Register", ex => ex.Reply(LicenceRefusal(ex)));
            Map("/Register.aspx", ex => ex.Reply(LicenceRefusal(ex)));
            Map("/getDubKeyAndSecret", ex => ex.Reply(LicenceRefusal(ex)));

            Map("/sysOther/getSoftVersion", SoftVersion);
            Map("/sysOther/advice", ex => KeepRecord(appFeedback, ex, "tel", "content", "RegisterCode"));
            Map("/log/put", ex => KeepRecord(appLogs, ex, "topic", "content", "source"));

            // Relay synthesis.
            Map("/xfDub/ttsBase", ex => ex.Reply(RelaySpeech(ex.Form), "audio/mpeg"));
            Map("/xfDub/ttsMy", ex => ex.Reply(RelaySpeech(ex.Form), "audio/mpeg"));
            Map("/speechDub/tts", SpeechDub);
            Map("/xfDub/tts2.0", TtsRequest);
            Map("/xfDub/tts_download", TtsDownload);
            MapPrefix("/xfDub/audio/", TtsAudio);

            // Voices, dubbers and their works.
            Map("/dubDubber/selectByMachine", SelectByMachine);
            Map("/dubWorks/selectByDubber", ex => ex.ReplyJson(DataRows("dubberWorks").Where(w => (string)w["dubber"] == ex.Form["dubber"])));
            Map("/selectWorks", SelectWorks);

            // Real-person tasks and balance.
            Map("/dubTask/addTaskDub", AddTask);
            Map("/dubTask/getTaskDub", GetTask);
            Map("/xfYun/getTime", ex => ex.ReplyJson(new { words = 0, tryTimes = 0 }));

            // Payment and phone sign-in.
            Map("/pcSoftPay/prePay", PrePay);
            Map("/getVerificationCode", ex => ex.Reply(string.IsNullOrWhiteSpace(ex.Form["Phone"]) ? "fail:手机号为空" : "success"));
            Map("/isRightVerificationCode", ex => ex.Reply(""));

            // Online music.
            Map("/music/search", MusicSearch);
            MapPrefix("/music/file/", ex => ex.Reply(Speech.Synthesize(DataText("music", "Id", "Name", PathFileId(ex)), "mp3"), "audio/mpeg"));

            // Sample files: voice samples and real-person sample works.
            MapPrefix(SamplesDir, ex => ex.Reply(Speech.Synthesize(DataText("voices", "id", "remark", PathFileId(ex)), "mp3", EspeakVoice(PathFileId(ex), null, null, null)), "audio/mpeg"));
            MapPrefix("/RealPerson/", ex => ex.Reply(Speech.Synthesize(Uri.UnescapeDataString(ex.Path.Substring("/RealPerson/".Length)).Replace("/", "，"), "mp3"), "audio/mpeg"));

            // OSS objects, path style: /<bucket>/<key>, and the page that plays a shared one.
            Map("/share.html", SharePage);
            foreach (JToken bucket in Data["ossBuckets"] ?? new JArray())
            {
                MapPrefix("/" + bucket + "/", OssObject);
            }
        }

        /// <summary>The licence refusal: it never holds "success" nor an edition name.</summary>
        private static string LicenceRefusal(Exchange ex)
        {
            return string.IsNullOrEmpty(ex.Form["RegisterCode"] ?? ex.Form["registerCode"]) ? "fail:注册码为空" : "fail:注册码无效";
        }

        private void SoftVersion(Exchange ex)
        {
            string soft = ex.Form["soft"];
            if ("dubPC".Equals(soft)) ex.ReplyJson(new { version = (string)Data["softVersion"], url = BaseUrl });
            else if ("myWebsite".Equals(soft)) ex.ReplyJson(new { url = BaseUrl });
            else ex.Reply("");
        }

        private void KeepRecord(List<JObject> list, Exchange ex, params string[] fields)
        {
            JObject record = new JObject { { "time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") } };
            foreach (string f in fields) record[f] = ex.Form[f];
            lock (appLock) list.Add(record);
            ex.Reply("success");
        }

        /// <summary>The text without the vendor's markup: XML tags and bracket tags such as [n2], [p500], [=pinyin].</summary>
        private static string SpokenText(string text)
        {
            return Regex.Replace(Regex.Replace((text ?? "").Replace("\\\"", "\""), "<[^>]*>", ""), @"\[[^\]]*\]", "");
        }

        /// <summary>espeak-ng's arguments for a voice of data.json (voices or dubbers: remark2 "male" or "woman" picks a
        /// male or female variant) and the page's sliders, 0..100 with 50 normal: speed becomes 87..350 words a minute
        /// (175 at 50), pitch 0..99, volume an amplitude of 0..200.</summary>
        private string EspeakVoice(string id, string speed, string pitch, string volume)
        {
            JObject row = DataRows("voices").Concat(DataRows("dubbers")).FirstOrDefault(r => (string)r["id"] == id);
            string[] codes = ((string)row?["remark2"] ?? "").Split(';');
            string variant = codes.Contains("male") ? "+m3" : codes.Contains("woman") ? "+f3" : "";
            return "-v cmn" + variant + " -s " + (int)(175 * Math.Pow(2, (Slider(speed) - 50) / 50)) + " -p " + (int)Math.Min(99, Slider(pitch)) + " -a " + (int)(Slider(volume) * 2);
        }

        private static double Slider(string value)
        {
            double v;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? Math.Max(0, Math.Min(100, v)) : 50;
        }

        /// <summary>The iFlytek relay's form: text, speed, pitch, volume and voiceName.</summary>
        private byte[] RelaySpeech(NameValueCollection form)
        {
            return Speech.Synthesize(SpokenText(form["text"]), "mp3", EspeakVoice(form["voiceName"], form["speed"], form["pitch"], form["volume"]));
        }

        /// <summary>The 思必驰 relay: the text comes percent-encoded (RFC 3986) inside the form and is decoded once more;
        /// speed is 思必驰's 1.5 (slow) .. 0.5 (fast), volume 0..100; the voice is named without "speech_".</summary>
        private void SpeechDub(Exchange ex)
        {
            double speed;
            string slider = double.TryParse(ex.Form["speed"], NumberStyles.Float, CultureInfo.InvariantCulture, out speed) ? ((1.5 - speed) * 100).ToString(CultureInfo.InvariantCulture) : null;
            string text = Uri.UnescapeDataString(ex.Form["text"] ?? "");
            ex.Reply(Speech.Synthesize(SpokenText(text), "mp3", EspeakVoice("speech_" + ex.Form["voiceName"], slider, null, ex.Form["volume"])), "audio/mpeg");
        }

        private void TtsRequest(Exchange ex)
        {
            string reqId = Guid.NewGuid().ToString("N");
            lock (appLock) appTtsRequests[reqId] = new NameValueCollection(ex.Form);
            ex.Reply(reqId);
        }

        private byte[] TtsAudioOf(string reqId)
        {
            NameValueCollection request;
            lock (appLock)
            {
                if (reqId == null || !appTtsRequests.TryGetValue(reqId, out request)) return null;
                if (appTtsAudio.ContainsKey(reqId)) return appTtsAudio[reqId];
            }
            byte[] audio = RelaySpeech(request);
            lock (appLock) appTtsAudio[reqId] = audio;
            return audio;
        }

        /// <summary>aloud_ requests are answered with the state and the file's address, the others with the file.</summary>
        private void TtsDownload(Exchange ex)
        {
            string reqId = ex.Form["reqId"];
            NameValueCollection request;
            lock (appLock) appTtsRequests.TryGetValue(reqId ?? "", out request);
            if (request == null)
            {
                ex.ReplyJson(new { message = "reqId not found" }, 404);
            }
            else if ((request["voiceName"] ?? "").StartsWith("aloud_"))
            {
                ex.ReplyJson(new { message = "OK", body = new { tts_status = "2", url = BaseUrl + "/xfDub/audio/" + reqId + ".mp3" } });
            }
            else
            {
                ex.Reply(TtsAudioOf(reqId), "audio/mpeg");
            }
        }

        private void TtsAudio(Exchange ex)
        {
            byte[] audio = TtsAudioOf(PathFileId(ex));
            if (audio == null) ex.Reply("not found", "text/plain", 404);
            else ex.Reply(audio, "audio/mpeg");
        }

        private IEnumerable<JObject> DataRows(string key)
        {
            return (Data[key] ?? new JArray()).OfType<JObject>();
        }

        /// <summary>The last path segment without its extension, decoded.</summary>
        private static string PathFileId(Exchange ex)
        {
            string name = Uri.UnescapeDataString(ex.Path.Substring(ex.Path.LastIndexOf('/') + 1));
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        /// <summary>The text field of the data.json row with that id, else the id itself.</summary>
        private string DataText(string list, string idField, string textField, string id)
        {
            JObject row = DataRows(list).FirstOrDefault(r => (string)r[idField] == id);
            return row == null ? id : (string)row[textField];
        }

        /// <summary>machine=0: the real-person dubbers; machine=1: the voices listed for ttype (morePC or setPC).</summary>
        private void SelectByMachine(Exchange ex)
        {
            if ("0".Equals(ex.Form["machine"]))
            {
                ex.ReplyJson(DataRows("dubbers"));
                return;
            }
            string ttype = ex.Form["ttype"];
            JArray voices = new JArray();
            foreach (JObject v in DataRows("voices"))
            {
                if (ttype != null && !v["ttype"].Values<string>().Contains(ttype)) continue;
                JObject voice = (JObject)v.DeepClone();
                voice.Remove("ttype");
                voice["works"] = new JArray(new JObject { { "name", (string)v["remark"] }, { "url", BaseUrl + SamplesDir + v["id"] + ".mp3" } });
                voices.Add(voice);
            }
            ex.ReplyJson(voices);
        }

        private void SelectWorks(Exchange ex)
        {
            string keywords = ex.Form["keywords"] ?? "";
            int pageSize = (int)Data["pageSize"];
            int pageNum;
            if (!int.TryParse(ex.Form["pageNum"], out pageNum) || pageNum < 1) pageNum = 1;
            var works = DataRows("dubberWorks").Where(w => new[] { "name", "type", "remark", "languages" }.Any(f => ((string)w[f] ?? "").Contains(keywords)));
            ex.ReplyJson(works.Skip((pageNum - 1) * pageSize).Take(pageSize));
        }

        /// <summary>Keeps the task with its fields (content decoded from Base64).</summary>
        private void AddTask(Exchange ex)
        {
            string id = ex.Form["id"];
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(ex.Form["fyr"]))
            {
                ex.Reply("fail:缺少任务编号或配音老师");
                return;
            }
            JObject task = new JObject();
            foreach (string key in ex.Form.AllKeys) task[key] = ex.Form[key];
            try
            {
                task["content"] = Encoding.UTF8.GetString(Convert.FromBase64String(ex.Form["content"] ?? ""));
            }
            catch (FormatException)
            {
                ex.Reply("fail:配音内容无法解析");
                return;
            }
            lock (appLock) appTasks[id] = task;
            ex.Reply("success");
        }

        /// <summary>The first poll answers the status the task was sent with. By the second the dubber has done it:
        /// 完成, and Result is the address of its audio, the content spoken in the dubber's voice at the order's speed
        /// and pitch, kept as an object of the task bucket.</summary>
        private void GetTask(Exchange ex)
        {
            JObject task;
            int polls = 0;
            lock (appLock)
            {
                if (appTasks.TryGetValue(ex.Form["id"] ?? "", out task))
                {
                    polls = ((int?)task["polls"] ?? 0) + 1;
                    task["polls"] = polls;
                }
            }
            if (task == null)
            {
                ex.Reply("not found", "text/plain", 404);
                return;
            }
            if (polls < 2)
            {
                ex.ReplyJson(new { Status = (string)task["status"], Result = "" });
                return;
            }
            string key = "/" + Data["taskBucket"] + "/" + task["id"] + ".mp3";
            bool dubbed;
            lock (appLock) dubbed = appObjects.ContainsKey(key);
            if (!dubbed)
            {
                byte[] audio = Speech.Synthesize(SpokenText((string)task["content"]), "mp3", EspeakVoice((string)task["fyr"], (string)task["fyrYusu"], (string)task["fyrYudiao"], null));
                lock (appLock) appObjects[key] = audio;
            }
            ex.ReplyJson(new { Status = "完成", Result = BaseUrl + ObjectPath(key) });
        }

        /// <summary>An unpaid order: a payment address for the Alipay QR and the WeChat code_url, neither ever paid.</summary>
        private void PrePay(Exchange ex)
        {
            string orderId = Guid.NewGuid().ToString("N");
            JObject order = new JObject { { "MachineCode", ex.Form["MachineCode"] }, { "subject", ex.Form["subject"] }, { "payType", ex.Form["payType"] }, { "vipCode", ex.Form["vipCode"] }, { "paid", false } };
            lock (appLock) appPayOrders[orderId] = order;
            string payUrl = BaseUrl + "/pcSoftPay/pay?orderId=" + orderId + "&payType=";
            ex.ReplyJson(new { aliPay = payUrl + "aliPay", vxPay = new JObject { { "code_url", payUrl + "vxPay" } }.ToString(Newtonsoft.Json.Formatting.None) });
        }

        private void MusicSearch(Exchange ex)
        {
            string keywords = ex.Form["keywords"] ?? "";
            int pageSize = (int)Data["pageSize"];
            int pageNum;
            if (!int.TryParse(ex.Form["pageNum"], out pageNum) || pageNum < 1) pageNum = 1;
            List<JObject> found = DataRows("music").Where(m => ((string)m["Name"] ?? "").Contains(keywords)).ToList();
            var list = found.Skip((pageNum - 1) * pageSize).Take(pageSize)
                .Select(m => new { Id = (string)m["Id"], Name = (string)m["Name"], Url = BaseUrl + "/music/file/" + Uri.EscapeDataString((string)m["Id"]) + ".mp3" });
            ex.ReplyJson(new { total = found.Count, list = list });
        }

        private void OssObject(Exchange ex)
        {
            string key = Uri.UnescapeDataString(ex.Path);
            string method = ex.Context.Request.HttpMethod;
            if (method == "PUT")
            {
                lock (appLock) appObjects[key] = ex.Body;
                ex.Reply("", "text/plain");
                return;
            }
            byte[] data;
            lock (appLock) appObjects.TryGetValue(key, out data);
            if (data == null) ex.Reply("<Error><Code>NoSuchKey</Code></Error>", "application/xml", 404);
            else ex.Reply(data, "application/octet-stream");
        }

        /// <summary>An object's /bucket/key with each segment escaped.</summary>
        private static string ObjectPath(string key)
        {
            return string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
        }

        /// <summary>WorksPage's share link, share.html?&lt;key&gt;: a page whose audio element plays the uploaded object of that key.</summary>
        private void SharePage(Exchange ex)
        {
            string key = Uri.UnescapeDataString(ex.Context.Request.Url.Query.TrimStart('?'));
            string path;
            lock (appLock) path = appObjects.Keys.FirstOrDefault(k => key != "" && k.Substring(k.IndexOf('/', 1) + 1) == key);
            string body = path == null ? "<p>分享的音频不存在</p>" : "<audio controls autoplay src=\"" + HttpUtility.HtmlAttributeEncode(BaseUrl + ObjectPath(path)) + "\"></audio>";
            ex.Reply("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>配音分享</title></head><body>" + body + "</body></html>", "text/html; charset=utf-8", path == null ? 404 : 200);
        }
    }
}
