// Stands in for the Aliyun OSS SDK (Aliyun.OSS): OssClient.PutObject sends
// PUT {endpoint}/{bucket}/{key} with Date, Content-Type and the OSS header signature
// "OSS <id>:Base64(HmacSHA1(secret, VERB\nContent-MD5\nContent-Type\nDate\n/bucket/key))".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using OutsideLibs;

namespace Aliyun.OSS
{
    public class ObjectMetadata
    {
        public string ContentType { get; set; }
    }

    public class OssClient
    {
        private readonly string endpoint;
        private readonly string accessKeyId;
        private readonly string accessKeySecret;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            this.endpoint = endpoint.TrimEnd('/');
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
        }

        /// <summary>
        /// Returns nothing here, whereas the SDK's PutObject returns a PutObjectResult; an error
        /// reply surfaces as the WebException thrown by GetResponse rather than the SDK's
        /// OssException.
        /// </summary>
        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            using (FileStream content = File.OpenRead(fileToUpload))
            {
                PutObject(bucketName, key, content, null);
            }
        }

        public void PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            string contentType = metadata != null && metadata.ContentType != null ? metadata.ContentType : "application/octet-stream";
            DateTime now = DateTime.UtcNow;
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            string date = now.ToString("r", CultureInfo.InvariantCulture);
            string stringToSign = "PUT\n\n" + contentType + "\n" + date + "\n/" + bucketName + "/" + key;
            string signature = Convert.ToBase64String(Shared.Hmac(new HMACSHA1(), Encoding.UTF8.GetBytes(accessKeySecret), stringToSign));

            string path = string.Join("/", key.Split('/').Select(Uri.EscapeDataString));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(endpoint + "/" + bucketName + "/" + path);
            request.Method = "PUT";
            request.ContentType = contentType;
            request.Date = now;
            request.Headers.Add("Authorization", "OSS " + accessKeyId + ":" + signature);
            request.ContentLength = content.Length - content.Position;
            using (Stream s = request.GetRequestStream())
            {
                content.CopyTo(s);
            }
            request.GetResponse().Close();
        }
    }
}
