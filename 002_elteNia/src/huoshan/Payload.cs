namespace elteNia.huoshan {
    /// <summary>
    /// Field names match the wire payload. ByteDanceTextTooVoice serialises its own copy of these fields and always
    /// sends ssml as null.
    /// </summary>
    class Payload {

        /// <summary>
        /// 源文本。
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 用于控制合成音频的停顿。空即可
        /// </summary>
        public string ssml { get; set; }
        /// <summary>
        /// 发音人。目前支持的发音人详见TTS音色列表。
        /// </summary>
        public string speaker { get; set; }

        /// <summary>
        /// 音频配置。
        /// </summary>
        public AudioConfig audio_config { get; set; }
    }
}
