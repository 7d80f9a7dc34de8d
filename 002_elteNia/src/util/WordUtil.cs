/*
 * Writes text to a .docx file with NPOI and reads paragraph text back. WordWrite puts a centered,
 * bold, red heading paragraph with double borders first. It then adds one indented paragraph for
 * each block of content separated by a blank line. WordRead returns the text of each non-blank
 * paragraph on its own line, so a file written by WordWrite comes back with the heading as its
 * first line.
 */
using NPOI.XWPF.UserModel;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace elteNia.util
{
    class WordUtil
    {
        /// <summary>
        /// 写入Word文档
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="content">内容</param>
        public static void WordWrite(string path, string content)
        {
            XWPFDocument docx = new XWPFDocument();
            //段落
            XWPFParagraph p1 = docx.CreateParagraph();
            p1.Alignment = ParagraphAlignment.CENTER; //居中对齐
            p1.BorderBottom = Borders.Double;
            p1.BorderTop = Borders.Double;
            p1.BorderRight = Borders.Double;
            p1.BorderLeft = Borders.Double;
            XWPFRun r1 = p1.CreateRun();
            r1.SetText("1、转写结果");
            r1.IsBold = true;   //字体加粗
            r1.SetColor("FF0000");  //红色

            // Blocks split only on a CRLF blank line, e.g. "a\r\n\r\nb" gives two paragraphs.
            // Content with no CRLF pair stays one paragraph, and IgnoreCase has no effect on this
            // pattern.
            string[] sArray = Regex.Split(content, "\r\n\r\n", RegexOptions.IgnoreCase);
            foreach (string scontent in sArray)
            {

                XWPFParagraph p2 = docx.CreateParagraph();
                // The value is in twentieths of a point, so 500 indents the first line by 25 pt.
                p2.IndentationFirstLine = 500;
                XWPFRun r2 = p2.CreateRun();
                r2.SetFontFamily("宋体", FontCharRange.EastAsia); //宋体
                r2.FontSize = 12; //大小为12号
                r2.SetTextPosition(7);
                r2.SetText(scontent);
            }
            // FileMode.Create replaces any existing file at path.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                docx.Write(stream);
                stream.Close();
            }
        }
        /// <summary>
        /// 读取Word文档
        /// </summary>
        public static string WordRead(string path)
        {
            //读取文档
            XWPFDocument doc_r;
            //读取
            using (FileStream file = File.OpenRead(path))
            {
                doc_r = new XWPFDocument(file);

                //声明内容
                StringBuilder sb = new StringBuilder();


                // Only the Paragraphs collection is visited, and paragraphs that are empty or hold
                // only whitespace are skipped.
                foreach (XWPFParagraph p in doc_r.Paragraphs)
                {
                    String _temp = p.ParagraphText;
                    if (_temp.Trim() != "")
                    {
                        // AppendLine ends every kept paragraph with a newline, including the last
                        // one.
                        sb.AppendLine(_temp);
                    }
                }
                return sb.ToString();

            }
        }
    }
}
