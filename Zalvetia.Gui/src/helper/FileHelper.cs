/*
 * Shows modal open and save dialogs from Microsoft.Win32, filtered to media or JSON files, and
 * returns the chosen path or paths.
 */
using Microsoft.Win32;

namespace Zalvetia.Gui.helper
{
    /// <summary>
    /// File dialogs; each returns null when the user cancels.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Each entry is a label followed by ';'-separated patterns, with '|' between parts. Video
        /// is the first entry and is selected by default, so pictures appear only after switching
        /// to Picture or All.
        /// </summary>
        private const string MediaFilter = "Video|*.mp4;*.mov;*.avi;*.mkv;*.wmv;*.flv;*.webm|Picture|*.png;*.jpg;*.jpeg;*.bmp|All|*.*";
        private const string JsonFilter = "JSON|*.json";

        public static string OpenFileDialog()
        {
            var dialog = new OpenFileDialog { Filter = MediaFilter };
            // ShowDialog returns a nullable bool, so a dialog that is cancelled or closed (false
            // or null) gives null.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public static string[] SelectMultiVideo()
        {
            var dialog = new OpenFileDialog { Filter = MediaFilter, Multiselect = true };
            return dialog.ShowDialog() == true ? dialog.FileNames : null;
        }

        public static string SelectFileDialog()
        {
            var dialog = new OpenFileDialog { Filter = JsonFilter };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public static string SaveFileDiaolog(string defaultName)
        {
            var dialog = new SaveFileDialog { Filter = JsonFilter, FileName = defaultName };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
