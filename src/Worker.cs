using System;
using System.Windows.Forms;
using Kayak.Http;
using log4net;

namespace PhotoSync
{
    /// <summary>
    /// The receive side: an HTTP server on the port setting that serves the phone with a
    /// PhotoSyncRequestDelegate. The constructor binds the port, so a port in use throws to
    /// startWorker; DoWork serves on its own thread until RequestStop.
    /// </summary>
    public class Worker
    {
        private static readonly ILog log = LogManager.GetLogger("Worker");

        private PhotoSyncRequestDelegate requestDelegate;
        private HttpServer server;

        public Worker(PhotoSync container, string savePath, NotifyIcon trayIcon, bool openAfterTransfer)
        {
            requestDelegate = new PhotoSyncRequestDelegate(container, savePath, trayIcon, openAfterTransfer);
            server = new HttpServer(Properties.Settings.Default.port, requestDelegate, requestDelegate);
        }

        public void DoWork()
        {
            if (log.IsInfoEnabled)
                log.Info("Receiving on port " + Properties.Settings.Default.port);
            server.Run();
            if (log.IsInfoEnabled)
                log.Info("Receiving stopped");
        }

        public void RequestStop()
        {
            server.Stop();
        }

        public void setOpenAfterTransfer(bool openAfterTransfer)
        {
            requestDelegate.setOpenAfterTransfer(openAfterTransfer);
        }

        public int getTransferState()
        {
            return requestDelegate.getTransferState();
        }
    }
}
