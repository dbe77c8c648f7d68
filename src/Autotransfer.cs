/*
 * Sends one file to a device over HTTP as a chain of asynchronous steps. It probes the configured
 * address, falls back to the hostname if that probe fails, then opens a session with
 * startTransfer, uploads the file and closes the session with stopTransfer. Each step starts the
 * next one from its completion callback. Every request in a run carries the same X-Session value,
 * and useHostname keeps later requests on whichever endpoint answered. The result reaches the
 * caller through the completion delegate as true or false, and Transferring stays true until then.
 */
using PhotoSync;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using System.IO.Compression;
using System.Diagnostics;

using log4net;

using System.Windows.Forms;

namespace PhotoSync
{
	public class Autotransfer
	{
		private static readonly ILog log = LogManager.GetLogger("Autotransfer");
        private bool starting = false;
        /// <summary>
        /// The first stopTransfer call sets this and nothing here clears it, so each instance sends
        /// at most one stopTransfer request.
        /// </summary>
        private volatile bool stopping = false;
		/// <summary>
		/// Generated in startTransfer and sent as X-Session on the start, upload and stop requests,
		/// so the device can tie the three requests together.
		/// </summary>
		private string x_session;
		private string x_filename;
        private AutotransferCompletedDelegate autotransferDelegate;

        private string autotransferPath;
        private string autotransferFilename;
        /// <summary>
        /// True from construction until a failure path or stopTransferDidComplete clears it, which
        /// happens just before the delegate is called.
        /// </summary>
        private bool _isTransferring;
        /// <summary>
        /// Nothing here changes this, so the start request always sends -1 as the target mount
        /// point.
        /// </summary>
        private int mountPoint = -1;
        /// <summary>
        /// Whichever alive check succeeds overwrites this before getUploadURL is first used, so the
        /// initial value never reaches a request.
        /// </summary>
        private bool useHostname = true;

        public Autotransfer(string path, string filename, AutotransferCompletedDelegate del)
        {
            autotransferDelegate = del;
            autotransferFilename = filename;
            autotransferPath = path;
            _isTransferring = true;

            // The constructor returns before any network result exists; the outcome arrives later
            // through del.
            addressAliveCheck();
        }

        public bool Transferring
        {
            get {
                return _isTransferring;
            }
        }

        private void hostnameAliveCheck()
        {
            try
            {
                // If building or starting the check throws, the catch below drops the exception,
                // neither callback branch runs and the delegate is not called.
                AsyncAliveChecker checker = new AsyncAliveChecker("http://" + getUploadHostname() + "/alive");
                if (log.IsDebugEnabled)
                {
                    log.Debug("check http://" + getUploadHostname() + "/alive");
                }
                checker.startCheck((ex) =>
                {
                    // A clean hostname probe selects the hostname for every later request.
                    if (ex == null)
                    {
                        useHostname = true;
                        startTransfer();
                    }
                    else
                    {
                        // Both endpoints failed, so the run ends without sending a startTransfer
                        // request.
                        _isTransferring = false;
                        autotransferDelegate(false);
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The numeric address is tried first; if it fails, control goes on to the hostname check
        /// instead of reporting failure.
        /// </summary>
        private void addressAliveCheck()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("check http://" + getUploadAddress() + "/alive");
                }
                AsyncAliveChecker checker = new AsyncAliveChecker("http://" + getUploadAddress() + "/alive");
                checker.startCheck((ex) =>
                {
                    if (ex == null)
                    {
                        useHostname = false;
                        startTransfer();
                    }
                    else
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.Error("Could not find melnobex hub " + getUploadAddress());
                        }
                        // try hostname
                        hostnameAliveCheck();
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns "host:port" built from the settings for the endpoint that passed its alive
        /// check.
        /// </summary>
        private string getUploadURL()
        {
            if (useHostname)
            {
                return getUploadHostname();
            }
            return getUploadAddress();
        }
        private string getUploadAddress()
        {
            return String.Format("{0}:{1}", Properties.Settings.Default.autotransferDeviceAddress, Properties.Settings.Default.autotransferDevicePort);
        }
        private string getUploadHostname()
        {
            return String.Format("{0}:{1}", Properties.Settings.Default.autotransferDeviceHostname, Properties.Settings.Default.autotransferDevicePort);
        }

        private void startTransfer()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("send startTransfer");
            }
            starting = true;
            // A new GUID for each run; uploadFileToDevice and stopTransfer reuse it, so this must
            // run before them.
            this.x_session = Guid.NewGuid().ToString();
            Console.WriteLine("startTransfer");
            Dictionary<string, string> extraHeaders = new Dictionary<string, string>();

            extraHeaders.Add("X-Session", this.x_session);
            // Text values go out as Base64 of their UTF-8 bytes so non-ASCII names stay
            // header-safe; the device name header is left out when the setting is null.
            if (Properties.Settings.Default.machineName != null)
            {
                extraHeaders.Add("X-PhotoSync-Devicename", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Properties.Settings.Default.machineName)));
            }
            extraHeaders.Add("X-PhotoSync-TargetalbumName", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Properties.Settings.Default.autotransferDeviceTargetAlbum)));
            extraHeaders.Add("X-PhotoSync-TargetalbumID", "new");
            extraHeaders.Add("X-PhotoSync-Filecount", "1");
            extraHeaders.Add("X-PhotoSync-Devicemodel", "win");
            extraHeaders.Add("X-PhotoSync-Targetmountpoint", mountPoint.ToString());

