namespace elteNia.jd {
    /// <summary>
    /// The result of a JD reply: the audio in Base64.
    /// </summary>
    class BodyResult {
        public string audio { get; set; }
    }
}
