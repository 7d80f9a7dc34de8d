namespace elteNia.model
{
    /// <summary>
    /// One subtitle cue; times are "hh:mm:ss,fff".
    /// </summary>
    public class Srt
    {
        public int Index { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Content { get; set; }
    }
}
