/*
 * Sends log entries to the server through ApiUtil.post as topic, content and source form fields.
 * The call runs synchronously on the calling thread, and the reply is ignored.
 */
using System.Collections.Generic;
using elteNia.api;

namespace elteNia.log
{
    /// <summary>
    /// Usage log: each entry goes to the server's /log/put under a topic. Logging never throws.
    /// </summary>
    static class AlibabaLog
    {
        /// <summary>
        /// Topic values for PutData.
        /// </summary>
        public const string Login = "login";
        public const string Baidu = "baidu";
        public const string Pyg = "pyg";
        public const string X = "x";
        public const string Speech = "speech";
        public const string Ali = "ali";
        public const string T = "t";
        public const string Base = "base";
        public const string My = "my";
        public const string AWS = "aws";
        public const string Sogou = "sogou";
        public const string HW = "hw";
        public const string JD = "jd";
        public const string IFly = "ifly";

        public static void PutData(string topic, string content, string source)
        {
            // Any exception is swallowed, including a WebException from an unreachable server. A
            // failed entry is simply lost and the caller carries on.
            try
            {
                Dictionary<string, string> form = new Dictionary<string, string>();
                form.Add("topic", topic);
                form.Add("content", content);
                form.Add("source", source);
                ApiUtil.post("/log/put", form);
            }
            catch
            {
            }
        }
    }
}
