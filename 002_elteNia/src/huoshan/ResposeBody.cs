namespace elteNia.huoshan {
    /// <summary>
    /// Only data and status_code are read. Status 20000000 means data holds the Base64 audio.
    /// </summary>
    class ResposeBody {
        /// <summary>
        /// 任务ID。
        /// </summary>
        public string task_id { get; set; }

        /// <summary>
        /// 音频数据，使用时应全部放在 buffer 中。
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// 时间戳返回，暂无业务使用。
        /// </summary>
        public string payload { get; set; }

        /// <summary>
        /// 状态码，20000000 表示成功。
        /// </summary>
        public int status_code { get; set; }

        /// <summary>
        /// 状态信息，Success 表示成功。
        /// </summary>
        public string status_text { get; set; }
    }
}
