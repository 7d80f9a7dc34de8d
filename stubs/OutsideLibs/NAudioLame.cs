// Stands in for NAudio.Lame: LameMP3FileWriter is a stream that takes PCM in the given WaveFormat,
// keeps it in a temporary WAV file and on Dispose encodes that to MP3 with ffmpeg, then copies the
// MP3 to the file name as .NET resolves it (ffmpeg would take a backslash path literally).
using System;
using System.IO;
using NAudio.Wave;
using OutsideLibs;

namespace NAudio.Lame
{
    public enum LAMEPreset
    {
        ABR_128 = 128
    }

    public class ID3TagData
    {
    }

    public class LameMP3FileWriter : Stream
    {
        private readonly string outFileName;
        private readonly int bitRate;
        private readonly string wavFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
        private WaveFileWriter wav;

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality) : this(outFileName, format, (int)quality, null) { }

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality, ID3TagData id3) : this(outFileName, format, (int)quality, id3) { }

        /// <summary>
        /// The id3 argument is ignored, so no ID3 tag is written, unlike NAudio.Lame, which writes
        /// the tag data it is given.
        /// </summary>
        public LameMP3FileWriter(string outFileName, WaveFormat format, int bitRate, ID3TagData id3)
        {
            this.outFileName = outFileName;
            this.bitRate = bitRate;
            wav = new WaveFileWriter(wavFileName, format);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            wav.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (wav != null)
            {
                wav.Dispose();
                wav = null;
                try
                {
                    Shared.Ffmpeg("-i \"" + wavFileName + "\" -f mp3 -b:a " + bitRate + "k \"" + wavFileName + ".mp3\"");
                    File.Copy(wavFileName + ".mp3", outFileName, true);
                }
                finally
                {
                    File.Delete(wavFileName);
                    File.Delete(wavFileName + ".mp3");
                }
            }
            base.Dispose(disposing);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return wav.Length; } }
        public override long Position { get { return wav.Position; } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
