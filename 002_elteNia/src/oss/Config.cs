using elteNia.Properties;

namespace Aliyun.OSS.Samples
{
    /// <summary>
    /// Keys and names for the OSS uploads and the iFlytek defaults. The keys are empty: KDXFT2S_Web
    /// uses the iFlytek ones only for a request without ServerKeyAndSecret (the server's or the
    /// user's keys), and the OSS client signs with the empty access key.
    /// </summary>
    public static class Config
    {
        public static string Endpoint { get { return Settings.Default.OssEndpoint; } }

        public static string AccessKeyId = "";

        public static string AccessKeySecret = "";

        public static string iFly_tts_APISecret = "";

        public static string iFly_tts_APIKey = "";

        public static string iFly_tts_APPID = "";

        /// <summary>HMAC key of the human-dubbing order signature.</summary>
        public static string dubAppsecretKey = "";

        /// <summary>Bucket that shared mixes are uploaded to.</summary>
        public static string dubBucketName = "dubbucket";
    }
}
