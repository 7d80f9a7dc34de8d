// The vendor speech servers: each vendor's request shape, answered with espeak-ng speech.
// Stands in for Baidu, Sogou, Aliyun NLS, 思必驰 DUI, Microsoft, Tencent, AWS Polly, Huawei SIS, JD, ByteDance (SAMI)
// and the iFlytek WebSocket TTS; each checks the credentials (data.json "vendorKeys") as that vendor does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DubServer
{
    public partial class Server
    {
        private TcpListener wsListener;

        private string VendorKey(string name) { return (string)Data["vendorKeys"]?[name] ?? ""; }

        private void RegisterVendorRoutes()
        {
            Map("/text2audio", Baidu);
            Map("/apis/tts/v1/synthesize", Sogou);
            Map("/", ex =>
            {
                // Tencent's API and Aliyun's token service both live at the root of their hosts.
                if (ex.Header("X-TC-Action") != null) Tencent(ex);
                else if (ex.Query["Action"] == "CreateToken") AliToken(ex);
                else ex.Reply("not found", "text/plain", 404);
            });
            Map("/stream/v1/tts", AliTts);
            Map("/runtime/v2/synthesize", Dui);
            Map("/cognitiveservices/v1", Microsoft);
            Map("/v1/speech", Polly);
            MapPrefix("/v1/", Huawei);
            Map("/jdai/tts_vip", Jd);
            Map("/api/v1/invoke", ByteDance);
            StartIFly();
        }

        partial void StopVendor()
        {
            if (wsListener != null) wsListener.Stop();
        }

        private void Baidu(Exchange ex)
        {
            if (ex.Form["tok"] != VendorKey("token"))
            {
                ex.ReplyJson(new { err_no = 502, err_msg = "access token invalid or no longer valid", sn = Guid.NewGuid().ToString("N"), idx = 1 });
                return;
            }
            string tex = ex.Form["tex"] ?? "";
            // Baidu takes the text url-encoded once or twice.
            if (tex.Contains("%")) tex = HttpUtility.UrlDecode(tex, Encoding.UTF8);
            string aue = ex.Form["aue"] ?? "3";
            // Baidu answers aue 5 with 8 kHz PCM, but here it falls through to mp3; per, spd, pit
            // and vol are not read at all.
            string format = aue == "6" ? "wav" : aue == "4" ? "pcm" : "mp3";
            ex.Reply(Speech.Synthesize(Plain(tex), format), format == "mp3" ? "audio/mp3" : format == "wav" ? "audio/wav" : "audio/basic;codec=pcm;rate=16000;channel=1");
        }

        private void Sogou(Exchange ex)
        {
            if (ex.Header("Authorization") != "Bearer " + VendorKey("token") || ex.Header("Appid") != VendorKey("appId"))
            {
                ex.ReplyJson(new { code = 16, message = "unauthenticated" }, 401);
                return;
            }
            JObject body = ex.Json();
            string format = (string)body.SelectToken("config.audio_config.audio_encoding") == "MP3" ? "mp3" : "wav";
            ReplySpeech(ex, (string)body.SelectToken("input.text"), format);
        }

        /// <summary>Aliyun POP RPC token: Signature = Base64(HMAC-SHA1(secret + "&", "GET&%2F&" + encode(sorted query))).</summary>
        private void AliToken(Exchange ex)
        {
            if (ex.Query["AccessKeyId"] != VendorKey("appId"))
            {
                ex.ReplyJson(new { RequestId = Guid.NewGuid().ToString(), Code = "InvalidAccessKeyId.NotFound", Message = "Specified access key is not found." }, 404);
                return;
            }
            string canonical = string.Join("&", ex.Query.AllKeys.Where(k => k != "Signature").OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => PercentEncode(k) + "=" + PercentEncode(ex.Query[k])));
            string toSign = "GET&" + PercentEncode("/") + "&" + PercentEncode(canonical);
            string signature;
            using (HMACSHA1 h = new HMACSHA1(Encoding.UTF8.GetBytes(VendorKey("secretKey") + "&")))
            {
                signature = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
            }
            if (ex.Query["Signature"] != signature)
            {
                ex.ReplyJson(new { RequestId = Guid.NewGuid().ToString(), Code = "SignatureDoesNotMatch", Message = "Specified signature is not matched with our calculation." }, 400);
                return;
            }
            // Aliyun also refuses a stale Timestamp (InvalidTimeStamp.Expired) and a reused
            // SignatureNonce (SignatureNonceUsed); this stub checks neither, so a replayed signed
            // request still gets a token.
            long expire = (long)(DateTime.UtcNow.AddHours(24) - new DateTime(1970, 1, 1)).TotalSeconds;
            ex.ReplyJson(new { RequestId = Guid.NewGuid().ToString(), NlsRequestId = Guid.NewGuid().ToString("N"), Token = new { Id = VendorKey("token"), ExpireTime = expire, UserId = "1" } });
        }

        private void AliTts(Exchange ex)
        {
            // Aliyun's RESTful synthesis also takes GET with the fields in the query, but here a
            // GET carries no body, so JObject.Parse throws and Handle replies 500.
            JObject body = ex.Json();
            if ((string)body["appkey"] != VendorKey("appKey") || (string)body["token"] != VendorKey("token"))
            {
                ex.ReplyJson(new { task_id = Guid.NewGuid().ToString("N"), status = 40000001, message = "The token '" + body["token"] + "' is invalid!" }, 400);
                return;
            }
            string format = (string)body["format"] ?? "pcm";
            ReplySpeech(ex, (string)body["text"], format);
        }

        private void Dui(Exchange ex)
        {
            if (ex.Query["productId"] != VendorKey("appId") || ex.Query["apikey"] != VendorKey("appKey"))
            {
                ex.ReplyJson(new { errId = 401, error = "invalid productId or apikey" }, 401);
                return;
            }
            JObject body = ex.Json();
            string format = (string)body.SelectToken("request.audio.audioType") == "wav" ? "wav" : "mp3";
            ReplySpeech(ex, (string)body.SelectToken("request.tts.text"), format);
        }

        private void Microsoft(Exchange ex)
        {
            // Azure speech also accepts an Authorization: Bearer token in place of the
            // subscription key; here a request carrying only a Bearer token gets 401.
            if (ex.Header("Ocp-Apim-Subscription-Key") != VendorKey("appId"))
            {
                ex.Reply(new byte[0], "text/plain", 401);
                return;
            }
            string output = ex.Header("X-Microsoft-OutputFormat") ?? "";
            string format = output.StartsWith("riff") ? "wav" : output.StartsWith("raw") ? "pcm" : "mp3";
            ReplySpeech(ex, ex.BodyText, format);
        }

        /// <summary>Tencent Cloud API 3.0, TC3-HMAC-SHA256.</summary>
        private void Tencent(Exchange ex)
        {
            Match auth = Regex.Match(ex.Header("Authorization") ?? "", @"Credential=([^/]*)/([^/]*)/([^/]*)/tc3_request, SignedHeaders=([^,]*), Signature=(\w+)");
            string requestId = Guid.NewGuid().ToString();
            if (!auth.Success || auth.Groups[1].Value != VendorKey("appId"))
            {
                ex.ReplyJson(new { Response = new { Error = new { Code = "AuthFailure.SecretIdNotFound", Message = "The SecretId is not found, please ensure that your SecretId is correct." }, RequestId = requestId } });
                return;
            }
            string date = auth.Groups[2].Value, service = auth.Groups[3].Value, signedHeaders = auth.Groups[4].Value;
            string canonicalRequest = ex.Context.Request.HttpMethod + "\n/\n" + ex.Context.Request.Url.Query.TrimStart('?') + "\n"
                + string.Concat(signedHeaders.Split(';').Select(h => h + ":" + (ex.Header(h) ?? "").Trim().ToLowerInvariant() + "\n")) + "\n"
                + signedHeaders + "\n" + Hex(SHA256.Create().ComputeHash(ex.Body));
            // X-TC-Timestamp goes into the signed string, but its age is never compared with the
            // clock, whereas Tencent Cloud refuses an expired signature with
            // AuthFailure.SignatureExpire.
            string toSign = "TC3-HMAC-SHA256\n" + ex.Header("X-TC-Timestamp") + "\n" + date + "/" + service + "/tc3_request\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)));
            byte[] key = Hmac(Hmac(Hmac(Encoding.UTF8.GetBytes("TC3" + VendorKey("secretKey")), date), service), "tc3_request");
            if (Hex(Hmac(key, toSign)) != auth.Groups[5].Value)
            {
                ex.ReplyJson(new { Response = new { Error = new { Code = "AuthFailure.SignatureFailure", Message = "The provided credentials could not be validated. Please check your signature is correct." }, RequestId = requestId } });
                return;
            }
            JObject body = ex.Body.Length > 0 ? ex.Json() : new JObject();
            string text = (string)body["Text"] ?? ex.Query["Text"];
            string format = (string)body["Codec"] ?? ex.Query["Codec"] ?? "wav";
            ex.ReplyJson(new { Response = new { Audio = Convert.ToBase64String(Speech.Synthesize(Plain(text), format)), SessionId = (string)body["SessionId"] ?? ex.Query["SessionId"], RequestId = requestId } });
        }

        /// <summary>AWS Signature Version 4 (Polly REST API).</summary>
        private void Polly(Exchange ex)
        {
            Match auth = Regex.Match(ex.Header("Authorization") ?? "", @"AWS4-HMAC-SHA256 Credential=([^/]*)/([^/]*)/([^/]*)/([^/]*)/aws4_request, ?SignedHeaders=([^,]*), ?Signature=(\w+)");
            if (!auth.Success || auth.Groups[1].Value != VendorKey("appId"))
            {
                ex.ReplyJson(new { message = "The security token included in the request is invalid." }, 403);
                return;
            }
            string date = auth.Groups[2].Value, region = auth.Groups[3].Value, service = auth.Groups[4].Value, signedHeaders = auth.Groups[5].Value;
            string canonicalRequest = ex.Context.Request.HttpMethod + "\n" + ex.Path + "\n"
                + string.Join("&", ex.Query.AllKeys.OrderBy(k => k, StringComparer.Ordinal).Select(k => PercentEncode(k) + "=" + PercentEncode(ex.Query[k]))) + "\n"
                + string.Concat(signedHeaders.Split(';').Select(h => h + ":" + Regex.Replace((ex.Header(h) ?? "").Trim(), " +", " ") + "\n")) + "\n"
                + signedHeaders + "\n" + Hex(SHA256.Create().ComputeHash(ex.Body));
            string scope = date + "/" + region + "/" + service + "/aws4_request";
            // X-Amz-Date is only signed, never checked against the clock, whereas AWS refuses a
            // request whose time is too far off (RequestTimeTooSkewed).
            string toSign = "AWS4-HMAC-SHA256\n" + ex.Header("X-Amz-Date") + "\n" + scope + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)));
            byte[] key = Hmac(Hmac(Hmac(Hmac(Encoding.UTF8.GetBytes("AWS4" + VendorKey("secretKey")), date), region), service), "aws4_request");
            if (Hex(Hmac(key, toSign)) != auth.Groups[6].Value)
            {
                ex.ReplyJson(new { message = "The request signature we calculated does not match the signature you provided. Check your AWS Secret Access Key and signing method. Consult the service documentation for details." }, 403);
                return;
            }
            JObject body = ex.Json();
            // Polly returns Ogg Vorbis audio for ogg_vorbis and speech marks for json; here both
            // are answered with mp3, and VoiceId is ignored.
            string format = (string)body["OutputFormat"] == "pcm" ? "pcm" : "mp3";
            ex.Reply(Speech.Synthesize(Plain((string)body["Text"]), format), format == "mp3" ? "audio/mpeg" : "audio/pcm");
        }

        /// <summary>Huawei SIS /v1/{project_id}/tts: an IAM token (X-Auth-Token) or an APIG SDK-HMAC-SHA256 signature.</summary>
        private void Huawei(Exchange ex)
        {
            if (!ex.Path.EndsWith("/tts"))
            {
                ex.Reply("not found", "text/plain", 404);
                return;
            }
            string error = null;
            if (ex.Header("X-Auth-Token") != null)
            {
                if (ex.Header("X-Auth-Token") != VendorKey("token")) error = "The token must be updated.";
            }
            else
            {
                Match auth = Regex.Match(ex.Header("Authorization") ?? "", @"SDK-HMAC-SHA256 Access=([^,]*), SignedHeaders=([^,]*), Signature=(\w+)");
                if (!auth.Success || auth.Groups[1].Value != VendorKey("appId")) error = "Incorrect app authentication information: app not found";
                else
                {
                    string signedHeaders = auth.Groups[2].Value;
                    string path = ex.Context.Request.Url.AbsolutePath;
                    string canonicalRequest = ex.Context.Request.HttpMethod + "\n" + (path.EndsWith("/") ? path : path + "/") + "\n"
                        + string.Join("&", ex.Query.AllKeys.OrderBy(k => k, StringComparer.Ordinal).Select(k => PercentEncode(k) + "=" + PercentEncode(ex.Query[k]))) + "\n"
                        + string.Concat(signedHeaders.Split(';').Select(h => h + ":" + (ex.Header(h) ?? "").Trim() + "\n")) + "\n"
                        + signedHeaders + "\n" + Hex(SHA256.Create().ComputeHash(ex.Body));
                    string toSign = "SDK-HMAC-SHA256\n" + ex.Header("X-Sdk-Date") + "\n" + Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(canonicalRequest)));
                    if (Hex(Hmac(Encoding.UTF8.GetBytes(VendorKey("secretKey")), toSign)) != auth.Groups[3].Value) error = "Incorrect app authentication information: signature not matched";
                }
            }
            if (error != null)
            {
                ex.ReplyJson(new { error_msg = error, error_code = ex.Header("X-Auth-Token") != null ? "APIGW.0307" : "APIGW.0301", request_id = Guid.NewGuid().ToString("N") }, 401);
                return;
            }
            JObject body = ex.Json();
            string format = (string)body.SelectToken("config.audio_format") ?? "wav";
            ex.ReplyJson(new { trace_id = Guid.NewGuid().ToString(), result = new { data = Convert.ToBase64String(Speech.Synthesize(Plain((string)body["text"]), format)) } });
        }

        /// <summary>JD 语音合成: sign = md5(secretKey + timestamp); the text is the body, the audio settings the Property header.</summary>
        private void Jd(Exchange ex)
        {
            string sign;
            using (MD5 md5 = MD5.Create())
            {
                sign = Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(VendorKey("secretKey") + ex.Query["timestamp"])));
            }
            if (ex.Query["appkey"] != VendorKey("appKey") || !sign.Equals(ex.Query["sign"], StringComparison.OrdinalIgnoreCase))
            {
                ex.ReplyJson(new { code = "10001", charge = false, remainTimes = 0, remainSeconds = 0, msg = "错误的请求appkey或签名" });
                return;
            }
            // aue: 0 raw, 1 mp3, 2 wav.
            int aue = (int?)JObject.Parse(ex.Header("Property") ?? "{}").SelectToken("parameters.aue") ?? 0;
            string format = aue == 1 ? "mp3" : aue == 2 ? "wav" : "pcm";
            string audio = Convert.ToBase64String(Speech.Synthesize(Plain(ex.BodyText), format));
            ex.ReplyJson(new { code = "10000", charge = false, remainTimes = 100, remainSeconds = 3600, msg = "查询成功", result = new { status = 0, message = "success", request_id = ex.Header("Request-Id"), index = -1, audio = audio } });
        }

        /// <summary>ByteDance SAMI invoke: token and appkey in the query, the TTS payload as a JSON string.</summary>
        private void ByteDance(Exchange ex)
        {
            if (ex.Query["token"] != VendorKey("token") || ex.Query["appkey"] != VendorKey("appKey"))
            {
                ex.ReplyJson(new { task_id = Guid.NewGuid().ToString("N"), status_code = 40100000, status_text = "invalid token or appkey" }, 401);
                return;
            }
            JObject payload = JObject.Parse((string)ex.Json()["payload"]);
            string format = (string)payload.SelectToken("audio_config.format") ?? "pcm";
            ex.ReplyJson(new { task_id = Guid.NewGuid().ToString("N"), data = Convert.ToBase64String(Speech.Synthesize(Plain((string)payload["text"]), format)), payload = (string)null, status_code = 20000000, status_text = "Success" });
        }

        /// <summary>iFlytek online TTS v2 over WebSocket (HttpListener cannot upgrade, so a TcpListener serves it).</summary>
        private void StartIFly()
        {
            wsListener = new TcpListener(IPAddress.Loopback, 0);
            wsListener.Start();
            int port = ((IPEndPoint)wsListener.LocalEndpoint).Port;
            WsUrl = "ws://127.0.0.1:" + port + "/v2/tts";
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = wsListener.AcceptTcpClient(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try { using (client) IFly(client.GetStream(), "127.0.0.1:" + port); } catch { }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        private void IFly(NetworkStream stream, string host)
        {
            StringBuilder head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0) return;
                head.Append((char)b);
            }
            string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Uri uri = new Uri("http://" + host + lines[0].Split(' ')[1]);
            Dictionary<string, string> headers = lines.Skip(1).Where(l => l.Contains(":"))
                .ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
            var query = HttpUtility.ParseQueryString(uri.Query, Encoding.UTF8);

            // authorization = Base64('api_key="..", algorithm="hmac-sha256", headers="host date request-line", signature="..."'),
            // signature = Base64(HMAC-SHA256(apiSecret, "host: <host>\ndate: <date>\nGET <path> HTTP/1.1")).
            string authorization = "";
            try { authorization = Encoding.UTF8.GetString(Convert.FromBase64String(query["authorization"] ?? "")); } catch { }
            string signature;
            using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(VendorKey("secretKey"))))
            {
                signature = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes("host: " + host + "\ndate: " + query["date"] + "\nGET " + uri.AbsolutePath + " HTTP/1.1")));
            }
            // The date parameter is only signed, not checked for age, whereas iFlytek refuses a
            // date more than 300 seconds from its clock.
            if (!authorization.Contains("api_key=\"" + VendorKey("appKey") + "\"") || !authorization.Contains("signature=\"" + signature + "\""))
            {
                byte[] refusal = Encoding.UTF8.GetBytes("{\"message\":\"HMAC signature does not match\"}");
                byte[] status = Encoding.ASCII.GetBytes("HTTP/1.1 401 Unauthorized\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + refusal.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(status, 0, status.Length);
                stream.Write(refusal, 0, refusal.Length);
                return;
            }
            string accept;
            using (SHA1 sha1 = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(headers["sec-websocket-key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            byte[] upgrade = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(upgrade, 0, upgrade.Length);

            int opcode;
            JObject frame = JObject.Parse(Encoding.UTF8.GetString(ReadFrame(stream, out opcode)));
            string sid = "tts" + Guid.NewGuid().ToString("N").Substring(0, 16);
            if ((string)frame.SelectToken("common.app_id") != VendorKey("appId"))
            {
                WriteFrame(stream, 1, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code = 10313, message = "invalid appid", sid = sid })));
            }
            else
            {
                string text = Encoding.UTF8.GetString(Convert.FromBase64String((string)frame.SelectToken("data.text")));
                // The audio is always raw 16 kHz PCM: business.aue (lame gives mp3 at iFlytek) and
                // the vcn, speed, volume and pitch fields of the frame are ignored.
                byte[] pcm = Speech.Synthesize(Plain(text), "pcm");
                // A few frames of even length, the last with status 2.
                int chunk = (pcm.Length / 3 + 2) & ~1;
                for (int offset = 0; offset < pcm.Length; offset += chunk)
                {
                    int count = Math.Min(chunk, pcm.Length - offset);
                    bool last = offset + count >= pcm.Length;
                    string audio = Convert.ToBase64String(pcm, offset, count);
                    WriteFrame(stream, 1, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code = 0, message = "success", sid = sid, data = new { audio = audio, status = last ? 2 : 1, ced = (offset + count).ToString() } })));
                }
            }
            // Wait for the client's close frame (it closes after status 2), then answer it.
            stream.ReadTimeout = 5000;
            try
            {
                do { ReadFrame(stream, out opcode); } while (opcode != 8);
            }
            catch { }
            WriteFrame(stream, 8, new byte[] { 0x03, 0xE8 });
        }

        private static byte[] ReadFrame(Stream stream, out int opcode)
        {
            byte[] h = ReadExact(stream, 2);
            opcode = h[0] & 0x0F;
            long length = h[1] & 0x7F;
            if (length == 126) length = ReadExact(stream, 2).Aggregate(0L, (a, b) => a << 8 | b);
            else if (length == 127) length = ReadExact(stream, 8).Aggregate(0L, (a, b) => a << 8 | b);
            byte[] mask = (h[1] & 0x80) != 0 ? ReadExact(stream, 4) : null;
            byte[] payload = ReadExact(stream, (int)length);
            if (mask != null) for (int i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
            return payload;
        }

        private static byte[] ReadExact(Stream stream, int count)
        {
            byte[] data = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(data, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
            }
            return data;
        }

        private static void WriteFrame(Stream stream, int opcode, byte[] payload)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126) ms.WriteByte((byte)payload.Length);
            else if (payload.Length <= 0xFFFF)
            {
                ms.WriteByte(126);
                ms.WriteByte((byte)(payload.Length >> 8));
                ms.WriteByte((byte)payload.Length);
            }
            else
            {
                ms.WriteByte(127);
                for (int i = 7; i >= 0; i--) ms.WriteByte((byte)((long)payload.Length >> (8 * i)));
            }
            ms.Write(payload, 0, payload.Length);
            stream.Write(ms.ToArray(), 0, (int)ms.Length);
        }

        /// <summary>The spoken text of plain text or SSML (tags dropped, entities decoded).</summary>
        private static string Plain(string text)
        {
            return HttpUtility.HtmlDecode(Regex.Replace(text ?? "", "<[^>]*>", ""));
        }

        /// <summary>Speaks the text without its markup; mp3 goes out as audio/mpeg, any other format as audio/wav.</summary>
        private static void ReplySpeech(Exchange ex, string text, string format)
        {
            // Only the text and the format reach Synthesize, so each vendor's voice, speed, pitch
            // and volume fields are dropped and every answer uses espeak-ng's default Mandarin
            // voice, unlike the real services.
            ex.Reply(Speech.Synthesize(Plain(text), format), format == "mp3" ? "audio/mpeg" : "audio/wav");
        }

        /// <summary>RFC 3986 percent-encoding of UTF-8 bytes, upper-case hex.</summary>
        private static string PercentEncode(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                char c = (char)b;
                if (char.IsLetterOrDigit(c) && b < 128 || c == '-' || c == '_' || c == '.' || c == '~') sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        private static byte[] Hmac(byte[] key, string data)
        {
            using (HMACSHA256 h = new HMACSHA256(key)) return h.ComputeHash(Encoding.UTF8.GetBytes(data));
        }

        private static string Hex(byte[] data)
        {
            return string.Concat(data.Select(b => b.ToString("x2")));
        }
    }
}
