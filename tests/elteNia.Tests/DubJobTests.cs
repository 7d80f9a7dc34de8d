/*
 * Runs the dubbing pipeline end to end through Dub, which copies a page's voice settings into a
 * fresh synthesis parameter, runs Text2Sound and then mixes through
 * MixSoundAndBackground.doMix4XP; Page builds the page-side parameter that the tests pass in. The
 * tests read back the returned parts and the files left in the working directory: tts_sample.wav
 * holds the voice and out.wav the mix. Each Dub call therefore overwrites the previous one's
 * output. Settings.Default.RegisterCode is global: the constructor clears it, and the trial test
 * sets it and then restores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using elteNia.business;
using elteNia.model;
using elteNia.Properties;
using elteNia.util;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Xunit;

namespace elteNia.Tests
{
    /// <summary>
    /// The dub job as DubPage.doDub joins it (synthesis, mixing on the XP path),
    /// as the trial user, against the stand-in's relay voices.
    /// </summary>
    [Collection("server")]
    public class DubJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so clearing RegisterCode here starts each
        /// test as the unregistered user; the fixture parameter ties the class to the "server"
        /// collection.
        /// </summary>
        public DubJobTests(ServerFixture fixture)
        {
            Settings.Default.RegisterCode = "";
        }

        /// <summary>
        /// DubPage.doDub below the screen: copy the page's parameters, synthesize, mix.
        /// </summary>
        internal static KDXFText2SoundParamter Dub(KDXFText2SoundParamter fyrParam, MixProperties music, bool isNTimes = false)
        {
            KDXFText2SoundParamter text2SoundParamter = new KDXFText2SoundParamter();
            text2SoundParamter.Pitch = fyrParam.Pitch;
            // Rdn, sample rate and encoding are fixed here rather than copied from the page, which
            // is why the first test finds gb2312 and 16000 in the header part's parameters.
            text2SoundParamter.Rdn = 2;
            text2SoundParamter.Speed = fyrParam.Speed;
            text2SoundParamter.Sample_rate = 16000;
            text2SoundParamter.Text_encoding = "gb2312";
            text2SoundParamter.Voice_name = fyrParam.Voice_name;
            text2SoundParamter.realName = fyrParam.Voice_name;
            text2SoundParamter.Volume = fyrParam.Volume;
            text2SoundParamter.Ptext = fyrParam.Ptext;
            // The page's parts are handed over as they stand, so a test can build them beforehand,
            // as EmptyScriptPartIsSkipped does.
            text2SoundParamter.setAllPart(fyrParam.getAllPart());
            new Text2Sound().DoText2Sound(text2SoundParamter);
            MixProperties voice = new MixProperties();
            voice.FileName = "tts_sample.wav";
            voice.Volume = fyrParam.Volume;
            // The mixer is given the voice as tts_sample.wav at the page volume, and
            // `music.FileName == null` is passed as its no-background flag.
            new MixSoundAndBackground(voice, music).doMix4XP(text2SoundParamter.getAllPart(), music.FileName == null, isNTimes);
            return text2SoundParamter;
        }

        internal static KDXFText2SoundParamter Page(string voice, string script)
        {
            KDXFText2SoundParamter p = new KDXFText2SoundParamter();
            p.Voice_name = voice;
            p.Speed = 50;
            p.Volume = 50;
            p.Pitch = 50;
            p.Ptext = script;
            return p;
        }

        /// <summary>
        /// Root mean square of the sample-by-sample difference over [from, to). Subtracting the
        /// voice from the mix leaves what the background added, so two windows compare background
        /// loudness. Both arrays need at least `to` samples, and `to` must exceed `from`.
        /// </summary>
        private static double Rms(short[] a, short[] b, int from, int to)
        {
            double sum = 0;
            for (int i = from; i < to; i++) sum += Math.Pow(a[i] - b[i], 2);
            return Math.Sqrt(sum / (to - from));
        }

        [Fact]
        public void ScriptWithPauseAndSecondVoiceBecomesOneFileAndIsCachedTheSecondTime()
        {
            // Two sentences for the page voice, a one-second pause in brackets, and a braced
            // header that switches the third sentence to base_xiaoyan; the asserts look for a
            // file-less 1 s part and a part whose own param names that voice.
            string script = "第一句话。第二句话。[1秒]{语速50，音量50，语调50，base_xiaoyan}：第三句话。";
            List<Part> parts = Dub(Page("my_xiaoyan", script), new MixProperties()).getAllPart();

            Assert.Contains(parts, p => p.FileName == null && p.Time == TimeSpan.FromSeconds(1));
            Assert.Contains(parts, p => p.FileName != null && p.param != null && p.param.Voice_name == "base_xiaoyan");
            // The header part runs with the synthesis' rdn, sample rate and encoding, not the page's.
            Assert.Contains("text_encoding = gb2312, sample_rate = 16000", parts.First(p => p.param != null).param.paramterStr());
            List<Part> spoken = parts.Where(p => !string.IsNullOrWhiteSpace(p.Text)).ToList();
            Assert.All(spoken, p => Assert.True(File.Exists(p.FileName.Replace('\\', Path.DirectorySeparatorChar))));
            double speech = spoken.Sum(p => Audio.Seconds(p.FileName));
            // The mix must last at least the summed speech plus the 1 s pause, with 10 ms (160
            // samples at 16 kHz) of slack.
            Assert.True(Audio.Samples("out.wav").Length / 16000.0 >= speech + 1 - 0.01);

            // The same script again: every spoken part comes from cache_table, so its file is
            // the one synthesized before (a new synthesis writes a new name).
            List<Part> again = Dub(Page("my_xiaoyan", script), new MixProperties()).getAllPart();
            // Sequence equality also requires the spoken parts to come back in the same order.
            Assert.Equal(spoken.Select(p => p.FileName), again.Where(p => !string.IsNullOrWhiteSpace(p.Text)).Select(p => p.FileName));
        }

        [Fact]
        public void FailedPartOfTheTrialCodeIsReplacedByTheTrialClip()
        {
            // A nonempty code takes the trial path; finally puts back the empty code, so later
            // tests in the collection still run unregistered.
            Settings.Default.RegisterCode = "123";
            try
            {
                // The Microsoft voice has no keys (the key route refuses), so its synthesis fails.
                List<Part> parts = Dub(Page("mc_zh-CN-XiaoxiaoNeural", "第一句话。"), new MixProperties()).getAllPart();
                // Every spoken part's file becomes bg/try.wav, and the mix must be at least as
                // long as that clip.
                Assert.All(parts.Where(p => !string.IsNullOrWhiteSpace(p.Text)), p => Assert.Equal("bg/try.wav", p.FileName));
                Assert.True(Audio.Samples("out.wav").Length / 16000.0 >= Audio.Seconds("bg/try.wav") - 0.01);
            }
            finally
            {
                Settings.Default.RegisterCode = "";
            }
        }

        [Fact]
        public void BackgroundIsMixedUnderTheVoiceAtTheCallersVolumes()
        {
            // A 2 s tone at 44.1 kHz stereo as the custom background, looped (整首循环) at the
            // works-row volumes 100 (intro) / 40 (under speech).
            string tone = Path.Combine("other", "tone.wav");
            // The background is 44.1 kHz stereo while the voice is 16 kHz, so the mixer has to
            // bring it to the voice's format.
            WaveFileWriter.CreateWaveFile16(tone, new SignalGenerator(44100, 2) { Frequency = 440, Gain = 0.2 }.Take(TimeSpan.FromSeconds(2)));
            MixProperties music = new MixProperties();
            music.FileName = tone;
            music.Volume = 100;
            music.Volume2 = 40;
            Dub(Page("my_xiaoyan", "[1秒]第一句话。第二句话。"), music, true);

            short[] voice = Audio.Samples("tts_sample.wav");
            short[] mixed = Audio.Samples("out.wav");
            // More than 2 s of voice puts both 16000-sample windows below inside the output: the
            // first second is the script's leading 1 s pause, where the background plays at volume
            // 100, and the next second falls under speech at volume 40.
            Assert.True(mixed.Length >= voice.Length && voice.Length > 2 * 16000);
            double intro = Rms(mixed, voice, 0, 16000);
            double under = Rms(mixed, voice, 16000, 2 * 16000);
            Assert.True(intro > 1000);
            // Volumes 40 and 100 give an expected ratio of 0.4; the range allows 0.1 either side.
            Assert.InRange(under / intro, 0.3, 0.5);
        }

        [Fact]
        public void EmptyScriptPartIsSkipped()
        {
            // Parts are set directly, the middle one only a space, to check that a blank part gets
            // no file and adds no time.
            KDXFText2SoundParamter page = Page("my_xiaoyan", "srt");
            Part first = new Part();
            first.Text = "第一句话。";
            Part empty = new Part();
            empty.Text = " ";
            Part last = new Part();
            last.Text = "第二句话。";
            page.setAllPart(new List<Part> { first, empty, last });
            List<Part> parts = Dub(page, new MixProperties()).getAllPart();

            Assert.Null(parts[1].FileName);
            double expected = Audio.Seconds(parts[0].FileName) + Audio.Seconds(parts[2].FileName);
            // The mix must match the two spoken files' summed length within 10 ms, so the blank
            // part contributes no silence.
            Assert.InRange(Audio.Samples("out.wav").Length / 16000.0, expected - 0.01, expected + 0.01);
        }
    }
}
