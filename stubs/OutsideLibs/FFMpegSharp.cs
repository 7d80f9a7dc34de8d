// Stands in for FFMpegSharp (FFMpegSharp.FFMPEG): PosterWithAudio makes a video of a still image
// and an audio file with ffmpeg and reports 100% progress when it is done.
using System.IO;
using OutsideLibs;

namespace FFMpegSharp.FFMPEG
{
    public delegate void ConversionHandler(double percentage);

    public class VideoInfo
    {
        private readonly FileInfo file;

        public VideoInfo(FileInfo file) { this.file = file; }

        public override string ToString()
        {
            file.Refresh();
            return "Video Path : " + file.FullName + "\nSize : " + file.Length + " bytes";
        }
    }

    public class FFMpeg
    {
        public event ConversionHandler OnProgress;

        public VideoInfo PosterWithAudio(FileInfo image, FileInfo audio, FileInfo output)
        {
            // x264 with yuv420p needs even sizes, so odd image sizes are cut down by one pixel.
            Shared.Ffmpeg("-loop 1 -i \"" + image.FullName + "\" -i \"" + audio.FullName + "\" -c:v libx264 -tune stillimage -c:a aac -shortest"
                + " -vf \"scale=trunc(iw/2)*2:trunc(ih/2)*2\" -pix_fmt yuv420p \"" + output.FullName + "\"");
            if (OnProgress != null)
            {
                OnProgress(100);
            }
            return new VideoInfo(output);
        }
    }
}
