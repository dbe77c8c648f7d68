// PENDING: minimal declarations, replaced by the real classes.
using System;
using System.Windows.Forms;
namespace PhotoSync
{
    public class QuickstartForm : Form { public QuickstartForm() { } public QuickstartForm(bool b) { } }
    public class ContextMenuAdder { }
    public class ContextMenuRemover { }
}
namespace FolderSelect
{
    public class FolderSelectDialog
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }
        public bool ShowDialog(IntPtr owner) { return false; }
    }
}
