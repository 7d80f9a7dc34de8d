namespace sing_broadcast.Model
{
    /// <summary>
    /// A row of the online music search.
    /// </summary>
    public class MusicInfoModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
