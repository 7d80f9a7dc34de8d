using System.IO;
using System.Text;

namespace elteNia.util
{
    static class EncodingType
    {
        /// <summary>
        /// A text file's encoding: its byte order mark if it has one, else UTF-8 if the bytes are
        /// valid UTF-8, else the system ANSI code page.
        /// </summary>
        public static Encoding GetType(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8;
            if (b.Length >= 2 && b[0] == 0xFF && b[1] == 0xFE) return Encoding.Unicode;
            if (b.Length >= 2 && b[0] == 0xFE && b[1] == 0xFF) return Encoding.BigEndianUnicode;
            try
            {
                new UTF8Encoding(false, true).GetString(b);
                return Encoding.UTF8;
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default;
            }
        }
    }
}
