/*
 * Wraps the bundled ffmpeg executable to probe, convert and cut audio files. Each method starts a
 * fresh ffmpeg process and blocks until it exits. The methods share only the static executable
 * path and the argument templates. The probing methods run ffmpeg with just an input and read the
 * stream report it prints to standard error. The converting and cutting methods quote both paths,
 * delete any existing target first and never read ffmpeg's output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace elteNia.util
{
    /// <summary>
    /// Every member is static, so callers use the class without creating an instance.
    /// </summary>
    class FFmpegUtil
    {
        /// <summary>
        /// Relative path to the ffmpeg executable used by every method; it is not checked before a
        /// process is started.
        /// </summary>
        private static string ffmpegfile = @"bin//ffmpeg.exe";

        /// <summary>
        /// Placeholders are {0} quoted source, {1} start and {2} length as hh:mm:ss.fff, and {3}
        /// quoted target; -acodec copy cuts without re-encoding.
        /// </summary>
        private static string _getSegment = @"-i {0} -ss {1} -t {2} -acodec copy {3}";

        /// <summary>
        /// Placeholders are {0} quoted source, {1} sample rate, {2} channel count and {3} quoted
        /// target.
        /// </summary>
        private static string _convert = @"-i {0} -ar {1} -ac {2} {3}";


        /// <summary>
        /// 获取视频时间
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        public static TimeSpan GetVideoDuration(string sourceFile)
        {
            // Quotes the path so that one containing spaces reaches ffmpeg as a single argument.
            sourceFile = "\"" + sourceFile + "\"";
            TimeSpan ret = new TimeSpan(0, 0, 0);
            using (Process ffmpegProcess = new Process())
            {
                ffmpegProcess.StartInfo.UseShellExecute = false;
                ffmpegProcess.StartInfo.CreateNoWindow = true;
                ffmpegProcess.StartInfo.RedirectStandardError = true;
                ffmpegProcess.StartInfo.RedirectStandardOutput = true;
                ffmpegProcess.StartInfo.FileName = ffmpegfile;
                ffmpegProcess.StartInfo.Arguments = "-i " + sourceFile;
                ffmpegProcess.Start();
                StreamReader errorreader = ffmpegProcess.StandardError;
                // ffmpeg prints the input's stream report on standard error, so that stream is
                // read to the end before waiting for exit.
                string outPut = errorreader.ReadToEnd();
                ffmpegProcess.WaitForExit();

                // Takes the eight characters after "Duration: ", so "Duration: 00:03:25.47" yields
                // 3 minutes 25 seconds with the fraction dropped; if parsing fails, ret becomes
                // TimeSpan.Zero.
                TimeSpan.TryParse(outPut.Substring(outPut.IndexOf("Duration: ") + "Duration: ".Length, "00:00:00".Length), out ret);
            }
            return ret;
        }

        /// <summary>
        /// 音频转换，转为支持的格式
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        /// <returns></returns>
        public static bool Convert(string sourceFile, string targetFile, int rate = 16000, int bits = 16, int channels = 1, bool isMp2 = false)
        {
            try
            {
                string convert = _convert;
                //语音过大，需要转换一下
                if (isMp2)
                {
                    // Same command with the output format forced to mp2.
                    convert = @"-i {0} -f mp2 -ar {1} -ac {2} {3}";
                }
                sourceFile = "\"" + sourceFile + "\"";
                // Existence is checked on the unquoted path before quoting below; removing the old
                // file keeps ffmpeg from asking whether to overwrite it.
                if (File.Exists(targetFile))
                    System.IO.File.Delete(targetFile);
                targetFile = "\"" + targetFile + "\"";
                using (Process ffmpegProcess = new Process())
                {
                    ffmpegProcess.StartInfo.UseShellExecute = false;
                    ffmpegProcess.StartInfo.CreateNoWindow = true;
                    ffmpegProcess.StartInfo.FileName = ffmpegfile;
                    // With the defaults this builds -i "in" -ar 16000 -ac 1 "out".
                    ffmpegProcess.StartInfo.Arguments = string.Format(convert, sourceFile, rate, channels, targetFile);
                    ffmpegProcess.Start();
                    // The exit code is not inspected, so true only means the process started and
                    // exited without throwing.
                    ffmpegProcess.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 音频转换工具用来判断是否符合格式要求
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="rate"></param>
        /// <param name="bits"></param>
        /// <param name="channels"></param>
        /// <returns></returns>
        internal static bool IsWaveFormat(string sourceFile, int rate, int bits, int channels)
        {
            sourceFile = "\"" + sourceFile + "\"";
            string ch = "mono";
            // Any channel count above one is matched as stereo.
            if (channels > 1)
            {
                ch = "stereo";
            }
            // These tokens are matched against ffmpeg's report; for 16000, 16 and 1 they are
            // "16000 Hz", "s16" and "mono", as in "Audio: pcm_s16le, 16000 Hz, mono, s16".
            string r = string.Format("{0} Hz", rate);
            string b = string.Format("s{0}", bits);
            bool ret = false;
            using (Process ffmpegProcess = new Process())
            {
                string resultInfo = string.Empty;
                ffmpegProcess.StartInfo.UseShellExecute = false;
                ffmpegProcess.StartInfo.CreateNoWindow = true;
                ffmpegProcess.StartInfo.RedirectStandardError = true;
                ffmpegProcess.StartInfo.RedirectStandardOutput = true;
                ffmpegProcess.StartInfo.FileName = ffmpegfile;
                ffmpegProcess.StartInfo.Arguments = "-i " + sourceFile;
                ffmpegProcess.Start();
                StreamReader errorreader = ffmpegProcess.StandardError;
                string outPut = errorreader.ReadToEnd();
                ffmpegProcess.WaitForExit();
                // No audio stream appears in the report, so the file cannot match.
                if (outPut.IndexOf("Audio:") < 0)
                    return false;
                // Searches from the first audio stream to the end of the report, and all three
                // tokens must appear.
                resultInfo = outPut.Substring(outPut.IndexOf("Audio:"));
                if (resultInfo.Contains(r) && resultInfo.Contains(b) && resultInfo.Contains(ch))
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// 分割音频文件
        /// </summary>
        /// <param name="sourceFile">原始文件</param>
        /// <param name="targetFile">目标文件</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="duration">持续时长</param>
        internal static void GetSegment(string sourceFile, string targetFile, TimeSpan startTime, TimeSpan duration, bool isMp2 = false)
        {
            string getSegment = _getSegment;
            if (isMp2)
            {
                // Same cut with the output format forced to mp2, still copying the codec.
                getSegment = @"-i {0} -ss {1} -t {2} -f mp2 -acodec copy {3}";
            }
            sourceFile = "\"" + sourceFile + "\"";
            if (File.Exists(targetFile))
                System.IO.File.Delete(targetFile);
            targetFile = "\"" + targetFile + "\"";
            using (Process ffmpegProcess = new Process())
            {
                ffmpegProcess.StartInfo.UseShellExecute = false;
                ffmpegProcess.StartInfo.CreateNoWindow = true;
                ffmpegProcess.StartInfo.FileName = ffmpegfile;
                // Times are formatted as hh:mm:ss.fff, so 90.5 seconds becomes 00:01:30.500; the
                // days component is not included.
                ffmpegProcess.StartInfo.Arguments = String.Format(getSegment, sourceFile, startTime.ToString(@"hh\:mm\:ss\.fff"), duration.ToString(@"hh\:mm\:ss\.fff"), targetFile);
                ffmpegProcess.Start();
                ffmpegProcess.WaitForExit();
            }
        }


    }
}
