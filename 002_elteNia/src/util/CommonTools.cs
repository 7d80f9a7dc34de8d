using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace elteNia.util
{
    /// <summary>
    /// Open dialogs, script import and the script's length. The dialogs put
    /// Environment.CurrentDirectory back, because the program's paths are relative to it.
    /// </summary>
    static class CommonTools
    {
        /// <summary>
        /// The script's character count (white space not counted), for the length limit and the
        /// price. WordsUtil.GetLength is the same count.
        /// </summary>
        public static int GetTxtLen(string text)
        {
            return text.Count(c => !char.IsWhiteSpace(c));
        }

        /// <summary>
        /// The chosen paths, or null when the dialog is cancelled. filter may be null.
        /// </summary>
        public static string[] chooseFile(string filter, bool multiselect)
        {
            string currentDirectory = Environment.CurrentDirectory;
            OpenFileDialog dialog = new OpenFileDialog();
            if (filter != null)
            {
                dialog.Filter = filter;
            }
            dialog.Multiselect = multiselect;
            string[] files = null;
            if (dialog.ShowDialog() == true)
            {
                files = dialog.FileNames;
            }
            Environment.CurrentDirectory = currentDirectory;
            return files;
        }

        /// <summary>
        /// The chosen folder, or null when cancelled. An open dialog that takes any name stands in
        /// for a folder dialog: the folder the user is in when pressing Open is returned.
        /// </summary>
        public static string chooseDirectory()
        {
            string currentDirectory = Environment.CurrentDirectory;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.ValidateNames = false;
            dialog.CheckFileExists = false;
            dialog.CheckPathExists = true;
            dialog.FileName = "选择文件夹";
            string dir = null;
            if (dialog.ShowDialog() == true)
            {
                dir = Path.GetDirectoryName(dialog.FileName);
            }
            Environment.CurrentDirectory = currentDirectory;
            return dir;
        }

        /// <summary>
        /// The text of the chosen file (Word for .doc/.docx, else a text file), or null when
        /// cancelled.
        /// </summary>
        public static string importFile(string filter)
        {
            string[] files = chooseFile(filter, false);
            if (files == null)
            {
                return null;
            }
            string ext = Path.GetExtension(files[0]).ToLower();
            if (ext == ".doc" || ext == ".docx")
            {
                return WordUtil.WordRead(files[0]);
            }
            return TxtUtil.TxtRead(files[0]);
        }
    }
}
