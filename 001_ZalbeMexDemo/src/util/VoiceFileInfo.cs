/*
 * Mutable record for one voice file and its transcription job. It holds the file's length, name,
 * path, status, task id, credentials, transcription mode, temporary copy and output line data. It
 * has no logic: every member is a plain get/set property.
 */
using System;

namespace ZalbeMex.Demo.util
{
    public class VoiceFileInfo
    {
        /// <summary>
        /// Backing fields for the first five properties; the remaining properties are
        /// auto-implemented.
        /// </summary>
        private TimeSpan len;
        private string name;
        private string path;
        private string status;
        private string taskid;

        public TimeSpan Len { get => len; set => len = value; }
        public string Name { get => name; set => name = value; }
        public string Path { get => path; set => path = value; }
        public string Status { get => status; set => status = value; }
        public string Taskid { get => taskid; set => taskid = value; }
        public string type { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public string operateTime { get; set; }

        /// <summary>
        /// 语音转写接口需要
        /// </summary>
        public string appid { get; set; }
        /// <summary>
        ///语音转写接口需要
        /// </summary>
        public string secret_key { get; set; }

        /// <summary>
        /// 语音转写方式
        /// " local;大文件拆分（/lfasr/）;小文件短语音同步接口（/cloud-short-speech/）
        /// </summary>
        public string LfasrType { get; set; }

        /// <summary>
        /// Stored apart from Path and Len; nothing in this class keeps them in sync.
        /// </summary>
        public string tempPath { get; set; }

        public TimeSpan tempLen { get; set; }

        /// <summary>
        /// 填充不同转写格式
        /// </summary>
        public string lineData { get; set; }
        /// <summary>
        /// OSS ID
        /// </summary>
        public string ossid{get;set;}
    }
}
