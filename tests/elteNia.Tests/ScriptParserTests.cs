/*
 * Tests how KDXFText2SoundParamter.getAllPart splits a script into Part objects: plain text,
 * bracketed pauses such as [1秒], bracketed sounds given as a named cue or a file path, and brace
 * headers that set speed, volume, pitch and voice for the text after them. The constructor
 * installs a static FindVoice lookup over two voices and Dispose clears it again. Script builds a
 * root parameter with fixed values, and each test reads the Part list it yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using elteNia.model;
using Newtonsoft.Json;
using Xunit;

namespace elteNia.Tests
{
    /// <summary>
    /// The script parser with a voice list, as App sets FindVoice: a header's display name gives its
    /// voice id, an emotion of that voice its category.
    /// </summary>
    public class ScriptParserTests : IDisposable
    {
        public ScriptParserTests()
        {
            List<AuditionPerson> voices = new List<AuditionPerson>
            {
                new AuditionPerson("晓燕女1", "", null) { id = "my_xiaoyan" },
                new AuditionPerson("艾琪(温柔女)83", "", null) { id = "ali_Aiqi", emotions = new List<AuditionPersonEmotion> { new AuditionPersonEmotion { name = "开心", category = "happy" } } },
            };
            // The match is on the exact display name. As the last test shows, an unmatched name
            // such as echo is taken as the voice id itself.
            KDXFText2SoundParamter.FindVoice = name => voices.FirstOrDefault(v => name.Equals(v.name));
        }

        public void Dispose()
        {
            // FindVoice is static, so clearing it keeps this lookup out of tests in other classes
            // that run later.
            KDXFText2SoundParamter.FindVoice = null;
        }

        private static KDXFText2SoundParamter Script(string text)
        {
            KDXFText2SoundParamter p = new KDXFText2SoundParamter();
            p.Voice_name = "my_xiaoyan";
            p.Rdn = 2;
            p.Sample_rate = 16000;
            p.Text_encoding = "gb2312";
            p.Ptext = text;
            return p;
        }

        [Fact]
        public void ScriptBecomesTextPauseAndSoundPartsInOrder()
        {
            // This gives six parts: three texts, a one-second pause, the named cue mapped to
            // bg/tip2.mp3, and the file path kept as written. Text before any header has a null
            // param.
            List<Part> parts = Script(@"欢迎光临。[1秒]本店新开张[机场提示音]全场八折[C:\音乐\开场.mp3]").getAllPart();

            Assert.Equal(6, parts.Count);
            Assert.Equal("欢迎光临。", parts[0].Text);
            Assert.Null(parts[0].param);
            Assert.Null(parts[1].Text);
            Assert.Null(parts[1].FileName);
            Assert.Equal(TimeSpan.FromSeconds(1), parts[1].Time);
            Assert.Equal("本店新开张", parts[2].Text);
            Assert.Null(parts[3].Text);
            Assert.Equal("bg/tip2.mp3", parts[3].FileName);
            Assert.Equal("全场八折", parts[4].Text);
            Assert.Null(parts[5].Text);
            Assert.Equal(@"C:\音乐\开场.mp3", parts[5].FileName);
        }

        [Fact]
        public void HeaderGivesTheFollowingTextItsVoiceAndValues()
        {
            // The header and its fullwidth colon are consumed, but the "。" after the colon stays
            // with the text, giving "。中文". "小峰男2" is not in the voice list, yet its realName is
            // still kept.
            KDXFText2SoundParamter root = Script("前文。{语速-2，音量50，语调21，晓燕女1}：。中文[1秒]后文。{语速3，音量80，语调40，小峰男2}：尾声");
            List<Part> parts = root.getAllPart();

            Assert.Equal(new[] { "前文。", "。中文", null, "后文。", "尾声" }, parts.ConvertAll(p => p.Text));
            Assert.Null(parts[0].param);
            KDXFText2SoundParamter p1 = parts[1].param;
            Assert.Equal(-2, p1.Speed);
            Assert.Equal(50, p1.Volume);
            Assert.Equal(21, p1.Pitch);
            Assert.Equal("晓燕女1", p1.realName);
            Assert.Equal("my_xiaoyan", p1.Voice_name);
            Assert.Null(p1.emotion);
            // The very same instance serves the text after the pause, so a pause does not end a
            // header; only the next header replaces it.
            Assert.Same(p1, parts[3].param);
            Assert.Equal(3, parts[4].param.Speed);
            Assert.Equal(80, parts[4].param.Volume);
            Assert.Equal(40, parts[4].param.Pitch);
            Assert.Equal("小峰男2", parts[4].param.realName);
            // The parts go into works.detail as JSON.
            Assert.Contains("小峰男2", JsonConvert.SerializeObject(parts));
        }

        [Fact]
        public void HeaderWithEmotionSplitsNameEmotionAndIntensity()
        {
            // The part after the name is split into emotion and intensity. Voice_name joins the
            // voice id, "_" and the emotion's category: ali_Aiqi + _ + happy = ali_Aiqi_happy. The
            // intensity stays the string "80".
            List<Part> parts = Script("{语速0，音量50，语调50，艾琪(温柔女)83_开心_80}：今天天气真好").getAllPart();

            KDXFText2SoundParamter p = Assert.Single(parts).param;
            Assert.Equal("今天天气真好", parts[0].Text);
            Assert.Equal("艾琪(温柔女)83", p.realName);
            Assert.Equal("ali_Aiqi_happy", p.Voice_name);
            Assert.Equal("开心", p.emotion.name);
            Assert.Equal("happy", p.emotion.category);
            Assert.Equal("80", p.emotion.intensity);
        }

        [Fact]
        public void PinyinTagsAndPauseCodesStayInTheText()
        {
            // Brackets that start with "=" and parenthesised pause codes are neither pauses nor
            // sounds, so the whole line is one text part.
            List<Part> parts = Script("银行[=hang2]在(p500)前面(p1000)。").getAllPart();

            Assert.Equal("银行[=hang2]在(p500)前面(p1000)。", Assert.Single(parts).Text);
        }

        [Fact]
        public void HeaderFirstGivesTheHeaderPartFirstAndBlankTextNoPart()
        {
            // Because the header opens the script, no empty part comes before it. The spaces
            // between the two pauses make no part, while "你好 " keeps its trailing space, so there
            // are three parts.
            List<Part> parts = Script("{语速1，音量60，语调50，echo}：你好 [1秒]  [2秒]").getAllPart();

            Assert.Equal(3, parts.Count);
            Assert.Equal("你好 ", parts[0].Text);
            Assert.Equal("echo", parts[0].param.Voice_name);
            Assert.Equal(1, parts[0].param.Speed);
            Assert.Null(parts[1].Text);
            Assert.Null(parts[2].Text);
        }
    }
}
