/*
 * Shows a small, semi-transparent, always-on-top window that accepts photos dragged onto it and
 * hands them to the main PhotoSync object for sending. DragDropForm_DragDrop turns a drop into a
 * file list, then queues startSync on the UI thread with BeginInvoke. Drops stay disabled until
 * sendFiles reports failure. The right-click menu mirrors the tray menu: most items forward to
 * handlers on _parent, the hide item closes the form, and FormClosing tells the parent the form is
 * gone. The form needs a non-null parent from construction onward, because the constructor and
 * several handlers call into it.
 */
namespace PhotoSync {
    using log4net;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    public partial class DragDropForm : Form {
        private static readonly ILog log = LogManager.GetLogger("DragDropForm");
        private PhotoSync _parent;
        /// <summary>
        /// Last file list taken from a drop; reset at the start of each drop and cleared again when
        /// sending fails.
        /// </summary>
        private string[] files;

        private void DragDropForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Runs only on a close while the setting is still true: the flag is saved as false, so
            // the balloon tip explaining the setting appears once across runs.
            if (Properties.Settings.Default.showDragDropQuestion == true) {
                Properties.Settings.Default.showDragDropQuestion = false;
                Properties.Settings.Default.Save();
                _parent.trayIcon.ShowBalloonTip(0, Strings.Info, Strings.msgDragDropSettings, ToolTipIcon.Info);
            }
            // Called on every close, including a close from the hide menu item.
            _parent.dragDropFormClosed();
        }

        public DragDropForm(PhotoSync parent) {
            this.InitializeComponent();
            _parent = parent;
            this.AllowDrop = true;
            this.label1.Text = Strings.labelDragDropForm;
            this.DragEnter += new DragEventHandler(this.DragDropForm_DragEnter);
            this.DragDrop += new DragEventHandler(this.DragDropForm_DragDrop);
            // Created once here and passed to BeginInvoke on each drop.
            _startSyncDelegate = new DelegateStartSync(this.startSync);

            this.menuItemAbout.Text = Strings.about + "...";
            this.menuItemSettings.Text = Strings.settingsLabel;
            this.menuItemSend.Text = Strings.sendPhotos + "...";
            this.menuItemDragDrop.Text = Strings.HideDragDrop;
            this.menuItemRestartPhotoSyncService.Text = Strings.RestartPhotoSyncService;
            this.menuItemCheckForUpdates.Text = Strings.checkForUpdates + "...";
            this.menuItemQuickstart.Text = Strings.quickStartHelp + "...";
            this.menuItemQuit.Text = Strings.quit;
            // The sync folder item's text comes from the parent rather than from Strings.
            this.menuItemSyncFolder.Text = _parent.getSyncFolderMenuText();
            this.menuItemHelp.Text = Strings.Help;
            this.labelRightClick.Text = Strings.rightclickForMenu;
            this.menuItemHelpCenter.Text = Strings.HelpCenter;
            this.menuItemSupport.Text = Strings.tutorials;
            this.menuItemAppLog.Text = Strings.applog + "...";
        }

