namespace elteNia.huoshan {
    /// <summary>
    /// Outer request shape; its single payload field carries the synthesis fields.
    /// </summary>
    class RequestBodyByteDance {

        /// <summary>
        /// 业务字段，接口字段与 TTS 语音合成 HTTP 协议一致，详见接口格式。
        /// </summary>
        public Payload payload { get; set; }
    }
}
