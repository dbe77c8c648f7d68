/*
 * Shows a progress window while a queue of local paths or http URLs is sent one file after another
 * to a device over HTTP. startTransfer posts session headers to /startTransfer, and every
 * completion is marshalled to the UI thread. There, didCompleteDataUpload starts the first file,
 * and didCompleteFileUpload deletes any temporary copy and starts the next. When the queue runs
 * empty, an error occurs or the user cancels, stopTransfer posts /stopTransfer, and the window
 * closes once that request completes. The pending queue is saved as JSON in the application
 * settings after every dequeue, so on close checkResume can offer to send the files that were
 * left. Nothing is sent until beginWithUpload is called after construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Pipes;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Linq;

namespace PhotoSync
{
	public class TransferWindow : Form
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger("TransferWindow");

		/// <summary>
		/// Pending queue. It is the caller's list itself, not a copy, and getNextFileForUpload
		/// removes entries from its front, so the caller sees it shrink.
		/// </summary>
		private List<string> uploadFiles;
		/// <summary>
		/// Snapshot of the full list taken at construction. uploadFileToDevice searches it for
		/// files that share a base name, and it can still find them after they have left the queue.
		/// </summary>
		private List<string> allUploadFiles;
		private string uploadIP;
		/// <summary>
		/// fileCount is the queue size at beginWithUpload. fileCounter is reset to 0 there and
		/// incremented before each file, so the first file shows as 1 of fileCount.
		/// </summary>
		private int fileCount;
		private int fileCounter = 1;
		private IconRotator rotator;
		private Thread rotatorThread;
		private string albumName;
		private string albumID;
		private int mountPoint = -1;
		private static ManualResetEvent allDone = new ManualResetEvent(false);

		/// <summary>
		/// Set once stopTransfer has posted /stopTransfer. A later stopTransfer call then closes
		/// the window instead of posting again.
		/// </summary>
		volatile private bool stopping = false;
		/// <summary>
		/// True from startTransfer until stopTransfer, so the completion of the start request is
		/// read as the go-ahead for the first file.
		/// </summary>
		private bool starting = false;
		/// <summary>
		/// Makes the next completion handler call stopTransfer instead of taking another file.
		/// </summary>
		private bool cancelling = false;
		/// <summary>
		/// isTempfile and nextFile tell didCompleteFileUpload which downloaded or resized copy to
		/// delete after its upload. getNextFileForUpload also writes nextFile, but while isTempfile
		/// is false that path is not deleted.
		/// </summary>
		private bool isTempfile = false;
		private string nextFile;
		/// <summary>
		/// Name of the entry as queued, sent base64-encoded even when a temporary copy is what gets
		/// uploaded.
		/// </summary>
		private string x_filename;
		/// <summary>
		/// A new GUID for each transfer, sent as X-Session on the start request, the stop request
		/// and every file request.
		/// </summary>
		private string x_session;
		/// <summary>
		/// Guard so that checkResume does not prompt a second time while its own dialog is open.
		/// </summary>
		private bool showResumeMessage = false;

		/// <summary>
		/// Handlers are kept in delegate fields so that upload callbacks on other threads can queue
		/// them on the UI thread with BeginInvoke or Invoke.
		/// </summary>
		private delegate void DelegateStopTransfer();
		private delegate void DelegateCloseForm();
		private delegate void DelegateUploadFile(string s);
		private delegate void DelegateDidCompleteFileUpload(Exception e);
		private delegate void DelegateDidCompleteDataUpload(Exception e);
		private delegate void DelegateSetPercentage(Control c, string s);
		private delegate void DelegateSetImporting(Control c, string s);

		private DelegateStopTransfer _stopTransferDelegate;
		private DelegateCloseForm _closeFormDelegate;
		private DelegateUploadFile _uploadFileDelegate;
		private DelegateDidCompleteFileUpload _didCompleteFileUpload;
		private DelegateDidCompleteDataUpload _didCompleteDataUpload;
		private DelegateSetImporting setImportingDelegate = (a,b) => { a.Text = b; };
		private DelegateSetPercentage setPercentageDelegate = (a,b) => { a.Text = b; };

		private System.ComponentModel.IContainer components = null;
		private PictureBox picture;
		private Button cancelButton;
		private Label labelFileCounter;
		private Label labelPercentCounter;
		private ProgressBar progressBar;


		/// <summary>
		/// Stores the queue and persists it at once, so the list survives if the window closes
		/// before any file is sent. The transfer itself starts only with beginWithUpload.
		/// </summary>
		public TransferWindow(List<string> filesToUpload, string ip, string target, string albumname, string albumid, int mountpoint)
		{
			InitializeComponent();
			uploadFiles = filesToUpload;
			allUploadFiles = new List<string>(filesToUpload);
			setUploadFiles(uploadFiles);
			uploadIP = ip;
			albumName = albumname;
			albumID = albumid;
			mountPoint = mountpoint;
			this.Text = target;

			cancelButton.Text = Strings.Cancel;
			// The preview setting picks one of two fixed layouts. Without the preview, every
			// control moves up 140 pixels and the window is 140 pixels shorter.
			if (Properties.Settings.Default.transferPreview)
			{
				picture.Show();
				progressBar.Location = new Point(15, 155);
				labelFileCounter.Location = new Point(15, 181);
				labelPercentCounter.Location = new Point(12, 204);
				cancelButton.Location = new Point(109, 238);
				this.Size = new Size(298, 301);
			}
			else
			{
				picture.Hide();
				progressBar.Location = new Point(15, 15);
				labelFileCounter.Location = new Point(15, 41);
				labelPercentCounter.Location = new Point(12, 64);
				cancelButton.Location = new Point(109, 98);
				this.Size = new Size(298, 161);
			}
			if (!Properties.Settings.Default.showTransferWindow)
			{
				this.WindowState = FormWindowState.Minimized;
			}

			// Runs on every close, however it was triggered. It undoes the tray and menu changes
			// made by startTransfer, then offers to resume whatever is still in the saved queue.
			FormClosed += (object s, FormClosedEventArgs a) =>
			{
				PhotoSync.Instance.isTransferring = false;
				stopRotator();
				PhotoSync.Instance.menuItemCancelTransfer.Visible = false;
				PhotoSync.Instance.menuItemCancelTransfer.Click -= this.menuItemCancelTransfer_Click;
				this.Hide();
				checkResume();
			};

			_stopTransferDelegate = stopTransfer;
			_closeFormDelegate = this.Close;
			_uploadFileDelegate = uploadFileToDevice;
			_didCompleteFileUpload = didCompleteFileUpload;
			_didCompleteDataUpload = didCompleteDataUpload;
		}

		/// <summary>
		/// Reads the queue back from the settings, not from uploadFiles. Answering No clears the
		/// saved queue; Yes hands the remaining paths to BonjourScanner and shows its dialog only
		/// when it reports found files. For example, after a cancel the saved list is already
		/// empty, so no prompt appears.
		/// </summary>
		protected void checkResume()
		{
			if (showResumeMessage)
				return;
			if (Properties.Settings.Default.checkResume == false)
				return ;
			if (getUploadFiles().Count > 0)
			{
				showResumeMessage = true;
				DialogResult result = MessageBox.Show(Strings.checkResumeMessage, Strings.Application, MessageBoxButtons.YesNo);
				if (result == DialogResult.No)
				{
					setUploadFiles(new List<string>());
				}
				else
				{
					BonjourScanner scanner = new BonjourScanner(getUploadFiles().ToArray(), false, null);
					if (scanner.foundFiles > 0) {
						scanner.ShowDialog ();
					}
						
				}
			}
			// Resetting the guard lets a later close prompt again.
			showResumeMessage = false;
		}

		/// <summary>
		/// Stores the list as a JSON array in the uploadFiles setting and saves the settings
		/// immediately. If serializing or saving throws, the setting is reset to an empty array.
		/// </summary>
		public void setUploadFiles(List<string> files)
		{
			try
			{
				string json = JsonConvert.SerializeObject(files);
				Properties.Settings.Default.uploadFiles = json;
				Properties.Settings.Default.Save();
			}
			catch (Exception)
			{
				Properties.Settings.Default.uploadFiles="[]";
				Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// Inverse of setUploadFiles. Unreadable JSON gives an empty list instead of an exception.
		/// </summary>
		public List<string> getUploadFiles()
		{
			try
			{
				return JsonConvert.DeserializeObject<List<string>>(Properties.Settings.Default.uploadFiles);
			}
			catch (Exception) {
				return new List<string>();
			}
		}

		/// <summary>
		/// Adds the window-class style 0x200 (CS_NOCLOSE), which disables the title-bar close
		/// button, so the window is closed by the code rather than by the user.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				const int CP_NOCLOSE_BUTTON = 0x200;
				CreateParams myCp = base.CreateParams;
				myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
				return myCp;
			}
		}

		/// <summary>
		/// Resets the counters and the display, then sends the start request. The file uploads
		/// follow from that request's completion.
		/// </summary>
		public void beginWithUpload()
		{
			cancelling = false;
			fileCount = uploadFiles.Count;
			fileCounter = 0;
			labelFileCounter.Text = Strings.prepareUpload + "...";
			PhotoSync.Instance.setSyncMenuItemText(Strings.prepareUpload);
			labelPercentCounter.Text = "";
			progressBar.Value = 0;
			startTransfer();
		}

		/// <summary>
		/// Tray-menu cancel. It unsubscribes first, so a second click cannot cancel again, then
		/// runs the same path as the Cancel button.
		/// </summary>
		private void menuItemCancelTransfer_Click(object sender, EventArgs e)
		{
			PhotoSync.Instance.menuItemCancelTransfer.Click -= this.menuItemCancelTransfer_Click;
			PhotoSync.Instance.menuItemCancelTransfer.Visible = false;
			cancelButton_Click(sender, e);
		}

		/// <summary>
		/// Replaces any running animation with a new IconRotator thread on the tray icon, then
		/// spins until that thread is alive before returning.
		/// </summary>
		protected void startRotator() {
			stopRotator ();
			rotator = new IconRotator(PhotoSync.Instance.trayIcon);
			rotatorThread = new Thread(new ThreadStart(rotator.DoWork));
			rotatorThread.Start();
			if (log.IsDebugEnabled) {
				log.Debug ("main thread: Starting rotator thread...");
			}
			while (!rotatorThread.IsAlive) ;
		}

		/// <summary>
		/// Asks the rotator to stop, spins until its thread has ended, then sets a fixed tray icon.
		/// With no rotator it does nothing, so both stopTransfer and the close handler may call it.
		/// </summary>
		protected void stopRotator() {
			if (rotator != null) {
				rotator.RotateStop ();
				while (rotatorThread.IsAlive) ;
				rotator = null;
				rotatorThread = null;
				try {
					PhotoSync.Instance.trayIcon.Icon = Properties.Resources.animate_3;
				} catch (Exception e) {
					if (log.IsErrorEnabled) {
						log.Error ("Cannot set tray icon: " + e.Message);
					}
				}
			}
		}

		/// <summary>
		/// Shows the tray cancel item, starts the tray animation and posts the start request. The
		/// completion reaches didCompleteDataUpload on the UI thread. Exceptions while creating or
		/// starting the uploader are only logged.
		/// </summary>
		private void startTransfer()
		{
			starting = true;
			x_session = Guid.NewGuid().ToString();
			PhotoSync.Instance.isTransferring = true;

			PhotoSync.Instance.menuItemCancelTransfer.Visible = true;
			PhotoSync.Instance.menuItemCancelTransfer.Click += this.menuItemCancelTransfer_Click;

			// generate header dictionary
			Dictionary<string, string> dHeader = new Dictionary<string, string>();
			dHeader.Add("X-Session", x_session);
			// Free-text values such as the device and album names are sent as base64 of their
			// UTF-8 bytes.
			if (Properties.Settings.Default.machineName != null)
			{
				dHeader.Add("X-PhotoSync-Devicename", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Properties.Settings.Default.machineName)));
			}
			if (albumName != null)
			{
				dHeader.Add("X-PhotoSync-TargetalbumName", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(albumName)));
			}
			dHeader.Add("X-PhotoSync-Filecount", uploadFiles.Count.ToString());
			dHeader.Add("X-PhotoSync-Devicemodel", "win");
			dHeader.Add("X-PhotoSync-Targetmountpoint", mountPoint.ToString());
			if (albumID != null) {
				dHeader.Add("X-PhotoSync-TargetalbumID", albumID);
			}

			startRotator();

			try
			{
				// Body lines are the machine name, a fixed label, the file count and "win", plus
				// the album ID and name when both are set. The "#" format prints nothing for zero,
				// so an empty queue gives an empty third line.
				string msg = String.Format ("{0}\n{1}\n{2:#}\n{3}", Properties.Settings.Default.machineName, "Received Files",
						                 uploadFiles.Count, "win");
				if (albumID != null && albumName != null) {
					msg += String.Format ("\n{0}\n{1}", albumID, albumName);
				}
				AsyncUploader uploader = new AsyncUploader("http://" + uploadIP + "/startTransfer");
				uploader.startUpload((completed) =>
					{
						BeginInvoke(this._didCompleteDataUpload, completed);
					},
					(now, total) =>
					{
					},
					(importing) =>
					{
					},
					msg, dHeader);
			}
			catch (Exception e)
			{
				if (log.IsErrorEnabled) {
					log.Error (e.Message);
				}
			}
		}

		/// <summary>
		/// Undoes the running state and posts /stopTransfer at most once per window. The first call
		/// sets stopping, and the request's completion then closes the window, directly or through
		/// a second call here when cancelling. Clearing starting first keeps that completion from
		/// being read as the go-ahead for another file.
		/// </summary>
		private void stopTransfer()
		{
			PhotoSync.Instance.isTransferring = false;
			stopRotator();

			PhotoSync.Instance.menuItemCancelTransfer.Visible = false;
			PhotoSync.Instance.menuItemCancelTransfer.Click -= this.menuItemCancelTransfer_Click;
			PhotoSync.Instance.enableDragDrop();

			// generate header dictionary
			Dictionary<string,string> dHeader = new Dictionary<string,string>();
			dHeader.Add("X-Session", x_session);

			starting = false;
			if (!stopping) {
				stopping = true;
				try {
					string msg = "action";
					AsyncUploader uploader = new AsyncUploader ("http://" + uploadIP + "/stopTransfer");

					// If the window handle is gone, BeginInvoke throws InvalidOperationException,
					// and the window is closed from this callback instead.
					uploader.startUpload ((completed) => {
						try {
							BeginInvoke (this._didCompleteDataUpload, completed);
						} catch (InvalidOperationException e) {
							if (log.IsErrorEnabled) {
								log.Error ("Error during stopTransfer: " + e.Message);
							}
							this.Close ();
						}
					},
						(now, total) => {
						},
						(importing) => {
						},
						msg, dHeader);
				} catch (Exception e) {
					if (log.IsErrorEnabled) {
						log.Error ("Error during stopTransfer: " + e.Message);
					}
					this.Close ();
				}
			} else {
				this.Close ();
			}
		}

		/// <summary>
		/// Downloads a dropped URL into a temporary file and renames it to the URL's last segment,
		/// unescaped, so the device sees that name. Example: ".../a%20b.jpg" becomes "a b.jpg" in
		/// the temporary folder; if that name is taken, the temporary name is kept. Returns null if
		/// the download fails.
		/// </summary>
		public string getTempFileFromURL(string URL)
		{
			FileStream fs = null;
			HttpWebResponse Response = null;
			string returnName = null;
			string tempName = null;
			try
			{
				tempName = PhotoSync.getTemporaryFile();
				int read = 0;
				try
				{
					// Any file already at the temporary path is removed first. A failed delete is
					// only logged.
					File.Delete(tempName);
				}
				catch (Exception e)
				{
					if (log.IsErrorEnabled)
					{
						log.Error("Error deleting temp file: " + e.Message);
					}
				}
				HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);
				Request.Method = "GET";
				Response = (HttpWebResponse)Request.GetResponse();
				Stream s = Response.GetResponseStream();
				fs = new FileStream(tempName, FileMode.OpenOrCreate);
				byte[] buffer = new byte[4096];
				// Copies the response in 4 KB chunks until Read returns 0.
				while (0 < (read = s.Read(buffer, 0, buffer.Length)))
				{
					fs.Write(buffer, 0, read);
				}
				Response.Close();
				fs.Flush();
				fs.Close();
			}
			catch (Exception e)
			{
				if (log.IsErrorEnabled)
				{
					log.Error("Error downloading a dropped file to a temporary file: " + e.Message);
				}
				return null;
			}
			finally
			{
				// The finally block runs on both success and failure. The rename below is tried
				// even after a failed download, yet the method still returns the null from the
				// catch.
				if (fs != null)
				{
					fs.Dispose();
					fs = null;
					File.SetAttributes(tempName, FileAttributes.Normal);
				}
				if (Response != null)
				{
					Response.Close();
				}
				// The outer GetFileName drops separators that unescaping can bring in: "a%2Fb.jpg"
				// unescapes to "a/b.jpg" and becomes "b.jpg". A URL ending in "/" gives an empty
				// name, so the temporary name is kept.
				string fileName = Path.GetFileName(Uri.UnescapeDataString(Path.GetFileName(URL)));
				if (fileName.Length == 0 || fileName == "." || fileName == "..")
				{
					fileName = Path.GetFileName(tempName);
				}
				returnName = Path.Combine(Path.GetDirectoryName(tempName), fileName);
				try
				{
					File.Move(tempName, returnName);
				}
				catch (Exception e)
				{
					if (log.IsErrorEnabled)
					{
						log.Error("Error copying temp file: " + e.Message);
					}
					returnName = tempName;
				}
			}
			return returnName;
		}

		/// <summary>
		/// Downloads an image into memory and returns it as a Bitmap. On any failure it logs and
		/// returns null.
		/// </summary>
		public Bitmap BitmapFromWeb(string URL)
		{
			try
			{
				HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(URL);
				Request.Method = "GET";
				HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
				// The bitmap reads its stream as long as it lives, so it gets a copy in memory.
				MemoryStream data = new MemoryStream();
				Response.GetResponseStream().CopyTo(data);
				Response.Close();
				return new Bitmap(data);
			}
			catch (Exception e)
			{
				if (log.IsErrorEnabled)
				{
					log.Error("Cannot create bitmap from web: " + e.Message);
				}
				return null;
			}
		}

		/// <summary>
		/// Writes a scaled copy of fileName to imgFileName and reports whether it did. Modes 1 to 4
		/// cap the long edge at 4096, 2048, 1024 and 800 pixels. For example, 6000x4000 in mode 2
		/// gives a ratio of 2048/6000 = 0.341, so the copy is 2048x1365.
		/// </summary>
		public bool ResizeImage(string fileName, string imgFileName, int mode)
		{
			try
			{
				using (Image image = Image.FromFile(fileName))
				{ 	double ratio = 1d;
					double newLongEdgeSize = 0d;
					// Any other mode leaves the limit at 0, so the width becomes 0 and creating
					// the Bitmap throws. The catch below then returns false.
					switch (mode)
					{
						case 1:
							newLongEdgeSize = 4096;
							break;
						case 2:
							newLongEdgeSize = 2048;
							break;
						case 3:
							newLongEdgeSize = 1024;
							break;
						case 4:
							newLongEdgeSize = 800;
							break;
					}
					// A square image takes the height branch, which gives the same ratio.
					if (image.Width > image.Height){
						ratio = newLongEdgeSize / image.Width;
					}
					else{
						ratio = newLongEdgeSize / image.Height;
					}
					// A ratio of 1 or more means the image already fits, so nothing is written and
					// there is no upscaling.
					if (ratio >= 1){
						return false;
					}
					int width = Convert.ToInt32(image.Width * ratio);
					int height = Convert.ToInt32(image.Height * ratio);

					Bitmap bmp = new Bitmap(width, height, image.PixelFormat);
					Graphics gr = System.Drawing.Graphics.FromImage(bmp);
					gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
					gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
					Rectangle rect = new Rectangle(0, 0, width, height);
					gr.DrawImage(image, rect);
					// The copy is saved in the source image's format.
					bmp.Save(imgFileName, image.RawFormat);
					gr.Dispose();
					bmp.Dispose();
				}
			}
			catch (Exception e)
			{
				log.Error(e.Message);
				return false;
			}
			// Copies every EXIF property of the original into the new file. A failure here is only
			// logged, and the method still returns true because the scaled image exists.
			try
			{
				ExifLibrary.ImageFile origImg = ExifLibrary.ImageFile.FromFile(fileName);
				ExifLibrary.ImageFile newImg = ExifLibrary.ImageFile.FromFile(imgFileName);
				foreach (ExifLibrary.ExifProperty property in origImg.Properties.Values)
				{
					newImg.Properties.Add(property);
				}
				newImg.Save(imgFileName);
			}
			catch (Exception e)
			{
				log.Error(e.Message);
			}
			return true;
		}

		/// <summary>
		/// Picks the path to upload (the original, a download or a resized copy), shows a preview,
		/// updates the counters and builds the per-file headers. It then starts an async upload
		/// whose completion runs didCompleteFileUpload on the UI thread.
		/// </summary>
		private void uploadFileToDevice(string filepath)
		{
			isTempfile = false;
			fileCounter++;
			//get the filename without path
			x_filename = Path.GetFileName(filepath);
			// The queued path is kept unchanged for the resource lookup below, while filepath may
			// switch to a temporary copy.
			string queuedPath = filepath;

			// if its a dropped file, copy it to a temp file first
			try
			{
				// The prefix test ignores case. If the download fails, the URL string itself is
				// kept as the path.
				if (filepath.ToLower().StartsWith("http://")) {
					filepath = getTempFileFromURL(filepath) ?? filepath;
					nextFile = filepath;
					isTempfile = true;
				}
				// A resize is tried for any setting above 0. On success, the resized copy replaces
				// the path and is deleted after its upload; otherwise the unused temporary path is
				// deleted now.
				if (Properties.Settings.Default.resizeImages > 0)
				{
					string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Path.ChangeExtension(PhotoSync.getTemporaryFilename(), Path.GetExtension(filepath)));
					if (ResizeImage(filepath, tempFile, Properties.Settings.Default.resizeImages))
					{
						isTempfile = true;
						nextFile = tempFile;
						filepath = tempFile;
					}
					else
					{
						try{
							File.Delete(tempFile);
						}catch (Exception e)
						{
							if (log.IsErrorEnabled)
							{
								log.Error("Error deleting temporary file: " + e.Message);
							}
						}
					}
				}

				// Previews the file that is actually uploaded. If it cannot be decoded, the
				// handler below picks an icon by extension.
				picture.Image = new Bitmap(filepath);
			}
			catch (Exception e) {
				if (log.IsDebugEnabled)
				{
					log.Debug("Cannot generate image preview for " + filepath + ": " + e.Message);
				}
				// The suffix match is case-sensitive, so "clip.MOV" gets the photo icon.
				if (filepath.EndsWith("mov") || filepath.EndsWith("m4v") || filepath.EndsWith("mp4") || filepath.EndsWith("avi"))
				{
					picture.Image = new Bitmap(Properties.Resources.video);
				}
				else
				{
					picture.Image = new Bitmap(Properties.Resources.photo);
				}
			}
				
			labelFileCounter.Text = string.Format(Strings.transferringFile, fileCounter.ToString(), fileCount.ToString());
			PhotoSync.Instance.setSyncMenuItemText(String.Format(Strings.transferringFile, fileCounter.ToString(), fileCount.ToString()));

			// update progress-display
			double percentFiles = (fileCounter * 100) / (fileCount * 1d);
			labelPercentCounter.Text = string.Format(Strings.transferringProgress, 0);
			progressBar.Value = (int)percentFiles;

			// generate header dictionary
			Dictionary<string,string> dHeader = new Dictionary<string,string>();
			dHeader.Add("X-Session", x_session);
			string parentFolder = null;
			try{
				// Parent of the file path is the folder that contains it; for a temporary copy
				// that is the temp folder. Any failure, such as a path with no parent, just leaves
				// the header out.
				parentFolder = new System.IO.DirectoryInfo(filepath).Parent.Name;
				if (parentFolder != null && parentFolder.Length > 0)
				{
					dHeader.Add("X-PhotoSync-Parentfolder", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(parentFolder)));
				}
			}
			catch (Exception){}

			// Finds files whose full path contains the queued path without its extension.
			// "C:\p\IMG_1.JPG" and "C:\p\IMG_1.MOV" both contain "C:\p\IMG_1", so both names are
			// sent as a JSON list. The header goes out only when more than one path matches.
			List<string> resources = allUploadFiles.Where(x => x.Contains(queuedPath.Substring(0, queuedPath.Length-Path.GetExtension(queuedPath).Length))).ToList();
			if (resources != null && resources.Count > 1) {
				var dirlist = new List<String>();
				for (var i = 0; i < resources.Count; ++i) {
					dirlist.Add(Path.GetFileName(resources [i]));
				}
				dHeader.Add ("X-PhotoSync-Resourcelist", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dirlist))));
			}
			try{
				FileInfo file = new FileInfo(filepath);
				// Sends the earlier of the creation and last-write times, in whole seconds since
				// the Unix epoch. For example, creation 1700000500 and last write 1700000000 send
				// 1700000000.
				int creationDate = (int)(file.CreationTimeUtc.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
				int lastWriteTime = (int)(file.LastWriteTimeUtc.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
				dHeader.Add("X-PhotoSync-CreationDate", (lastWriteTime < creationDate) ? Convert.ToString(lastWriteTime) : Convert.ToString(creationDate));
			}
			catch (Exception){
			}

			dHeader.Add("X-PhotoSync-Filename", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(x_filename)));

			try
			{
				// Each file goes to a fresh GUID path with the uploaded file's extension; the real
				// name travels in X-PhotoSync-Filename.
				string uploadUrl = "http://" + uploadIP + "/" + Guid.NewGuid().ToString() + Path.GetExtension(filepath);
				AsyncUploader uploader = new AsyncUploader(filepath, uploadUrl);
				uploader.startUpload((completed) => {
					// Upload callbacks run off the UI thread; completion is marshalled back with
					// BeginInvoke. This file's preview is disposed there too, once another shows.
					Image preview = picture.Image;
					try {
						BeginInvoke(this._didCompleteFileUpload, completed);
						BeginInvoke(new Action(() => { if (picture.Image != preview) preview.Dispose(); }));
					} catch (InvalidOperationException e) {
						// A cancel may have closed the window before the aborted upload ends.
						if (log.IsErrorEnabled) {
							log.Error ("Error during upload: " + e.Message);
						}
					}
				},
				(now, total) =>
					{
						// Progress and importing callbacks arrive off the UI thread; the helpers
						// below marshal them with Invoke.
						this.didTransferData(now, total);
					},
				(importing) =>
					{
						startImporting();
					},
				null, dHeader);
			}
			catch(Exception e)
			{
				if (log.IsErrorEnabled) {
					log.Error ("Cannot upload file asynchronous: " + e.Message);
				}
				// Releases the preview set above when the upload cannot be started.
				picture.Image.Dispose();
			}
		}
			
		/// <summary>
		/// Handles completion of the start and stop requests. An error stops and closes the window.
		/// Otherwise, cancelling leads to stopTransfer, starting leads to the first file, and
		/// stopping leads to Close. If the queue is empty after the start request, nothing further
		/// happens.
		/// </summary>
		private void didCompleteDataUpload(Exception completed)
		{
			
			if (completed != null)
			{
				stopTransfer();
				this.Close();
			}
			else
			{
				if (cancelling) {
					stopTransfer();
				} else if (starting)
				{
					String nextFile = getNextFileForUpload();
					if (nextFile != null)
					{
						uploadFileToDevice(nextFile);
					}
				}
				else if (stopping)
				{
					this.Close();
				}
			}
		}

		/// <summary>
		/// Handles completion of one file; an exception with an empty message counts as success.
		/// Any temporary copy is deleted first. Then an error stops and closes, a cancel stops, and
		/// otherwise the next file starts or, with an empty queue, stopTransfer ends the run.
		/// Exceptions while continuing are logged and end the run.
		/// </summary>
		private void didCompleteFileUpload(Exception completed)
		{

			if (completed != null && completed.Message.Length == 0)
			{
				completed = null;
			}

			if (isTempfile)
			{
				try
				{
					File.Delete(nextFile);
				}
				catch (Exception e)
				{
					if (log.IsErrorEnabled) {
						log.Error("Error deleting temporary file: " + e.Message);
					}
				}
			}
			try
			{
				if (completed != null)
				{
					stopTransfer();
					Close();
				}
				else
				{
					if (cancelling) {
						stopTransfer();
					} else { 
						String nextFile = getNextFileForUpload();
						if (nextFile != null)
						{
							uploadFileToDevice(nextFile);
						}
						else
						{
							stopTransfer();
						}
					}
				}
			}
			catch (Exception e) {
				if (log.IsErrorEnabled) {
					log.Error ("Error during transfer: " + e.Message);
				}
				stopTransfer ();
			}
		}
			
		private void startImporting()
		{
			setImporting(labelPercentCounter);
		}
			
		/// <summary>
		/// Percentage of the current file's bytes sent: 512 of 2048 gives 25.
		/// </summary>
		private void didTransferData(long now, long total)
		{
			double percent = (now * 100d) / total;
			setPercentage(labelPercentCounter, String.Format(Strings.transferringProgress, percent));
		}

		/// <summary>
		/// Control.Invoke blocks the calling upload thread until the UI thread has set the text.
		/// </summary>
		private void setPercentage(Control c, string s) {
			if (c.InvokeRequired) {
				c.Invoke (this.setPercentageDelegate, c, s);
			} else {
				c.Text = s;
			}
		}

		private void setImporting(Control c) {
			if (c.InvokeRequired) {
				c.Invoke (this.setImportingDelegate, c, Strings.Importing);
			} else {
				c.Text = Strings.Importing;
			}
		}
			
		/// <summary>
		/// Takes the front path and saves the shortened queue at once, so an entry leaves the saved
		/// queue as soon as it is taken, before its upload finishes. Returns null when the queue is
		/// empty.
		/// </summary>
		private String getNextFileForUpload()
		{
			if (uploadFiles.Count > 0)
			{
				nextFile = uploadFiles[0];
				uploadFiles.RemoveAt(0);
				setUploadFiles(uploadFiles);
				return nextFile;
			}
			return null;
		}

		/// <summary>
		/// Sets cancelling and re-enables drag and drop but sends no stop request; the next
		/// completion handler calls stopTransfer.
		/// </summary>
		private void cancelTransfer()
		{
			try{
				cancelling = true;
				PhotoSync.Instance.enableDragDrop ();
			}catch (Exception e) {
				if (log.IsErrorEnabled) {
					log.Error ("Canceltransfer: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Clears the saved queue, so checkResume will not offer a resume, then stops. The
		/// /stopTransfer completion finds cancelling set and calls stopTransfer again, which closes
		/// the window because stopping is already true. A file upload still in flight ends the same
		/// way or, once the window is gone, is only logged.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			_uploadFileDelegate = null;
			cancelling = true;
			setUploadFiles(new List<string>());
			stopTransfer();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout and texts come from the form's resources, and the constructor then repositions
		/// the controls. The Cancel button is also the form's CancelButton, so pressing Escape
		/// cancels.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TransferWindow));
			this.picture = new PictureBox();
			this.cancelButton = new Button();
			this.labelFileCounter = new Label();
			this.labelPercentCounter = new Label();
			this.progressBar = new ProgressBar();
			((ISupportInitialize)(this.picture)).BeginInit();
			this.SuspendLayout();
			// 
			// picture
			// 
			this.picture.Image = Properties.Resources.photo;
			resources.ApplyResources(this.picture, "picture");
			this.picture.Name = "picture";
			this.picture.TabStop = false;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			// 
			// labelFileCounter
			// 
			resources.ApplyResources(this.labelFileCounter, "labelFileCounter");
			this.labelFileCounter.Name = "labelFileCounter";
			// 
			// labelPercentCounter
			// 
			resources.ApplyResources(this.labelPercentCounter, "labelPercentCounter");
			this.labelPercentCounter.Name = "labelPercentCounter";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			// 
			// TransferWindow
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelPercentCounter);
			this.Controls.Add(this.labelFileCounter);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.picture);
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "TransferWindow";
			this.TopMost = true;
			((ISupportInitialize)(this.picture)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
