using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using elteNia.util;
using NAudio.Wave;
using Xunit;

namespace elteNia.Tests
{
    /// <summary>
    /// The clip tool's export (WaveFormatUserControl.expBtn_Click): FFmpegUtil.GetSegment cuts the
    /// chosen start and length out of the source with bin/ffmpeg.exe, the codec copied; and the
    /// format check and duration that read ffmpeg's report on a source.
    /// </summary>
    [Collection("server")]
    public class ClipToolTests
    {
        [Fact]
        public void ExportCutsTheChosenSegment()
        {
            string source = Path.Combine(Environment.CurrentDirectory, "temp", "clip.wav");
            string target = Path.Combine(Environment.CurrentDirectory, "temp", "clip000001.000-000001.500.wav");
            using (var writer = new WaveFileWriter(source, new WaveFormat(16000, 16, 1)))
            {
                for (int i = 0; i < 16000 * 3; i++)
                {
                    writer.WriteSample(0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / 16000));
                }
            }

            FFmpegUtil.GetSegment(source, target, TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(1500), false);

            using (var reader = new WaveFileReader(target))
            {
                // The codec is copied, so the cut falls on packet bounds: 1.5 s within a packet or so.
                Assert.InRange(reader.TotalTime.TotalMilliseconds, 1350, 1650);
                Assert.Equal(16000, reader.WaveFormat.SampleRate);
            }
        }

        [Fact]
        public void FormatCheckAcceptsPlain16BitWave()
        {
            string source = Path.Combine(Environment.CurrentDirectory, "temp", "clip16.wav");
            using (var writer = new WaveFileWriter(source, new WaveFormat(16000, 16, 1)))
            {
                writer.Write(new byte[32000], 0, 32000);
            }

            Assert.True(FFmpegUtil.IsWaveFormat(source, 16000, 16, 1));
        }

        [Fact]
        public void FormatCheckOfMissingSourceIsFalse()
        {
            Assert.False(FFmpegUtil.IsWaveFormat(Path.Combine(Environment.CurrentDirectory, "temp", "no-such-clip.wav"), 16000, 16, 1));
        }

        [Fact]
        public void LongFfmpegReportIsReadWithoutHanging()
        {
            // One second of 16 kHz mono silence whose title has 20000 lines: ffmpeg reports each, far past a pipe's buffer.
            string source = Path.Combine(Environment.CurrentDirectory, "temp", "cliptitle.wav");
            byte[] tag = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("line\n", 20000)) + "\0\0");
            using (var w = new BinaryWriter(File.Create(source)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(4 + 24 + 20 + tag.Length + 8 + 32000);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("LIST")); w.Write(12 + tag.Length); w.Write(Encoding.ASCII.GetBytes("INFOINAM")); w.Write(tag.Length); w.Write(tag);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(32000); w.Write(new byte[32000]);
            }

            var duration = Task.Run(() => FFmpegUtil.GetVideoDuration(source));
            var matches = Task.Run(() => FFmpegUtil.IsWaveFormat(source, 16000, 16, 1));
            Assert.True(Task.WaitAll(new Task[] { duration, matches }, 60000), "ffmpeg's report was not read before waiting");
            Assert.Equal(TimeSpan.FromSeconds(1), duration.Result);
        }
    }
}
