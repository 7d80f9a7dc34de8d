/*
 * Opens save dialogs and returns the chosen path, or null when cancelled. Each public method sets
 * up a SaveFileDialog and hands it to Show, which restores Environment.CurrentDirectory after
 * ShowDialog.
 */
using System;
using Microsoft.Win32;

namespace elteNia.util
{
    /// <summary>
    /// Save dialogs: the chosen path, or null when cancelled. Environment.CurrentDirectory is put
    /// back.
    /// </summary>
    static class FileDialogUtil
    {
        public static string SelectSaveFile(string defaultFileName, string filter)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = defaultFileName;
            dialog.Filter = filter;
            return Show(dialog);
        }

        /// <summary>
        /// The two-argument overload only forwards to SelectSaveFile.
        /// </summary>
        public static string SelectSaveFile2(string defaultFileName, string filter)
        {
            return SelectSaveFile(defaultFileName, filter);
        }

        /// <summary>
        /// Starts in initialDirectory with defaultFileName; the path returned has the extension
        /// (e.g. ".mp3").
        /// </summary>
        public static string SelectSaveFile2(string initialDirectory, string defaultFileName, string extension)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = initialDirectory;
            dialog.FileName = defaultFileName;
            dialog.DefaultExt = extension;
            dialog.AddExtension = true;
            // With extension ".mp3" the filter becomes "*.mp3|*.mp3", a single entry whose label
            // and pattern are the same.
            dialog.Filter = "*" + extension + "|*" + extension;
            return Show(dialog);
        }

        private static string Show(SaveFileDialog dialog)
        {
            string currentDirectory = Environment.CurrentDirectory;
            string file = null;
            if (dialog.ShowDialog() == true)
            {
                file = dialog.FileName;
            }
            // Runs whether the user chose a file or cancelled.
            Environment.CurrentDirectory = currentDirectory;
            return file;
        }
    }
}
