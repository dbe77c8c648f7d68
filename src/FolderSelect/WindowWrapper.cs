/*
 * Wraps a raw window handle as IWin32Window so it can be passed where WinForms expects an owner
 * window.
 */
using System;
using System.Windows.Forms;

namespace FolderSelect
{
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        private IntPtr _hwnd;
    }
}
