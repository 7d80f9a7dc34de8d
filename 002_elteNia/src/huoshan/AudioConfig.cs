namespace elteNia.huoshan {
    /// <summary>
    /// Property names match the wire fields. ByteDanceTextTooVoice reads only speech_rate and
    /// pitch_rate and fixes format, sample rate and timestamp itself.
    /// </summary>
    public class AudioConfig {

        /// <summary>
        /// 可选参数。音频格式。合法值：pcm（仅大模型TTS支持）、wav、mp3。默认为pcm
        /// </summary>
        public string format { get; set; }

        /// <summary>
        /// 可选参数。音频采样率。合法值：16000
        /// </summary>
        public int sample_rate { get; set; }

        /// <summary>
        /// 可选参数。音频语速。取值范围：[-500,500]（V2）、[-50,50]（V1），取值 0 代表正常语速
        /// </summary>
        public int speech_rate { get; set; }

        /// <summary>
        /// 可选参数。音频声调。取值范围：[-12,12]（V2）、[-500,500]（V1），取值 0 代表正常声调
        /// </summary>
        public int pitch_rate { get; set; }

        /// <summary>
        /// 可选参数。是否启用时间戳。true：合成音频有时间戳 false：合成音频没有时间戳
        /// </summary>
        public bool enable_timestamp { get; set; }
    }
}