            try
            {
                // The string "1" ignores the "#" format, so a machine name "PC" gives
                // "PC\nReceived Files\n1\nwin".
                string postData = String.Format("{0}\n{1}\n{2:#}\n{3}",
                    Properties.Settings.Default.machineName, "Received Files", "1", "win");
                AsyncUploader uploader = new AsyncUploader("http://" + getUploadURL() + "/startTransfer");
                uploader.startUpload((ex) =>
                {
                    startTransferDidComplete(ex);
                }, (now, total) =>
                {

                }, (ex) =>
                {

                }, postData, extraHeaders);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only a clean start leads to the upload; a failed start reports false and sends no
        /// stopTransfer.
        /// </summary>
        private void startTransferDidComplete(Exception completed)
        {
            if (completed == null)
            {
                uploadFileToDevice(Path.Combine(autotransferPath, autotransferFilename));
            }
            else
            {
                _isTransferring = false;
                autotransferDelegate(false);
            }
        }

        private void fileUploadDidComplete(Exception completed)
        {
            // An exception with an empty message counts as success, the same rule the upload
            // callback applies.
            if (completed != null)
            {
                if (completed.Message.Length == 0)
                {
                    completed = null;
                }
            }
            // Both branches call stopTransfer and pass the upload result along, so the session is
            // closed even after an upload error.
            if (completed == null)
            {
                stopTransfer(completed);
            }
            else
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("Error uploading file to melnobex hub " + completed.Message);
                }
                stopTransfer(completed);
            }
        }

        private void stopTransferDidComplete(Exception completed)
        {
            // The source file is deleted only if the upload succeeded and the delete setting is
            // on; a failed delete is ignored and success is still reported.
            if (completed == null && Properties.Settings.Default.autotransferDeleteAterTransfer)
            {
                try
                {
                    File.Delete(Path.Combine(autotransferPath, autotransferFilename));
                }
                catch (Exception)
                {

                }
            }
            _isTransferring = false;
            // The reported result is the upload's result; the stop request's own exception is
            // never looked at.
            if (completed == null)
            {
                autotransferDelegate(true);
            }
            else
            {
                autotransferDelegate(false);
            }
        }

        private void uploadFileToDevice(string filepath)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("start upload of " + filepath);
            }
            this.x_filename = Path.GetFileName(filepath);
            Dictionary<string, string> extraHeaders = new Dictionary<string, string>();

            extraHeaders.Add("X-Session", this.x_session);
            string parentFolder = null;
            try
            {
                // For a file path, Parent is the folder that holds the file; if there is no
                // parent, the exception is caught and the header is left out.
                parentFolder = (new DirectoryInfo(filepath)).Parent.Name;
                if (parentFolder != null && parentFolder.Length > 0)
                {
                    extraHeaders.Add("X-PhotoSync-Parentfolder", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(parentFolder)));
                }
            }
            catch (Exception)
            {

            }

            try
            {
                FileInfo finfo = new FileInfo(filepath);
                // Whole seconds since the Unix epoch, truncated to int.
                int creationTime = (int)(finfo.CreationTimeUtc.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
                int lastModified = (int)(finfo.LastWriteTimeUtc.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

                // Sends the earlier of the two times; for example, creation 500 and last write 300
                // sends "300".
                extraHeaders.Add("X-PhotoSync-CreationDate", (lastModified < creationTime) ? Convert.ToString(lastModified) : Convert.ToString(creationTime));
            }
            catch (Exception)
            {

            }

            extraHeaders.Add("X-PhotoSync-Filename", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(this.x_filename)));

            try
            {
                // The upload path is a new GUID plus the original extension, for example ".jpg";
                // the real name travels in X-PhotoSync-Filename.
                string uri = "http://" + getUploadURL() + "/" + Guid.NewGuid().ToString() + Path.GetExtension(filepath);

                AsyncUploader uploader = new AsyncUploader(filepath, uri);
                uploader.startUpload((ex) =>
                {
                    // An empty message is turned into null here, so fileUploadDidComplete sees it
                    // as success.
                    if (ex != null)
                    {
                        if (ex.Message.Length == 0)
                        {
                            ex = null;
                        }
                    }

                    fileUploadDidComplete(ex);
                }, (now, total) =>
                {
                    // The progress callback only writes counts to the console; nothing else uses
                    // them.
                    Console.WriteLine(String.Format("Progress: {0}/{1}", now, total));
                }, (ex) =>
                {

                }, null, extraHeaders);

            }
            catch (Exception)
            {
            }
        }

        private void stopTransfer(Exception transfercompletion)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("send stopTransfer");
            }
            Dictionary<string, string> extraHeaders = new Dictionary<string, string>();

            extraHeaders.Add("X-Session", this.x_session);
            // The session is cleared before the stop is sent, whether the upload succeeded or
            // failed.
            starting = false;
            // A repeat call still builds its headers but sends no request and never calls
            // stopTransferDidComplete.
            if (!stopping)
            {
                stopping = true;
                try
                {
                    string postData = "action";
                    AsyncUploader uploader = new AsyncUploader("http://" + getUploadURL() + "/stopTransfer");
                    // The original upload result is captured in the closure and passed on,
                    // whatever the stop request itself returns.
                    uploader.startUpload((ex) =>
                    {
                        try
                        {
                            stopTransferDidComplete(transfercompletion);
                        }
                        catch (System.InvalidOperationException)
                        {

                        }
                    }, (now, total) =>
                    {

                    }, (ex) =>
                    {

                    }, postData, extraHeaders);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
