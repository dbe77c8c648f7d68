/*
 * Runs an HTTP service through which a device sends photos to this machine and stores them in
 * configured receive folders. GET /albumList and /alive return JSON about the receive folders and
 * the host. PUT /startTransfer records, per session, the target path, device and album names and
 * expected file count. Any other PUT streams one file body into a temp file through
 * BufferedFileWriter and then moves it into place, and PUT /stopTransfer ends the transfer.
 * Session state sits in dictionaries keyed by the x-session header value, or by "default" when
 * that header is absent. A session's /startTransfer must therefore come before its uploads, or the
 * lookups throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Kayak.Http;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Text.RegularExpressions;
using log4net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Globalization;
using Kayak;
using PhotoSync.Properties;

namespace PhotoSync {
	/// <summary>
	/// Kayak calls OnRequest once per request, under threadLock, and calls OnPeerHangUp and OnError
	/// for connection events; a tray icon animation runs on its own thread between transfer begin
	/// and end.
	/// </summary>
	public class PhotoSyncRequestDelegate : IHttpRequestDelegate, IServerConnectionDelegate {

		/// <summary>
		/// One logger shared by this class and its nested classes, which reach it through the
		/// enclosing scope.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger("RequestDelegate");

		/// <summary>
		/// Writes an upload body chunk by chunk into a temp file. OnEnd hands the temp path and
		/// byte count to resultCallback. OnError deletes the file and calls errorCallback, and
		/// peerHungUp answers 408 and deletes the file.
		/// </summary>
		public class BufferedFileWriter : IDataConsumer {

			Action<string, long> resultCallback;
			Action<Exception> errorCallback;
			string tempfile;
			/// <summary>
			/// Counts only bytes actually written; it stays 0 when the temp file could not be
			/// opened, and the message at the end of a failed upload reports it.
			/// </summary>
			long transferredBytes = 0;

			/// <summary>
			/// Stays null when File.Open failed in the constructor; OnData then drops every chunk
			/// instead of throwing.
			/// </summary>
			BinaryWriter binWriter=null;

			/// <summary>
			/// Kept so that peerHungUp can still answer the request that this writer belongs to.
			/// </summary>
			IHttpResponseDelegate response;

			/// <summary>
			/// FileMode.Create truncates an existing file of the same name, so a leftover temp file
			/// starts empty again; an open failure is only logged and never thrown to the caller.
			/// </summary>
			public BufferedFileWriter(string tempfilename,
				Action<String, long> resultCallback,
				Action<Exception> errorCallback,
				IHttpResponseDelegate response) {

				this.response = response;

				this.resultCallback = resultCallback;
				this.errorCallback = errorCallback;
				try {
					tempfile = tempfilename;
					binWriter = new BinaryWriter(File.Open(tempfile,FileMode.Create));
				} catch (Exception e) {
					if (log.IsErrorEnabled) {
						log.Error("Cannot create binary writer "+tempfile+": "+e.Message);
					}
				}

			}

			public long getTransferredBytes() {
				return transferredBytes;
			}

			/// <summary>
			/// Copies exactly the Count bytes starting at Offset out of the segment's backing
			/// array: with Offset 100 and Count 500 only those 500 bytes are written and
			/// transferredBytes grows by 500. It returns false and never calls the continuation.
			/// </summary>
			public bool OnData(ArraySegment<byte> data, Action continuation) {
				if (binWriter != null) {
					byte[] chunk = new byte[data.Count];
					transferredBytes += data.Count;
					Buffer.BlockCopy(data.Array, data.Offset, chunk, 0, data.Count);
					binWriter.Write(chunk);
				}
				return false;
			}

			/// <summary>
			/// Sends a 408 page with "Error" in the body on the pending response, then removes the
			/// partial temp file.
			/// </summary>
			public void peerHungUp() {
				if (response != null) {
					string bodyStr = string.Format(PhotoSyncRequestDelegate.responseBody, "Error");
					IDataProducer body = new BufferedProducer(bodyStr);
					IHttpResponseHead headers = new HttpResponseHead() {
						Status = "408 Request Timeout",
						Headers = new Dictionary<string, string>{
							{ "Content-Type", "text/html" },
							{ "Pragma", "no-cache" },
							{ "Cache-Control", "no-cache, pre-check=0, post-check=0" },
							{ "Content-Length", Encoding.UTF8.GetByteCount(bodyStr).ToString() },
							{ "Vary", "Accept-Encoding" },
							{ "charset", "UTF-8"}
						}
					};
					response.OnResponse(headers, body);
				}
				closeAndDelete();
			}

			/// <summary>
			/// Can run more than once: binWriter is nulled after closing, and File.Delete does not
			/// throw for a path that no longer exists.
			/// </summary>
			public void closeAndDelete() {
				if (binWriter != null) {
					binWriter.Close();
				}
				binWriter = null;
				if (tempfile != null) {
					File.Delete(tempfile);
				}
				if (log.IsDebugEnabled) {
					log.Debug("Close and delete called for buffered file writer");
				}
			}
			/// <summary>
			/// The temp file is removed before errorCallback runs, so the callback never sees a
			/// partial file on disk.
			/// </summary>
			public void OnError(Exception error) {
				if (log.IsErrorEnabled) {
					log.Error("Error in binary writer with filename " + tempfile + ": " + error.Message);
				}
				closeAndDelete();
				errorCallback(error);
			}

			/// <summary>
			/// Closing first flushes the data to disk before resultCallback hashes and moves the
			/// file. binWriter and tempfile are not cleared, so a later closeAndDelete still
			/// deletes whatever remains at tempfile.
			/// </summary>
			public void OnEnd() {
				if (binWriter != null) {
					binWriter.Close();
				}
				resultCallback(tempfile, transferredBytes);
			}

			/// <summary>
			/// Finalizer that closes a writer left open, for instance when neither OnEnd nor
			/// closeAndDelete ran; it deletes nothing.
			/// </summary>
			~BufferedFileWriter() {
				if (binWriter != null) {
					binWriter.Close();
				}
			}

		}

		/// <summary>
		/// Collects a whole request body in memory and decodes it as UTF-8 once at the end; OnError
		/// only forwards the exception.
		/// </summary>
		public class BufferedConsumer : IDataConsumer {

			Action<string> resultCallback;
			Action<Exception> errorCallback;
			List<ArraySegment<byte>> buffer = new List<ArraySegment<byte>>();

			public BufferedConsumer(Action<string> resultCallback, Action<Exception> errorCallback) {
				this.resultCallback = resultCallback;
				this.errorCallback = errorCallback;
			}

			public bool OnData(ArraySegment<byte> data, Action continuation) {
				// Only the segment itself (array reference, offset, count) is stored; its bytes
				// are read when OnEnd runs.
				buffer.Add(data);
				return false;
			}

			public void OnError(Exception error) {
				errorCallback(error);
			}

			public void OnEnd() {
				// The segments are joined before decoding, so a multi-byte UTF-8 character split
				// across two segments stays whole.
				string bodyStr = Encoding.UTF8.GetString(buffer
					.SelectMany(segment => segment)
					.ToArray());
				resultCallback(bodyStr);
			}

		}

		/// <summary>
		/// Response body built from a string or bytes; the string constructors encode UTF-8, which
		/// matches the Content-Length values computed with Encoding.UTF8.GetByteCount elsewhere.
		/// </summary>
		public class BufferedProducer : IDataProducer {

			ArraySegment<byte> data;

			public BufferedProducer(string data) : this(data, Encoding.UTF8) {
			}

			public BufferedProducer(string data, Encoding encoding) : this(encoding.GetBytes(data)) {
			}

			public BufferedProducer(byte[] data) : this(new ArraySegment<byte>(data)) {
			}

			public BufferedProducer(ArraySegment<byte> data) {
				this.data = data;
			}

			/// <summary>
			/// Pushes the whole body in one OnData call and then OnEnd, synchronously, with no
			/// continuation. The null return means the caller gets nothing to dispose.
			/// </summary>
			public IDisposable Connect(IDataConsumer channel) {
				channel.OnData(data, null);
				channel.OnEnd();
				return null;
			}

		}

		/// <summary>
		/// Held for the whole of OnRequest, so request dispatch and the shared dictionaries are
		/// touched by one request at a time.
		/// </summary>
		Object threadLock = new Object();

		/// <summary>
		/// setTransferState treats transferStateBegin as the start of a transfer and every other
		/// value as its end.
		/// </summary>
		const int transferStateNone = 0;
		const int transferStateBegin = 1;
		const int transferStateEnd = 2;

		/// <summary>
		/// Read through getTransferState without taking threadLock.
		/// </summary>
		volatile int transferState = transferStateNone;
		volatile bool openAfterTransfer;

		PhotoSync container;
		IconRotator rotator;
		System.Threading.Thread rotatorThread;
		System.Windows.Forms.NotifyIcon trayIcon;

		/// <summary>
		/// Shared by all sessions; taken from the x-photosync-devicemodel header or the fourth body
		/// line, and shown in the menu text by setPercentage.
		/// </summary>
		string deviceType;

		/// <summary>
		/// These per-session maps are filled by /startTransfer and read by the *ForRequest helpers;
		/// each holds one entry per x-session value, or one under "default".
		/// </summary>
		Dictionary<string,string> deviceNames;
		Dictionary<string,string> folderNames;
		Dictionary<string,string> targetPaths;
		/// <summary>
		/// 1-based index of the file being received; each upload PUT adds 1 before anything else,
		/// and x-nocount can take it back.
		/// </summary>
		Dictionary<string,short> fileCounters;
		Dictionary<string, short> filesToTransfer;
		/// <summary>
		/// Session to temp file path of the latest upload; deleteTempStorageFile deletes the file
		/// named here.
		/// </summary>
		Dictionary<string, string> tempStorageFileNames;
		/// <summary>
		/// Session to the writer of an upload in progress; a hang-up finds its writer here through
		/// uniqueBufferedFileWriter.
		/// </summary>
		public Dictionary<string, BufferedFileWriter> bufferedFileWriters;

		/// <summary>
		/// Starts from the setting and is overwritten by x-photosync-create-subdirs on every start
		/// request; one value shared by all sessions.
		/// </summary>
		bool flatSave;
		/// <summary>
		/// Path of the last file stored or matched as a duplicate; Explorer selects it when a
		/// transfer ends and opening is enabled.
		/// </summary>
		string lastSavedFile;

		/// <summary>
		/// Last x-recordtime value parsed, in seconds since the Unix epoch.
		/// </summary>
		double timestamp;
		float percentage;

		/// <summary>
		/// HTML page whose {0} is filled through string.Format with "OK" or "Error".
		/// </summary>
		const string responseBody = @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.1//EN""
""http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd"">
<html>
<body>
<div>{0}</div>
</body>
</html>";

		/// <summary>
		/// All session maps start empty and flatSave comes from the saved settings.
		/// </summary>
		public PhotoSyncRequestDelegate(
			PhotoSync container,
			string savePath,
			NotifyIcon trayIcon,
			bool openAfterTransfer
		) {
			this.container = container;
			this.trayIcon = trayIcon;
			this.openAfterTransfer = openAfterTransfer;
			deviceNames = new Dictionary<string, string>();
			folderNames = new Dictionary<string, string>();
			targetPaths = new Dictionary<string, string>();
			tempStorageFileNames = new Dictionary<string, string>();
			fileCounters = new Dictionary<string, short>();
			filesToTransfer = new Dictionary<string, short>();
			bufferedFileWriters = new Dictionary<string, BufferedFileWriter>();
			flatSave = Settings.Default.flatSave;
		}

		/// <summary>
		/// Closes and deletes every writer's temp file. Keys are removed in a second loop because a
		/// Dictionary cannot be changed while it is being enumerated.
		/// </summary>
		~PhotoSyncRequestDelegate() {
			List<string> sessions = new List<string>();
			foreach (KeyValuePair<string, BufferedFileWriter> item in bufferedFileWriters) {
				if (item.Value != null) {
					if (log.IsDebugEnabled) {
						log.Debug("Destructor. Clear buffered file writer for session: " + item.Key);
					}
					item.Value.closeAndDelete();
					sessions.Add(item.Key);
				}
			}
			// Removal errors are swallowed so a finalizer never throws.
			foreach (string session in sessions) {
				try {
					bufferedFileWriters.Remove(session);
				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Returns the only writer when exactly one is registered, and null for zero or for two or
		/// more. OnPeerHangUp receives only a socket, and this is how it picks a writer.
		/// </summary>
		public BufferedFileWriter uniqueBufferedFileWriter() {
			if (bufferedFileWriters.Count == 1) {
				foreach (KeyValuePair<string, BufferedFileWriter> item in bufferedFileWriters) {
					string currentKey = item.Key;
					return bufferedFileWriters[currentKey];
				}
			}
			return null;
		}

		/// <summary>
		/// Closes and unregisters the session's writer, then deletes the temp file recorded for the
		/// session. A session with no recorded temp name makes the indexer throw
		/// KeyNotFoundException, which the outer catch logs.
		/// </summary>
		public void deleteTempStorageFile(HttpRequestHead request) {
			try {
				BufferedFileWriter bfw = bufferedFileWriterForRequest(sessionForRequest(request));
				if (bfw != null) {
					if (log.IsDebugEnabled) {
						log.Debug("delete temp storage file");
					}
					bfw.closeAndDelete();

					string session = "";
					// Finds the key that holds this exact writer instance; if none matches,
					// Remove("") does nothing.
					foreach (KeyValuePair<string,BufferedFileWriter> item in bufferedFileWriters) {
						if (item.Value == bfw) {
							session = item.Key;
						}
					}
					try {
						bufferedFileWriters.Remove(session);
					} catch (Exception) {
					}
					bfw = null;
				}
				// Deletes the file even when no writer existed, for example a temp file left by a
				// finished upload whose move failed.
				if (File.Exists(tempStorageFileNames[sessionForRequest(request)])) {
					File.Delete(tempStorageFileNames[sessionForRequest(request)]);
				}
			} catch (Exception e) {
				if (log.IsErrorEnabled) {
					log.Error("Error deleting the transferred temp file: " + e.Message);
				}
			}
		}

		public int getTransferState() {
			return transferState;
		}

		/// <summary>
		/// transferStateBegin starts the tray animation. Any other state stops it, with the error
		/// balloon when isError is set. If the openAfterTransfer setting is on, Explorer then opens
		/// with lastSavedFile selected.
		/// </summary>
		public void setTransferState(int aTransferState, HttpRequestHead request, bool isError = false) {
			transferState = aTransferState;
			if (transferState == transferStateBegin) {
				startRotator(request);
			} else {
				stopRotator(request, isError);
				if (Settings.Default.openAfterTransfer) {
					try {
						if (flatSave) {
							// For lastSavedFile C:\Photos\a.jpg this builds /e, /select,
							// "C:\Photos\a.jpg"; the quotes keep paths containing spaces or commas
							// as one argument.
							string argument = "/e, /select, \"" + lastSavedFile + "\"";
							System.Diagnostics.Process.Start("explorer.exe", argument);
						} else {
							string argument = "/e, /select, \"" + lastSavedFile + "\"";
							System.Diagnostics.Process.Start("explorer.exe", argument);
						}
					} catch (Exception e) {
						if (flatSave) {
							if (log.IsErrorEnabled) {
								log.Error("Cannot open target path: " + targetPathForRequest(request) + ": " + e.Message);
							}
							MessageBox.Show(string.Format(Strings.cannotOpenTargetFolder, targetPathForRequest(request)), Strings.Error);
						} else {
							if (log.IsErrorEnabled) {
								log.Error("Cannot open target path: " + Path.Combine(targetPathForRequest(request), deviceNameForRequest(request), folderNameForRequest(request)) + ": " + e.Message);
							}
							MessageBox.Show(string.Format(Strings.cannotOpenTargetFolder, Path.Combine(targetPathForRequest(request), deviceNameForRequest(request), folderNameForRequest(request))), Strings.Error);
						}
					}
				}
			}
		}

		/// <summary>
		/// Ends the animation with the error balloon. If exactly one upload is in progress, its
		/// writer sends 408 and deletes its temp file.
		/// </summary>
		public void OnPeerHangUp(ISocket socket) {
			stopRotator(true);
			BufferedFileWriter bfw = uniqueBufferedFileWriter();
			if (bfw != null) {
				bfw.peerHungUp();
			}
		}

		/// <summary>
		/// Logs the message and then the full exception text, including the stack trace.
		/// </summary>
		public void OnError(Exception e) {
			if (log.IsErrorEnabled) {
				log.Error("Error during transfer: " + e.Message);
				log.Error(e.ToString());
			}
		}

		/// <summary>
		/// Stops any running rotator first, so at most one animation thread exists. The balloon is
		/// shown through BeginInvoke on the UI thread, and the spin loop after Start returns only
		/// once the new thread is alive.
		/// </summary>
		protected void startRotator(HttpRequestHead request) {
			//main thread
			stopRotator(request);
			PhotoSync.Instance.isTransferring = true;
			if (Settings.Default.showBalloonTips) {
				PhotoSync.Instance.BeginInvoke(new MethodInvoker(() => container.trayIcon.ShowBalloonTip(1000, Strings.Application, Strings.transferringStarting, ToolTipIcon.Info)));
			}
			rotator = new IconRotator(trayIcon);
			rotatorThread = new System.Threading.Thread(new System.Threading.ThreadStart(rotator.DoWork));
			// IconRotator.DoWork runs on this thread until RotateStop is called in stopRotator.
			rotatorThread.Start();
			if (log.IsDebugEnabled) {
				log.Debug("main thread: Starting rotator thread...");
			}
			while (!rotatorThread.IsAlive);
		}

		/// <summary>
		/// Always clears isTransferring. The balloon, the thread shutdown and the icon reset happen
		/// only while a rotator exists, and an error balloon is shown whether or not balloon tips
		/// are enabled.
		/// </summary>
		protected void stopRotator(bool isError=false) {
			//main thread
			PhotoSync.Instance.isTransferring = false;
			if (rotator != null) {
				if (isError) {
					PhotoSync.Instance.BeginInvoke(new MethodInvoker(() => container.trayIcon.ShowBalloonTip(0, Strings.errorPhotoSync, Strings.transferringEnding, ToolTipIcon.Error)));
				}
				else if (Settings.Default.showBalloonTips) {
					PhotoSync.Instance.BeginInvoke(new MethodInvoker(() => container.trayIcon.ShowBalloonTip(1000, Strings.Application, Strings.transferringEnding, ToolTipIcon.Info)));
				}

				// Asks the rotator to stop, then spins until its thread exits before the icon is
				// reset. Without that wait the thread could overwrite the reset icon.
				rotator.RotateStop();
				while (rotatorThread.IsAlive);
				rotator = null;
				rotatorThread = null;
				PhotoSync.Instance.BeginInvoke(new MethodInvoker(() => {
					try {
						trayIcon.Icon = global::PhotoSync.Properties.Resources.animate_3;
					} catch (Exception exc) {
						if (log.IsErrorEnabled) {
							log.Error("Cannot set tray icon: " + exc.Message);
						}
					}
				}));
			}
		}

		/// <summary>
		/// The request is not used; this overload only forwards isError.
		/// </summary>
		protected void stopRotator(HttpRequestHead request, bool isError=false) {
			stopRotator(isError);
		}

		public void setOpenAfterTransfer(bool aOpenAfterTransfer) {
			openAfterTransfer = aOpenAfterTransfer;
		}

		/// <summary>
		/// The counter is the 1-based number of the current file, so percentage is the share
		/// already finished: file 3 of 10 gives (3-1)/10 = 0.2. With a file count of 0, float
		/// division yields Infinity or NaN rather than an exception.
		/// </summary>
		protected void setPercentage(HttpRequestHead request,string requestedFile) {
			percentage = ((float)fileCounterForRequest(request) - 1) / filesToTransferForRequest(request);
			container.setSyncMenuItemText(Strings.transferringTitle + " " + deviceType + " (" + string.Format(Strings.fileOf,fileCounterForRequest(request), filesToTransferForRequest(request) ) + ")");
		}

		/// <summary>
		/// Recurses to the first existing ancestor and creates the directories downward from there.
		/// Any failure is logged and rethrown as a plain Exception naming the path, which the
		/// upload code catches.
		/// </summary>
		protected void CreateDirectory(DirectoryInfo dirInfo) {
			try {
				// first create all the folders in the tree
				if (dirInfo.Parent != null)
					if (!dirInfo.Exists)
						CreateDirectory(dirInfo.Parent);

				// then create the current directory
				if (!dirInfo.Exists)
					dirInfo.Create();
			} catch (Exception e) {
				if (log.IsErrorEnabled) {
					log.Error("Error creating directory: " + dirInfo.ToString() + " (" + e.Message + ")");
				}
				throw new Exception("Error creating directory " + dirInfo.ToString());
			}
		}

		/// <summary>
		/// The epoch has DateTimeKind.Unspecified, which ToLocalTime treats as UTC. A value of
		/// 86400 therefore gives one day after the epoch in UTC, shifted to local time.
		/// </summary>
		private static DateTime UnixTimestampToDateTime(double timestamp) {
			System.DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			return epoch.AddSeconds(timestamp).ToLocalTime();
		}

		/// <summary>
		/// The *ForRequest helpers share one lookup: start from "default", let each header named
		/// x-session in any letter case replace it (the last one wins), then index the map. A
		/// session that never ran /startTransfer throws KeyNotFoundException to the caller.
		/// </summary>
		protected short filesToTransferForRequest(HttpRequestHead request) {
			string xsession = getDefaultIdentifier(request);
			try {
				foreach (string header in request.Headers.Keys) {
					if (header.ToLower().Equals("x-session")) {
						xsession = request.Headers[header];
					}
				}
			} catch (Exception e) {
				if (log.IsDebugEnabled) {
					log.Debug("Error getting X-SESSION value " + e.Message);
				}
			}
			return filesToTransfer[xsession];
		}

		protected string deviceNameForRequest(HttpRequestHead request) {
			string xsession = getDefaultIdentifier(request);
			try {
				foreach (string header in request.Headers.Keys) {
					if (header.ToLower().Equals("x-session")) {
						xsession = request.Headers[header];
					}
				}
			} catch (Exception e) {
				if (log.IsDebugEnabled) {
					log.Debug("Error getting X-SESSION value " + e.Message);
				}
			}
			return deviceNames[xsession];
		}

		protected string folderNameForRequest(HttpRequestHead request) {
			string xsession = getDefaultIdentifier(request);
			try {
				foreach (string header in request.Headers.Keys) {
					if (header.ToLower().Equals("x-session")) {
						xsession = request.Headers[header];
					}
				}
			} catch (Exception e) {
				if (log.IsDebugEnabled) {
					log.Debug("Error getting X-SESSION value " + e.Message);
				}			
			}
			return folderNames[xsession];
		}

		/// <summary>
		/// Builds a dot-prefixed temp name from the session value after MakeValidFileName: session
		/// "ab/c" gives ".writing-ab_c.tmp".
		/// </summary>
		protected string tempFileNameForRequest(HttpRequestHead request) {
			string xsession = getDefaultIdentifier(request);
			try {
				foreach (string header in request.Headers.Keys) {
					if (header.ToLower().Equals("x-session")) {
						xsession = request.Headers[header];
					}
				}
			} catch (Exception e) {
				if (log.IsDebugEnabled) {
					log.Debug("Error getting X-SESSION value " + e.Message);
				}
			}
			return ".writing-"+MakeValidFileName(xsession)+".tmp";
		}

		/// <summary>
		/// Returns the key itself; callers use it for the temp name and writer maps.
		/// </summary>
		protected string sessionForRequest(HttpRequestHead request) {
			string xsession = getDefaultIdentifier(request);
			try {
				foreach (string header in request.Headers.Keys) {
					if (header.ToLower().Equals("x-session")) {
						xsession = request.Headers[header];
					}
				}
			} catch (Exception e) {
				if (log.IsDebugEnabled) {
					log.Debug("Error getting X-SESSION value " + e.Message);
				}
			}
			return xsession;
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key and the exception is swallowed. OnRequest calls
		/// deleteTempStorageFile just before, which removes the session's previous writer, so the
		/// Add normally succeeds.
		/// </summary>
		public void addBufferedFileWriterForRequest(BufferedFileWriter fw,string session) {
			try {
				bufferedFileWriters.Add(session, fw);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Returns null for a null session or one without a registered writer, never throwing.
		/// </summary>
		public BufferedFileWriter bufferedFileWriterForRequest(string session) {
			if (session != null && bufferedFileWriters.ContainsKey(session)) {
				return bufferedFileWriters[session];
			} else {
				return null;
			}
		}

		protected string targetPathForRequest(HttpRequestHead request) {
			string xsession = getDefaultIdentifier(request);
			try {
				foreach (string header in request.Headers.Keys) {
					if (header.ToLower().Equals("x-session")) {
						xsession = request.Headers[header];
					}
				}
			} catch (Exception e) {
				if (log.IsDebugEnabled) {
					log.Debug("Error getting X-SESSION value " + e.Message);
				}
			}
			return targetPaths[xsession];
		}

		/// <summary>
		/// A non-zero addValue adjusts the stored counter before it is returned. short arithmetic
		/// is unchecked by default, so 32767 + 1 wraps to -32768.
		/// </summary>
		protected short fileCounterForRequest(HttpRequestHead request,short addValue=0) {
			string xsession = getDefaultIdentifier(request);
			try {
				foreach (string header in request.Headers.Keys) {
					if (header.ToLower().Equals("x-session")) {
						xsession = request.Headers[header];
					}
				}
			} catch (Exception e) {
				if (log.IsDebugEnabled) {
					log.Debug("Error getting X-SESSION value " + e.Message);
				}
			}
			if (addValue != 0) { 
				short currentFileCount = fileCounters[xsession];
				currentFileCount+= addValue;
				fileCounters[xsession] = currentFileCount;
			}
			return fileCounters[xsession];
		}

		/// <summary>
		/// Collects addresses only from interfaces that are up.
		/// </summary>
		private List<string> getMacAddresses() {
			List<string> macAddresses = new List<string>();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
				if (nic.OperationalStatus == OperationalStatus.Up) {
					// Only 12-character physical address strings are kept; they become six
					// colon-separated two-character pairs, and any other length is skipped.
					if (nic.GetPhysicalAddress().ToString().Length == 12) {
						macAddresses.Add(nic.GetPhysicalAddress().ToString().Substring(0, 2) + ":"
							+ nic.GetPhysicalAddress().ToString().Substring(2, 2) + ":"
							+ nic.GetPhysicalAddress().ToString().Substring(4, 2) + ":"
							+ nic.GetPhysicalAddress().ToString().Substring(6, 2) + ":"
							+ nic.GetPhysicalAddress().ToString().Substring(8, 2) + ":"
							+ nic.GetPhysicalAddress().ToString().Substring(10, 2)
						);
					}
				}
			}
			return macAddresses;
		}


		/// <summary>
		/// Ignores the request and always returns the fixed key "default".
		/// </summary>
		protected string getDefaultIdentifier(HttpRequestHead request) {
			return "default";
		}


		/// <summary>
		/// Shows a folder picker and blocks until the user answers, returning the chosen path or
		/// null on cancel; a null or empty name selects the general description.
		/// </summary>
		string selectNewSavePathLocation(string nameofpath) {
			string selectedPath=null;
			Thread t = new Thread(() => {
				FolderBrowserDialog dlg = new FolderBrowserDialog();
				// A folder with no path set, which the startTransfer loop can pass, gets the
				// general description.
				if (!string.IsNullOrEmpty(nameofpath)) {
					dlg.Description = string.Format(Strings.noFolderChooseNew, nameofpath);
				} else {
					dlg.Description = Strings.chooseNewSavePath;
				}
				dlg.RootFolder = System.Environment.SpecialFolder.MyComputer;
				dlg.ShowNewFolderButton = true;
				if (dlg.ShowDialog(new Form() { TopMost = true, TopLevel = true }) != DialogResult.Cancel) {
					selectedPath = dlg.SelectedPath;
				} else {
					return;
				}
			});
			// FolderBrowserDialog needs a single-threaded apartment thread, so the dialog runs on
			// its own STA thread and Join waits for its answer; the new TopMost form it is given
			// as owner keeps it in front.
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			t.Join();
			return selectedPath;
		}

		/// <summary>
		/// Same flow as selectNewSavePathLocation with the write-protected wording; callers always
		/// pass a non-null path here.
		/// </summary>
		string selectNewSavePathLocationForWriteProtectedFolder(string nameofpath) {
			string selectedPath = null;
			Thread t = new Thread(() => {
				FolderBrowserDialog dlg = new FolderBrowserDialog();
				if (nameofpath.Length > 0) {
					dlg.Description = string.Format(Strings.writeProtectedFolderChooseNew, nameofpath);
				} else {
					dlg.Description = Strings.chooseNewSavePath;
				}
				dlg.RootFolder = System.Environment.SpecialFolder.MyComputer;
				dlg.ShowNewFolderButton = true;
				if (dlg.ShowDialog(new Form() { TopMost = true, TopLevel = true }) != DialogResult.Cancel) {
					selectedPath = dlg.SelectedPath;
				} else {
					return;
				}
			});
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			t.Join();
			return selectedPath;
		}

		/// <summary>
		/// Replaces each run of invalid file name characters, and any trailing run of dots with the
		/// invalid characters just before it, by a single "_". "a:b?.jpg" becomes "a_b_.jpg" and
		/// "photo.." becomes "photo_".
		/// </summary>
		private static string MakeValidFileName(string name) {
			string invalidChars = System.Text.RegularExpressions.Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars()));
			string invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);

			return System.Text.RegularExpressions.Regex.Replace(name, invalidRegStr, "_");
		}

		/// <summary>
		/// Checks writability by creating a randomly named file with buffer size 1 and
		/// DeleteOnClose, then disposing it at once, so nothing is left behind. Any failure returns
		/// false unless throwIfFails rethrows it.
		/// </summary>
		public bool HasFolderWritePermission(string dirPath, bool throwIfFails = false) {

			try {
				using (File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
				return true;
			} catch {
				if (throwIfFails)
					throw;
				else
					return false;
			}
		}

		/// <summary>
		/// Dispatches on method and URI while holding threadLock; GET requests to other URIs and
		/// methods other than GET and PUT reach no branch that answers them.
		/// </summary>
		public void OnRequest(HttpRequestHead request, IDataProducer requestBody, IHttpResponseDelegate response) {
			lock (threadLock) {
				string nameOfDevice = null;
				string nameOfFolder = null;
				// Defaults to the active receive folder; the start request's
				// x-photosync-targetalbumid header can replace it.
				string nameOfPath = Settings.Default.receiveDirectories.getActiveFolder().path;
				short numberOfFiles = 0;
				if (request.Method == "GET") {
					// Answers {"mode":"folder","folders":[...]}, with each folder's uuid, active
					// flag, path and title.
					if (request.Uri == "/albumList") {
						try {
							List<Dictionary<string, object>> folderList = new List<Dictionary<string, object>>();
							foreach (ReceiveFolder folder in Settings.Default.receiveDirectories) {
								folderList.Add(new Dictionary<string, object> {
									{"FolderUuid",folder.uuid},
									{"FolderActive",folder.active},
									{"FolderPath",folder.path},
									{"FolderTitle",folder.title}
								});
							}
							// TypeNameHandling.None keeps $type fields out of the JSON.
							string jsonstring = JsonConvert.SerializeObject(new Dictionary<string, object>() {
									{"mode","folder"},
									{"folders",folderList}
							}, Formatting.Indented,new JsonSerializerSettings {
								TypeNameHandling = TypeNameHandling.None,
								TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple
							});
							
							IDataProducer body = new BufferedProducer(jsonstring);
							IHttpResponseHead headers = new HttpResponseHead() {
								Status = "200 OK",
								Headers = new Dictionary<string, string>{
									{ "Content-Type", "application/json" },
									{ "Pragma", "no-cache" },
									{ "Cache-Control", "no-cache, pre-check=0, post-check=0" },
									{ "Content-Length", Encoding.UTF8.GetByteCount(jsonstring).ToString() },
									{ "Vary", "Accept-Encoding" },
									{ "charset", "UTF-8"}
								}
							};
							response.OnResponse(headers, body);
						} catch (Exception e) {
							if (log.IsErrorEnabled) {
								log.Error("Error ending the transfer properly: " + e.Message);
							}
						}
					} else if (request.Uri == "/alive") {
						try {
							// Answers with the fixed system "Win", the configured machine name and
							// the MAC list.
							string jsonstring = JsonConvert.SerializeObject(new Dictionary<string, object>() {
									{"system","Win"},
									{"servicename",Settings.Default.machineName},
									{"mac",getMacAddresses()}
							},Formatting.Indented,new JsonSerializerSettings{
								TypeNameHandling = TypeNameHandling.None,
								TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple
							});
							IDataProducer body = new BufferedProducer(jsonstring);
							IHttpResponseHead headers = new HttpResponseHead() {
								Status="200 OK",
								Headers = new Dictionary<string,string>{
									{ "Content-Type", "application/json" },
									{ "Pragma", "no-cache" },
									{ "Cache-Control", "no-cache, pre-check=0, post-check=0" },
									{ "Content-Length", Encoding.UTF8.GetByteCount(jsonstring).ToString() },
									{ "Vary", "Accept-Encoding" },
									{ "charset", "UTF-8"}
								}
							};
							response.OnResponse(headers, body);
						} catch (Exception e) {
							if (log.IsErrorEnabled) {
								log.Error("Error ending the transfer properly: " + e.Message);
							}
						}
					}
				} else if (request.Method == "PUT") {
					if (request.Uri == "/startTransfer") {
						// The start request's body is read in full first; every step of the start
						// runs in the callback once the body is complete.
						requestBody.Connect(new BufferedConsumer(

							bufferedBody => {
								//check inputs
								Regex invalidNameRegex = new Regex(@"[,:\/\\\?!'%&\$§´`\^]", RegexOptions.Multiline | RegexOptions.IgnoreCase);
								// invalidNameRegex turns each of , : / \ ? ! ' % & $ § ´ ` ^ into
								// "_", so "My:Album?" becomes "My_Album_".
								try {
									// The animation starts before parsing, so every failure path
									// below can end the transfer with the error state.
									setTransferState(transferStateBegin, request);
									try {
										foreach (string header in request.Headers.Keys) {
											if (header.ToLower().Equals("x-photosync-devicename")) {
												// Names arrive as base64 UTF-8. FromBase64String
												// throws FormatException on bad input, which the
												// catch below logs, skipping every header not yet
												// handled.
												byte[] nameBytes = Convert.FromBase64String(request.Headers[header]);
												if (nameBytes != null) {
													nameOfDevice = Encoding.UTF8.GetString(nameBytes);
													if (nameOfDevice != null) {
														nameOfDevice = invalidNameRegex.Replace(nameOfDevice,"_");
													}
												} else {
													if (log.IsErrorEnabled) {
														log.Error("Error getting device name: " + request.Headers[header]);
													}
												}
											} else if (header.ToLower().Equals("x-photosync-albumname")) {
												byte[] nameBytes = Convert.FromBase64String(request.Headers[header]);
												if (nameBytes != null) {
													nameOfFolder = Encoding.UTF8.GetString(nameBytes);
													if (nameOfFolder != null) {
														nameOfFolder = invalidNameRegex.Replace(nameOfFolder, "_");
													}
												} else {
													if (log.IsErrorEnabled) {
														log.Error("Error getting album name: " + request.Headers[header]);
													}
												}
											} else if (header.ToLower().Equals("x-photosync-create-subdirs")) {
												// Only "true" in any letter case selects device and
												// album subfolders; any other value selects flat
												// saving, and without the header flatSave keeps its
												// previous value.
												string value = request.Headers[header];
												if (value != null && value.ToLower().Equals("true")) {
													flatSave = false;
												} else {
													flatSave = true;
												}                                    
											} else if (header.ToLower().Equals("x-photosync-targetalbumid")) {
												// Maps a receive folder uuid to its path; an unknown
												// uuid keeps the active folder.
												string value = request.Headers[header];
												ReceiveFolder folder = null;
												if (value != null) {
													folder=Settings.Default.receiveDirectories.folderForUuid(value);
												}
												if (folder != null) {
													nameOfPath = folder.path;
												}
											} else if (header.ToLower().Equals("x-photosync-filecount")) {
												if (request.Headers[header].Length > 0) {
													// short.Parse throws on text that is not a number or
													// is above 32767, and the catch then skips the
													// remaining headers.
													numberOfFiles = short.Parse(request.Headers[header]);
												}
											} else if (header.ToLower().Equals("x-photosync-devicemodel")) {
												deviceType = request.Headers[header];
											}
										}
									} catch (Exception e) {
										if (log.IsErrorEnabled) {
											log.Error("Error getting necessary transfer values: " + e.Message);
										}
									}
									// Older clients without a device name header send the values
									// as body lines: device, album, file count, device model. A
									// body of "Phone\nHoliday\n12\nModelX" gives device "Phone",
									// album "Holiday", 12 files and model "ModelX".
									if (nameOfDevice == null || nameOfDevice.Length == 0) {

										//deprecated
										int currentSetting=1;
										string line;

										using (StringReader stringReader = new StringReader(bufferedBody)) {
											line = string.Empty;
											do {
												line = stringReader.ReadLine();
												if (line != null) {
													switch (currentSetting) {
														case 1:
															nameOfDevice = line;
															nameOfDevice = invalidNameRegex.Replace(nameOfDevice, "_");
															break;
														case 2:
															nameOfFolder = line;
															nameOfFolder = invalidNameRegex.Replace(nameOfFolder, "_");
															break;
														case 3:
															if (line.Length > 0) {
																numberOfFiles = short.Parse(line);
															}
															break;
														case 4:
															deviceType = line;
															break;
													}
													currentSetting++;
												}
											} while (line != null);
										}
										//deprecated
									}
									// Empty strings replace null names, so the Path.Combine calls
									// used with these names never receive null.
									if (nameOfDevice == null) {
										nameOfDevice = "";
									}
									if (nameOfFolder == null) {
										nameOfFolder = "";
									}
									Boolean noSessionHeader = true;
									// While the target folder is missing, the user picks another
									// one, which replaces the old folder in settings and is saved.
									// Cancelling ends the transfer with the error state and
									// returns without a response.
									while (nameOfPath == null || !Directory.Exists(nameOfPath)) {
										string newsavePath = selectNewSavePathLocation(nameOfPath);
										if (newsavePath != null) {
											Settings.Default.receiveDirectories.changeFolderWithFolder(nameOfPath,newsavePath);
											Settings.Default.Save();
										}
										nameOfPath = newsavePath;
										if (nameOfPath == null) {
											setTransferState(transferStateEnd, request,true);
											return;
										}
									}
									// Same flow for a target folder that exists but cannot be
									// written to.
									while (!HasFolderWritePermission(nameOfPath,false)) {
										string newsavePath = selectNewSavePathLocationForWriteProtectedFolder(nameOfPath);
										if (newsavePath != null) {
											Settings.Default.receiveDirectories.changeFolderWithFolder(nameOfPath,newsavePath);
											Settings.Default.Save();
										}
										if (newsavePath == null) {
											setTransferState(transferStateEnd, request, true);
											return;
										} else {
											nameOfPath = newsavePath;
										}
									}
									//add to list
									noSessionHeader = true;
									// Remove before Add lets a repeated start of the same session
									// replace its earlier state and reset its file counter to 0
									// instead of throwing on duplicate keys.
									try {
										foreach (string header in request.Headers.Keys) {
											if (header.ToLower().Equals("x-session")) {
												targetPaths.Remove(request.Headers[header]);
												targetPaths.Add(request.Headers[header], nameOfPath);
												folderNames.Remove(request.Headers[header]);
												folderNames.Add(request.Headers[header], nameOfFolder);
												deviceNames.Remove(request.Headers[header]);
												deviceNames.Add(request.Headers[header], nameOfDevice);
												fileCounters.Remove(request.Headers[header]);
												fileCounters.Add(request.Headers[header], 0);
												filesToTransfer.Remove(request.Headers[header]);
												filesToTransfer.Add(request.Headers[header], numberOfFiles);
												noSessionHeader = false;
											}
										}
									} catch (Exception) {
									}
									// noSessionHeader stays true only when no x-session header was present.
									// The state is then stored under the fixed "default" key that
									// the lookup helpers fall back to.
									if (noSessionHeader) {
										targetPaths.Remove(getDefaultIdentifier(request));
										targetPaths.Add(getDefaultIdentifier(request), nameOfPath);
										folderNames.Remove(getDefaultIdentifier(request));
										folderNames.Add(getDefaultIdentifier(request), nameOfFolder);
										deviceNames.Remove(getDefaultIdentifier(request));
										deviceNames.Add(getDefaultIdentifier(request), nameOfDevice);
										fileCounters.Remove(getDefaultIdentifier(request));
										fileCounters.Add(getDefaultIdentifier(request), 0);
										filesToTransfer.Remove(getDefaultIdentifier(request));
										filesToTransfer.Add(getDefaultIdentifier(request), numberOfFiles);
									}
									//set data path
									if (flatSave) {
										// The last data path is the target folder in flat mode,
										// and target/device/album otherwise, read back under the
										// session key just stored.
										container.setLastDataPath(nameOfPath);
									} else {
										container.setLastDataPath(Path.Combine(nameOfPath, deviceNameForRequest(request), folderNameForRequest(request)));
									}
									// Answers the start request with the OK page.
									string bodyStr = string.Format(responseBody, "OK");
									IDataProducer body = new BufferedProducer(bodyStr);
									IHttpResponseHead headers = new HttpResponseHead() {
										Status = "200 OK",
										Headers = new Dictionary<string, string>{
											{ "Content-Type", "text/html" },
											{ "Pragma", "no-cache" },
											{ "Cache-Control", "no-cache, pre-check=0, post-check=0" },
											{ "Content-Length", Encoding.UTF8.GetByteCount(bodyStr).ToString() },
											{ "Vary", "Accept-Encoding" },
											{ "charset", "UTF-8"}
										}
									};
									response.OnResponse(headers,body);
								} catch (Exception e) {
									if (log.IsErrorEnabled) {
										log.Error("Error during transfer start calculation of device name and device type: " + e.Message);
									}
									setTransferState(transferStateEnd, request,true);
								}
							},
							error => {
								// A failure reading the body only logs and stops the animation
								// with the error balloon; transferState is left unchanged.
								if (log.IsErrorEnabled) {
									log.Error("Error in startTransfer http call: " + error.Message);
								}
								stopRotator(request,true);
							}
						));
					} else if (request.Uri == "/stopTransfer") {
						// Deletes the session's temp file before the body is read, then ends the
						// transfer, which may open Explorer, and answers OK.
						if (log.IsDebugEnabled) {
							log.Debug("call delete temp storage file in stopTransfer");
						}
						deleteTempStorageFile(request);
						requestBody.Connect(new BufferedConsumer(
							bufferedBody => {
								try {
									setTransferState(transferStateEnd,request,false);
									string bodyStr = string.Format(responseBody, "OK");
									IDataProducer body = new BufferedProducer(bodyStr);
									IHttpResponseHead headers = new HttpResponseHead() {
										Status = "200 OK",
										Headers = new Dictionary<string, string>{
											{ "Content-Type", "text/html" },
											{ "Pragma", "no-cache" },
											{ "Cache-Control", "no-cache, pre-check=0, post-check=0" },
											{ "Content-Length", Encoding.UTF8.GetByteCount(bodyStr).ToString() },
											{ "Vary", "Accept-Encoding" },
											{ "charset", "UTF-8"}
										}
									};
									response.OnResponse(headers,body);
								} catch (Exception e) {
									if (log.IsErrorEnabled) {
										log.Error("Error ending the transfer properly: " + e.Message);
									}
								}
							},
							error => {
								if (log.IsErrorEnabled) {
									log.Error("Error in stopTransfer http call: " + error.Message);
								}
							}
						));
					} else {
						// The counter goes up before the file is read, so the first upload after a
						// start is file 1; this throws KeyNotFoundException if the session never
						// started.
						fileCounterForRequest(request, 1);
						string requestedFile = "";
						string targetSubFolders = "";
						DateTime receiveDate = DateTime.Now;
						foreach (string header in request.Headers.Keys) {
							// Subfolders come as base64 UTF-8 with "/" separators; each part is
							// sanitised and the parts are joined, so "A/B:C" becomes A\B_C, and
							// empty parts are skipped by Path.Combine. Decoding errors leave no
							// subfolders.
							if (header.ToLower().Equals("x-photosync-targetsubfolders")) {
								try {
									string subfoldervalue = Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers[header]));
									if (subfoldervalue != null) {
										string[] subfolders = subfoldervalue.Split('/');
										for (int i = 0; i < subfolders.Length; i++) {
											subfolders[i] = MakeValidFileName(subfolders[i]);
										}
										targetSubFolders = Path.Combine(subfolders);
									}
								} catch (Exception) {
								}
							}
							// A base64 decoding failure falls back to the raw header value as the
							// file name.
							if (header.ToLower().Equals("x-photosync-filename")) {
								try {
									requestedFile = Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers[header]));
								} catch (Exception) {
									requestedFile = request.Headers[header];
								}
							}
							// The en-US number format makes a value such as "1500000000.5" parse
							// the same under any local culture; parse errors are ignored.
							if (header.ToLower().Equals("x-recordtime")) {
								try {
									string recordTimeStr = request.Headers[header];
									CultureInfo ci = new CultureInfo("en-US");
									timestamp = double.Parse(recordTimeStr, ci.NumberFormat);
									if (timestamp > 0) {
										receiveDate = UnixTimestampToDateTime(timestamp);
									}
								} catch (Exception) {
								}
							}
						}
						// Without a file name header, the last URI segment is used, then unescaped
						// and sanitised: "/upload/IMG%201.jpg" becomes "IMG 1.jpg".
						if (requestedFile.Length == 0) {
							requestedFile = Path.GetFileName(request.Uri);
						}

						requestedFile = MakeValidFileName(Uri.UnescapeDataString(requestedFile));

						setPercentage(request,requestedFile);

						string saveTo=null;
						string saveFolder=null;
						// Not flat and no subfolders sent: <target>/<device name>/<album name>.
						if (flatSave || targetSubFolders.Length>0) {
							// Flat mode or explicit subfolders save to target/subfolders/file;
							// device and album names are not used, and an empty subfolder part is
							// skipped by Path.Combine.
							saveTo = Path.Combine(targetPathForRequest(request), targetSubFolders, requestedFile);
							saveFolder=Path.Combine(targetPathForRequest(request), targetSubFolders);
						} else {
							saveFolder = Path.Combine(targetPathForRequest(request), deviceNameForRequest(request), folderNameForRequest(request));
							saveTo = Path.Combine(saveFolder, requestedFile);
						}
						// The body runs at most once: success breaks out. Failure ends the
						// transfer with the error state, shows a message and returns without a
						// response and without reading the body.
						while (!Directory.Exists(saveFolder)) {
							try {
								DirectoryInfo dir = new DirectoryInfo(saveFolder);
								CreateDirectory(dir);
								break;
							} catch (Exception e) {
								if (log.IsErrorEnabled) {
									log.Error("Target directory " + saveFolder + " could not be created: " + e.Message);
								}
								setTransferState(transferStateEnd,request,true);
								MessageBox.Show(string.Format(Strings.msgCannotWriteToSavePath, saveFolder), Strings.errorPhotoSync, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								return;
							}
						}
						// Here the chosen folder replaces saveFolder only for this file and the
						// settings stay unchanged; saveTo is rebuilt with the same file name.
						while (!HasFolderWritePermission(saveFolder,false)) {
							string newSaveFolder = null;
							newSaveFolder = selectNewSavePathLocationForWriteProtectedFolder(saveFolder);
							if (newSaveFolder == null) {
								if (log.IsErrorEnabled) {
									log.Error("Target file in "+saveFolder+" could not be created. " + saveFolder + " is write protected");
								}
								setTransferState(transferStateEnd, request, true);
								MessageBox.Show(string.Format(Strings.msgCannotWriteToProtectedSavePath,saveFolder), Strings.errorPhotoSync, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								return;
							} else {
								saveFolder = newSaveFolder;
								saveTo = Path.Combine(saveFolder, requestedFile);
							}
						}

						// The temp file sits in saveFolder itself, so the final File.Move is a
						// rename within one folder.
						string tempFile=Path.Combine(saveFolder, tempFileNameForRequest(request));
						tempStorageFileNames.Remove(sessionForRequest(request));
						tempStorageFileNames.Add(sessionForRequest(request), tempFile);

						if (log.IsDebugEnabled) {
							log.Debug("call delete temp storage file before creating a new temp file");
						}
						// Removes the session's previous writer and any temp file left at the new
						// path. The writer Add below can then succeed, and the new writer starts
						// from an empty file.
						deleteTempStorageFile(request);

						// resultCallback runs once the body has been fully written; it compares
						// the data with existing files, stores it, fixes permissions and times,
						// and answers OK.
						BufferedFileWriter bfw=new BufferedFileWriter(
							tempFile,
							(tempFileName, transferredBytes) => {
								//compare files
								bool sameFile = false;
								try {
									// An existing target with equal length and MD5 counts as the
									// same file and is not written again. Otherwise the name_N
									// candidates are probed, starting at 1, until a free name or
									// an identical copy is found.
									if (File.Exists(saveTo)) {
										FileInfo targetInfo = new FileInfo(saveTo);
										long savedFileLength = targetInfo.Length;
										FileInfo tempInfo = new FileInfo(tempFileName);
										long tempFileLength = tempInfo.Length;
										MD5 md5 = MD5.Create();
										FileStream tempStream = File.OpenRead(tempFileName);
										byte[] tempHash = md5.ComputeHash(tempStream);
										tempStream.Close();

										MD5 savedMd5 = MD5.Create();
										FileStream savedStream = File.OpenRead(saveTo);
										byte[] savedHash = savedMd5.ComputeHash(savedStream);
										savedStream.Close();
										if ((savedFileLength == tempFileLength) && Enumerable.SequenceEqual(tempHash, savedHash)) {
											sameFile = true;
										} else {
											// Example: a.jpg and a_1.jpg exist with other content
											// and a_2.jpg is missing, so saveTo becomes a_2.jpg.
											// If a_1.jpg had matched instead, sameFile would be
											// set and saveTo would point to a_1.jpg.
											string savedFileNameWithoutExtn = Path.GetFileNameWithoutExtension(requestedFile);
											string savedFileExt = Path.GetExtension(requestedFile);
											int count = 1;
											bool foundExistingFile = false;
											while (File.Exists(Path.Combine(saveFolder, savedFileNameWithoutExtn + "_" + count + savedFileExt)) && !foundExistingFile) {
												FileInfo candidateInfo = new FileInfo(Path.Combine(saveFolder, savedFileNameWithoutExtn + "_" + count + savedFileExt));
												long candidateLength = candidateInfo.Length;
												MD5 candidateMd5 = MD5.Create();
												FileStream candidateStream = File.OpenRead(Path.Combine(saveFolder, savedFileNameWithoutExtn + "_" + count + savedFileExt));
												byte[] candidateHash = candidateMd5.ComputeHash(candidateStream);
												candidateStream.Close();
												if ((candidateLength == tempFileLength) && Enumerable.SequenceEqual(tempHash, candidateHash)) {
													foundExistingFile = true;
													sameFile = true;
												} else {
													count++;
												}
											}
											saveTo = Path.Combine(saveFolder, savedFileNameWithoutExtn + "_" + count + savedFileExt);
										}
									}
								} catch (Exception e) {
									// A failed comparison leaves sameFile false, so the data is
									// written to whatever saveTo holds at that point.
									if (log.IsErrorEnabled) {
										log.Error("An error occured comparing file " + saveTo + ": " + e.Message);
									}
								}
								// Storing tries, in order, a move, a plain copy, and a chunked
								// copy that tolerates other open handles. The balloon appears only
								// when all three fail, and the temp file is deleted afterwards in
								// every case.
								if (!sameFile) {
									bool hadMoveError = false;
									FileInfo tempInfo = new FileInfo(tempFileName);
									// A missing or empty temp file counts as a failed upload: the
									// transfer ends with the error state, a message shows the byte
									// count, the temp file is deleted, and no HTTP response is
									// sent.
									if (File.Exists(tempFileName) && tempInfo.Length > 0) {
										hadMoveError = !moveFile(tempFileName, saveTo);

										if (hadMoveError) {
											hadMoveError = !copyFile(tempFileName, saveTo);
											if (hadMoveError) {
												hadMoveError = !copyLockedFile(tempFileName, saveTo);
											}
											if (hadMoveError) {
												if (log.IsErrorEnabled) {
													if (File.Exists(tempFileName)) {
														log.Error("temp file exists with filesize " + tempInfo.Length);
													} else {
														log.Error("temp file does not exist!");
													}
												}
												PhotoSync.Instance.trayIcon.ShowBalloonTip(
													2000,
													Strings.errorPhotoSync,
													string.Format(Strings.msgCannotMoveTempFile, saveFolder),
													ToolTipIcon.Error
												);
											}
											if (log.IsDebugEnabled) {
												log.Debug("call delete temp storage file after moving the transferred file");
											}
											deleteTempStorageFile(request);                                        
										} else {
											if (log.IsDebugEnabled) {
												log.Debug("call delete temp storage file after moving the transferred file v2");
											}
											deleteTempStorageFile(request);                                        
										}                              
									} else {
										// Ends the whole transfer, not only this file.
										setTransferState(transferStateEnd, request,true);
										MessageBox.Show(string.Format(Strings.msgErrorWritingTargetFile, Path.GetFileName(requestedFile))+" ["+transferredBytes+" bytes]", Strings.errorPhotoSync, MessageBoxButtons.OK, MessageBoxIcon.Hand);
										if (log.IsDebugEnabled) {
											log.Debug(Path.GetFileName(requestedFile)+" was transferred with a size of "+transferredBytes+" bytes and could not be moved to the target folder.");
										}
										if (log.IsDebugEnabled) {
											log.Debug("call delete temp storage file after moving the transferred file v3");
										}
										deleteTempStorageFile(request);                                        
										return;
									}

									// Unless ignorePermissionSettings is set, inheritance is
									// turned on (isProtected false) and every explicit rule is
									// removed, so the stored file keeps only the permissions it
									// inherits from its folder.
									if (!Settings.Default.ignorePermissionSettings) {
										try {
											FileInfo allowMeInfo = new FileInfo(saveTo);
											FileSecurity fileSec = allowMeInfo.GetAccessControl();
											fileSec.SetAccessRuleProtection(false, false);
											foreach (FileSystemAccessRule rule in fileSec.GetAccessRules(true, false, typeof(NTAccount))) {
												fileSec.RemoveAccessRule(rule);
											}
											allowMeInfo.SetAccessControl(fileSec);
										} catch (Exception e) {
											if (log.IsErrorEnabled) {
												log.Error("Error changing permissions of file " + tempFileName + ": " + e.Message);
											}
										}
									}
									// A second pass over the headers. x-recordtime sets the
									// creation time, and the last write time as well when
									// useRecordingDate is on. x-nocount "true" takes back this
									// file's counter increment. The first failure stops the loop
									// and is logged at info level.
									try {
										foreach (string header in request.Headers.Keys) {
											if (header.ToLower().Equals("x-recordtime")) {
												string recordTimeStr = request.Headers[header];
												CultureInfo ci = new CultureInfo("en-US");
												timestamp = double.Parse(recordTimeStr, ci.NumberFormat);
												if (timestamp > 0) {
													var fileInfo = new FileInfo(saveTo);
													DateTime creationDateOnFile = UnixTimestampToDateTime(timestamp);
													fileInfo.CreationTime = creationDateOnFile;
													if (Settings.Default.useRecordingDate) {
														fileInfo.LastWriteTime = creationDateOnFile;
													} else {
														// Without useRecordingDate, the last write time is
														// the time of receipt.
														fileInfo.LastWriteTime = DateTime.Now;
													}
												}
											} else if (header.ToLower().Equals("x-nocount")) {
												if (request.Headers[header].ToLower().Equals("true")) {
													fileCounterForRequest(request, -1);
												}
											}
										}
									} catch (Exception e) {
										if (log.IsInfoEnabled) {
											log.Info("File time is not set in " + saveTo + ": " + e.Message);
										}
									}
								} else {
									// An identical file already exists, so only the temp file is
									// removed.
									if (log.IsDebugEnabled) {
										log.Debug("call delete temp storage file after skip transfer");
									}
									deleteTempStorageFile(request);
								}
								// Set for stored and skipped files alike, so Explorer selects the
								// file that holds this upload's content.
								lastSavedFile = saveTo;
								string bodyStr = string.Format(responseBody, "OK");
								IDataProducer body = new BufferedProducer(bodyStr);
								IHttpResponseHead headers = new HttpResponseHead() {
								    Status = "200 OK",
								    Headers = new Dictionary<string, string>{
									    { "Content-Type", "text/html" },
									    { "Pragma", "no-cache" },
									    { "Cache-Control", "no-cache, pre-check=0, post-check=0" },
									    { "Content-Length", Encoding.UTF8.GetByteCount(bodyStr).ToString() },
									    { "Vary", "Accept-Encoding" },
									    { "charset", "UTF-8"}
								    }
								};
								response.OnResponse(headers,body);
							},
							error => {
								// Only logs: BufferedFileWriter.OnError has already deleted the
								// temp file before it calls this.
								if (log.IsErrorEnabled) {
									log.Error("Error in file transfer: " + error.Message);
								}
							},
							response
						);
						// Registered before Connect, so a hang-up while the body is streaming can
						// find this writer through uniqueBufferedFileWriter.
						addBufferedFileWriterForRequest(bfw,sessionForRequest(request));
						requestBody.Connect(bfw);
					}
				}
			}
		}

		/// <summary>
		/// File.Copy without overwrite fails when the target exists, returning false after logging.
		/// </summary>
		bool copyFile(string from, string to) {
			try { 
				File.Copy(from,to);                                            
				return true;
			} catch (Exception e) {
				if (log.IsErrorEnabled) {
					log.Error("Error copying file " + from + " to " + to + ": " + e.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// Opens the source with FileShare.ReadWrite, so another open handle does not block the
		/// read. The destination is created or truncated and filled in 65536-byte chunks until Read
		/// returns 0.
		/// </summary>
		bool copyLockedFile(string from, string to) {
			try {
				using (FileStream fs = new FileStream(from, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					using (FileStream fd = new FileStream(to, FileMode.Create)) {
						// 0x10000 is 65536 bytes per read.
						byte[] bytes = new byte[0x10000];
						int n;
						while ((n = fs.Read(bytes, 0, bytes.Length)) > 0) {
							fd.Write(bytes, 0, n);
						}
					}
				}
				return true;
			} catch (Exception e) {
				if (log.IsErrorEnabled) {
					log.Error("Error copying locked file " + from + " to " + to + ": " + e.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// File.Move fails when the destination exists or is on a locked path; false then sends the
		/// caller on to the copy fallbacks, and the temp file stays in place.
		/// </summary>
		bool moveFile(string from,string to) {
			try { 
				File.Move(from, to);                                    
			} catch (Exception e) {
				if (log.IsErrorEnabled) {
					log.Error("Error moving the temp file " + from + " to the new location " + to + ": " + e.Message);
				}
				return false;
			}
			return true;
		}

	}

}