        private void DragDropForm_DragEnter(object sender, DragEventArgs e) {
            // Copy is offered for text, symbolic links and file drops; anything else shows the
            // no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) ||
                e.Data.GetDataPresent(DataFormats.Text) ||
                e.Data.GetDataPresent(DataFormats.SymbolicLink)) {
                e.Effect = DragDropEffects.Copy;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        private void DragDropForm_DragDrop(object sender, DragEventArgs e) {
            e.Effect = DragDropEffects.None;
            files = null; // a drop that yields no files sends nothing
            // Text is checked before the other formats, so when a source offers both text and a
            // file drop, the text branch wins and the file drop is ignored.
            if (e.Data.GetDataPresent(DataFormats.Text)) {
                //got url or another file (mostly jpg)
                try {
                    string text = (string)e.Data.GetData(DataFormats.Text);
                    if (text.ToLower().StartsWith("http://")) {
                        string ext = System.IO.Path.GetExtension(System.IO.Path.GetFileName(text));
                        if (ext.Length > 0 && !ext.ToLower().Equals(".html") && !ext.ToLower().Equals(".htm")) {
                            var list = new System.Collections.Generic.List<string> { text };
                            files = list.ToArray();
                        }
                    }
                } catch (Exception ex) {
                    if (log.IsErrorEnabled) {
                        log.Error("Dropping text data did not work: " + ex.Message);
                    }
                }
            } else if (e.Data.GetDataPresent(DataFormats.SymbolicLink)) {
                //symlink is skipped, not supported (long path): http://www.codeproject.com/Articles/21390/Symlink-Kit-The-NTFS-Links-Library?fid=582523#sso-proposal-jump
                try {
                    // This branch only logs the link; files stays null, so nothing is sent.
                    if (log.IsDebugEnabled) {
                        log.Debug(e.Data.GetData(DataFormats.SymbolicLink));
                    }
                } catch (Exception ex) {
                    if (log.IsErrorEnabled) {
                        log.Error("Cannot drag & drop symbolic link: " + ex.Message);
                    }
                }
            } else if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                //user dropped a file/dir via file drop interface
                try {
                    // If the data is not a string array the cast throws before assignment, so the
                    // error is logged and files stays null.
                    files = (string[])e.Data.GetData(DataFormats.FileDrop);
                } catch (Exception ex) {
                    if (log.IsErrorEnabled) {
                        log.Error("Dropping file data did not work: " + ex.Message);
                    }
                }
            }
            if (files != null) {
                try {
                    // Disabling drops first stops a second drop from starting another send before
                    // startSync runs.
                    this.AllowDrop = false;
                    // BeginInvoke queues startSync on the UI thread and returns at once, so this
                    // handler finishes before sendFiles is called.
                    BeginInvoke(_startSyncDelegate, new object[] { files });
                } catch (Exception ex) {
                    if (log.IsErrorEnabled) {
                        log.Error("Cannot invoke drag & drop action: " + ex.Message);
                    }
                }
            }
        }

        private delegate void DelegateStartSync(string[] files);
        private DelegateStartSync _startSyncDelegate;

        private void startSync(string[] files) {
            // On failure the form becomes droppable again; on success AllowDrop is left false
            // here.
            if (PhotoSync.Instance.sendFiles(files) == false) {
                this.files = null;
                this.AllowDrop = true;
            }
        }

        /*
         * Context Menu Button actions
         */

        private void photoSyncMenu_Opening(object sender, CancelEventArgs e) {
        }

        /// <summary>
        /// Handles the hide item. Closing raises FormClosing, which notifies the parent.
        /// </summary>
        private void menuItemDragDrop_Click(System.Object sender, System.EventArgs e) {
            this.Close();
        }

        private void menuItemAbout_Click(object sender, System.EventArgs e) {
            // The About dialog is modal and blocks this form until it is closed.
            AboutForm f = new AboutForm();
            f.ShowDialog();
        }

        private void menuItemSettings_Click(System.Object sender, System.EventArgs e) {
            // This handler and the ones below reuse the parent's tray menu handlers, passing on
            // this form's sender and event args.
            _parent.menuItemSettings_Click(sender, e);
        }

        /// <summary>
        /// The Quit item goes to the parent, unlike menuItemDragDrop_Click, which only closes this
        /// form.
        /// </summary>
        private void menuItemQuit_Click(object sender, EventArgs e) {
            _parent.menuItemQuit_Click(sender, e);
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e) {
            _parent.menuItemCheckForUpdates_Click(sender, e);
        }

        private void menuItemQuickstart_Click(object sender, EventArgs e) {
            _parent.menuItemQuickstart_Click(sender, e);
        }

        private void menuItemRestartPhotoSyncService_Click(object sender, EventArgs e) {
            _parent.menuItemRestartPhotoSyncService_Click(sender, e);
        }

        private void menuItemSend_Click(object sender, EventArgs e) {
            _parent.menuItemSend_Click(sender, e);
        }

        private void menuItemSyncFolder_Click(object sender, EventArgs e) {
            _parent.menuItemSyncFolder_Click(sender, e);
        }

        private void menuItemHelpCenter_Click(object sender, EventArgs e) {
            _parent.menuItemHelpCenter_Click(sender, e);
        }

        private void menuItemSupport_Click(object sender, EventArgs e) {
            _parent.menuItemSupport_Click(sender, e);
        }

        private void menuItemAppLog_Click(object sender, EventArgs e) {
            _parent.menuItemAppLog_Click(sender, e);
        }
    }
}
