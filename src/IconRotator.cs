/*
 * Animates the tray icon on whatever thread calls DoWork, stepping through four resource frames
 * every half second until RotateStop is called.
 */
namespace PhotoSync {
    using log4net;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Threading;

    internal class IconRotator {
        private static readonly ILog log = LogManager.GetLogger("IconRotator");
        /// <summary>
        /// Volatile, so the loop in DoWork sees a stop set from another thread; the loop ends
        /// within about 500 ms.
        /// </summary>
        private volatile bool _shouldStop = false;
        private int iconPosition;
        private NotifyIcon trayIcon;

        public IconRotator(NotifyIcon trayIcon) {
            iconPosition = 0;
            this.trayIcon = trayIcon;
        }

        public void DoWork() {
            while (!_shouldStop) {
                increaseIconPosition();
                System.Threading.Thread.Sleep(500);
            }
        }

        public void RotateStop() {
            _shouldStop = true;
        }

        private void setIconAtPosition(int position) {
            // The tray paints on the UI thread, so the icon is set there.
            PhotoSync.Instance.BeginInvoke(new MethodInvoker(() => {
                try {
                    // The frame name is built from the field when the queued call runs; a missing
                    // resource or failed cast leaves the icon unchanged.
                    this.trayIcon.Icon = (Icon)global::PhotoSync.Properties.Resources.ResourceManager.GetObject("animate_" + iconPosition);
                } catch (Exception) {
                }
            }));
        }

        private void increaseIconPosition() {
            this.iconPosition++;
            // The position cycles 0, 1, 2, 3, 0; it is raised before use, so the first frame shown
            // is animate_1.
            if (this.iconPosition > 3) {
                this.iconPosition = 0;
            }
            setIconAtPosition(this.iconPosition);
        }
    }
}
