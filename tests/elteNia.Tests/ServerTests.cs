using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using elteNia.business;
using elteNia.model;
using elteNia.Properties;
using elteNia.util;
using NAudio.Wave;
using Xunit;

namespace elteNia.Tests
{
    [Collection("server")]
    public class ServerTests
    {
        public ServerTests(ServerFixture fixture)
        {
        }

        /// <summary>
        /// RegisterWindow.Register and the check MainWindow, DubPage and the pages make: the code
        /// reaches the site and the reply is a refusal ("fail"), not the empty no-reply.
        /// </summary>
        [Fact]
        public void LicenceChecksRefuse()
        {
            Settings.Default.RegisterCode = "TEST-0000-0000";
            try
            {
                Assert.Contains("fail", OperateHttpWeb.Register());
                Assert.Contains("fail", OperateHttpWeb.Verification());
            }
            finally
            {
                Settings.Default.RegisterCode = "";
            }
        }

        /// <summary>
        /// As Text2Sound.KDXF_T2S_Web calls it once /getDubKeyAndSecret has refused (no server key):
        /// my_ posts to /xfDub/ttsMy, x2_ posts to /xfDub/tts2.0 and then downloads by request id.
        /// </summary>
        [Theory]
        [InlineData("my_xiaoyan")]
        [InlineData("x2_xiaoyan")]
        public void RelaySynthesisWritesPlayableFile(string voice)
        {
            KDXFText2SoundParamter paramter = new KDXFText2SoundParamter { Voice_name = voice, Speed = 50, Volume = 50, Pitch = 50, Ptext = "你好，欢迎使用配音。" };
            Part part = new Part { Text = paramter.Ptext };
            string path = Path.Combine("temp", "tts_sample" + Guid.NewGuid().ToString("N") + ".mp3");

            KDXFT2S_Web.T2S(paramter, part, path);

            Assert.True(Audio.Seconds(path) > 0);
        }

        /// <summary>A WebTTSWS_ voice as VendorEngineTests makes it, with the given app id and secret.</summary>
        private static KDXFText2SoundParamter IFly(string appId, string secretKey)
        {
            ServerKeyAndSecret keys = VendorEngineTests.UserKeys("WebTTSWS_xiaoyan");
            keys.appId = appId;
            keys.secretKey = secretKey;
            return VendorEngineTests.NewParamter("WebTTSWS_xiaoyan", "你好。", keys);
        }

        [Fact]
        public void IFlyPartWithItsOwnKeysSignsWithThem()
        {
            Part part = new Part { Text = "你好。", param = IFly("test-app-id", "test-secret-key") };
            string path = Path.Combine("temp", "tts_sample" + Guid.NewGuid().ToString("N") + ".wav");

            KDXFT2S_Web.WebTTSWS(IFly("other-app-id", "other-secret-key"), part, path);

            Assert.True(Audio.Seconds(path) > 0);
        }

        [Fact]
        public void IFlyCallsInARowEachWaitForTheirWholeFile()
        {
            // Back to back, as Text2Sound runs the parts of a script.
            List<string> paths = new List<string>();
            Task calls = Task.Run(() =>
            {
                for (int i = 0; i < 30; i++)
                {
                    string path = Path.Combine("temp", "tts_sample" + Guid.NewGuid().ToString("N") + ".wav");
                    KDXFT2S_Web.WebTTSWS(IFly("test-app-id", "test-secret-key"), new Part { Text = "你好。" }, path);
                    paths.Add(path);
                }
            });

            Assert.True(calls.Wait(TimeSpan.FromSeconds(30)));
            Assert.All(paths, p => Assert.Equal(new FileInfo(paths[0]).Length, new FileInfo(p).Length));
        }
    }
}
