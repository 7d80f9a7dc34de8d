using System;
using System.IO;
using elteNia.util;
using NAudio.Wave;

namespace elteNia.Tests
{
    /// <summary>Reads what the program wrote: NAudio's MP3 reader needs Windows' ACM, so any file is decoded by the program's ffmpeg.</summary>
    static class Audio
    {
        public static short[] Samples(string wav)
        {
            using (WaveFileReader reader = new WaveFileReader(wav))
            {
                byte[] bytes = new byte[reader.Length];
                reader.Read(bytes, 0, bytes.Length);
                short[] samples = new short[bytes.Length / 2];
                Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 2);
                return samples;
            }
        }

        /// <summary>Length of any audio file in seconds, decoded to 16 kHz mono by the program's ffmpeg.</summary>
        public static double Seconds(string file)
        {
            string wav = Path.Combine("temp", Guid.NewGuid().ToString("N") + ".wav");
            FFmpegUtil.Convert(file.Replace('\\', Path.DirectorySeparatorChar), wav);
            return Samples(wav).Length / 16000.0;
        }
    }
}
