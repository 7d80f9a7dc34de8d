/*
 * Turns a text-to-speech request into one audio file per text part, choosing a synthesis backend
 * for each part from the prefix of its voice name. DoText2Sound is the entry point. It copies
 * shared settings onto parts that carry their own voice parameters, fetches server credentials for
 * the root voice and for each distinct part voice that lacks them, runs doT2S on every part in
 * order, and finally logs the root parameters. doT2S first looks in a SQLite cache keyed on voice,
 * speed, volume, pitch, rdn and text. On a miss it rewrites inline [=...] pronunciation markers
 * where the backend needs it, calls that backend to write a GUID-named file under temp, and
 * records the path in part.FileName. Errors are swallowed at each level, so a failed part ends
 * with a null FileName and a zero Time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using elteNia.model;
using elteNia.util;
using System.IO;
using Baidu.Aip.Speech;
using elteNia.log;
using elteNia.api;
using System.Web;
using System.Net;
using elteNia.tencent;
using elteNia.baidu;
using Amazon.Polly;
using Amazon.Polly.Model;
using System.Threading;
using dub.ali;
using elteNia.sougou;
using elteNia.sougou.Model;
using elteNia.speech;
using elteNia.huawei;
using elteNia.jd;
using CognitiveServicesTTS;
using elteNia.huoshan;
using TencentCloud.Aai.V20180522.Models;

namespace elteNia.business
{
    /// <summary>
    /// 文字转语音
    /// </summary>
    class Text2Sound
    {
        /// <summary>
        /// Client for the baidu_ path, created when a key has no token and then reused by later
        /// parts, later calls and the Baidu_T2SRepeat retry.
        /// </summary>
        private Tts _ttsClient;

        /// <summary>
        /// Native synthesizer entry points, one per process bitness. KDXF_T2S picks between them by
        /// IntPtr.Size. Both take a parameter string, the text and login parameters, and return an
        /// int status.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("x86\\Win32Project1.dll", EntryPoint = "text_to_speech_me", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int text_to_speech_me_x86(string param, string ptext, string loginParams);
        [System.Runtime.InteropServices.DllImport("x64\\Win32Project1.dll", EntryPoint = "text_to_speech_me", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int text_to_speech_me_x64(string param, string ptext, string loginParams);

        /// <summary>
        /// Always returns true once it gets past getAllPart. Per-part failures are not reported
        /// here; they show up as a null or replaced part.FileName.
        /// </summary>
        public bool DoText2Sound(KDXFText2SoundParamter paramter)
        {
            // Windows releases with a major version below 6 get a process-wide certificate
            // callback. It stays installed for all later HTTPS calls in the process.
            if (Environment.OSVersion.Version.Major < 6)
            {
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
            }
            // The index n of each part in this list is passed through to every backend method.
            List<Part> li = paramter.getAllPart();
            // A voice header sets speed, volume, pitch and voice; the rest is what this call runs with.
            foreach (Part part in li.Where(p => p.param != null))
            {
                // These three values always come from the root request, even for parts that supply
                // their own voice settings.
                part.param.Rdn = paramter.Rdn;
                part.param.Sample_rate = paramter.Sample_rate;
                part.param.Text_encoding = paramter.Text_encoding;
            }
            // Credentials must be in place before the loop, because the backends read
            // paramter.ServerKeyAndSecret directly.
            PrepareKeyAndSecret(paramter, li);
            // Parts are synthesized one after another. The shared _ttsClient and the fixed native
            // output file rely on this sequential order.
            for (int n = 0; n < li.Count; n++)
            {
                doT2S(paramter, li.ElementAt(n), n);
            }
            // Only the root parameters are logged, once, after all parts have run.
            SaveLog(paramter);
            return true;
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reports no policy errors at all.
        /// </summary>
        private bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 准备Key And Secret
        /// </summary>
        /// <param name="li"></param>
        private void PrepareKeyAndSecret(KDXFText2SoundParamter root_paramter, List<Part> li)
        {
            try
            {
                // Maps voice name to fetched keys, so parts that share a voice trigger only one
                // request.
                Dictionary<string, ServerKeyAndSecret> s_dic = new Dictionary<string, ServerKeyAndSecret>();
                string url = "/getDubKeyAndSecret";
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // Every request carries the registration code and machine code. Only voiceName,
                // content and length change between requests.
                dic.Add("registerCode", Properties.Settings.Default.RegisterCode);
                dic.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());

                // Root keys are fetched only when the caller has not already supplied them. If
                // keys were supplied, s_dic stays empty and every part voice is looked up
                // separately.
                if (root_paramter.ServerKeyAndSecret == null)
                {
                    dic.Add("voiceName", root_paramter.Voice_name);
                    dic.Add("content", "elteNia");
                    // For WebTTSWS_ voices, length is the number of parts, which the inline
                    // comment says asks the server for several keys. If getAllPart throws, n stays
                    // at 1.
                    if (root_paramter.Voice_name.StartsWith("WebTTSWS_"))//来用指示服务器返回多个key and secret
                    {
                        int n = 1;
                        try
                        {
                            n = root_paramter.getAllPart().Count;
                        }
                        catch
                        {
                        }
                        dic.Add("length", n.ToString());
                    }
                    else
                    {
                        // For all other voices, length is the character count of the whole text.
                        dic.Add("length", root_paramter.Ptext.Length.ToString());
                    }
                    // If the post itself throws, the outer catch ends the whole method, and no
                    // remaining part receives keys.
                    string return_data = ApiUtil.post(url, dic);
                    ServerKeyAndSecret skas = null;
                    try
                    {
                        // When the reply cannot be deserialized, the root keeps null keys and the
                        // voice is not cached in s_dic. Parts with the same voice will then post
                        // again.
                        skas = JsonConvert.DeserializeObject<ServerKeyAndSecret>(return_data);
                        root_paramter.ServerKeyAndSecret = skas;
                        s_dic.Add(root_paramter.Voice_name, skas);
                    }
                    catch
                    {
                    }
                }

                // Parts without their own param use the root keys at synthesis time, so only parts
                // with their own param are handled here.
                foreach (Part part in li)
                {
                    if (part.param != null && part.param.ServerKeyAndSecret == null)
                    {
                        // Example: three parts voiced "ali_a", "ali_a" and "T_1". The first ali_a
                        // part posts once, the second reuses that result from s_dic, and T_1 posts
                        // separately.
                        if (s_dic.ContainsKey(part.param.Voice_name))
                        {
                            part.param.ServerKeyAndSecret = s_dic[part.param.Voice_name];
                        }
                        else
                        {
                            // Dictionary.Add throws on an existing key, so the previous request's
                            // fields are removed first. Remove on an absent key does nothing.
                            dic.Remove("voiceName");
                            dic.Remove("content");
                            dic.Remove("length");
                            dic.Add("voiceName", part.param.Voice_name);
                            dic.Add("content", "elteNia");
                            // Each part-level request asks for length 1, regardless of the part's
                            // text length.
                            dic.Add("length", "1");
                            string return_data = ApiUtil.post(url, dic);
                            try
                            {
                                ServerKeyAndSecret skas = JsonConvert.DeserializeObject<ServerKeyAndSecret>(return_data);
                                part.param.ServerKeyAndSecret = skas;
                                s_dic.Add(part.param.Voice_name, skas);
                            }
                            catch
                            {
                            }

                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Synthesizes one part. Exceptions from any backend are caught here and turned into
        /// FileName = null and Time = zero. tryUser runs after every synthesis attempt, but the two
        /// early returns for blank text and cache hits skip it.
        /// </summary>
        private void doT2S(KDXFText2SoundParamter root_paramter, Part part, int n)
        {
            try
            {
                // A blank part keeps whatever FileName and Time it already had.
                if (string.IsNullOrWhiteSpace(part.Text)) return;
                // A part's own parameters, when present, replace the root's for caching and
                // backend selection. The root is still passed to tryUser.
                KDXFText2SoundParamter paramter = root_paramter;
                if (part.param != null)
                {
                    paramter = part.param;
                }
                // On a cache hit, FileName is set to the cached file and neither synthesis nor a
                // new cache row happens.
                if (GetFromCache(paramter, part)) return;

                // Branch order matters only for distinct prefixes. "x2_" does not start with "x_"
                // and "speech2_" does not start with "speech_", so each of those voices reaches
                // its own branch.
                if (paramter.Voice_name.StartsWith("baidu_"))
                {
                    // Turns pronunciation markers into plain parentheses for this backend. For
                    // example "行[=hang2]" becomes "行(hang2)".
                    part.Text = part.Text.Replace("[=", "(").Replace("]", ")");
                    Baidu_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("x_"))
                {
                    KDXF_T2S_Web(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("x2_"))
                {
                    KDXF_T2S_Web(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("speech_"))
                {
                    // This rewrite and the SSML calls below change part.Text itself. SaveCacheInfo
                    // then stores the rewritten text, while GetFromCache matched on the text as it
                    // was before.
                    part.Text = SSML4Speech(part.Text);
                    Speech_T2S_MyServer(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("speech2_"))
                {
                    Speech_T2S_Local(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("T_"))
                {
                    // Tencent, ali and sogou voices get the generic <speak>/<phoneme
                    // alphabet="py"> markup. speech_ voices get the SSML4Speech variant instead.
                    part.Text = SSML(part.Text);
                    Tencent_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("ali_"))
                {
                    part.Text = SSML(part.Text);
                    Ali_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("my_"))
                {
                    KDXF_T2S_Web(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("base_"))
                {
                    KDXF_T2S_Web(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("WebTTSWS_"))//讯飞新增接口
                {
                    KDXF_WebTTSWS(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("aws_"))
                {
                    Aws_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("sogou_"))
                {
                    part.Text = SSML(part.Text);
                    Sogou_T2S(paramter, part, n);
                }

                else if (paramter.Voice_name.StartsWith("aloud_"))
                {
                    Aloud_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("HW_"))
                {
                    HW_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("jd_"))
                {
                    Jd_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("mc_"))
                {
                    MicroSoft_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("huoshan_"))
                {
                    ByteDance_T2S(paramter, part, n);
                }
                else if (paramter.Voice_name.StartsWith("ifly_offline_"))
                {
                    // Offline voices log in with the fetched appId and use the working directory.
                    // A missing ServerKeyAndSecret throws here and is caught below.
                    string loginParams = "appid = " + paramter.ServerKeyAndSecret.appId + ", work_dir = .";
                    string paramterStr = paramter.paramterStr();
                    // The voice prefix is stripped from the serialized parameters so the native
                    // engine receives the bare voice name.
                    paramterStr = paramterStr.Replace("ifly_offline_", "");
                    KDXF_T2S(paramterStr, part, n, loginParams);
                }
                else
                {
                    // Any prefix not matched above goes to the native engine with empty login
                    // parameters.
                    string loginParams = "";
                    KDXF_T2S(paramter.paramterStr(), part, n, loginParams);
                }
                // Reached only when the backend returned without throwing. This also covers the
                // baidu_ case where ErrorCode was non-zero and no new file was written.
                SaveCacheInfo(paramter, part);
            }
            catch (Exception excep)
            {
                // Clearing FileName and Time marks the part as failed for the caller and for
                // tryUser.
                part.FileName = null;
                part.Time = TimeSpan.Zero;
            }
            tryUser(root_paramter, part);
        }

        /// <summary>
        /// 修改SSML4SPEECH 标签
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string SSML4Speech(string text)
        {
            try
            {
                // Lazy match, so "[=a]x[=b]" yields two markers instead of one spanning both.
                Regex reg = new Regex(@"\[=.*?\]", RegexOptions.IgnoreCase);
                var mc = reg.Matches(text);
                // Text without markers is returned unchanged and unwrapped.
                if (mc == null || mc.Count < 1) return text;
                // Quotes in this header, and in the phoneme tag below, are written with a
                // preceding backslash, so the result holds \" sequences. Speech_T2S_MyServer
                // URL-encodes it afterwards.
                string returnStr = @"<?xml version=\""1.0\"" encoding=\""utf8\""?><speak xml:lang=\""cn\"">";
                // Split gives one more segment than there are matches. Segment i is the text
                // before marker i, and the last segment is the tail after the final marker.
                string[] rs2 = reg.Split(text);
                for (int i = 0; i < mc.Count; i++)
                {
                    string r = rs2[i];
                    string pyVal = mc[i].Value.Replace("[=", "").Replace("]", "");

                    // Only the single character just before each marker is wrapped. Example:
                    // "重[=chong2]要" gives segments "重" and "要", so "重" becomes <phoneme
                    // py=\"chong2\">重</phoneme> and "要" is appended unchanged. An empty segment,
                    // such as a marker at the start or two markers in a row, makes Substring
                    // throw, and the original text is returned.
                    string tmpStr = r.Substring(0, r.Length - 1) + "<phoneme py=\\\"" + pyVal + "\\\">" + r.Substring(r.Length - 1) + "</phoneme>";
                    returnStr = returnStr + tmpStr;
                }
                returnStr = returnStr + rs2[mc.Count];
                returnStr = returnStr + "</speak>";
                return returnStr;
            }
            catch
            {
            }
            // Reached only after an exception, such as the empty segment above, so the caller gets
            // its input back unchanged.
            return text;
        }

        /// <summary>
        /// 修改SSML 标签
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string SSML(string text)
        {
            try
            {
                // Same splitting rules as SSML4Speech. The differences are a bare <speak> root and
                // the alphabet="py" ph="..." phoneme form with ordinary quotes.
                Regex reg = new Regex(@"\[=.*?\]", RegexOptions.IgnoreCase);
                var mc = reg.Matches(text);
                if (mc == null || mc.Count < 1) return text;
                string returnStr = @"<speak>";
                string[] rs2 = reg.Split(text);
                for (int i = 0; i < mc.Count; i++)
                {
                    string r = rs2[i];
                    string pyVal = mc[i].Value.Replace("[=", "").Replace("]", "");

                    // Example: "长[=zhang3]大" becomes <speak><phoneme alphabet="py"
                    // ph="zhang3">长</phoneme>大</speak>.
                    string tmpStr = r.Substring(0, r.Length - 1) + "<phoneme alphabet=\"py\" ph=\"" + pyVal + "\">" + r.Substring(r.Length - 1) + "</phoneme>";
                    returnStr = returnStr + tmpStr;
                }
                returnStr = returnStr + rs2[mc.Count];
                returnStr = returnStr + "</speak>";
                return returnStr;
            }
            catch
            {
            }
            return text;
        }

        /// <summary>
        /// Acts only when the stored register code is "123". In that case a failed part, or one
        /// whose file KDXFT2S_Web.IsRightFile rejects, is pointed at bg/try.wav. Otherwise FileName
        /// is left as it is.
        /// </summary>
        private void tryUser(KDXFText2SoundParamter paramter, Part part)
        {
            if (!"123".Equals(Properties.Settings.Default.RegisterCode))
            {
                return;
            }
            if (part.FileName == null)
            {
                part.FileName = "bg/try.wav";
                return;
            }
            if (!KDXFT2S_Web.IsRightFile(part.FileName))
            {
                part.FileName = "bg/try.wav";
                return;
            }
        }

        /// <summary>
        /// Returns true and sets part.FileName when a cached row points at an existing file. Any
        /// database or file error yields false, so synthesis goes ahead.
        /// </summary>
        private bool GetFromCache(KDXFText2SoundParamter paramter, Part part)
        {
            try
            {
                string voice_name = paramter.Voice_name;
                // Emotion category and intensity are folded into the cache key. The same voice
                // with a different emotion therefore never shares a cached file, and SaveCacheInfo
                // builds the key the same way.
                if (paramter.emotion != null)
                {
                    voice_name = paramter.Voice_name + "_" + paramter.emotion.category + "_" + paramter.emotion.intensity;
                }
                string[] returnvalue = { "id" };
                string[] fields = { "voice_name", "speed", "volume", "pitch", "rdn", "ptext" };
                string[] operators = { "=", "=", "=", "=", "=","=" };
                // String values are quoted and have embedded single quotes doubled. The numeric
                // settings are compared as their ToString forms.
                string[] values = { "'" + voice_name.Replace("'", "''") + "'", paramter.Speed.ToString(), paramter.Volume.ToString(), paramter.Pitch.ToString(), paramter.Rdn.ToString(), "'" + part.Text.Replace("'", "''") + "'" };

                // The using disposes the reader on both the return and the normal end of the loop.
                using (System.Data.SQLite.SQLiteDataReader reader = elteNia.sqlLite.SqLiteFactory.GetInstance().ReadTable("cache_table", returnvalue, fields, operators, values, null))
                while (reader.Read())
                {
                    bool isOk = false;
                    string path = reader.GetString(reader.GetOrdinal("id"));
                    // Stored paths use backslashes and are converted to the platform separator
                    // before the existence check.
                    if (File.Exists(path.Replace('\\', Path.DirectorySeparatorChar)))
                    {
                        part.FileName = path;
                        isOk = true;
                    }

                    // An existing .wav sibling of the stored path overrides the stored path when
                    // both exist.
                    string path2 = path.Replace(".mp3", ".wav");
                    if (File.Exists(path2.Replace('\\', Path.DirectorySeparatorChar)))
                    {
                        part.FileName = path2;
                        isOk = true;
                    }

                    if (isOk)
                    {
                        return true;
                    }
                    else
                    {
                        // A row whose file is gone is deleted by the same six-field match. This
                        // removes every duplicate row for this key, and the loop goes on to the
                        // next row.
                        elteNia.sqlLite.SqLiteFactory.GetInstance().DeleteValuesAND("cache_table", fields, values, operators);
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Records a synthesized file so a later request with the same voice, settings and text can
        /// reuse it. Insert errors are ignored.
        /// </summary>
        private void SaveCacheInfo(KDXFText2SoundParamter paramter, Part part)
        {
            try
            {
                string voice_name = paramter.Voice_name;
                if (paramter.emotion != null)
                {
                    voice_name = paramter.Voice_name + "_" + paramter.emotion.category + "_" + paramter.emotion.intensity;
                }
                // Values go in the same order as GetFromCache's fields, led by the file path that
                // GetFromCache reads back from the id column. Unlike in the lookup, no quote
                // escaping is applied here.
                string[] values = { part.FileName, voice_name, paramter.Speed.ToString(), paramter.Volume.ToString(), paramter.Pitch.ToString(), paramter.Rdn.ToString(), part.Text };
                elteNia.sqlLite.SqLiteFactory.GetInstance().InsertValues("cache_table", values);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends the whole serialized root request to the log under a category picked from the root
        /// voice prefix. Failures are ignored.
        /// </summary>
        private void SaveLog(KDXFText2SoundParamter paramter)
        {
            try
            {
                string info = JsonConvert.SerializeObject(paramter);
                // Per-part voices are not considered; only the root voice picks the category.
                if (paramter.Voice_name.StartsWith("baidu_"))
                {
                    AlibabaLog.PutData(AlibabaLog.Baidu, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("pyg_"))
                {
                    AlibabaLog.PutData(AlibabaLog.Pyg, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("x_"))
                {
                    AlibabaLog.PutData(AlibabaLog.X, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("x2_"))
                {
                    AlibabaLog.PutData(AlibabaLog.X, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("speech_"))
                {
                    AlibabaLog.PutData(AlibabaLog.Speech, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("ali_"))
                {
                    AlibabaLog.PutData(AlibabaLog.Ali, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("T_"))
                {
                    AlibabaLog.PutData(AlibabaLog.T, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("base_"))
                {
                    AlibabaLog.PutData(AlibabaLog.Base, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("my_"))
                {
                    AlibabaLog.PutData(AlibabaLog.My, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("aws_"))
                {
                    AlibabaLog.PutData(AlibabaLog.AWS, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("sogou_"))
                {
                    AlibabaLog.PutData(AlibabaLog.Sogou, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("HW_"))
                {
                    AlibabaLog.PutData(AlibabaLog.HW, info, "s2t");
                }
                else if (paramter.Voice_name.StartsWith("jd_"))
                {
                    AlibabaLog.PutData(AlibabaLog.JD, info, "s2t");
                }
                else
                {
                    // Every prefix without its own branch, including mc_, huoshan_, aloud_,
                    // WebTTSWS_ and ifly_offline_, is logged under the IFly category.
                    AlibabaLog.PutData(AlibabaLog.IFly, info, "s2t");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 自己服务器的语音合成
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="part"></param>
        /// <param name="n"></param>
        private void Speech_T2S_MyServer(KDXFText2SoundParamter paramter, Part part, int n)
        {
            // When keys were fetched for this voice, synthesis goes through Speech_T2S_Local, and
            // the URL-encoded text below is never built.
            if (paramter.ServerKeyAndSecret != null)
            {
                Speech_T2S_Local(paramter, part, n);
                return;
            }
            // The speed is inverted: Speed 0 gives 1.5, 50 gives 1.0 and 100 gives 0.5.
            float speed = 1.5f - (float)Convert.ToDouble(paramter.Speed) / 100f;
            int volume = paramter.Volume;
            string ssml_text = part.Text.Trim().Trim();
            // Percent-encodes the UTF-8 text, then turns + into %20, * into %2A and %7E back into
            // ~, so spaces and those two characters come out as RFC 3986 percent-encoding expects.
            ssml_text = HttpUtility.UrlEncode(ssml_text, Encoding.UTF8).Replace("+", "%20").Replace("*", "%2A").Replace("%7E", "~");
            string sname = paramter.Voice_name.Replace("speech_", "");
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            SpeechT2SMyServer.T2S(speed, volume, ssml_text, sname, path);
            part.FileName = path;
        }

        /// <summary>
        /// Same request as Speech_T2S_MyServer, but it sends the trimmed text without URL encoding
        /// and never checks for keys.
        /// </summary>
        private void Speech_T2S_MyServer2(KDXFText2SoundParamter paramter, Part part, int n)
        {
            float speed = 1.5f - (float)Convert.ToDouble(paramter.Speed) / 100f;
            int volume = paramter.Volume;
            string ssml_text = part.Text.Trim();
            string sname = paramter.Voice_name.Replace("speech_", "");
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            SpeechT2SMyServer.T2S(speed, volume, ssml_text, sname, path);
            part.FileName = path;
        }

        /// <summary>
        /// 自己服务器的语音合成(这是自助版本)
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="part"></param>
        /// <param name="n"></param>
        private void Speech_T2S_Local(KDXFText2SoundParamter paramter, Part part, int n)
        {
            float speed = (float)Convert.ToDouble(paramter.Speed) / 100f;
            int volume = paramter.Volume;
            // Both prefixes are stripped because this method is reached from the speech2_ branch
            // and from Speech_T2S_MyServer.
            string sname = paramter.Voice_name.Replace("speech2_", "").Replace("speech_", ""); ;
            // The two remaining synthesis factors are fixed at 1.0. The volume is passed through
            // as given.
            float k = 1.0f;
            float f = 1.0f;
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            SpeechTextTooVoice tool = new SpeechTextTooVoice(paramter.ServerKeyAndSecret);
            tool.Synthesis(part.Text, path, sname, volume, k, f);
            part.FileName = path;
        }

        /// <summary>
        /// 讯飞的超自然语音合成
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="part"></param>
        /// <param name="n"></param>
        private void KDXF_WebTTSWS(KDXFText2SoundParamter paramter, Part part, int n)
        {
            // This backend writes WAV, unlike the MP3 output of KDXF_T2S_Web.
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".wav";
            KDXFT2S_Web.WebTTSWS(paramter, part, path);
            part.FileName = path;
        }

        /// <summary>
        /// 讯飞的在线语音合成
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="part"></param>
        /// <param name="n"></param>
        private void KDXF_T2S_Web(KDXFText2SoundParamter paramter, Part part, int n)
        {
            // Shared by the x_, x2_, my_ and base_ voices. The path is generated here, and
            // KDXFT2S_Web.T2S writes the audio to it.
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            KDXFT2S_Web.T2S(paramter, part, path);
            part.FileName = path;
        }

        /// <summary>
        /// Same call and output format as KDXF_T2S_Web, reached from aloud_ voices.
        /// </summary>
        private void Aloud_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            KDXFT2S_Web.T2S(paramter, part, path);
            part.FileName = path;
        }

        /// <summary>
        /// Runs the native engine, which writes to a fixed tts_sample.wav in the working directory.
        /// The result is then copied to a unique path so the next part cannot overwrite it.
        /// </summary>
        private void KDXF_T2S(string paramterStr, Part part, int n, string loginParams)
        {
            int ret;
            // An 8-byte pointer means a 64-bit process, which loads the x64 DLL. Otherwise the x86
            // DLL is used.
            if (IntPtr.Size == 8)
            {
                ret = text_to_speech_me_x64(paramterStr, part.Text, loginParams);
            }
            else
            {
                ret = text_to_speech_me_x86(paramterStr, part.Text, loginParams);
            }
            // A non-zero code is a failed synthesis: tts_sample.wav then still holds an earlier
            // part's audio, so it is not copied as this part's.
            if (ret != 0)
            {
                throw new Exception("text_to_speech_me: " + ret);
            }

            // The fixed file is copied with overwrite, and the temp directory is created first if
            // it does not exist.
            string temp = "tts_sample.wav";
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".wav";
            if (!Directory.Exists("temp"))
            {
                Directory.CreateDirectory("temp");
            }
            File.Copy(temp, path, true);
            part.FileName = path;
        }

        /// <summary>
        /// Maps the 0–100 settings to the backend's scale by integer division; for example Speed 55
        /// gives spd 5. On any exception it waits five seconds and tries once more through
        /// Baidu_T2SRepeat.
        /// </summary>
        private void Baidu_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            try
            {
                int spd = paramter.Speed / 10;
                int vol = paramter.Volume / 10;
                int pit = paramter.Pitch / 10;
                // The voice number follows the prefix, e.g. "baidu_4" → per 4. A non-numeric
                // suffix throws, and the retry throws the same way, so the part ends as failed in
                // doT2S.
                int per = int.Parse(paramter.Voice_name.Replace("baidu_", ""));
                var option = new Dictionary<string, object>()
                    {
                        {"spd", spd},
                        {"vol", vol},
                        {"pit", pit},
                        {"per", per}
                    };
                // Old Windows releases are switched to TLS for the process before the request.
                if (Environment.OSVersion.Version.Major < 6)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                }
                ServerKeyAndSecret skas = null;
                if (paramter.ServerKeyAndSecret != null)
                {
                    skas = paramter.ServerKeyAndSecret;
                }
                // The part's own keys win over the root's when both are set.
                if (part.param != null && part.param.ServerKeyAndSecret != null)
                {
                    skas = part.param.ServerKeyAndSecret;
                }
                string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
                if (skas != null)
                {
                    // Keys without a token build a new shared _ttsClient. Keys with a token use
                    // BaiduTTSTool, which writes the file and returns at once.
                    if (string.IsNullOrWhiteSpace(skas.token))
                    {
                        _ttsClient = new Tts(skas.appId, skas.secretKey);
                    }
                    else
                    {
                        BaiduTTSTool baiduTTSTool = new BaiduTTSTool(skas);
                        baiduTTSTool.Synthesis(part.Text, option, path);
                        part.FileName = path;
                        return;
                    }
                }
                // With no keys at all, this uses whatever _ttsClient an earlier call left behind.
                // If there is none, the call throws, and the retry throws again.
                TtsResponse result = _ttsClient.Synthesis(part.Text, option);
                if (Environment.OSVersion.Version.Major < 6)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                }
                // On a non-zero ErrorCode nothing is written and part.FileName keeps its previous
                // value.
                if (result.ErrorCode == 0)
                {
                    File.WriteAllBytes(path, result.Data);
                    part.FileName = path;
                }
            }
            catch (Exception e)
            {
                // The retry runs only after an exception. It always goes through _ttsClient, even
                // when the failed attempt used the token path.
                Thread.Sleep(5 * 1000);
                Baidu_T2SRepeat(paramter, part, n);
            }
        }

        /// <summary>
        /// A single retry with the same option mapping. Its exceptions are not caught here and
        /// reach doT2S.
        /// </summary>
        private void Baidu_T2SRepeat(KDXFText2SoundParamter paramter, Part part, int n)
        {
            int spd = paramter.Speed / 10;
            int vol = paramter.Volume / 10;
            int pit = paramter.Pitch / 10;
            int per = int.Parse(paramter.Voice_name.Replace("baidu_", ""));
            var option = new Dictionary<string, object>()
                    {
                        {"spd", spd},
                        {"vol", vol},
                        {"pit", pit},
                        {"per", per}
                    };
            if (Environment.OSVersion.Version.Major < 6)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }
            TtsResponse result = _ttsClient.Synthesis(part.Text, option);
            if (Environment.OSVersion.Version.Major < 6)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            if (result.ErrorCode == 0)
            {
                File.WriteAllBytes(path, result.Data);
                part.FileName = path;
            }
        }

        private void Tencent_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            //语速 ok
            float spd = paramter.Speed / 25f - 2f;
            // Speed maps linearly to −2…2 and is rounded to one decimal: 0 → −2, 50 → 0, 60 → 0.4,
            // 100 → 2.
            spd = (float)Math.Round(spd, 1);
            //音量 这个参数不由于 设置为10
            int vol = paramter.Volume / 10;
            //音高 没有这个设置参数
            int pit = paramter.Pitch / 10;
            // The voice type is the number after "T_". A non-numeric suffix throws before any
            // request is made.
            int per = int.Parse(paramter.Voice_name.Replace("T_", ""));
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".wav";

            // The request always sends Volume 10, a 16000 Hz sample rate and WAV output. The
            // SortedDictionary keeps the keys in ordinal order.
            TextToVoiceResponse response = TextToVoice.TTSNew(new SortedDictionary<string, object>(StringComparer.Ordinal)
            {
                { "Version","2019-08-23"},
                { "Action","TextToVoice"},
                { "Region","ap-shanghai"},
                { "Text",part.Text},
                { "SessionId",System.Guid.NewGuid().ToString("N")},
                { "ModelType",1},
                { "ProjectId",10182598},
                { "Volume",10},
                { "Speed",spd},
                { "VoiceType",per},
                { "PrimaryLanguage",1},
                { "SampleRate",16000},
                { "Codec","wav"}
            }, paramter.ServerKeyAndSecret);
            bool isSpecial = false;
            // Base64 input must be a multiple of 4 characters long. For example, a length of 10 is
            // padded with two '=' to reach 12.
            if (response.Audio.Length % 4 > 0)
            {
                //长度不满足4的倍数,补全
                response.Audio = response.Audio.PadRight(response.Audio.Length + (4 - (response.Audio.Length % 4)), '=');
            }
            // Voice types above 999 get their WAV size field rewritten below.
            if (per > 999)
            {
                isSpecial = true;
            }
            //把bsse64转成音频文件
            byte[] ret = Convert.FromBase64String(response.Audio);
            // Header built for 16000 Hz mono 16-bit audio with a chunk size of ret.Length − 8.
            byte[] header = WaveHeaderUtil.getWaveFileHeader(16000, 1, 16, 32000, ret.Length - 8);
            FileStream fs = new FileStream(path, FileMode.Create);
            if (isSpecial)
            {
                //如果是称称的情感语音,文件头的长度就不能后面的一样,这个bug在做外国语言的时候发现
                for (int i = 4; i < 8; i++)
                {
                    // Bytes 4–7 of a RIFF/WAV file hold the chunk size. Copying them from the
                    // generated header sets it to the actual data length minus 8.
                    ret[i] = header[i];
                }
            }
            fs.Write(ret, 0, ret.Length);
            fs.Flush();
            fs.Close();
            part.FileName = path;
        }

        private void Ali_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            int volume = paramter.Volume;
            //语速 -500~500
            int speech_rate = (paramter.Speed / 10 - 5) * 100;
            // Pitch uses the same mapping as speech_rate: (x/10 − 5) × 100 with integer division,
            // so 0 → −500, 50 → 0, 57 → 0 and 100 → 500.
            int pitch_rate = (paramter.Pitch / 10 - 5) * 100;
            string sname = paramter.Voice_name.Replace("ali_", "");

            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            string text = part.Text;



            float intensity = 1.0f;
            if (paramter.emotion != null)
            {
                //新增接口customized_operation 每句参数不一样时，会导致参数失效而导致合成失败，因此需要
                int index = sname.IndexOf("_emo_");
                // A voice containing "_emo_" after its first character is cut so that only "_emo"
                // remains at the end. For example "abc_emo_x" becomes "abc_emo".
                if (index > 0)
                {
                    sname = sname.Substring(0, index + 4);
                }
                // Intensity is scaled by 1/50, so "100" gives 2 and "50" gives 1. The text is then
                // wrapped in speak and emotion tags that name the trimmed voice.
                intensity = float.Parse(paramter.emotion.intensity) / 50f;
                text = "<speak voice=\"" + sname + "\"><emotion category=\"" + paramter.emotion.category + "\" intensity=\"" + intensity + "\">" + text + "</emotion></speak>";
            }
            SpeechSynthesizerRESTFull speechSynthesizerRESTFull = new SpeechSynthesizerRESTFull(paramter.ServerKeyAndSecret);
            speechSynthesizerRESTFull.Synthesis(text, path, sname, volume, speech_rate, pitch_rate);
            part.FileName = path;
        }

        /// <summary>
        /// The part's own keys win over the root's. Without any keys the Polly client stays null,
        /// the call below throws, and doT2S marks the part as failed.
        /// </summary>
        private void Aws_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            ServerKeyAndSecret skas = null;
            if (paramter.ServerKeyAndSecret != null)
            {
                skas = paramter.ServerKeyAndSecret;
            }
            if (part.param != null && part.param.ServerKeyAndSecret != null)
            {
                skas = part.param.ServerKeyAndSecret;
            }
            AmazonPollyClient amazonPollyClient = null;
            if (skas != null)
            {
                amazonPollyClient = new AmazonPollyClient(skas.appId, skas.secretKey, Amazon.RegionEndpoint.CNNorthWest1);
            }
            string sname = paramter.Voice_name.Replace("aws_", "");
            SynthesizeSpeechRequest synthesizeSpeechRequest = new SynthesizeSpeechRequest()
            {
                LexiconNames = new List<string>(),
                OutputFormat = OutputFormat.FindValue("mp3"),
                SampleRate = "16000",
                Text = part.Text,
                TextType = TextType.FindValue("text"),
                VoiceId = VoiceId.FindValue(sname)
            };
            // The voice id is the name after "aws_". The stream is copied to a new MP3 file under
            // temp.
            Stream audioStream = amazonPollyClient.SynthesizeSpeech(synthesizeSpeechRequest).AudioStream;
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            FileStream fs = new FileStream(path, FileMode.Create);
            audioStream.CopyTo(fs);
            fs.Flush();
            fs.Close();
            part.FileName = path;
        }

        /// <summary>
        /// Builds a JSON-style request object for the sogou_ backend, using the part's keys when
        /// present and the root's otherwise.
        /// </summary>
        private void Sogou_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            ServerKeyAndSecret skas = null;
            if (paramter.ServerKeyAndSecret != null)
            {
                skas = paramter.ServerKeyAndSecret;
            }
            if (part.param != null && part.param.ServerKeyAndSecret != null)
            {
                skas = part.param.ServerKeyAndSecret;
            }
            // Speed maps 0–100 to 0.7–1.3, with 50 giving 1.0. The computed volume is not sent;
            // audio.volume is fixed at 1.3.
            double speed = paramter.Speed * 3.0 / 500 + 0.7;
            double volume = paramter.Volume * 3.0 / 500;
            // Pitch maps 0–100 to 0.8–1.2, with 50 giving 1.0.
            double pitch = paramter.Pitch / 250.0 + 0.8;
            string sname = paramter.Voice_name.Replace("sogou_", "");

            RequestBody requestBody = new RequestBody();
            RequestBodyConfig config = new RequestBodyConfig();
            RequestBodyConfigAudio audio = new RequestBodyConfigAudio();
            audio.audio_encoding = "MP3";
            audio.pitch = pitch;
            audio.speaking_rate = speed;
            audio.volume = 1.3;

            config.audio_config = audio;
            RequestBodyConfigVoice voice = new RequestBodyConfigVoice();
            string languageCode = "zh-cmn-Hans-CN";
            // Only these two speaker names are sent as en-US. Every other speaker uses the
            // Mandarin language code.
            if ("lily-pro".Equals(sname) || "jack-pro".Equals(sname))
            {
                languageCode = "en-US";
            }
            voice.language_code = languageCode;
            voice.speaker = sname;
            config.voice_config = voice;
            RequestBodyInput input = new RequestBodyInput();

            input.text = part.Text.Trim();
            requestBody.input = input;
            requestBody.config = config;

            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            SougouTextTooVoice speechSougou = new SougouTextTooVoice(skas);
            speechSougou.Synthesis(requestBody, path);
            part.FileName = path;
        }


        /// <summary>
        /// 华为语言合成
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="part"></param>
        /// <param name="n"></param>
        private void HW_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".wav";

            Config config = new Config();
            config.sample_rate = "16000";
            config.audio_format = "wav";
            // Speed and pitch are centred on 50 and scaled by 10, so 0 → −500, 50 → 0 and 100 →
            // 500. Volume is fixed at 100.
            config.speed = (paramter.Speed - 50) * 10;
            config.pitch = (paramter.Pitch - 50) * 10;
            config.volume = 100;
            config.property = paramter.Voice_name.Replace("HW_", "");
            RequestBodyHW requestBody = new RequestBodyHW();
            requestBody.text = part.Text;
            requestBody.config = config;
            HuaWeiTTS tool = new HuaWeiTTS(paramter.ServerKeyAndSecret);
            tool.Synthesis(requestBody, path);
            part.FileName = path;
        }

        /// <summary>
        /// 京东语言合成
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="part"></param>
        /// <param name="n"></param>
        private void Jd_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            PropertyModel model = new PropertyModel();

            model.platform = "Windows";
            model.version = "1.0.0";


            string sname = paramter.Voice_name.Replace("jd_", "");
            int i_sname = 0;
            // A non-numeric voice suffix leaves the voice id at 0 without throwing.
            int.TryParse(sname, out i_sname);
            float volume = paramter.Volume / 10f;
            float speed = paramter.Speed / 50f;

            ParametersModel model2 = new ParametersModel();
            model2.tt = 0;
            model2.aue = 0;
            model2.tim = i_sname;
            // Both values are sent as strings with at most one decimal place. For example Volume
            // 55 gives "5.5", and Speed 75 gives "1.5".
            model2.vol = volume.ToString("0.#");
            model2.sp = speed.ToString("0.#");
            model2.sr = 16000;
            model.parameters = model2;

            JdTTS jdTTS = new JdTTS(paramter.ServerKeyAndSecret);
            jdTTS.Synthesis(model, path, part.Text);
            part.FileName = path;
        }


        //https://cognitiveservices.microsoft.com/voices/
        private void MicroSoft_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            // Forces TLS 1.2 for this call and puts back the previous setting at the end of the
            // normal path. The restore does not run when tts throws.
            SecurityProtocolType oldSecurityProtocol = ServicePointManager.SecurityProtocol;
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".wav";

            string sname = paramter.Voice_name.Replace("mc_", "");
            string style = "calm";
            // Speed and pitch factors are the settings divided by 50, so 50 gives 1.0. A non-blank
            // emotion intensity replaces the pitch factor.
            float speed = paramter.Speed / 50f;
            float k = paramter.Pitch / 50f;
            if (paramter.emotion != null && !string.IsNullOrWhiteSpace(paramter.emotion.intensity))
            {
                k = float.Parse(paramter.emotion.intensity) / 50f;
            }

            // A voice name whose last underscore comes after index 3 carries a style suffix. For
            // example "abcd_sad" becomes voice "abcd" with style "sad", while "ab_x" stays whole
            // with style "calm".
            if (sname.LastIndexOf("_") > 3)
            {
                style = sname.Substring(sname.LastIndexOf("_") + 1);
                sname = sname.Substring(0, sname.LastIndexOf("_"));
            }
            // An emotion category always overrides both the default style and a style taken from
            // the name.
            if (paramter.emotion != null)
            {
                style = paramter.emotion.category;
            }
            MicrosoftTextToSpeech.tts(paramter.ServerKeyAndSecret, part.Text, path, sname, style, speed, k);
            part.FileName = path;
            ServicePointManager.SecurityProtocol = oldSecurityProtocol;
        }

        /// <summary>
        /// Builds the huoshan_ request from the part's keys when present, otherwise from the
        /// root's, and writes MP3 output to a new file under temp.
        /// </summary>
        private void ByteDance_T2S(KDXFText2SoundParamter paramter, Part part, int n)
        {
            ServerKeyAndSecret skas = null;
            if (paramter.ServerKeyAndSecret != null)
            {
                skas = paramter.ServerKeyAndSecret;
            }
            if (part.param != null && part.param.ServerKeyAndSecret != null)
            {
                skas = part.param.ServerKeyAndSecret;
            }


            Payload requestBody = new Payload();
            requestBody.text = part.Text;
            requestBody.speaker = paramter.Voice_name.Replace("huoshan_", "");


            AudioConfig config = new AudioConfig();
            config.format = "mp3";
            config.sample_rate = 16000;
            // Speed is centred on 50, so 50 → 0 and 0 → −50.
            config.speech_rate = paramter.Speed - 50; //（-50～100）  0～2
            // Pitch uses integer division by 4, centred on 48–51: 50 → 0 and 0 → −12.
            config.pitch_rate = paramter.Pitch / 4 - 12;//（-12～12） 0.5～2
            requestBody.audio_config = config;

            string path = "temp\\tts_sample" + System.Guid.NewGuid().ToString("N") + ".mp3";
            ByteDanceTextTooVoice speechByteDance = new ByteDanceTextTooVoice(skas);
            speechByteDance.Synthesis(requestBody, path);
            part.FileName = path;
        }
    }
}
