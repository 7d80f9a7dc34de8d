// Stands in for the AWS SDK for Polly (Amazon, Amazon.Runtime, Amazon.Polly, Amazon.Polly.Model):
// SynthesizeSpeech POSTs the request JSON to <endpoint>/v1/speech signed with AWS Signature V4
// (endpoint = env AWS_ENDPOINT_URL, else https://polly.<region>.amazonaws.com.cn); a non-2xx reply throws.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Amazon.Polly.Model;
using Amazon.Runtime;
using Newtonsoft.Json;
using OutsideLibs;

namespace Amazon
{
    /// <summary>
    /// Only the cn-northwest-1 region exists in this stub, unlike the AWS SDK, whose RegionEndpoint
    /// offers many regions and lookup by system name.
    /// </summary>
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint CNNorthWest1 = new RegionEndpoint("cn-northwest-1");

        private RegionEndpoint(string systemName) { SystemName = systemName; }

        public string SystemName { get; private set; }
    }
}

namespace Amazon.Runtime
{
    public class ConstantClass
    {
        protected ConstantClass(string value) { Value = value; }

        public string Value { get; private set; }

        public override string ToString() { return Value; }
    }
}

namespace Amazon.Polly
{
    public class OutputFormat : ConstantClass
    {
        public OutputFormat(string value) : base(value) { }
        public static OutputFormat FindValue(string value) { return new OutputFormat(value); }
    }

    public class TextType : ConstantClass
    {
        public TextType(string value) : base(value) { }
        public static TextType FindValue(string value) { return new TextType(value); }
    }

    public class VoiceId : ConstantClass
    {
        public VoiceId(string value) : base(value) { }
        public static VoiceId FindValue(string value) { return new VoiceId(value); }
    }

    public class AmazonPollyClient
    {
        private readonly string accessKeyId;
        private readonly string secretAccessKey;
        private readonly RegionEndpoint region;

        public AmazonPollyClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
            accessKeyId = awsAccessKeyId;
            secretAccessKey = awsSecretAccessKey;
            this.region = region;
        }

        public SynthesizeSpeechResponse SynthesizeSpeech(SynthesizeSpeechRequest req)
        {
            string endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            if (string.IsNullOrEmpty(endpoint))
            {
                endpoint = "https://polly." + region.SystemName + ".amazonaws.com.cn";
            }
            Uri uri = new Uri(endpoint.TrimEnd('/') + "/v1/speech");
            string body = JsonConvert.SerializeObject(new
            {
                LexiconNames = req.LexiconNames ?? new List<string>(),
                OutputFormat = req.OutputFormat.Value,
                SampleRate = req.SampleRate,
                Text = req.Text,
                TextType = req.TextType.Value,
                VoiceId = req.VoiceId.Value
            });
            DateTime now = DateTime.UtcNow;
            string amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            string dateStamp = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            string contentType = "application/json";
            string signedHeaders = "content-type;host;x-amz-date";
            string canonicalRequest = "POST\n/v1/speech\n\ncontent-type:" + contentType + "\nhost:" + uri.Authority + "\nx-amz-date:" + amzDate
                + "\n\n" + signedHeaders + "\n" + Shared.Sha256Hex(body);
            string scope = dateStamp + "/" + region.SystemName + "/polly/aws4_request";
            string stringToSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Shared.Sha256Hex(canonicalRequest);
            byte[] key = Shared.HmacSha256(Encoding.UTF8.GetBytes("AWS4" + secretAccessKey), dateStamp);
            key = Shared.HmacSha256(key, region.SystemName);
            key = Shared.HmacSha256(key, "polly");
            key = Shared.HmacSha256(key, "aws4_request");
            string signature = Shared.Hex(Shared.HmacSha256(key, stringToSign));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = contentType;
            request.Headers.Add("X-Amz-Date", amzDate);
            request.Headers.Add("Authorization", "AWS4-HMAC-SHA256 Credential=" + accessKeyId + "/" + scope
                + ", SignedHeaders=" + signedHeaders + ", Signature=" + signature);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            request.ContentLength = bytes.Length;
            using (Stream s = request.GetRequestStream())
            {
                s.Write(bytes, 0, bytes.Length);
            }
            MemoryStream audio = new MemoryStream();
            // A non-2xx reply throws a WebException from GetResponse here, whereas the AWS SDK
            // throws an AmazonPollyException carrying the service's error code.
            using (WebResponse response = request.GetResponse())
            {
                response.GetResponseStream().CopyTo(audio);
            }
            audio.Position = 0;
            return new SynthesizeSpeechResponse { AudioStream = audio };
        }
    }
}

namespace Amazon.Polly.Model
{
    public class SynthesizeSpeechRequest
    {
        public List<string> LexiconNames { get; set; }
        public Amazon.Polly.OutputFormat OutputFormat { get; set; }
        public string SampleRate { get; set; }
        public string Text { get; set; }
        public Amazon.Polly.TextType TextType { get; set; }
        public Amazon.Polly.VoiceId VoiceId { get; set; }
    }

    /// <summary>
    /// Only AudioStream is carried in this stub; the SDK's response also reports the content type
    /// and the number of request characters.
    /// </summary>
    public class SynthesizeSpeechResponse
    {
        public Stream AudioStream { get; set; }
    }
}
