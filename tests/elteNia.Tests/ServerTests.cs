using System;
using System.IO;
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
    }
}
