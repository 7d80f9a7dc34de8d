using System;
using System.IO;
using System.Linq;
using elteNia.business;
using elteNia.model;
using NAudio.Wave;
using Xunit;

namespace elteNia.Tests
{
    /// <summary>
    /// Text2Sound with the user's own vendor keys (the self-credentialed voices of DubPage), against the
    /// stand-in vendor servers.
    /// </summary>
    [Collection("server")]
    public class VendorEngineTests
    {
        public VendorEngineTests(ServerFixture fixture)
        {
        }

        [Theory]
        [InlineData("WebTTSWS_xiaoyan", "wav")]
        [InlineData("T_101001", "wav")]
        [InlineData("ali_xiaoyun", "mp3")]
        [InlineData("HW_chinese_xiaoyan_common", "wav")]
        [InlineData("jd_0", "pcm")]
        [InlineData("huoshan_zh_female_qingxin", "wav")]
        [InlineData("sogou_xiaoyu", "mp3")]
        [InlineData("mc_zh-CN-XiaoxiaoNeural", "wav")]
        [InlineData("speech2_zhilingfa", "mp3")]
        [InlineData("speech_zhilingfa", "mp3")]
        [InlineData("baidu_0", "mp3")]
        [InlineData("aws_Zhiyu", "mp3")]
        public void DoText2Sound_WithOwnKeys_WritesPlayableFilePerPart(string voice, string format)
        {
            // The "[0.5秒]" pause splits the script into two text parts. The pause part has no
            // text, so the filter below leaves exactly two.
            KDXFText2SoundParamter paramter = NewParamter(voice, "欢迎使用配音。[0.5秒]今天天气很好。", UserKeys(voice));

            // FileName is read from getAllPart after this call, so the test expects getAllPart to
            // return the same parts that DoText2Sound filled in.
            new Text2Sound().DoText2Sound(paramter);

            Part[] spoken = paramter.getAllPart().Where(p => !string.IsNullOrWhiteSpace(p.Text)).ToArray();
            Assert.Equal(2, spoken.Length);
            foreach (Part part in spoken)
            {
                // The format decides how Duration reads the file. On failure, the message names
                // the voice and the file.
                Assert.True(Duration(part.FileName, format) > 0, voice + ": " + part.FileName);
            }
        }

        [Fact]
        public void DoText2Sound_WithWrongKeys_LeavesPartWithoutFile()
        {
            ServerKeyAndSecret keys = UserKeys("T_101001");
            // Only the secret differs from the accepted keys, so the failure comes from the secret
            // alone.
            keys.secretKey = "wrong-secret-key";
            KDXFText2SoundParamter paramter = NewParamter("T_101001", "密钥错误的请求。", keys);

            new Text2Sound().DoText2Sound(paramter);

            // Reaching this line means DoText2Sound did not throw; the one text part is left
            // without a file.
            Assert.Null(paramter.getAllPart().Single(p => !string.IsNullOrWhiteSpace(p.Text)).FileName);
        }

        [Theory]
        [InlineData("test-app-id")]
        [InlineData("")]
        public void DoText2Sound_HuaWeiWithWrongKeys_LeavesPartWithoutFile(string appId)
        {
            // A blank appId and appKey take the token path; otherwise the request is signed.
            ServerKeyAndSecret keys = UserKeys("HW_chinese_xiaoyan_common");
            // appId and appKey get the same value, so "" blanks both and takes the token path. The
            // wrong secret and token cover both paths.
            keys.appId = appId;
            keys.appKey = appId;
            keys.secretKey = "wrong-secret-key";
            keys.token = "wrong-token";
            KDXFText2SoundParamter paramter = NewParamter("HW_chinese_xiaoyan_common", "密钥错误的请求。", keys);

            new Text2Sound().DoText2Sound(paramter);

            Assert.Null(paramter.getAllPart().Single(p => !string.IsNullOrWhiteSpace(p.Text)).FileName);
        }

        [Fact]
        public void DoText2Sound_ByteDanceTextWithQuoteBackslashAndLineBreak_WritesPlayableFile()
        {
            // The C# literal yields text containing double quotes, a backslash and a line break,
            // all of which need escaping inside a JSON body.
            KDXFText2SoundParamter paramter = NewParamter("huoshan_zh_female_qingxin", "他说\"你好\\\n今天\"。", UserKeys("huoshan_zh_female_qingxin"));

            new Text2Sound().DoText2Sound(paramter);

            Part part = paramter.getAllPart().Single(p => !string.IsNullOrWhiteSpace(p.Text));
            Assert.True(part.FileName != null && Duration(part.FileName, "wav") > 0, part.FileName);
        }

        [Fact]
        public void JdTTSWeb_ReplyNotJson_Throws()
        {
            // The relay answers audio bytes, which JdTTSWeb cannot parse as its JSON reply.
            KDXFText2SoundParamter paramter = NewParamter("jd_0", "京东中转合成。", null);
            string file = Path.Combine("temp", Guid.NewGuid().ToString("N") + ".mp3");

            // ThrowsAny accepts any exception type, because the failure comes from parsing the
            // relay's audio bytes.
            Assert.ThrowsAny<Exception>(() => new elteNia.jd.JdTTSWeb(null).Synthesis(paramter, new Part { Text = "京东中转合成。" }, file));
        }

        internal static KDXFText2SoundParamter NewParamter(string voice, string text, ServerKeyAndSecret keys)
        {
            return new KDXFText2SoundParamter
            {
                Voice_name = voice,
                Speed = 50,
                Volume = 50,
                Pitch = 50,
                Rdn = 1,
                Sample_rate = 16000,
                Text_encoding = "gb2312",
                Ptext = text,
                ServerKeyAndSecret = keys,
            };
        }

        /// <summary>The credentials the stand-in accepts (data.json "vendorKeys").</summary>
        internal static ServerKeyAndSecret UserKeys(string voice)
        {
            return new ServerKeyAndSecret
            {
                // JdTTS takes a non-blank appId as a ready-made sign, so a JD user gives only appKey and secretKey.
                appId = voice.StartsWith("jd_") ? "" : "test-app-id",
                appKey = "test-app-key",
                secretKey = "test-secret-key",
                token = "test-token",
            };
        }

        /// <summary>Playing time of the file as the engine wrote it: raw 16 kHz 16-bit mono PCM, or a file ffmpeg reads.</summary>
        private static double Duration(string file, string format)
        {
            // 16 kHz × 2 bytes × 1 channel is 32000 bytes a second, so a 64000-byte file lasts 2.0
            // s. Replacing backslashes lets a Windows-style path written by the engine open on
            // other systems.
            return format == "pcm" ? new FileInfo(file.Replace('\\', Path.DirectorySeparatorChar)).Length / 32000.0 : Audio.Seconds(file);
        }
    }
}
