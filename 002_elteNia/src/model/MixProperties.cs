namespace elteNia.model
{
    /// <summary>
    /// One mixer input: the voice track, or the background with its intro volume (Volume) and its
    /// volume under speech (Volume2).
    /// </summary>
    public class MixProperties
    {
        public string FileName { get; set; }
        public int Volume { get; set; }
        public int Volume2 { get; set; }
    }
}
