namespace elteNia.model
{
    /// <summary>
    /// A row of the works table, the /dubTask/getTaskDub reply (Status, Result) and a document row
    /// of the batch page.
    /// </summary>
    public class Works
    {
        public string FileName { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string Create_time { get; set; }
        public string Status { get; set; }
        public string OssKey { get; set; }
        public string Voice_name { get; set; }
        public int Speed { get; set; }
        public int Volume { get; set; }
        public int Pitch { get; set; }
        public string Bg_music { get; set; }
        public string Ptext { get; set; }
        public string Detail { get; set; }
        public string Result { get; set; }
        public int BgVolume1 { get; set; }
        public int BgVolume2 { get; set; }
    }
}
