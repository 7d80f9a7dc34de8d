/*
 * Reads a whole text file using the encoding that EncodingType.GetType detects, and writes a
 * string to a file, creating its folder first and replacing any existing file.
 */
using System;
using System.IO;
using System.Text;

namespace elteNia.util
{
    class TxtUtil
    {
        /// <summary>
        /// Returns the full content, or null when detecting, opening or reading throws, since the
        /// empty catch swallows the error.
        /// </summary>
        public static String TxtRead(String path)
        {
            try
            {
                string fileReadStr = null;
                Encoding encoding = EncodingType.GetType(path);
                StreamReader reader = new StreamReader(path, encoding);

                fileReadStr = reader.ReadToEnd();
                reader.Close();
                return fileReadStr;

            }
            catch
            {
            }

            return null;
        }

        public static void Write(String filePathFull, String jsonStringContent)
        {
            try
            {
                // The folder is everything before the last backslash, e.g. C:\data\a.json gives
                // C:\data; a path with no backslash makes LastIndexOf return -1, so Substring
                // throws and the catch below wraps that error.
                String directoryName = filePathFull.Substring(0, filePathFull.LastIndexOf("\\"));
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                if (File.Exists(filePathFull))
                {
                    File.Delete(filePathFull);
                }
                File.WriteAllText(filePathFull, jsonStringContent);
            }
            catch (Exception ex)
            {
                // Every failure becomes a plain Exception whose message joins the path and the
                // original message; the original exception is not attached as inner.
                throw new Exception("Write File " + filePathFull + " error!" + ex.Message);
            }
        }
    }
}
