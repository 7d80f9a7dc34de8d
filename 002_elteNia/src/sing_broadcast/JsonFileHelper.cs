/*
 * Reads and writes whole text files by full path. Read returns the file's contents, or an empty
 * string on any failure. Write creates the parent folder if needed, replaces any existing file,
 * and rethrows any failure as a general exception naming the path.
 */
using System;
using System.IO;

namespace sing_broadcast
{
    public class JsonFileHelper
    {
        public static string Read(string filePathFull)
        {
            try
            {
                StreamReader sr = File.OpenText(filePathFull);
                string jsonString = sr.ReadToEnd();//读取JSON表单
                sr.Close();
                return jsonString;
            }
            catch
            {
                return string.Empty;
            }
        }
        public static void Write(string filePathFull, string jsonStringContent)
        {
            try
            {
                //先判断文件夹是否存在
                string directoryName = filePathFull.Substring(0, filePathFull.LastIndexOf("\\"));
                // The folder is everything before the last backslash. A path with no backslash
                // makes LastIndexOf return -1, so Substring throws, and the catch reports it as a
                // write error.
                if (!System.IO.Directory.Exists(directoryName)) System.IO.Directory.CreateDirectory(directoryName);
                if (File.Exists(filePathFull)) File.Delete(filePathFull);
                File.WriteAllText(filePathFull, jsonStringContent);
            }
            catch { throw new Exception("Write File " + filePathFull + " error!"); }
        }
    }
}
