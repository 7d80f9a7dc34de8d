/*
 * Checks the two script importers without the server: WordUtil.WordRead on a .docx written by
 * WordUtil.WordWrite, and TxtUtil.TxtRead on one text saved in four encodings, each in its own
 * file under the system temp folder.
 */
using System;
using System.IO;
using System.Text;
using elteNia.util;
using Xunit;

namespace elteNia.Tests
{
    public class FoundationTests
    {
        private static string TempPath(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "foundation-" + Guid.NewGuid().ToString("N") + ext);
        }

        [Fact]
        public void AWordAndATextScriptReadForImport()
        {
            string docx = TempPath(".docx");
            WordUtil.WordWrite(docx, "第一段，It's a test.\r\n\r\n第二段");
            string word = WordUtil.WordRead(docx);
            // The blank line between the paragraphs is dropped, and the read adds a heading line
            // and a trailing newline.
            Assert.Equal("1、转写结果" + Environment.NewLine + "第一段，It's a test." + Environment.NewLine + "第二段" + Environment.NewLine, word);

            string script = "你好，世界\r\n第二行 it's";
            foreach (Encoding encoding in new[] { Encoding.Default, new UTF8Encoding(false), Encoding.UTF8, Encoding.Unicode })
            {
                string txt = TempPath(".txt");
                File.WriteAllText(txt, script, encoding);
                Assert.Equal(script, TxtUtil.TxtRead(txt));
            }
        }
    }
}
