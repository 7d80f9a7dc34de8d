// Not a stand-in itself: small helpers shared by the stand-ins in this folder (hashes for the
// request signers, and running ffmpeg for NAudio.Lame and FFMpegSharp).
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OutsideLibs
{
    internal static class Shared
    {
        public static byte[] Hmac(HMAC hmac, byte[] key, string data)
        {
            using (hmac)
            {
                hmac.Key = key;
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
            }
        }

        public static byte[] HmacSha256(byte[] key, string data) { return Hmac(new HMACSHA256(), key, data); }

        public static string Sha256Hex(string data)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        public static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>Runs the program's ffmpeg (bin/ffmpeg.exe under the current directory, else ffmpeg on PATH); throws when it fails.</summary>
        public static void Ffmpeg(string args)
        {
            string exe = File.Exists("bin/ffmpeg.exe") ? Path.GetFullPath("bin/ffmpeg.exe") : "ffmpeg";
            ProcessStartInfo psi = new ProcessStartInfo(exe, "-hide_banner -loglevel error -nostdin -y " + args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true
            };
            using (Process p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new IOException("ffmpeg failed: " + err.Trim());
                }
            }
        }
    }
}
