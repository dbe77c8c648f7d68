/*
 * Finds PhotoSync receivers and lets the user pick one, either in automatic mode or in manual
 * mode. Automatic mode browses Bonjour for "_photosync._tcp." and probes the saved manual devices
 * over HTTP every 5 seconds. Manual mode checks a typed IPv4 address and port. Found devices are
 * kept in two collections that must change together: the devices Hashtable maps a name to its
 * ServiceData, and the list of DeviceData rows is bound to the grid through source, which is
 * refreshed with ResetBindings. Selecting a row fetches that device's album list in the
 * background, caches it in albumlists by device name and fills the album combo, which also holds
 * sentinel rows. Send either passes the device to a callback (device-selection mode) or opens a
 * TransferWindow with the gathered upload files, the address and the chosen album.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using ZeroconfService;
using System.Threading;
using System.ComponentModel;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using log4net;

namespace PhotoSync
{
    public partial class BonjourScanner : Form
    {
        /// <summary>
        /// One logger shared by all instances; network and file errors are only logged when error
        /// or debug logging is enabled.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("BonjourScanner");

        /// <summary>
        /// Non-null only while automatic browsing runs. stopBrowsing uses it as its "is browsing"
        /// flag, and manual probes that finish while it is null are dropped.
        /// </summary>
        private NetServiceBrowser browser = null;
        /// <summary>
        /// Rows shown in the grid. Each row's name is also the key of its ServiceData in devices,
        /// so every add or remove must touch both collections.
        /// </summary>
        private List<DeviceData> list;
        /// <summary>
        /// Maps a device name (Bonjour service name or manual device name) to its ServiceData. Send
        /// and selection look it up with selectedDevice; the Hashtable indexer yields null for an
        /// unknown key.
        /// </summary>
        private Hashtable devices;
        /// <summary>
        /// Name read from column 0 of the selected row. In manual mode buttonCheck_Click sets it to
        /// the "a.b.c.d:port" string instead, which then keys the album cache.
        /// </summary>
        private string selectedDevice = null;
        private List<string> uploadFiles;
        /// <summary>
        /// Number of gathered upload entries, taken before sorting; exposed through foundFiles.
        /// </summary>
        private int _foundFiles = 0;
        /// <summary>
        /// Addresses whose album fetch is still running, so reselecting a row during a fetch does
        /// not start a second request to the same device.
        /// </summary>
        private List<string> retrieving = new List<string>();
        /// <summary>
        /// Album lists cached per device name. Once an entry exists it is reused on later
        /// selections instead of asking the device again.
        /// </summary>
        private Dictionary<string, List<AlbumData>> albumlists;

        /// <summary>
        /// True while modeSelection shows index 1 (Manual); it makes address lookups use
        /// manualAddress instead of ServiceData.
        /// </summary>
        private bool manualMode = false;
        /// <summary>
        /// Set from the "photokit" field of the manual device's alive reply; it chooses the
        /// PhotoKit album endpoint in checkForAlbumsInThread.
        /// </summary>
        private bool manualPhotokit = false;
        /// <summary>
        /// The four octets parsed by checkIPAddress. They keep their values between calls and are
        /// reused to build manualAddress and to save the manual IP setting.
        /// </summary>
        private long octetA = 0;
        private long octetB = 0;
        private long octetC = 0;
        private long octetD = 0;
        /// <summary>
        /// "a.b.c.d:port" built by buttonCheck_Click. startBrowsing empties it when automatic mode
        /// begins.
        /// </summary>
        private string manualAddress = "";
        /// <summary>
        /// Starts at 8080. checkIPAddress overwrites it only when the port text converts, so an
        /// unparsable port text leaves the previous value.
        /// </summary>
        private long port = 8080;
        /// <summary>
        /// PhotoKit album shown at combo index 0. It starts as the album with roll 1, and the
        /// PhotokitAlbumSelection picker replaces it.
        /// </summary>
        private AlbumData currentAlbumSelection;
        /// <summary>
        /// Name of the parent folder of the last gathered file; it is passed to the CreateNewAlbum
        /// and PhotokitAlbumSelection dialogs.
        /// </summary>
        private string lastParentDirectory = "";

        /// <summary>
        /// A List&lt;T&gt; raises no change events, so every change to list is followed by
        /// ResetBindings(true) to redraw the grid.
        /// </summary>
        private BindingSource source = new BindingSource();

        /// <summary>
        /// Runs scanForManualDevices at once and then every 5 seconds while browsing; stopBrowsing
        /// disposes it.
        /// </summary>
        private System.Threading.Timer manualDevicesTimer;

        /// <summary>
        /// When true the form only picks a device: album controls stay hidden, Send is labelled
        /// Select, and Send calls deviceSelectedCallback instead of starting a transfer.
        /// </summary>
        private bool deviceSelection = false;
        private DeviceSelected deviceSelectedCallback;

        /// <summary>
        /// Builds the form for picking a device without upload files, so uploadFiles stays null and
        /// foundFiles returns 0.
        /// </summary>
        public BonjourScanner(bool deviceSelectionOnly, DeviceSelected callback)
        {
            deviceSelection = deviceSelectionOnly;
            deviceSelectedCallback = callback;

            // Creates every control; nothing below may touch a control before this call.
            InitializeComponent();
            albumlists = new Dictionary<string, List<AlbumData>>();
            // Setting SelectedIndex below raises modeSelection_SelectedIndexChanged, which needs
            // list, devices and the grid's binding.
            this.list = new List<DeviceData>();
            this.source.DataSource = this.list;
            this.gridView.DataSource = source;
            this.devices = new Hashtable();

            // The order matters: index 0 is Automatic and index 1 is Manual, and
            // modeSelection_SelectedIndexChanged tests for index 1.
            modeSelection.Items.Add(Strings.Automatic);
            modeSelection.Items.Add(Strings.Manual);
            // Moving from -1 to 0 raises the handler, which starts Bonjour browsing and the
            // manual-probe timer before the saved mode is read below.
            modeSelection.SelectedIndex = 0;

            ShowDropDownList(false);

            initLanguageStrings();

            // A saved manual mode switches to index 1, which stops the browsing just started and
            // shows the manual panel.
            if (Properties.Settings.Default.transferModeManual == true)
            {
                this.modeSelection.SelectedIndex = 1;
            }
            else
            {
                this.modeSelection.SelectedIndex = 0;
            }

            // ShowDropDownList does nothing in device-selection mode, so controls hidden here stay
            // hidden for the life of the form.
            if (deviceSelectionOnly == true)
            {
                Console.WriteLine("Hide album selection");
                this.labelFolder.Visible = false;
                this.albumList.Visible = false;
            }
       }

        /// <summary>
        /// Gathers upload files from the given paths, sorts them by the fileSort setting, prepares
        /// the grid, and only then selects the mode, which starts discovery.
        /// </summary>
        public BonjourScanner(string[] files, bool deviceSelectionOnly, DeviceSelected callback)
        {
            deviceSelection = deviceSelectionOnly;
            deviceSelectedCallback = callback;

            InitializeComponent();
            albumlists = new Dictionary<string, List<AlbumData>>();

            // SelectedIndex is left at -1 here, so the mode handler cannot run before list,
            // devices and the grid binding exist.
            modeSelection.Items.Add(Strings.Automatic);
            modeSelection.Items.Add(Strings.Manual);

            uploadFiles = new List<string>();

            if (deviceSelectionOnly == true)
            {
                Console.WriteLine("Hide album selection");
                this.labelFolder.Visible = false;
                this.albumList.Visible = false;
            }

            // Paths are processed unless the form is only for device selection and no paths were
            // given.
            if ((deviceSelectionOnly == false) || (files != null)) 
            {
                // get all supported files from given directories or single files
                foreach (string file in files)
                {
                    // Null entries are skipped without error.
                    if (file != null)
                    {
                        string theFilePath = file;
                        if (theFilePath.ToLower().StartsWith("http://") == false)
                        {
                            try
                            {
                                // check if its a shortcut
                                if (theFilePath.ToLower().EndsWith(".lnk"))
                                {
                                    // A .lnk path is replaced by its target, which is then tested
                                    // as a directory or a file like any other path.
                                    theFilePath = ShortcutParser.ResolveShortcut(theFilePath);
                                }

                                // check if its a directory
                                if ((File.GetAttributes(theFilePath) & FileAttributes.Directory) == FileAttributes.Directory)
                                {
                                    // scan for files
                                    ScanDirectory scanner = new ScanDirectory();
                                    // Every file that ScanDirectory.WalkDirectory returns is
                                    // added; no extension check is made here.
                                    this.uploadFiles.AddRange(scanner.WalkDirectory(theFilePath));
                                }
                                else
                                {
                                    // A single file is kept only if its lower-cased path ends with
                                    // one of the allowed extensions. If ".jpg" is in that list,
                                    // "C:\A\IMG.JPG" is kept. The break stops one file being added
                                    // twice when several extensions match.
                                    foreach (string extension in ScanDirectory.allowedExtensions)
                                    {
                                        if (theFilePath.ToLower().EndsWith(extension))
                                        {
                                            this.uploadFiles.Add(theFilePath);
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failing path, for example a missing file or a shortcut that
                                // cannot be resolved, is logged and skipped; the remaining paths
                                // are still processed.
                                if (log.IsErrorEnabled)
                                {
                                    log.Error("Error accessing file: " + e.Message);
                                }
                            }
                        }
                        else
                        {
                            this.uploadFiles.Add(theFilePath);
                        }
                    }
                }
            }

            // Counted before sorting; sorting reorders the entries but never changes how many
            // there are.
            this._foundFiles = this.uploadFiles.Count;

            // With no files the error is shown, but the form is still built and opened afterwards.
            if ((this.uploadFiles.Count == 0) && (deviceSelectionOnly == false))
            {
                // no upload files found => show error message
                MessageBox.Show(Strings.msgNoUploadFilesFound, Strings.errorPhotoSync, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (this.uploadFiles.Count > 0)
            {
                // Takes the parent folder name of the last entry in gathered order, before
                // sorting; "C:\Pics\Trip\a.jpg" gives "Trip".
                this.lastParentDirectory = new DirectoryInfo(this.uploadFiles[this.uploadFiles.Count - 1]).Parent.Name;

                // if supplied, sort files
                int filesFileSort = Properties.Settings.Default.fileSort;
                // fileSort 1 sorts by path ascending, 2 by path descending, 3 and 4 by creation
                // time, and 6 reverses the gathered order; any other value keeps the gathered
                // order.
                switch (filesFileSort)
                {
                    case (1): // asc
                        {
                            this.uploadFiles.Sort(delegate(String p1, String p2)
                            {
                                // Whole paths are compared with String.CompareTo, a culture-aware
                                // comparison, so files group by folder before file name.
                                return (p1.CompareTo(p2));
                            });
                            break;
                        }
                    case (2): // desc
                        {
                            this.uploadFiles.Sort(delegate(String p1, String p2)
                            {
                                return (p2.CompareTo(p1));
                            });
                            break;
                        }
                    case (3): // creation date asc
                        {
                            // A path whose creation time cannot be read gets DateTime.MinValue, so
                            // in ascending order it comes before every readable file.
                            this.uploadFiles.Sort(delegate(String p1, String p2)
                            {
                                DateTime p1Date;
                                try
                                {
                                    p1Date = File.GetCreationTime(p1);
                                }
                                catch (Exception e)
                                {
                                    p1Date = DateTime.MinValue;
                                }

                                DateTime p2Date;
                                try
                                {
                                    p2Date = File.GetCreationTime(p2);
                                }
                                catch (Exception e)
                                {
                                    p2Date = DateTime.MinValue;
                                }
                                // The date is compared as a formatted string, with the 24-hour
                                // clock "HH" so afternoon files sort after morning ones.
                                return (p1Date.ToString("yyyyMMddHHmmssffff").CompareTo(p2Date.ToString("yyyyMMddHHmmssffff")));
                            });
                            break;
                        }
                    case (4): // creation date desc
                        {
                            // Here the unreadable paths with DateTime.MinValue end up last.
                            this.uploadFiles.Sort(delegate(String p1, String p2)
                            {
                                DateTime p1Date;
                                try
                                {
                                    p1Date = File.GetCreationTime(p1);
                                }
                                catch (Exception e)
                                {
                                    p1Date = DateTime.MinValue;
                                }

                                DateTime p2Date;
                                try
                                {
                                    p2Date = File.GetCreationTime(p2);
                                }
                                catch (Exception e)
                                {
                                    p2Date = DateTime.MinValue;
                                }
                                // Same string comparison as the ascending case, with the
                                // operands swapped.
                                return (p2Date.ToString("yyyyMMddHHmmssffff").CompareTo(p1Date.ToString("yyyyMMddHHmmssffff")));
                            });
                            break;
                        }
                    case (6): // reverse
                        {
                            // Reverses the gathered order in place, so [a, b, c] becomes [c, b,
                            // a].
                            this.uploadFiles.Reverse();
                            break;
                        }
                }
            }

            // The grid is bound to list through source; the columns configured below are generated
            // from DeviceData by this binding.
            this.list = new List<DeviceData>();
            this.source.DataSource = this.list;
            this.gridView.DataSource = source;

            this.gridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.gridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.gridView.RowHeadersVisible = false;

            // Starts from the grid's own style: Mono paints no cell whose style lacks font and colours.
            DataGridViewCellStyle s = new DataGridViewCellStyle(this.gridView.DefaultCellStyle);
            s.SelectionBackColor = Color.DodgerBlue;
            s.SelectionForeColor = Color.White;
            this.gridView.DefaultCellStyle = s;

            this.gridView.SelectionChanged += new EventHandler(this.gridView_SelectionChanged);
            // Double-clicking a row selects its device and runs the Send path at once.
            this.gridView.CellDoubleClick += new DataGridViewCellEventHandler(gridView_CellDoubleClick);

            // add columns
            this.gridView.Columns[0].HeaderText = Strings.Name;
            // Column 0 is bound to the device name. SelectionChanged reads this value back as the
            // key into devices, so it must stay the name column.
            this.gridView.Columns[0].DataPropertyName = "name";
            // The name column keeps a fixed 350 pixels and the type column fills the remaining
            // width.
            this.gridView.Columns[0].Width = 350;
            this.gridView.Columns[0].ReadOnly = true;
            this.gridView.Columns[0].Resizable = DataGridViewTriState.False;

            this.gridView.Columns[1].HeaderText = Strings.Type;
            this.gridView.Columns[1].DataPropertyName = "device";
            this.gridView.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.gridView.Columns[1].ReadOnly = true;
            this.gridView.Columns[1].Resizable = DataGridViewTriState.False;

            this.devices = new Hashtable();
            this.busySpinner.Visible = false;
            // Send stays disabled until a row is selected or a manual address check succeeds.
            this.buttonSend.Enabled = false;

            initLanguageStrings();

            // check for saved transfer method in prefs file
            // and use this method when available
            if (Properties.Settings.Default.transferModeManual == true)
            {
                // SelectedIndex is still -1 at this point, so either assignment raises the mode
                // handler: index 1 shows the manual panel, and index 0 starts browsing.
                this.modeSelection.SelectedIndex = 1;
            }
            else
            {
                this.modeSelection.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs on a timer thread. For each device saved in the manuallyAdded setting it starts a
        /// BackgroundWorker that asks the device's /alive URL for system, device type and service
        /// name. Matching non-desktop devices are added to the grid through addManualDevice.
        /// </summary>
        private void scanForManualDevices()
        {
            // The setting string is parsed into the saved device list on each run, so devices
            // saved by buttonCheck_Click are probed on the next tick.
            ManualDevicesDataSource dataSource = new ManualDevicesDataSource(Properties.Settings.Default.manuallyAdded);

            if (dataSource.Count > 0)
            {
                foreach (ManualDevice device in dataSource)
                {
                    // The worker is created on a timer thread, so its completion does not run on
                    // the UI thread; that is why addManualDevice marshals itself with Invoke.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += new DoWorkEventHandler(delegate(object sender, DoWorkEventArgs args)
                    {
                        try
                        {
                            WebRequest request = WebRequest.Create(string.Format("http://{0}:{1:d}/{2:s}", device.address, device.port, "alive"));
                            request.Method = "GET";
                            // An unreachable device holds its worker for up to 20 seconds, while
                            // the timer starts new probes every 5 seconds.
                            request.Timeout = 20000;
                            WebResponse response = request.GetResponse();
                            Stream dataStream = response.GetResponseStream();
                            StreamReader reader = new StreamReader(dataStream);
                            string result = reader.ReadToEnd();
                            reader.Close();
                            dataStream.Close();
                            response.Close();

                            // The reply fields are copied into the device, which is returned as
                            // JSON, so the completion handler works on its own deserialized copy.
                            AliveResult aliveResult = JsonConvert.DeserializeObject<AliveResult>(result);
                            device.system = aliveResult.system;
                            device.devicetype = aliveResult.devicetype;
                            device.name = aliveResult.servicename;

                            args.Result = device.toJSON();
                        }
                        catch (Exception ex)
                        {
                            // ignore
                        }
                    });

                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                        // Error stays null because DoWork catches every exception. A device is
                        // added only when the probe produced a result and browsing is still
                        // active, so a late reply after switching to manual mode is ignored.
                        if ((e == null) || (e.Error == null))
                        {
                            if ((e != null) && (e.Result != null) && (this.browser != null))
                            {
                                try
                                {
                                    ManualDevice foundDevice = JsonConvert.DeserializeObject<ManualDevice>((string)e.Result);
                                    // Placeholder service for ServiceData. For a manual device the
                                    // address is later taken from data.manualDevice whenever
                                    // data.isManual() is true.
                                    NetService service = new NetService("local.", "_photosync._tcp.", "photosync");
                                    ServiceData data = new ServiceData(foundDevice);
                                    data.service = service;

                                    // Windows and Mac receivers are left out, the same filter that
                                    // is applied to Bonjour results.
                                    if ((foundDevice.system.Equals("Windows") == false) && (foundDevice.system.Equals("Mac") == false))
                                    {
                                        addManualDevice(foundDevice, data);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.Message);
                                }
                            }
                        }
                    });
                    worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Lets addManualDevice rerun itself on the UI thread through Control.Invoke.
        /// </summary>
        delegate void AddManualDeviceDelegate(ManualDevice foundDevice, ServiceData data);
        /// <summary>
        /// Adds a probed manual device once per name. Probes repeat every 5 seconds, and later
        /// replies for a name already in devices change nothing, whether that name came from
        /// Bonjour or from an earlier probe.
        /// </summary>
        private void addManualDevice(ManualDevice foundDevice, ServiceData data)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run the call.
                this.Invoke(new AddManualDeviceDelegate(addManualDevice), new object[] { foundDevice, data });
                return;
            }

            if (this.devices.ContainsKey(foundDevice.name) == false)
            {
                this.devices.Add(foundDevice.name, data);

                this.list.Add(new DeviceData() { name = foundDevice.name, device = foundDevice.devicetype });
                this.source.ResetBindings(true);
                // The counter text is rebuilt from list.Count after each change.
                this.labelFoundDevices.Text = string.Format(Strings.devicesFound, list.Count);
            }
        }

        /// <summary>
        /// Applies the localized texts; Send reads Select in device-selection mode and Send
        /// otherwise.
        /// </summary>
        private void initLanguageStrings()
        {
            this.Text = Strings.selectDevice;
            this.label1.Text = Strings.labelTargetDevice;
            this.label2.Text = Strings.descriptionTargetDevice;
            this.label3.Text = Strings.labelSearchForDevices;
            this.labelInstructions.Text = Strings.labelDeviceInstructions;
            this.buttonCheck.Text = Strings.labelCheck;
            this.labelFolder.Text = Strings.album + ":";
            this.buttonCancel.Text = Strings.Cancel;
            if (deviceSelection)
            {
                this.buttonSend.Text = Strings.Select;
            }
            else
            {
                this.buttonSend.Text = Strings.labelSend;
            }
        }

        /// <summary>
        /// Shows or hides the album label and combo together, except in device-selection mode,
        /// where it does nothing.
        /// </summary>
        private void ShowDropDownList(bool status)
        {
            if (deviceSelection == false)
            {
                Console.WriteLine((status ? "-Show" : "-Hide") + " album selection");
                this.albumList.Visible = status;
                this.labelFolder.Visible = status;
            }
        }

        /// <summary>
        /// Number of upload entries gathered by the constructor, or 0 when no files were given.
        /// </summary>
        public int foundFiles
        {
            get
            {
                return this._foundFiles;
            }
        }

        void gridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The name comes from column 0 of the clicked row, the same value SelectionChanged
            // reads.
            this.selectedDevice = (string)this.gridView.Rows[e.RowIndex].Cells[0].Value;
            // buttonSend_Click does not read its arguments, so null sender and arguments are
            // enough.
            buttonSend_Click(null, null);
        }

        /// <summary>
        /// Starts a fresh automatic discovery. The previous session is stopped first, which also
        /// empties the rows, then Bonjour browsing and the manual-device timer begin.
        /// </summary>
        public void startBrowsing()
        {
            stopBrowsing();

            this.manualAddress = "";

            // Starts the browsing and resolves all found services
            this.browser = new NetServiceBrowser();
            this.browser.DidFindService += new NetServiceBrowser.ServiceFound(browser_DidFindService);
            this.browser.DidRemoveService += new NetServiceBrowser.ServiceRemoved(browser_DidRemoveService);
            try
            {
                // An empty domain string browses the default domains.
                this.browser.SearchForService("_photosync._tcp.", "");
            }
            catch (DNSServiceException e)
            {
                // A failed search is only logged. The spinner and the timer still start, so saved
                // manual devices can still appear in the list.
                if (log.IsErrorEnabled)
                {
                    log.Error("Could not search for PhotoSync Bonjour service: " + e.Message);
                }
            }

            this.busySpinner.Visible = true;
            // A due time of zero probes the saved devices at once, then every 5 seconds until
            // stopBrowsing disposes the timer.
            this.manualDevicesTimer = new System.Threading.Timer(delegate(object e)
            {
                scanForManualDevices();
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Does nothing unless a browser exists. Otherwise it stops the spinner, timer and browser
        /// and empties both device collections; the album cache in albumlists is kept.
        /// </summary>
        private void stopBrowsing()
        {
            if (this.browser != null)
            {
                this.busySpinner.Visible = false;

                if (this.manualDevicesTimer != null)
                {
                    this.manualDevicesTimer.Dispose();
                    this.manualDevicesTimer = null;
                }

                this.browser.Stop();
                this.browser = null;
                this.list.Clear();
                this.devices.Clear();
                this.source.ResetBindings(true);
            }
        }

        /// <summary>
        /// Sends GET to the given alive URL and returns true only when the JSON reply has a
        /// "photokit" field whose text is exactly "1". Any network or parse error is logged and
        /// gives false, which makes the album fetch use the classic endpoint.
        /// </summary>
        private bool supportsPhotoKit(string url)
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Method = "GET";
                request.Timeout = 20000;
                WebResponse response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string result = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                JObject o = JObject.Parse(result);
                if ((o != null) && (o["photokit"] != null) && o["photokit"].ToString().Equals("1"))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("Error retrieving photokit status from iOS device: " + e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches albums with a PUT carrying the body "NOP" to albumListPhotoKit or albumList. The
        /// reply "No album support" gives an empty list. Any exception is logged and the albums
        /// collected so far are returned, so this method never returns null.
        /// </summary>
        private List<AlbumData> retrieveFolderListForDeviceAddress(string deviceAddress, bool supportsPhotokit)
        {
            List<AlbumData> foundAlbums = new List<AlbumData>();
            try
            {
                string url = supportsPhotokit ? "albumListPhotoKit" : "albumList";
                WebRequest request = WebRequest.Create("http://" + deviceAddress + "/" + url);
                request.Method = "PUT";
                request.Timeout = 20000;
                string postData = "NOP";
                byte[] postBytes = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = postBytes.Length;
                Stream dataStreamWrite = request.GetRequestStream();
                dataStreamWrite.Write(postBytes, 0, postBytes.Length);
                dataStreamWrite.Close();

                WebResponse response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string result = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();

                if (result.Equals("No album support"))
                {
                    return foundAlbums;
                }

                // The JSON array is wrapped in an object so JObject.Parse accepts it; a reply
                // "[{...}]" becomes "{ "response":[{...}]}".
                result = "{ \"response\":" + result + "}";
                JArray o = (JArray)(JObject.Parse(result)["response"]);
                for (int i = 0; i < o.Count; i++)
                {
                    JObject album = (JObject)o[i];
                    AlbumData a = new AlbumData();
                    a.id = (string)album["id"];
                    a.name = (string)album["name"];
                    a.roll = (int)album["roll"];
                    a.photokit = supportsPhotokit;
                    // PhotoKit albums carry their collectionType, and classic albums are all typed
                    // "album".
                    a.type = supportsPhotokit ? album["collectionType"].ToString() : "album";
                    a.address = deviceAddress;
                    // Each album is inserted at the front, which reverses the reply order before
                    // the final sort.
                    foundAlbums.Insert(0,a);
                }

                // sort the albums
                foundAlbums.Sort(new AlbumDataComparer());
            }
            catch (Exception e)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("Error retrieving albums from iOS device: " + e.Message);
                }
            }

            return foundAlbums;
        }

        /// <summary>
        /// Gives the "host:port" string to contact: manualAddress in manual mode, otherwise the
        /// saved address of a manual device, or the resolved Bonjour endpoint.
        /// </summary>
        protected string deviceAddressFromServiceData(ServiceData data)
        {
            string deviceAddress = "";
            if (manualMode)
            {
                deviceAddress = this.manualAddress;
            }
            else
            {
                if (data.isManual())
                {
                    deviceAddress = string.Format("{0}:{1:d}", data.manualDevice.address, data.manualDevice.port);
                }
                else
                {
                    deviceAddress = this.ipForService(data.service);
                }
            }
            return deviceAddress;
        }

        /// <summary>
        /// Makes two requests in a row: the alive check that decides PhotoKit support, then the
        /// album list from the matching endpoint.
        /// </summary>
        private List<AlbumData> retrieveFolderList(string deviceAddress)
        {
            //and check if photokit is supported
            bool supportsPhotokit = this.supportsPhotoKit("http://" + deviceAddress + "/alive");

            return retrieveFolderListForDeviceAddress(deviceAddress, supportsPhotokit);
        }


        /********** BONJOUR/DNSSD CALLBACK METHODS ***********/

        private void browser_DidFindService(NetServiceBrowser aBrowser, NetService service, bool moreComing)
        {
            // A found service is not listed yet; it appears in the grid only after resolution
            // succeeds in service_DidResolveService, within 5 seconds.
            if (log.IsDebugEnabled)
            {
                log.Debug("found service " + service.Name);
            }

            // resolve the service
            service.DidResolveService += new NetService.ServiceResolved(service_DidResolveService);
            service.ResolveWithTimeout(5);
        }

        /// <summary>
        /// Removes a vanished service from both collections by name, deleting only the first
        /// matching row, and hides the album controls once no device is left.
        /// </summary>
        private void browser_DidRemoveService(NetServiceBrowser aBrowser, NetService service, bool moreComing)
        {
            service.DidResolveService -= new NetService.ServiceResolved(service_DidResolveService);
            if (log.IsDebugEnabled)
            {
                log.Debug("removed service " + service.Name);
            }

            // remove the device from the devices-list
            this.devices.Remove(service.Name);
            for (int i = 0; i < this.list.Count; i++)
            {
                if (this.list[i].name.Equals(service.Name))
                {
                    this.list.RemoveAt(i);
                    break;
                }
            }
            this.source.ResetBindings(true);

            this.labelFoundDevices.Text = string.Format(Strings.devicesFound, list.Count);

            if (this.list.Count == 0)
            {
                ShowDropDownList(false);
            }
        }

        /// <summary>
        /// Lists a resolved Bonjour service unless it is a Windows or Mac receiver or its name is
        /// already known.
        /// </summary>
        private void service_DidResolveService(NetService service)
        {
            ServiceData data = new ServiceData();
            data.service = service;

            if (log.IsDebugEnabled)
            {
                log.Debug("resolved service " + service.Name + " with data " + data.Device);
            }

            // A name already listed, for example by a manual probe, is not listed again.
            if ((data.Device.Equals("Windows") == false) && (data.Device.Equals("Mac") == false) && (this.devices.ContainsKey(service.Name) == false))
            {
                this.devices.Add(service.Name, data);
                this.list.Add(new DeviceData() { name = service.Name, device = data.Device });
                this.source.ResetBindings(true);
                this.labelFoundDevices.Text = string.Format(Strings.devicesFound, list.Count);
            }
        }

        /// <summary>
        /// Builds the "host:port" for a resolved service. All endpoints are logged. Exactly one
        /// endpoint is used as is, and zero or several, such as an IPv4 plus an IPv6 address, fall
        /// back to HostName and Port.
        /// </summary>
        private string ipForService(NetService service)
        {
            if ((service.Addresses != null) && (service.Addresses.Count >= 1))
            {
                for (int i = 0; i < service.Addresses.Count; i++)
                {
                    IPEndPoint ep = (IPEndPoint)service.Addresses[i];
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("found address " + ep.ToString() + " for device " + service.Name);
                    }
                }
            }

            // use the single address if exactly one is provided,
            // otherwise fall back to host name and port
            if ((service.Addresses != null) && (service.Addresses.Count == 1))
            {
                IPEndPoint endpoint = (IPEndPoint)service.Addresses[0];
                if (log.IsDebugEnabled)
                {
                    log.Debug("use address " + endpoint.ToString() + " for device " + service.Name);
                }
                return endpoint.ToString();
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("use address " + String.Format("{0}:{1:d}", service.HostName, service.Port) + " for device " + service.Name);
                }
                return String.Format("{0}:{1:d}", service.HostName, service.Port);
            }
        }

        /********** FORM CALLBACK METHODS ***********/

        private void buttonSend_Click(object sender, EventArgs e)
        {
            // Runs only with a selected device or in manual mode. Any exception inside is logged
            // and the form closes without a transfer.
            if ((this.selectedDevice != null) || (manualMode))
            {
                try
                {
                    string albumName = null;
                    string albumId = null;
                    // folderKey is never changed here and is passed to TransferWindow as -1.
                    int folderKey = -1;

                    // With the album combo hidden, albumName and albumId stay null.
                    if (this.albumList.Visible == true)
                    {
                        AlbumData selectedAlbum = (AlbumData)this.albumList.Items[this.albumList.SelectedIndex];
                        // The album with roll 1 is sent as "standard" for both name and id.
                        if (selectedAlbum.roll == 1)
                        {
                            albumName = "standard";
                            albumId = "standard";
                        }
                        else if (selectedAlbum.roll == 32768)
                        {
                            // For a new album the user-typed name goes in albumName and the literal
                            // "new" goes in albumId.
                            albumName = selectedAlbum.name;
                            albumId = "new";
                        }
                        else if (selectedAlbum.roll >= 0)
                        {
                            // Any other non-negative roll sends the album's own name and id; the
                            // negative sentinel rows (-1 create, -2 change) leave both values
                            // null.
                            albumName = selectedAlbum.name;
                            albumId = selectedAlbum.id; 
                        }
                    }

                    string deviceAddress = "";
                    string deviceName = "";

                    if (manualMode)
                    {
                        deviceAddress = this.manualAddress;
                        // In manual mode the device name is the saved IP setting, which
                        // checkForAlbumsInThread writes after a successful check.
                        deviceName = Properties.Settings.Default.manualIP;
                    }
                    else
                    {
                        // An unknown name gives null here, which leaves the address and the device
                        // name empty.
                        ServiceData data = (ServiceData)this.devices[this.selectedDevice];
                        if (data != null)
                        {
                            if (data.isManual())
                            {
                                deviceAddress = string.Format("{0}:{1:d}", data.manualDevice.address, data.manualDevice.port);
                                deviceName = data.manualDevice.name;
                            }
                            else
                            {
                                deviceAddress = this.ipForService(data.service);
                                deviceName = data.service.Name;
                            }
                        }
                    }

                    // The callback gets a copy of the matching row and the ServiceData stored
                    // under selectedDevice. Both are null when nothing matches, as in manual mode,
                    // where selectedDevice holds the manual address.
                    if ((deviceSelection) && (deviceSelectedCallback != null))
                    {
                        DeviceData deviceData = null;
                        for (int i = 0; i < this.list.Count; i++)
                        {
                            if (this.list[i].name.Equals(selectedDevice))
                            {
                                deviceData = new DeviceData();
                                deviceData.name = this.list[i].name;
                                deviceData.device = this.list[i].device;
                            }
                        }

                        deviceSelectedCallback(deviceData, (ServiceData)this.devices[this.selectedDevice]);
                   }

                    // Browsing and the timer are stopped before closing, so no more devices are
                    // added to a closing form.
                    stopBrowsing();
                    if (deviceSelection == false)
                    {
                        // Opens a new window and starts the upload with the gathered files,
                        // address, name and album.
                        TransferWindow transfer = new TransferWindow(this.uploadFiles, deviceAddress, deviceName, albumName, albumId, folderKey);
                        transfer.Show();
                        transfer.beginWithUpload();
                    }

                    this.Close();
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error("An error occured: " + ex.Message);
                    }

                    stopBrowsing();
                    this.Close();
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Stops discovery and calls enableDragDrop on the shared PhotoSync instance before
            // closing.
            stopBrowsing();
            // enable dragdrop
            PhotoSync.Instance.enableDragDrop();
            this.Close();
        }

        /// <summary>
        /// Tracks the selected device and decides whether to show its album list. The list comes
        /// from the cache or from a background fetch that runs at most once per address at a time.
        /// </summary>
        private void gridView_SelectionChanged(object sender, EventArgs e)
        {
            this.selectedDevice = null;
            if (this.gridView.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in this.gridView.SelectedRows)
                {
                    // With several rows selected, the loop leaves the name of the last one.
                    this.selectedDevice = (string)row.Cells[0].Value;
                }
            }

            if (this.selectedDevice != null)
            {
                this.buttonSend.Enabled = true;

                ServiceData data = (ServiceData)this.devices[this.selectedDevice];

                // don't show albumlist in iOS 4.x devices
                bool showAlbumList = true;
                // iPhone, iPad and iPod touch running OS major version below 5 get no album list:
                // "4.3" hides it, "5.0" shows it, and an unparsable version keeps it shown.
                if ((data.Device.ToLower().Equals("iphone")) || (data.Device.ToLower().Equals("ipad")) || (data.Device.ToLower().Equals("ipod touch")))
                {
                    if (data.OS != null)
                    {
                        try
                        {
                            Version version = Version.Parse(data.OS);
                            if (version.Major < 5)
                            {
                                showAlbumList = false;
                            }
                        }
                        catch (Exception)
                        {
                            showAlbumList = true;
                        }
                    }
                }

                if ((showAlbumList) && (deviceSelection == false))
                {
                    try
                    {
                        // A cached list is shown at once; otherwise a fetch starts unless one for
                        // the same address is still running.
                        if (albumlists.ContainsKey(selectedDevice) == false)
                        {
                            string deviceAddress = deviceAddressFromServiceData(data);
                            // Captures the name that started the fetch, so the result is cached
                            // under it even if the selection changes meanwhile.
                            string device = this.selectedDevice;
                            // check if the device is currently scanned
                            if (retrieving.Contains(deviceAddress) == false)
                            {
                                // if not, add it and start scanning
                                retrieving.Add(deviceAddress);
                                // and request folder-list in new background-thread
                                BackgroundWorker worker = new BackgroundWorker();
                                // DoWork runs off the UI thread. The worker is created on the UI
                                // thread, so the completion handler below runs there and may touch
                                // controls directly.
                                worker.DoWork += new DoWorkEventHandler(delegate(object sn, DoWorkEventArgs args)
                                {
                                List<AlbumData> result = retrieveFolderList(deviceAddress);
                                args.Result = result;
                                });

                                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sn, RunWorkerCompletedEventArgs args)
                                {
                                    try
                                    {
                                        // The address is released before the result is checked. A
                                        // failed fetch yields an empty list, which is cached like
                                        // any other result.
                                        retrieving.Remove(deviceAddress);
                                        if ((args != null) && (args.Result != null))
                                        {
                                            List<AlbumData> result = (List<AlbumData>)args.Result;
                                            if (result != null)
                                            {
                                                // Stored under the row the fetch was started for;
                                                // shown only if that row is still selected.
                                                albumlists.Add(device, result);

                                                if (device == this.selectedDevice)
                                                {
                                                    ShowDropDownList(true);
                                                    showAlbumListForSelectedDevice();
                                                }
                                            }
                                        }
                                    } 
                                    catch (ArgumentNullException arg)
                                    { 
                                    }
                                });
                                worker.RunWorkerAsync();
                            }
                        }
                        else
                        {
                            ShowDropDownList(true);
                            showAlbumListForSelectedDevice();
                        }
                    }
                    catch (ArgumentNullException arg)
                    {
                        ShowDropDownList(false);
                        this.buttonSend.Enabled = false;
                    }
                    
                }
                else
                {
                    ShowDropDownList(false);
                }
            }
            else
            {
                this.buttonSend.Enabled = false;
            }
        }

        /// <summary>
        /// Fills the album combo from the cached list. A classic list gives "Create new album"
        /// followed by every album, with the roll-1 album selected. A PhotoKit list gives only the
        /// current selection and a "Change album selection" row. An empty list leaves the combo
        /// empty.
        /// </summary>
        private void showAlbumListForSelectedDevice()
        {
            List<AlbumData> albumlist = this.albumlists[this.selectedDevice];
            albumList.Items.Clear();
            // The first album's photokit flag decides how the whole list is treated.
            if ((albumlist.Count > 0) && (albumlist[0].photokit == false))
            {
                // add 'Create new album' 
                AlbumData a = new AlbumData();
                a.id = "new";
                a.name = Strings.CreateNewAlbum;
                a.roll = -1;
                a.photokit = false;
                a.type = "album";
                this.albumList.Items.Add(a);
            }
            int selectionIndex = 1;
            for (int i = 0; i < albumlist.Count; i++)
            {
                if (albumlist[0].photokit == false)
                {
                    albumList.Items.Add(albumlist[i]);
                    // get index of 'standard' album
                    if (albumlist[i].roll == 1)
                    {
                        // The index is shifted by one for the sentinel at 0. For [A, Standard(roll
                        // 1), B] the items are [Create, A, Standard, B] and index 2 is selected.
                        selectionIndex = i + 1;
                    }
                }
                else
                {
                    if (albumlist[i].roll == 1)
                    {
                        currentAlbumSelection = albumlist[i];
                        selectionIndex = 0;
                    }
                }
            }
            if (albumlist.Count > 0)
            {
                if (albumlist[0].photokit)
                {
                    // add current album selection
                    albumList.Items.Add(currentAlbumSelection);
                }
                if (albumlist[0].photokit)
                {
                    // add 'Change album selection' 
                    AlbumData a = new AlbumData();
                    a.id = "change";
                    a.name = Strings.ChangeAlbumSelection;
                    a.roll = -2;
                    a.photokit = true;
                    a.type = "album";
                    this.albumList.Items.Add(a);
                }
                // Setting the index raises albumList_SelectedIndexChanged; with no roll-1 album,
                // item 1 is selected.
                albumList.SelectedIndex = selectionIndex;
            }
         }

        /// <summary>
        /// Reacts to the sentinel rows. Roll -1 asks for a new album name and appends it as a
        /// roll-32768 entry, and roll -2 opens the PhotoKit picker. Other rows only change the
        /// selection that Send reads later.
        /// </summary>
        private void albumList_SelectedIndexChanged(object sender, EventArgs e)
        {
            AlbumData selected = (AlbumData)this.albumList.Items[this.albumList.SelectedIndex];
            // check if 'Create new album' was selected
            if (selected.roll == -1)
            {
                // The dialog is given the last parent folder name.
                CreateNewAlbum newAlbum = new CreateNewAlbum(this.lastParentDirectory);
                newAlbum.ShowDialog();
                if ((newAlbum.albumname != null) && (newAlbum.albumname.Length > 0))
                {
                    AlbumData a = new AlbumData();
                    a.id = "new";
                    a.name = newAlbum.albumname;
                    a.roll = 32768;
                    // Items.Add returns the new index. Selecting it raises this handler again, and
                    // roll 32768 matches no branch. Each accepted name adds another entry.
                    int newIndex = this.albumList.Items.Add(a);
                    this.albumList.SelectedIndex = newIndex;
                }
                else
                {
                    // An empty or cancelled name returns the selection to index 0.
                    this.albumList.SelectedIndex = 0;
                }
            }
            else if (selected.roll == -2)
            {
                // display new album selection
                PhotokitAlbumSelection picker = new PhotokitAlbumSelection(albumlists[selectedDevice], this.lastParentDirectory);
                picker.ShowDialog();
                // Index 0 is selected again whatever was picked. A null picker result keeps the
                // previous album.
                this.albumList.SelectedIndex = 0;
                if (picker.selectedAlbum != null)
                {
                    this.currentAlbumSelection = picker.selectedAlbum;
                    if (this.albumlists[selectedDevice] != null)
                    {
                        // Replaces item 0 in place so the "Change album selection" entry stays
                        // last; removing the selected item would first raise this handler with
                        // index -1.
                        this.albumList.Items[0] = this.currentAlbumSelection;
                        this.albumList.SelectedIndex = 0;
                        this.albumList.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Switches modes and saves the choice, so the next dialog opens in the same mode. Manual
        /// mode stops browsing and revalidates the saved IP and port; automatic mode empties the
        /// rows and starts a new discovery.
        /// </summary>
        private void modeSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.modeSelection.SelectedIndex == 1)
            {
                this.manualMode = true;
                this.manualPanel.Visible = true;
                Properties.Settings.Default.transferModeManual = true;

                ShowDropDownList(false);
                stopBrowsing();
                ShowDropDownList(false);

                // Assigning the text raises TextChanged, which already calls checkIPAddress. The
                // explicit call below covers text that did not change.
                this.textIP.Text = Properties.Settings.Default.manualIP;
                this.textPort.Text = Properties.Settings.Default.manualPort;

                checkIPAddress();
            }
            else
            {
                buttonSend.Enabled = false;
                this.manualMode = false;
                this.manualPanel.Visible = false;
                Properties.Settings.Default.transferModeManual = false;
            
                ShowDropDownList(false);
                this.list.Clear();
                this.devices.Clear();
                this.source.ResetBindings(true);

                startBrowsing();
            }

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Validates the typed IPv4 address and port. Check and Send are disabled first, and Check
        /// is enabled only for valid input. An empty IP returns silently, with no error text.
        /// </summary>
        private void checkIPAddress()
        {
            ShowDropDownList(false);

            this.labelDeviceStatus.Text = "";
            this.buttonCheck.Enabled = false;
            this.buttonSend.Enabled = false;
            bool ipValid = false;
            if (this.textIP.Text.Length == 0)
            {
                return;
            }
            try
            {
                if (this.textIP.Text.Length > 0)
                {
                    // The pattern needs the whole text to be four dot-separated digit groups, so
                    // "1.2.3" or "a.b.c.d" do not match.
                    Regex rex = new Regex(@"^(?<A>\d+?)\.(?<B>\d+?)\.(?<C>\d+?)\.(?<D>\d+?)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    MatchCollection mc = rex.Matches(this.textIP.Text);
                    if ((mc.Count == 1) && (mc[0].Groups.Count == 5))
                    {
                        octetA = Convert.ToInt64(mc[0].Groups[1].Value);
                        octetB = Convert.ToInt64(mc[0].Groups[2].Value);
                        octetC = Convert.ToInt64(mc[0].Groups[3].Value);
                        octetD = Convert.ToInt64(mc[0].Groups[4].Value);
                        if ((octetA >= 1) && (octetA < 255) && (octetB >= 0) && (octetB < 255) && (octetC >= 0) && (octetC < 255) && (octetD >= 0) && (octetD < 255))
                        {
                            ipValid = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Digit groups too large for Int64 end here and leave the address invalid.
                if (log.IsDebugEnabled)
                {
                    log.Debug("Error converting IP address");
                }
            }
            if (ipValid)
            {
                try
                {
                    // Unparsable port text leaves port unchanged (8080 at first), so Check can be
                    // enabled with the earlier port. Only port > 0 is required; no upper bound is
                    // tested.
                    port = Convert.ToInt64(this.textPort.Text);
                }
                catch (Exception exception)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.Debug("Error converting IP address");
                    }
                }
                if (port > 0)
                {
                    this.buttonCheck.Enabled = true;
                }
            }
            else
            {
                this.labelDeviceStatus.Text = Strings.ipNotValid;
                this.labelDeviceStatus.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread after a successful manual check. It fetches albums from
        /// manualAddress, caches them under selectedDevice, then updates the UI through Invoke. On
        /// success it saves the IP and port and enables Send. In device-selection mode it returns
        /// at once, so the status keeps the searching text.
        /// </summary>
        private void checkForAlbumsInThread(object dummy)
        {
            if (deviceSelection) {
                return;
            }

            // retrieve album list
            List<AlbumData> result = new List<AlbumData>();
            string address = "";
            try
            {
                if (manualMode)
                {
                    address = this.manualAddress;
                }
                else
                {
                    address = this.manualAddress;
                }
                // This call catches its own errors and returns a list, so result is normally a
                // list, possibly empty, rather than null.
                result = retrieveFolderListForDeviceAddress(address, this.manualPhotokit);
                // The indexer overwrites an earlier list cached for the same address.
                albumlists[this.selectedDevice] = result;
            }
            catch (Exception e)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("Error retrieving albums from iOS device: " + e.Message);
                }
                result = null;
            }

            // update gui in UI thread
            MethodInvoker methodInvoker = delegate
            {
                if (result == null)
                {
                    this.labelDeviceStatus.Text = Strings.ipNotFound;
                    this.labelDeviceStatus.ForeColor = Color.Red;
                }
                else
                {
                    // The IP and port are saved only after a successful check; Send later reads
                    // the saved IP as the device name.
                    Properties.Settings.Default.manualIP = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", octetA, octetB, octetC, octetD);
                    Properties.Settings.Default.manualPort = string.Format("{0:d}", port);
                    Properties.Settings.Default.Save();

                    // An empty list leaves the combo hidden, yet Send is still enabled and then
                    // sends no album.
                    if (result.Count > 0)
                    {
                        this.ShowDropDownList(true);
                        this.albumList.Items.Clear();

                        if ((result.Count > 0) && (result[0].photokit == false))
                        {
                            // add 'Create new album' 
                            AlbumData a = new AlbumData();
                            a.id = "new";
                            a.name = Strings.CreateNewAlbum;
                            a.roll = -1;
                            a.photokit = false;
                            a.type = "album";
                            this.albumList.Items.Add(a);
                        }
                        // The combo is filled the same way as in showAlbumListForSelectedDevice:
                        // with "Create new album" at 0, the roll-1 album is selected at i + 1.
                        int selectionIndex = 1;
                        for (int i = 0; i < result.Count; i++)
                        {
                            if (result[0].photokit == false)
                            {
                                this.albumList.Items.Add(result[i]);

                                // get index of 'standard' album
                                if (result[i].roll == 1)
                                {
                                    selectionIndex = i + 1;
                                }
                            }
                            else
                            {
                                if (result[i].roll == 1)
                                {
                                    currentAlbumSelection = result[i];
                                    selectionIndex = 0;
                                }
                            }
                        }
                        if (result.Count > 0)
                        {
                            if (result[0].photokit)
                            {
                                // add current album selection
                                albumList.Items.Add(currentAlbumSelection);
                            }
                            if (result[0].photokit)
                            {
                                // add 'Change album selection' 
                                AlbumData a = new AlbumData();
                                a.id = "change";
                                a.name = Strings.ChangeAlbumSelection;
                                a.roll = -2;
                                a.photokit = true;
                                a.type = "album";
                                this.albumList.Items.Add(a);
                            }
                            this.albumList.SelectedIndex = selectionIndex;
                        }
                    }

                    this.buttonSend.Enabled = true;

                    // restore status label
                    this.labelDeviceStatus.Text = Strings.deviceFound;
                    this.labelDeviceStatus.ForeColor = Color.Black;
                }
            };
            // Invoke blocks this pool thread until the UI thread has applied the update.
            this.Invoke(methodInvoker);
        }

        /// <summary>
        /// Checks whether the typed address answers as a PhotoSync device. On success the device is
        /// saved to the manuallyAdded setting, where automatic mode's probes find it later, and the
        /// album fetch is queued.
        /// </summary>
        private void buttonCheck_Click(object sender, EventArgs e)
        {
            ShowDropDownList(false);

            // set states/fields for scanning manual IP-address
            this.labelDeviceStatus.Text = Strings.searchForDevice;
            this.labelDeviceStatus.ForeColor = Color.Black;

            // create IP-address
            this.manualAddress = string.Format("{0:d}.{1:d}.{2:d}.{3:d}:{4:d}", octetA, octetB, octetC, octetD, port);
            this.selectedDevice = this.manualAddress;

            // check if provided IP-address is a PhotoSync device
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(delegate(object sn, DoWorkEventArgs args)
            {
                // Network errors and timeouts are not caught here; they reach the completion
                // handler through args.Error.
                WebRequest request = WebRequest.Create(string.Format("http://{0}/{1:s}", manualAddress, "alive"));
                request.Method = "GET";
                request.Timeout = 20000;
                WebResponse response = request.GetResponse();
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string result = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
                args.Result = result;
            });

            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate(object sn, RunWorkerCompletedEventArgs args)
            {
                if (args.Error != null)
                {
                    this.labelDeviceStatus.Text = Strings.ipNotFound;
                    this.labelDeviceStatus.ForeColor = Color.Red;
                }
                else
                {
                    try
                    {
                        AliveResult aliveResult = JsonConvert.DeserializeObject<AliveResult>((string)args.Result);

                        ManualDevicesDataSource dataSource = new ManualDevicesDataSource(Properties.Settings.Default.manuallyAdded);
                        ManualDevice device = new ManualDevice();
                        device.address = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", octetA, octetB, octetC, octetD);
                        // A port above Int32.MaxValue makes this conversion throw and is reported
                        // as not found.
                        device.port = Convert.ToInt32(port);
                        device.devicetype = aliveResult.devicetype;
                        device.name = aliveResult.servicename;
                        device.system = aliveResult.system;
                        // The photokit flag is true only for the text "1"; a missing field gives
                        // false.
                        this.manualPhotokit = (aliveResult.photokit != null) ? aliveResult.photokit.Equals("1") : false;

                        // A device already in the list is not added again, but the setting is
                        // rewritten and saved either way.
                        if (dataSource.DeviceExists(device) == false)
                        {
                            dataSource.Add(device);
                        }

                        Properties.Settings.Default.manuallyAdded = dataSource.toJSON();
                        Properties.Settings.Default.Save();
                    }
                    catch (Exception)
                    {
                        // A reply that is not an alive answer counts as no device found.
                        this.labelDeviceStatus.Text = Strings.ipNotFound;
                        this.labelDeviceStatus.ForeColor = Color.Red;
                        return;
                    }

                    // request list of albums from manual IP-address device
                    ThreadPool.QueueUserWorkItem(new WaitCallback(checkForAlbumsInThread));
                }

            });
            worker.RunWorkerAsync();
        }

        private void textIP_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke revalidates, which resets the status text and disables Send until a
            // new check succeeds.
            checkIPAddress();
        }

        private void textPort_TextChanged(object sender, EventArgs e)
        {
            // A port change invalidates the earlier check in the same way.
            checkIPAddress();
        }
    }
}
