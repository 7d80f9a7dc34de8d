/*
 * Nested classes that JsonConvert turns into the synthesize request body. The lower-case property
 * names are the JSON field names as sent, so renaming a property changes the wire format.
 */
namespace elteNia.sougou.Model
{
    /// <summary>
    /// Body of the Sogou synthesize request (wire names).
    /// </summary>
    public class RequestBody
    {
        public RequestBodyInput input { get; set; }
        /// <summary>
        /// A part left null is written as JSON null by Newtonsoft's default settings, not left out.
        /// </summary>
        public RequestBodyConfig config { get; set; }
    }

    public class RequestBodyConfig
    {
        public RequestBodyConfigAudio audio_config { get; set; }
        public RequestBodyConfigVoice voice_config { get; set; }
    }

    public class RequestBodyConfigAudio
    {
        public string audio_encoding { get; set; }
        public double pitch { get; set; }
        public double speaking_rate { get; set; }
        public double volume { get; set; }
    }

    public class RequestBodyConfigVoice
    {
        public string language_code { get; set; }
        public string speaker { get; set; }
    }

    public class RequestBodyInput
    {
        public string text { get; set; }
    }
}
