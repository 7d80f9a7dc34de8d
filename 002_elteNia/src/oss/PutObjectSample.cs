using System;
using System.IO;

namespace Aliyun.OSS.Samples
{
    /// <summary>
    /// Uploads to OSS with the client from Config. A failed upload is written to the console and
    /// leaves no key (null), as the callers expect.
    /// </summary>
    public static class PutObjectSample
    {
        private static OssClient NewClient()
        {
            return new OssClient(Config.Endpoint, Config.AccessKeyId, Config.AccessKeySecret);
        }

        public static void PutObjectFromFile(string bucketName, string key, string fileToUpload)
        {
            try
            {
                NewClient().PutObject(bucketName, key, fileToUpload);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Put object failed, {0}", ex.Message);
            }
        }

        /// <summary>
        /// Stores the file under a new key (a GUID plus the file's extension) with an audio
        /// Content-Type and returns that key.
        /// </summary>
        public static string PutObjectWithHeader(string bucketName, string fileToUpload)
        {
            string key = Guid.NewGuid().ToString("N") + Path.GetExtension(fileToUpload);
            try
            {
                using (FileStream content = File.OpenRead(fileToUpload))
                {
                    NewClient().PutObject(bucketName, key, content, new ObjectMetadata { ContentType = "audio/mpeg" });
                }
                return key;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Put object failed, {0}", ex.Message);
                return null;
            }
        }
    }
}
