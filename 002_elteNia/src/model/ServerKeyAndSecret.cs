namespace elteNia.model
{
    /// <summary>
    /// Credentials of one engine, as /getDubKeyAndSecret replies or as a user's own voice holds them.
    /// </summary>
    public class ServerKeyAndSecret
    {
        public string voiceName { get; set; }
        public string appId { get; set; }
        public string appKey { get; set; }
        public string secretKey { get; set; }
        public string token { get; set; }
    }
}
