using System;
using System.Windows.Forms;

namespace FolderSelect
{
    /// <summary>
    /// The folder picker used from Windows 7 on, here over the framework's FolderBrowserDialog.
    /// FileName holds the chosen folder after ShowDialog returned true.
    /// </summary>
    public class FolderSelectDialog
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }

        /// <summary>True when a folder was chosen; IntPtr.Zero shows the dialog without owner.</summary>
        public bool ShowDialog(IntPtr owner)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title;
                dialog.SelectedPath = InitialDirectory ?? "";
                dialog.ShowNewFolderButton = true;

                DialogResult result = owner == IntPtr.Zero ? dialog.ShowDialog() : dialog.ShowDialog(new WindowWrapper(owner));
                if (result != DialogResult.OK)
                    return false;

                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
