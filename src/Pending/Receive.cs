// PENDING: minimal declarations, replaced by the real classes.
using System;
using System.Windows.Forms;
namespace PhotoSync
{
    public class Worker
    {
        public Worker(PhotoSync container, string savePath, NotifyIcon trayIcon, bool openAfterTransfer) { }
        public void DoWork() { }
        public void RequestStop() { }
        public void setOpenAfterTransfer(bool b) { }
        public int getTransferState() { return 0; }
    }
    public class ListenerError : Form { }
}
