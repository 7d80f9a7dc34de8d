using System;
using System.IO;
using elteNia.util;
using NAudio.Wave;
using Xunit;

namespace elteNia.Tests
{
    /// <summary>
    /// The clip tool's export (WaveFormatUserControl.expBtn_Click): FFmpegUtil.GetSegment cuts the
    /// chosen start and length out of the source with bin/ffmpeg.exe, the codec copied.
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
    }
}
