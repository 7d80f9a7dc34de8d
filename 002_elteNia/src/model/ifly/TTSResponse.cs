namespace elteNia.model.ifly
{
    /// <summary>
    /// Reply of /xfDub/tts_download: message "OK" and body.tts_status "2" when the audio is ready.
    /// </summary>
    public class TTSResponse
    {
        public string message { get; set; }
        public TTSResponseBody body { get; set; }
    }

    public class TTSResponseBody
    {
        public string tts_status { get; set; }
        public string url { get; set; }
    }
}
