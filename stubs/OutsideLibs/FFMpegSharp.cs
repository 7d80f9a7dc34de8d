// Stands in for FFMpegSharp (FFMpegSharp.FFMPEG): PosterWithAudio makes a video of a still image
// and an audio file, ending with the audio, with ffmpeg and reports 100% progress when it is done.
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
            // The video ends with the audio: -shortest alone overshoots by the encoder's buffered frames, so the looped
            // image is overlaid with a 2x2 waveform of the audio, placed off the picture, and ends where that does.
            // x264 with yuv420p needs even sizes, so odd image sizes are cut down by one pixel.
            Shared.Ffmpeg("-loop 1 -i \"" + image.FullName + "\" -i \"" + audio.FullName + "\" -filter_complex \"[1:a]asplit[a][w];[w]showwaves=s=2x2:r=25[wave];"
                + "[0:v][wave]overlay=x=-2:y=-2:shortest=1,scale=trunc(iw/2)*2:trunc(ih/2)*2[v]\" -map [v] -map [a] -c:v libx264 -tune stillimage -c:a aac"
                + " -pix_fmt yuv420p \"" + output.FullName + "\"");
            if (OnProgress != null)
            {
                OnProgress(100);
            }
            return new VideoInfo(output);
        }
    }
}
