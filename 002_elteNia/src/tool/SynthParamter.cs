namespace dub.tool
{
    /// <summary>
    /// Text and settings of one synthesis, all as strings.
    /// </summary>
    class SynthParamter
    {
        public string content { get; set; }
        public string ts { get; set; }
        public string speed { get; set; }
        public string vid { get; set; }
        public string volume { get; set; }
    }
}
