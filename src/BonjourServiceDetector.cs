using System;
using System.Threading;
using System.Windows.Forms;
using log4net;
using ZeroconfService;

namespace PhotoSync
{
    /// <summary>
    /// The thread that watches the Bonjour service. Each cycle it shows in the tray menu whether
    /// the service can be reached; while it can and the program's service is not running, it
    /// announces the service, with the warning balloon when Bonjour has just come back. When
    /// Bonjour is gone, the published service is stopped so it is announced again on its return.
    /// </summary>
    public class BonjourServiceDetector
    {
        private static readonly ILog log = LogManager.GetLogger("BonjourServiceDetector");

        /// <summary>Time between two checks, in milliseconds.</summary>
        public const int Cycle = 5000;

        private volatile bool shouldStop = false;

        /// <summary>
        /// The menu and the service are handled on the UI thread through BeginInvoke, so this
        /// thread never waits for the UI thread, which spins on it after RequestStop.
        /// </summary>
        public void DoWork()
        {
            bool wasRunning = true;

            while (!shouldStop)
            {
                bool running = true;
                try
                {
                    string daemon = NetService.DaemonVersion;
                }
                catch (DNSServiceException e)
                {
                    running = false;
                    if (log.IsDebugEnabled)
                        log.Debug("Bonjour service not running: " + e.Message);
                }

                bool withWarning = running && !wasRunning;
                wasRunning = running;

                try
                {
                    PhotoSync photoSync = PhotoSync.Instance;
                    photoSync.BeginInvoke(new MethodInvoker(delegate
                    {
                        photoSync.setBonjourServiceMenuItemText(Strings.BonjourStatus + ": " + (running ? Strings.Running : Strings.NotRunning));

                        if (running && !photoSync.photoSyncServiceIsRunning)
                            photoSync.announcePhotoSyncService(withWarning);
                        else if (!running && photoSync.isPublished())
                            photoSync.stopPhotoSyncService();
                    }));
                }
                catch (Exception e)
                {
                    // The form has no handle yet or is already gone.
                    if (log.IsDebugEnabled)
                        log.Debug("Bonjour Detector: " + e.Message);
                }

                for (int waited = 0; waited < Cycle && !shouldStop; waited += 100)
                    Thread.Sleep(100);
            }
        }

        /// <summary>Returns at once; DoWork ends within a tenth of a second.</summary>
        public void RequestStop()
        {
            shouldStop = true;
        }
    }
}
