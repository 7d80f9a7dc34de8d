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

        [Fact]
        public void LicenceChecksRefuse()
        {
            Settings.Default.RegisterCode = "TEST-0000-0000";
            Settings.Default.isRegistered = false;

            // Read as MainWindow.Verification and DubPage read it.
            string verification = OperateHttpWeb.Verification();
            Assert.True(verification.IndexOf("success") < 0);

            // Read as RegisterWindow reads it: empty or "fail" is a refusal.
            string register = OperateHttpWeb.Register();
            bool registered = !string.IsNullOrEmpty(register) && register.IndexOf("fail") < 0;
            Assert.False(registered);
            Assert.False(Settings.Default.isRegistered);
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
