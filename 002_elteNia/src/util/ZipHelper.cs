using ICSharpCode.SharpZipLib.Zip;

namespace elteNia.util
{
    class ZipHelper
    {
        /// <summary>
        /// Extracts every entry of zipFile into targetDir, keeping the entries' folders.
        /// </summary>
        public void UnZip(string zipFile, string targetDir)
        {
            new FastZip().ExtractZip(zipFile, targetDir, null);
        }
    }
}
