// Stands in for SevenConverter.exe, the outside converter program that DubToolPage's 转换工具
// starts by name, with no arguments. This one asks on its console for a file and a target
// extension and converts the file with ffmpeg into its folder (same name, new extension), until
// an empty answer ends it.
using System;
using System.Diagnostics;
using System.IO;

namespace SevenConverter
{
    static class Program
    {
        static void Main()
        {
            while (true)
            {
                string input = Ask("要转换的文件（直接回车退出）：");
                if (input == "")
                {
                    break;
                }
                if (!File.Exists(input))
                {
                    Console.WriteLine("找不到文件：" + input);
                    continue;
                }
                string extension = Ask("目标格式（扩展名，如 mp3、wav；直接回车退出）：").TrimStart('.');
                if (extension == "")
                {
                    break;
                }
                string output = Path.ChangeExtension(input, extension);
                if (string.Equals(Path.GetFullPath(output), Path.GetFullPath(input), StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("目标格式与原文件相同，未转换。");
                    continue;
                }
                Console.WriteLine(Ffmpeg("-i \"" + input + "\" -vn \"" + output + "\"") ? "已转换：" + output : "转换失败。");
            }
            Console.WriteLine("已退出转换工具。");
        }

        /// <summary>The trimmed answer without surrounding quotes; "" at the end of input.</summary>
        static string Ask(string question)
        {
            Console.Write(question);
            string line = Console.ReadLine();
            return line == null ? "" : line.Trim().Trim('"').Trim();
        }

        /// <summary>Runs bin/ffmpeg.exe beside this program if present, else ffmpeg on PATH; its errors go to the console.</summary>
        static bool Ffmpeg(string args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "ffmpeg.exe");
            ProcessStartInfo psi = new ProcessStartInfo(File.Exists(exe) ? exe : "ffmpeg", "-hide_banner -loglevel error -nostdin -y " + args)
            {
                UseShellExecute = false
            };
            try
            {
                using (Process p = Process.Start(psi))
                {
                    p.WaitForExit();
                    return p.ExitCode == 0;
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                Console.WriteLine("无法启动 ffmpeg：" + ex.Message);
                return false;
            }
        }
    }
}
