using System;
using System.Diagnostics;
using System.IO;
using elteNia.Properties;
using Xunit;

// The tests share the working folder, the settings and the store, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace elteNia.Tests
{
    /// <summary>
    /// Starts the stand-in server on a free loopback port, points every address setting at it,
    /// and makes the test folder the program's working folder (db, bg, temp, bin/ffmpeg.exe).
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public DubServer.Server Server { get; private set; }

        public ServerFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Environment.CurrentDirectory = dir;
            foreach (string d in new[] { "temp", "other", "txt", "bin", "audition", "db" }) Directory.CreateDirectory(Path.Combine(dir, d));
            string ffmpeg = Path.Combine(dir, "bin", "ffmpeg.exe");
            if (!File.Exists(ffmpeg)) Process.Start("ln", "-s /usr/bin/ffmpeg \"" + ffmpeg + "\"").WaitForExit();
            // As MainWindow.InitDb: the live database starts as a copy of the shipped template.
            File.Copy(Path.Combine(dir, "db", "base.db"), Path.Combine(dir, "db", "mydb.db"), true);
            Server = new DubServer.Server(0);
            Server.Start();
            Settings s = Settings.Default;
            foreach (string name in new[] { "SiteUrl", "FilesUrl", "DubServiceUrl", "DubMediaUrl", "AuditionFilesUrl", "AudioSamplesUrl", "MediaUrl", "VendorUrl", "GatewayUrl", "VendorSiteUrl", "OssEndpoint", "HuaweiTtsUrl", "ByteDanceTtsUrl", "JdTtsUrl", "TencentTtsHost", "BaiduTtsUrl", "SogouTtsUrl", "AliTtsUrl", "AliTokenUrl", "SpeechTtsUrl", "MicrosoftTtsUrl" })
            {
                s[name] = Server.BaseUrl;
            }
            s.IFlyTtsUrl = Server.WsUrl;
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", Server.BaseUrl);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
