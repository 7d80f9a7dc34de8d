using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using elteNia.model;
using elteNia.util;

namespace elteNia.business
{
    /// <summary>
    /// Joins the parts in order into the voice track (voice.FileName) and mixes the background
    /// under it into out.wav in the current directory. Every file is first brought to 16 kHz
    /// 16-bit mono: by Media Foundation on Vista and later (doMix), by ffmpeg on XP (doMix4XP).
    /// Volumes are percentages (0..100) of the music file's own level: background.Volume plays
    /// before the first and after the last sound, background.Volume2 under the sounds. The voice
    /// keeps the level it was synthesized at, because voice.Volume already went to the engine.
    /// </summary>
    class MixSoundAndBackground
    {
        private static WaveFormat format = new WaveFormat(16000, 16, 1);
        private MixProperties voice;
        private MixProperties background;

        public MixSoundAndBackground(MixProperties voice, MixProperties background)
        {
            this.voice = voice;
            this.background = background;
        }

        public void doMix(List<Part> parts, bool noBackground, bool isNTimes = false)
        {
            Mix(parts, noBackground, isNTimes, ToSamplesMF);
        }

        public void doMix4XP(List<Part> parts, bool noBackground, bool isNTimes = false)
        {
            Mix(parts, noBackground, isNTimes, ToSamplesFFmpeg);
        }

        /// <summary>
        /// A part with a file adds its audio, padded with silence up to its Time (subtitle slot);
        /// a part without one adds Time of silence (a pause). A failed part (no file, zero Time)
        /// adds nothing. isNTimes loops the background over the whole voice; otherwise it plays
        /// once.
        /// </summary>
        private void Mix(List<Part> parts, bool noBackground, bool isNTimes, Func<string, short[]> toSamples)
        {
            List<short> track = new List<short>();
            int soundStart = -1;
            int soundEnd = 0;
            foreach (Part part in parts)
            {
                int length = (int)(part.Time.TotalSeconds * format.SampleRate);
                if (part.FileName != null)
                {
                    if (soundStart < 0) soundStart = track.Count;
                    short[] samples = toSamples(part.FileName);
                    track.AddRange(samples);
                    soundEnd = track.Count;
                    length -= samples.Length;
                }
                if (length > 0) track.AddRange(new short[length]);
            }
            short[] mixed = track.ToArray();
            WriteWave(voice.FileName, mixed);
            if (noBackground || string.IsNullOrEmpty(background.FileName))
            {
                File.Copy(voice.FileName, "out.wav", true);
                return;
            }
            short[] music = toSamples(background.FileName);
            for (int i = 0; i < mixed.Length && music.Length > 0 && (isNTimes || i < music.Length); i++)
            {
                int volume = i >= soundStart && i < soundEnd ? background.Volume2 : background.Volume;
                mixed[i] = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, mixed[i] + music[i % music.Length] * volume / 100));
            }
            WriteWave("out.wav", mixed);
        }

        private static short[] ToSamplesMF(string file)
        {
            using (MediaFoundationReader reader = new MediaFoundationReader(Path.GetFullPath(file)))
            using (MediaFoundationResampler resampler = new MediaFoundationResampler(reader, format))
            {
                return ReadSamples(resampler);
            }
        }

        /// <summary>
        /// ffmpeg gets the path with the system's separators, since the parts' paths are written
        /// with backslashes.
        /// </summary>
        private static short[] ToSamplesFFmpeg(string file)
        {
            string path = Path.Combine("temp", "mix" + Guid.NewGuid().ToString("N") + ".wav");
            FFmpegUtil.Convert(file.Replace('\\', Path.DirectorySeparatorChar), path);
            short[] samples;
            using (WaveFileReader reader = new WaveFileReader(path))
            {
                samples = ReadSamples(reader);
            }
            File.Delete(path);
            return samples;
        }

        private static short[] ReadSamples(IWaveProvider provider)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buffer = new byte[format.AverageBytesPerSecond];
            int n;
            while ((n = provider.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, n);
            }
            short[] samples = new short[ms.Length / 2];
            Buffer.BlockCopy(ms.ToArray(), 0, samples, 0, samples.Length * 2);
            return samples;
        }

        private static void WriteWave(string fileName, short[] samples)
        {
            using (WaveFileWriter writer = new WaveFileWriter(fileName, format))
            {
                writer.WriteSamples(samples, 0, samples.Length);
            }
        }
    }
}
