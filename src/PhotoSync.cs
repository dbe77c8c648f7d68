/*
 * Runs a tray application's settings form, kept as one instance per process through Instance. The
 * private constructor repairs or upgrades stored settings, moves to a free TCP port, rejects old
 * Windows versions, may relaunch elevated for firewall access, and sets localized texts.
 * PhotoSync_Load then fills defaults, starts autotransfer polling, the Bonjour detector thread and
 * the worker thread, and offers uploads left from the last run. Properties.Settings.Default is the
 * shared state: the controls are refilled from it whenever the form shows or hides, and written
 * back only through OK. Bonjour publishing, device browsing, the folder and device grids and the
 * drag-and-drop area are driven from the tray menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using log4net;
using ZeroconfService;
using System.Collections;
using Newtonsoft.Json;
using System.Drawing;
using System.Threading;
using System.Linq;
using System.Timers;
using AppLimit.NetSparkle;
using System.Management;
using FolderSelect;


using System.Runtime.InteropServices;
using Timer = System.Threading.Timer;

using Microsoft.Win32;

using System.Configuration;
using System.ServiceProcess;




namespace PhotoSync
{
	/// <summary>
	/// Lives hidden behind trayIcon and is never shown in the taskbar. Closing only hides it unless
	/// closingAllowed was set first, which happens on quit, on a Windows shutdown query, on a
	/// settings reset and when the Bonjour detector cannot start.
	/// </summary>
	public sealed class PhotoSync : Form
	{
		/// <summary>
		/// Static logger shared by every method here. Most call sites test the level flag before
		/// building a message, so disabled levels cost no string formatting.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger("melnobex");
		
		public byte[] m_buffer = new byte[BUFFER_SIZE];
		public StringBuilder m_sb = new StringBuilder();
		
		/// <summary>
		/// Binds list for display. Every browse event edits list and then calls
		/// ResetBindings(true), because a plain List raises no change notifications of its own.
		/// </summary>
		private BindingSource source = new BindingSource();
		
		private NetServiceBrowser browser;
		/// <summary>
		/// list and devices are kept side by side, both keyed by the Bonjour service name: list
		/// holds the DeviceData shown to the user, devices maps the name to its ServiceData.
		/// Entries are added on resolve, removed on service loss and both are cleared in
		/// stopBrowsing.
		/// </summary>
		private List<DeviceData> list;
		private Hashtable devices;
		
		private FileSystemWatcher filesystemWatcher;
		/// <summary>
		/// Null whenever autotransfer polling is off; startAutotransferTimer and stopWatchFolder
		/// use that null as their only running flag.
		/// </summary>
		private EagerTimer autotransferTimer;
		
		/// <summary>
		/// Arguments handed over at start; PhotoSync_Load passes them once to sendFiles and then
		/// sets the field to null so they are never sent twice.
		/// </summary>
		public string[] initialArgs;
		/// <summary>
		/// Read in PhotoSync_Load and sendFiles: 2 keeps the settings form visible after Load, and
		/// 1 requests the drag-and-drop area.
		/// </summary>
		public long openOnStartup;
		
		/// <summary>
		/// Private so construction only happens through Instance. The steps run in a fixed order
		/// (settings, port, OS check, firewall, components, updater, texts, events, grids, update
		/// check), and the settings, OS and firewall steps can end the process or start an elevated
		/// copy before any window exists.
		/// </summary>
		private PhotoSync()
		{
			try
			{
				// On a settings file that has never been marked, Upgrade copies values from an
				// earlier settings store. The finally block then sets upgraded, so every later
				// start takes the Reload path instead.
				if (!Properties.Settings.Default.upgraded)
				{
					Properties.Settings.Default.Upgrade();
				}
				else
				{
					Properties.Settings.Default.Reload();
				}
				
			}
			catch (Exception e)
			{
				// Builds a log suffix that tolerates a missing message: ": text" when one exists,
				// otherwise just a full stop.
				string message = (e != null && e.Message != null) ? ": " + e.Message : ".";
				if(log.IsErrorEnabled)
					log.Error("Error upgrading the settings. Settings file cannot be read. Using default settings" + message);
				
				// A corrupt settings file arrives as an inner ConfigurationErrorsException that
				// names the file. That file is deleted, a fresh copy of the program is started,
				// and Kill ends this process so construction goes no further.
				if (e.InnerException != null)
				{
					string filename = ((ConfigurationErrorsException)e.InnerException).Filename;
					if (filename != null)
					{
						File.Delete(filename);
						Application.Restart();
						Process.GetCurrentProcess().Kill();
					}
				}
				
			}
			finally {
    				// Runs after a failed read as well, so the next start reloads instead of
    				// upgrading again.
    				Properties.Settings.Default.upgraded = true;
				Properties.Settings.Default.Save();
			}
			
			// Walks upward from the stored port until no local TCP listener holds it. For example,
			// with 8080 and 8081 taken and 8082 free, port ends at 8082. The new value is written
			// to disk by the Save in initDefaultValues during Load.
			while (!CheckAvailableServerPort(Properties.Settings.Default.port)) 
			{
				Properties.Settings.Default.port++;
			}
			
			// Falls back to the Windows computer name for both a null and an empty stored name;
			// saveSettings applies the same rule to the text box.
			if (Properties.Settings.Default.machineName == null || Properties.Settings.Default.machineName.Length == 0)
			{
				Properties.Settings.Default.machineName = Environment.MachineName;
			}
			
			bool needElevation = false;
			
			OperatingSystem os = Environment.OSVersion;
			PlatformID pid = os.Platform;
			
			// first supported OS is XP SP2
			Version osVersion = os.Version;
			Version minVersion = new Version(5, 1, 2600, 0);
			
			// Rejects any major version below 5, 5.0 of any build, and 5.1 with a build below
			// 2600. 5.1.2600 itself passes, as do 5.2 and every 6.x or later version. Exit(0) ends
			// the process before any window has been created.
			if (osVersion.Major == minVersion.Major &&
				osVersion.Minor == minVersion.Minor && 
				osVersion.Build < minVersion.Build ||
				osVersion.Major < minVersion.Major ||
				(osVersion.Major == minVersion.Major && 
				 osVersion.Minor < minVersion.Minor)) {
				MessageBox.Show(Strings.msgXPSP2Required, Strings.Error);
				Environment.Exit(0);
			} else {
				if(log.IsInfoEnabled)
					log.Info(String.Format("Starting melnobex Companion on platform: {0,-15} Version: {1}", pid, osVersion));
			}
			
			if(log.IsDebugEnabled)
				log.Debug(String.Format("Windows firewall is {0}", PermissionChecker.IsWindowsFirewallOn ? "on" : "off"));
			
			
			// Elevation is requested only when the check is enabled, the firewall is on, no
			// authorized application carries the program's name, and the open TCP entry for the
			// current port is missing or is not named Strings.Application.
			bool isRegistered = false;
			if(!Properties.Settings.Default.dontCheckForFirewall)
			{
				if(PermissionChecker.IsWindowsFirewallOn)
				{
					NetFwTypeLib.INetFwOpenPort port = null;
					try
					{
						// The open-port lookup only runs when the profile lists any open ports at
						// all. Any COM failure in this block is logged and leaves port and
						// isRegistered as far as they got, which can still lead to elevation.
						if (PermissionChecker.GetFirewallManager().LocalPolicy.CurrentProfile.GloballyOpenPorts.Count > 0)
						{
							port = PermissionChecker.GetFirewallManager().LocalPolicy.CurrentProfile.GloballyOpenPorts.Item(Properties.Settings.Default.port, NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
						}
						
						if(PermissionChecker.GetFirewallManager().LocalPolicy.CurrentProfile.AuthorizedApplications.Count > 0)
						{
							foreach (NetFwTypeLib.INetFwAuthorizedApplication authorized in PermissionChecker.GetFirewallManager().LocalPolicy.CurrentProfile.AuthorizedApplications) 
							{
								// Lowercasing the name makes the match case-insensitive for the
								// authorized-application entry.
								if (authorized.Name.ToLower().Equals("melnobex"))
								{
									isRegistered = true;
								}
							}
						}
					}
					catch(Exception e)
					{
						if(log.IsErrorEnabled)
							log.Error(e.Message);
					}
					
					if (!isRegistered)
					{
						if (port == null || port.Name != Strings.Application)
						{
							needElevation = true;
						}
					}
				}
				if (needElevation)
				{
					// Elevate starts a second, elevated copy of the executable and does not wait
					// for it, so this constructor carries on at once.
					Elevate();
				}
				
			}

			InitializeComponent();
			
			try
			{
				// Any failure while setting up the updater leaves sparkle null; checkForUpdates
				// then returns without doing anything.
				sparkle = new Sparkle(@"https://updates.example/publish/win/updates.xml");
				sparkle.ShowDiagnosticWindow = false;
				
				sparkle.ApplicationWindowIcon = Properties.Resources.photosync;
				sparkle.ApplicationIcon       = Properties.Resources.L_48;
				
				sparkle.StartLoop(true, false);
			}
			catch (Exception e)
			{
				log.Error("Sparkle startup: " + ((e != null && e.Message != null) ? e.Message : "error"));	
				sparkle = null;
			}
			
			
			try
			{
				// build our tree menu
				TreeNode generalSettingsNode = new TreeNode(Strings.GeneralSettings);
				// Each node's Name must equal the Name of a TabPage in tabControl, because
				// settingsSections_AfterSelect finds the page with IndexOfKey(node.Name).
				// generalSettings has no page of its own and opens startupOptions.
				generalSettingsNode.Name = "generalSettings";
				
				TreeNode startupOptionsNode = new TreeNode(Strings.StartupOptions);
				startupOptionsNode.Name = "startupOptions";
				
				TreeNode visualAppearanceNode = new TreeNode(Strings.visualAppearance);
				visualAppearanceNode.Name = "visualAppearance";
				
				TreeNode deviceAutoDetectionNode = new TreeNode(Strings.deviceAutoDetection);
				deviceAutoDetectionNode.Name = "deviceAutoDetection";
				
				TreeNode serviceSupportNode = new TreeNode(Strings.serviceSupport);
				serviceSupportNode.Name = "serviceSupport";
				
				TreeNode autotransferNode = new TreeNode(Strings.autotransfer);
				autotransferNode.Name = "autotransfer";
				
				generalSettingsNode.Nodes.Add(startupOptionsNode);
				generalSettingsNode.Nodes.Add(visualAppearanceNode);
				generalSettingsNode.Nodes.Add(deviceAutoDetectionNode);
				generalSettingsNode.Nodes.Add(serviceSupportNode);
				generalSettingsNode.Nodes.Add(autotransferNode);
				
				generalSettingsNode.Expand();
				
				TreeNode sendNode = new TreeNode(Strings.labelSend);
				sendNode.Name = "send";
				
				TreeNode receiveNode = new TreeNode(Strings.labelReceive);
				receiveNode.Name = "receive";
				
				settingsSections.Nodes.Add(generalSettingsNode);
				settingsSections.Nodes.Add(sendNode);
				settingsSections.Nodes.Add(receiveNode);
				
				// The handler is attached before SelectedNode is set on the next line, so that
				// assignment already switches tabControl to the matching page.
				settingsSections.AfterSelect += settingsSections_AfterSelect;
				
				settingsSections.SelectedNode = generalSettingsNode;
				
				// cut tabs to not appear them
				tabControl.Region = new Region(tabControl.DisplayRectangle);
				
				
				menuItemQuit.Text = Strings.quit;
				menuItemAppLog.Text = Strings.applog + "...";
				menuItemQuickstart.Text = Strings.quickStartHelp + "...";
				
				menuItemCancelTransfer.Text = Strings.cancelTransfer;
				// Hidden at start; its click handler does nothing.
				menuItemCancelTransfer.Visible = false;
				
				menuItemSend.Text = Strings.sendPhotos + "...";
				
				menuItemCheckForUpdates.Text = Strings.checkForUpdates + "...";
				// Both status lines start as not running; setBonjourServiceMenuItemText and
				// setPhotoSyncServiceMenuItemText update them later from any thread.
				menuItemBonjourStatus.Text = Strings.BonjourStatus + ": " + Strings.NotRunning;
				menuItemServiceStatus.Text = Strings.ServiceStatus + ": " + Strings.PhotoSyncServiceNotRunning;
				menuItemRestartPhotoSyncService.Text = Strings.RestartPhotoSyncService;
				
				menuItemAbout.Text = Strings.about + "...";
				menuItemSettings.Text = Strings.settingsLabel;
				menuItemHelp.Text = Strings.Help;
				
				menuItemHelpCenter.Text = Strings.HelpCenter;
				menuItemSupport.Text = Strings.tutorials;
				
				trayIcon.Icon = Properties.Resources.animate_3;
				
				// tabs
				startupOptions.Text = Strings.GeneralSettings;
				send.Text = Strings.labelSend;
				receive.Text = Strings.labelReceive;
				
				Text = Strings.PhotoSyncSettings;
				
				// settings
				loadOnStartup.Text = Strings.loadOnStartup;
				showDragAndDrop.Text = Strings.showDragAndDrop;
				showQuickStartOnStartup.Text = Strings.showQuickStartOnStartup;
				searchForUpdates.Text = Strings.searchForUpdates;
				
				checkForFirewall.Text = Strings.dontCheckForFirewall;
				
				showTransferWindow.Text = Strings.showTransferWindow;
				transferPreview.Text = Strings.transferPreview;
				shellExtension.Text = Strings.shellExtension;
				
				label3.Text = Strings.deviceName;
				labelServerPort.Text = Strings.serverPort + ":";
				buttonResetSettings.Text = Strings.resetToDefaults;
				
				restartAfterHibernation.Text = Strings.restartAfterHibernation;
				chbCheckResume.Text = Strings.checkResume;
				
				
				
				// buttons
				buttonOK.Text = Strings.OK;
				buttonCancel.Text = Strings.Cancel;
				
				// set up device listing
				list = new List<DeviceData>();
				// The device list is bound before devices exists; both start empty, and browsing
				// only fills them after startBrowsing.
				source.DataSource = list;
				
				devices = new Hashtable();
				
				// autotransfer
				buttonSetDevice.Text = Strings.Add;
				buttonRemoveDevice.Text = Strings.Remove;
				
				buttonSelectAutotransferPath.Text = Strings.Select;
				buttonSelectAutotransferPath.Click += ButtonSelectAutotransferPath_Click;
				
				
				labelTargetAlbum.Text = Strings.autotransfer_target_album + ":";
				labelAutotransferDevice.Text = Strings.autotransfer_target_device + ":";
				labelAutotransferFilename.Text = Strings.autotransfer_filename + ":";
				labelAutotransferPath.Text = Strings.autotransfer_path + ":";
				checkBoxAutotransferDeleteAfterTransfer.Text = Strings.autotransfer_delete_after_transfer;
				checkBoxAutotransferDeleteAfterTransfer.Checked = Properties.Settings.Default.autotransferDeleteAterTransfer;
				checkBoxEnableAutotransfer.CausesValidation = true;
				// CheckedChanged is attached only after Checked is loaded, so a stored enabled
				// state is not validated again here. The TextChanged handlers below are attached
				// before their Text is filled, so loading can still clear the box when a loaded
				// value leaves a text empty.
				checkBoxEnableAutotransfer.Checked = Properties.Settings.Default.autotransferEnabled;
				checkBoxEnableAutotransfer.Text = Strings.autotransfer_enable;
				checkBoxEnableAutotransfer.CheckedChanged += CheckBoxEnableAutotransfer_CheckedChanged;
				
				// The device title is a display copy only; the device's address and port stay in
				// settings until a new device is picked in didSelectDevice.
				textBoxAutotransferDevice.Text = Properties.Settings.Default.autotransferDeviceTitle;
				textBoxAutotransferTargetAlbum.TextChanged += TextBoxAutotransferTargetAlbum_TextChanged;
				textBoxAutotransferTargetAlbum.Text = Properties.Settings.Default.autotransferDeviceTargetAlbum;
				textBoxAutotransferFilename.TextChanged += TextBoxAutotransferFilename_TextChanged;
				textBoxAutotransferFilename.Text = Properties.Settings.Default.autotransferFilename;
				textBoxAutotransferPath.Text = Properties.Settings.Default.autotransferPath;
				
				
				label2.Text = Strings.sortUploadsBy;
				label4.Text = Strings.resizeImagesTo;
				
				// Item order is a stored contract: loadFormValuesFromDefaults selects fileSort - 1
				// and saveSettings stores SelectedIndex + 1, so the stored value 1 means the first
				// entry here (name ascending) and 6 means the last one.
				comboSortOrder.Items.Add(Strings.sortNameAsc);
				comboSortOrder.Items.Add(Strings.sortNameDesc);
				comboSortOrder.Items.Add(Strings.sortDateAsc);
				comboSortOrder.Items.Add(Strings.sortDateDesc);
				comboSortOrder.Items.Add(Strings.sortScreenAsc);
				comboSortOrder.Items.Add(Strings.sortScreenDesc);
				
				// Unlike the sort list, resizeImages stores the index directly: 0 is the full size
				// entry and 4 is the tiny one.
				comboResize.Items.Add(Strings.sizeFull);
				comboResize.Items.Add(Strings.sizeLarge);
				comboResize.Items.Add(Strings.sizeMedium);
				comboResize.Items.Add(Strings.sizeSmall);
				comboResize.Items.Add(Strings.sizeTiny);
				
				// manual devices
				labelManualDevices.Text = Strings.ManuallyAdddedDevices + ":";
				buttonRemoveManualDevice.Text = Strings.Remove;
				
				// drag'n'drop area
				pathLabel.Text = Strings.pathLabel;
				openAfterTransfer.Text = Strings.openAfterTransfer;
				ignorePermissionSettings.Text = Strings.ignorePermissionSettings;
				chbShowBalloonTips.Text = Strings.chbShowBalloonTips;
				chbUseRecordingDate.Text = Strings.chbUseRecordingDate;
				
				// receive folder grid buttons
				buttonAddRow.Text = Strings.Add;
				buttonDeleteRow.Text = Strings.Remove;
				buttonEditTitle.Text = Strings.Edit;
				buttonChangeFolder.Text = Strings.ChangeFolder + "...";
				buttonSelectFolder.Text = Strings.Activate;
			}
			catch (Exception e)
			{
				log.Error(e.Message);
			}
			
			// showDragDropForm sets showDragDrop only when the area opens, so the menu text below
			// offers the opposite of the area's current state.
			if(Properties.Settings.Default.showDragAndDrop || openOnStartup == 1)
			{
				showDragDropForm();
			}
			
			if(showDragDrop)
			{
				menuItemDragDrop.Text = Strings.HideDragDrop;
			}
			else
			{
				menuItemDragDrop.Text = Strings.ShowDragDrop;
			}
			
			try
			{
				// network change event
				NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(AddressChangedCallback);
				
				// sleep event
				SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerModeChanged);
			}
			catch (Exception)
			{
				log.Error("Error adding PowerModeChanged event handler");	
			}

			// These must run before the form first becomes visible: initReceiveGridView creates
			// the BindingSource that loadFormValuesFromDefaults refills on every VisibleChanged.
			initReceiveGridView();
			initManualDeviceGridView();
			
			try 
			{
				if (Properties.Settings.Default.searchForUpdates) 
				{
					// true marks a start-up check, which stays silent when the program is already
					// up to date.
					checkForUpdates(true); // startup!
				}
			}
			catch (Exception e) 
			{
				log.Error(e.Message);
			}
		}

		/// <summary>
		/// When no autotransfer path is stored yet and the active receive folder exists, a
		/// "handover" subfolder of it becomes the default; for example, D:\Photos\melnobex gives
		/// D:\Photos\melnobex\handover.
		/// </summary>
		private void ButtonSelectAutotransferPath_Click(object sender, EventArgs e)
		{
			if (Properties.Settings.Default.autotransferPath.Equals("") && this.getSavePath().Length > 0 && Directory.Exists(this.getSavePath()))
			{
				string pdir = Path.Combine(this.getSavePath(), "handover");
				
				// CreateDirectory also returns info for a folder that already exists, so the
				// handover default is stored in both cases. Only the setting changes here; the
				// text box is filled from the dialog below.
				if (Directory.CreateDirectory(pdir) != null) {
					Properties.Settings.Default.autotransferPath = pdir;
				}
				
			}
			
			// Windows 7 and later get FolderSelectDialog; older systems use the
			// FolderBrowserDialog run by selectFolderWithDialog. A cancelled dialog leaves the
			// text box unchanged.
			if (IsWin7OrHigher())
			{
				FolderSelectDialog fsDialog = new FolderSelectDialog();
				
				fsDialog.Title = Strings.selectTargetFolder;
				fsDialog.InitialDirectory = Properties.Settings.Default.autotransferPath;
				
				if (fsDialog.ShowDialog(IntPtr.Zero))
				{
					this.setTextBoxText(textBoxAutotransferPath, fsDialog.FileName);
				}
			}
			else
			{
				string selectedPath = selectFolderWithDialog(Environment.SpecialFolder.MyComputer, Properties.Settings.Default.autotransferPath);
				if (selectedPath != null)
				{
					this.setTextBoxText(textBoxAutotransferPath, selectedPath);
				}
			}
			
		}
		
		
		/// <summary>
		/// Lists connected networks through the Network List Manager COM API, writing each name and
		/// its category to the console. A category other than private, public or domain writes the
		/// name without a line break, so the next name follows on the same line.
		/// </summary>
		private void checkNetworkType()
		{
			NETWORKLIST.NetworkListManagerClass NLManager = new NETWORKLIST.NetworkListManagerClass();

			List<NETWORKLIST.INetwork> connectedNetworks = NLManager.GetNetworks(NETWORKLIST.NLM_ENUM_NETWORK.NLM_ENUM_NETWORK_CONNECTED).Cast<NETWORKLIST.INetwork>().ToList();

			foreach (NETWORKLIST.INetwork netw in connectedNetworks)
			{
				Console.Write(netw.GetName() + " ");
				NETWORKLIST.NLM_NETWORK_CATEGORY cat = netw.GetCategory();
				
				if (cat == NETWORKLIST.NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PRIVATE)
				{
					Console.WriteLine("[PRIVATE]");
				} 
				else if (cat == NETWORKLIST.NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_PUBLIC)
				{
					Console.WriteLine("[PUBLIC]");
				}
				else if (cat == NETWORKLIST.NLM_NETWORK_CATEGORY.NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED)
				{
					Console.WriteLine("[DOMAIN]");					
				}
			}
		}

		/// <summary>
		/// Turns the watcher's events off, then tries to switch them back on up to 120 times,
		/// sleeping 20000 ms after each failed try, so the calling thread can block for up to 40
		/// minutes. The loop ends at the first successful switch.
		/// </summary>
		private void NotAccessibleError(FileSystemWatcher source, ErrorEventArgs e)
		{
			source.EnableRaisingEvents = false;
			const int RetryCount = 120;
		    const int DelayTimeBetweenTries_ms = 20000;
			    
				int retry = 0;
				while (!source.EnableRaisingEvents && retry < RetryCount)
	            {
					retry++;
	                try
	                {
						source.EnableRaisingEvents = true;
						
	                }
	                catch
	                {
						source.EnableRaisingEvents = false;
	                    System.Threading.Thread.Sleep(DelayTimeBetweenTries_ms);
					}
				}
		}
		
		/// <summary>
		/// Watching is done by polling: stopping means disposing autotransferTimer, and only when
		/// one exists, because stopAutotransferTimer requires a timer.
		/// </summary>
		private void stopWatchFolder()
		{
			if (autotransferTimer != null)
			{
				stopAutotransferTimer();
			}
		}
		
		/// <summary>
		/// Polling only starts while autotransferEnabled is stored. buttonOK_Click calls
		/// stopWatchFolder and then this method, so a changed path or filename applies to a new
		/// timer.
		/// </summary>
		private void startWatchFolder()
		{
			if (Properties.Settings.Default.autotransferEnabled)
			{
				startAutotransferTimer();
			}
		}

		
		/// <summary>
		/// Does nothing while a timer exists, so repeated calls never stack timers. The poll
		/// interval is the 5000 ms set here, whatever the log texts say.
		/// </summary>
		private void startAutotransferTimer()
		{
			if (autotransferTimer == null)
			{
				if (log.IsDebugEnabled)
					log.Debug("Start autotransfer timer, check every 30 seconds for an autotransfer file");
				
				// Cleared so a restarted timer's ticks are acted on after an earlier stop.
				requestAutotransferTimerStop = false;
				
				// EagerTimer: for the first time without delay
				autotransferTimer = new EagerTimer();
				autotransferTimer.Interval = 5000; // 5 seconds
				autotransferTimer.AutoStart = true;
				
				autotransferTimer.Elapsed += AutotransferTimer_Elapsed;
				autotransferTimer.AutoReset = true;
				
				autotransferTimer.Start();
			}
		}
		
		/// <summary>
		/// Only call this with a timer present. The volatile flag is raised first because a
		/// System.Timers.Timer tick already queued on a pool thread can still run after Stop; that
		/// tick then sees the flag and does nothing.
		/// </summary>
		private void stopAutotransferTimer()
		{
			if (log.IsDebugEnabled)
				log.Debug("Stop autotransfer timer");
			
			requestAutotransferTimerStop = true;
			
			autotransferTimer.Stop();
			autotransferTimer.Dispose();
			autotransferTimer = null;
		}
		
		
		private volatile bool requestAutotransferTimerStop = false;
		/// <summary>
		/// Runs on a thread-pool thread, so runAutotransfer and everything it starts run off the UI
		/// thread.
		/// </summary>
		private void AutotransferTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (!requestAutotransferTimerStop) {
				
				if (log.IsDebugEnabled)
					log.Debug("30 seconds left, check for autotransfer file");
				
				runAutotransfer();
			}
		}
		
		/// <summary>
		/// Passed to each Autotransfer as its completion callback. It ignores result and clears the
		/// task, so the next tick that still finds the trigger file starts a new attempt.
		/// </summary>
		private void autotransferCompleted(bool result)
		{
			autotransferTask = null;
		}
		
		private Autotransfer autotransferTask;
		/// <summary>
		/// Each tick checks for the trigger file autotransferFilename in autotransferPath. A task
		/// that is no longer transferring is dropped; only when no task remains is a new attempt
		/// scheduled, so one transfer runs at a time.
		/// </summary>
		private void runAutotransfer()
		{
			if (File.Exists(Path.Combine(Properties.Settings.Default.autotransferPath, Properties.Settings.Default.autotransferFilename))) {
				if (log.IsDebugEnabled)
					log.Debug("autotransfer file found: " + Path.Combine(Properties.Settings.Default.autotransferPath, Properties.Settings.Default.autotransferFilename));
				
				if (autotransferTask != null && !autotransferTask.Transferring)
				{
					autotransferTask = null;
				}
				
				if (autotransferTask == null) {
					if (log.IsDebugEnabled)
						log.Debug("start new transfer attempt in 2 seconds");
					
					// Declared before assignment so the callback can dispose its own timer. Due
					// time 2000 ms with an Infinite period makes it fire exactly once.
					Timer timer = null;
					
					// delayed start in 2 seconds to push the file successfully
					timer = new Timer((obj) => {
					                  	autotransferTask = new Autotransfer(Properties.Settings.Default.autotransferPath, Properties.Settings.Default.autotransferFilename, autotransferCompleted);
					                  	timer.Dispose();
					                  }, null, 2000, System.Threading.Timeout.Infinite);
				}
			}
		}
		
		
		/// <summary>
		/// An empty filename cannot trigger anything, so clearing it switches autotransfer off in
		/// the dialog.
		/// </summary>
		private void TextBoxAutotransferFilename_TextChanged(object sender, EventArgs e)
		{
			if (textBoxAutotransferFilename.Text.Length == 0) {
				checkBoxEnableAutotransfer.Checked = false;
			}
		}
		
		/// <summary>
		/// Same rule for the album: autotransfer needs a target album, so clearing it unchecks the
		/// enable box.
		/// </summary>
		private void TextBoxAutotransferTargetAlbum_TextChanged(object sender, EventArgs e)
		{
			if (textBoxAutotransferTargetAlbum.Text.Length == 0) {
				checkBoxEnableAutotransfer.Checked = false;
			}
		}
		
		/// <summary>
		/// Checking the box while the filename, album or device is empty unchecks it again. The
		/// nested CheckedChanged that this raises sees Checked as false and does nothing more.
		/// </summary>
		private void CheckBoxEnableAutotransfer_CheckedChanged(object sender, EventArgs e)
		{
			if (((CheckBox)sender).Checked) {

				if (textBoxAutotransferFilename.Text.Length == 0) {
					checkBoxEnableAutotransfer.Checked = false;
				}

				if (textBoxAutotransferTargetAlbum.Text.Length == 0) {
					checkBoxEnableAutotransfer.Checked = false;
				}
				
				if (textBoxAutotransferDevice.Text.Length == 0) {
					checkBoxEnableAutotransfer.Checked = false;
				}
			}
		}
		

		
		/// <summary>
		/// Callback from BonjourScanner's picker. A null deviceData throws on fullname and is
		/// swallowed; both fields are already assigned by then, and the text box keeps its old
		/// value.
		/// </summary>
		private void didSelectDevice(DeviceData deviceData, ServiceData serviceData)
		{
			try {
				autotransferSelectedDevice = deviceData;
				autotransferService = serviceData;
				
				textBoxAutotransferDevice.Text = autotransferSelectedDevice.fullname;
			}
			catch (NullReferenceException)
			{
				// nothing selected
			}
		}
		
		private DeviceData autotransferSelectedDevice;
		private ServiceData autotransferService;
		private void buttonSetDevice_Click(object sender, EventArgs e)
		{
			// The scanner gets no files, only the selection callback; ShowDialog blocks until the
			// picker closes.
			BonjourScanner scan = new BonjourScanner(null, true, didSelectDevice);
			scan.ShowDialog();
		}
		
		/// <summary>
		/// With autotransfer on, the device fields are overwritten only when a device was picked in
		/// this session (autotransferService is not null); otherwise the stored device stays.
		/// Album, filename, delete flag and path always come from the controls. With it off, the
		/// device and path are cleared, but the album text is still stored.
		/// </summary>
		private void saveAutotransferSettings()
		{
			if (checkBoxEnableAutotransfer.Checked)
			{
				if ((autotransferService != null) && autotransferService.isManual())
				{
					// A device added by IP address has no resolved host name; its address stands
					// in for it.
					Properties.Settings.Default.autotransferDeviceHostname = autotransferService.manualDevice.address;
					Properties.Settings.Default.autotransferDeviceAddress = autotransferService.manualDevice.address;
					Properties.Settings.Default.autotransferDevicePort = autotransferService.manualDevice.port;
					Properties.Settings.Default.autotransferDeviceTitle = autotransferSelectedDevice.fullname;
				}
				else if (autotransferService != null)
				{
					// Strips the Bonjour domain from the host name: for example "phone.local."
					// with Domain "local." becomes "phone". Address and port come from the first
					// resolved endpoint.
					Properties.Settings.Default.autotransferDeviceHostname = autotransferService.service.HostName.Replace("." + autotransferService.service.Domain, "");
					Properties.Settings.Default.autotransferDeviceAddress = ((IPEndPoint) autotransferService.service.Addresses[0]).Address.ToString();
					Properties.Settings.Default.autotransferDevicePort = ((IPEndPoint) autotransferService.service.Addresses[0]).Port;
					Properties.Settings.Default.autotransferDeviceTitle = autotransferSelectedDevice.fullname;
				}
				
				Properties.Settings.Default.autotransferDeviceTargetAlbum = textBoxAutotransferTargetAlbum.Text;
				Properties.Settings.Default.autotransferFilename = textBoxAutotransferFilename.Text;
				Properties.Settings.Default.autotransferDeleteAterTransfer = checkBoxAutotransferDeleteAfterTransfer.Checked;
				Properties.Settings.Default.autotransferPath = textBoxAutotransferPath.Text;
				Properties.Settings.Default.autotransferEnabled = true;
			}
			else
			{
				Properties.Settings.Default.autotransferDeviceHostname = "";
				Properties.Settings.Default.autotransferDeviceAddress = "";
				Properties.Settings.Default.autotransferDevicePort = 0;
				Properties.Settings.Default.autotransferDeviceTitle = "";
				Properties.Settings.Default.autotransferDeviceTargetAlbum = textBoxAutotransferTargetAlbum.Text;
				Properties.Settings.Default.autotransferPath = "";
				Properties.Settings.Default.autotransferEnabled = false;
			}
		}
		
		private void buttonRemoveDevice_Click(object sender, EventArgs e)
		{
			textBoxAutotransferDevice.Text = "";
			checkBoxEnableAutotransfer.Checked = false;
		}
		
		/// <summary>
		/// Always starts from a clean state: stopBrowsing empties list and devices first, so the
		/// new browse refills them from scratch.
		/// </summary>
		public void startBrowsing()
		{
			stopBrowsing();
			
			browser = new NetServiceBrowser();
			browser.DidFindService += new NetServiceBrowser.ServiceFound(browser_DidFindService);
			browser.DidRemoveService += new NetServiceBrowser.ServiceRemoved(browser_DidRemoveService);
			
			try
			{
				// The empty domain string leaves the choice of browse domain to Bonjour.
				browser.SearchForService("_photosync._tcp.", "");
			}
			catch(DNSServiceException e)
			{
				if(log.IsErrorEnabled)
					log.Error("Could not search for melnobex Bonjour service: " + e.Message);
			}
		}
		
		private void stopBrowsing()
		{
			if(browser != null)
			{
				browser.Stop();
				browser = null;
				
				list.Clear();
				devices.Clear();
				source.ResetBindings(true);
			}
		}
		
		private void browser_DidFindService(NetServiceBrowser aBrowser, NetService service, bool moreComing)
		{
			if(log.IsDebugEnabled)
				log.Debug("found service " + service.Name);
			
			// connect to it
			service.DidResolveService += service_DidResolveService;
			// Gives each found service up to 5 time units to resolve; only a resolved service
			// reaches service_DidResolveService and the device list.
			service.ResolveWithTimeout(5);
		}
		
		/// <summary>
		/// Unhooks the resolve handler first so a late resolve cannot add the service back. It
		/// removes the name from devices and only the first list entry with that name.
		/// </summary>
		private void browser_DidRemoveService(NetServiceBrowser aBrowser, NetService service, bool moreComing)
		{
			service.DidResolveService -= service_DidResolveService;
			
			if(log.IsDebugEnabled) 
				log.Debug("removed service " + service.Name);
			
			devices.Remove(service.Name);
			
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].name.Equals(service.Name))
				{
					list.RemoveAt(i);
					break;
				}
			}
			
			source.ResetBindings(true);
			
			Console.WriteLine("Removed device " + service.Name);
		}
		
		/// <summary>
		/// ServiceData derives Device from the resolved service. Hashtable.Add throws on a name
		/// that is already present, which ends this handler before the list entry is added.
		/// </summary>
		private void service_DidResolveService(NetService service)
		{
			ServiceData sd = new ServiceData();
			sd.service = service;
			
			if(log.IsDebugEnabled)
				log.Debug("resolved service " + service.Name + " with data " + sd.Device);
			
			// ignore remotely announced "Windows" and "Mac" devices; they are meta data completor services
			if(!sd.Device.Equals("Windows") && !sd.Device.Equals("Mac"))
			{
				devices.Add(service.Name, sd);
				
				DeviceData d = new DeviceData();
				d.name = service.Name;
				d.device = sd.Device;
				
				list.Add(d);
				
				source.ResetBindings(true);
				
				Console.WriteLine("Added device " + service.Name);
			}
		}
		
		/// <summary>
		/// Returns only a file name, with no folder and no file created on disk. If
		/// GetRandomFileName yields nothing, a GUID with a .tmp extension is used instead.
		/// </summary>
		public static string getTemporaryFilename()
		{
			string tempFilename = "";
			
			try
			{
				tempFilename = Path.GetRandomFileName();
			}
			catch(IOException e)
			{
				if(log.IsErrorEnabled)
					log.Error("Error creating a temporary file using Path.GetTempFileName: " + e.Message);
			}
			
			if(tempFilename.Length == 0)
			{
				tempFilename = Guid.NewGuid().ToString() + ".tmp";
			}
			
			return tempFilename;
		}
		
		/// <summary>
		/// Returns the full path of an existing empty file. GetTempFileName creates one in the
		/// system temp folder; after an IOException a random name under ApplicationData\temp is
		/// created instead, and a GUID .tmp name there if even that is empty. That temp folder must
		/// already exist, because File.Create does not create folders.
		/// </summary>
		public static string getTemporaryFile()
		{
			string filename = null;
			
			try
			{
				filename = Path.GetTempFileName();
			}
			catch(IOException e)
			{
				if(log.IsErrorEnabled)
					log.Error("Error creating a temporary file using Path.GetTempFileName: " + e.Message);
		
				filename = Path.GetRandomFileName();
				if(filename.Length > 0)
				{
					filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "temp", filename);
				}
				
				// create empty file
				File.Create(filename).Close();
				
			}
			
			if(filename == null || filename.Length == 0)
			{
				filename = Guid.NewGuid().ToString() + ".tmp";
				filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "temp", filename);
				
				// create empty file
				File.Create(filename).Close();
			}
			
			return filename;
		}
		
		/// <summary>
		/// Offers the upload list saved through setUploadFiles. No stores an empty list; Yes hands
		/// the files to a BonjourScanner, whose dialog only opens when it reports found files.
		/// </summary>
		protected void checkResume()
		{
			if (!Properties.Settings.Default.checkResume)
			{
				return;
			}
			
			if (this.getUploadFiles().Count > 0)
			{
				DialogResult result = MessageBox.Show(Strings.checkResumeMessage, Strings.Application, MessageBoxButtons.YesNo);
				
				if (DialogResult.No == result)
				{
					setUploadFiles(new List<string>());
				}
				else
				{
					BonjourScanner scanner = new BonjourScanner(getUploadFiles().ToArray(), false, null);
					
					if (scanner.foundFiles > 0)
					{
						scanner.ShowDialog();
					}
				}
			}			
		}
		
		/// <summary>
		/// Only local TCP listeners count, matched on port number alone across all addresses. A
		/// port used only by outgoing connections or by UDP is reported as free.
		/// </summary>
		private bool CheckAvailableServerPort(int port)
		{
		     bool isAvailable = true;
		
		     IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
		     IPEndPoint[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();
		
		     foreach (IPEndPoint endpoint in tcpConnInfoArray) 
		     {
		         if (endpoint.Port == port) 
		         { isAvailable = false; break; }
		     }
		
		     return isAvailable;
		}

		/// <summary>
		/// Maps the selected node to the tab whose key equals the node's Name.
		/// </summary>
		void settingsSections_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (settingsSections.SelectedNode.Name.Equals("generalSettings")) {
				tabControl.SelectedIndex = tabControl.TabPages.IndexOfKey("startupOptions");
				return;
			} 
			
			tabControl.SelectedIndex = tabControl.TabPages.IndexOfKey(settingsSections.SelectedNode.Name);
		}
		
		/// <summary>
		/// Returns null when there is no folder list or no active folder; PhotoSync_Load and
		/// initDefaultValues treat null as "no receive folder set".
		/// </summary>
		public string getSavePath()
		{ 
			if (Properties.Settings.Default.receiveDirectories != null && Properties.Settings.Default.receiveDirectories.getActiveFolder() != null) {
				return Properties.Settings.Default.receiveDirectories.getActiveFolder().path;
			}
			return null;
		}
		
		/// <summary>
		/// Matches on address and port; when several entries match, only the last one is removed.
		/// The list is rebuilt from the JSON setting, written back and saved at once, without
		/// waiting for OK.
		/// </summary>
		public void removeManualDevice(ManualDevice md) 
		{
			ManualDevicesDataSource manualDevices = new ManualDevicesDataSource(Properties.Settings.Default.manuallyAdded);
			
			ManualDevice targetOne = null;
			
			foreach(ManualDevice device in manualDevices)
			{
				if (md.address.Equals(device.address) && md.port == device.port)
				{
					targetOne = device;
				}
			}
			
			if(targetOne != null)
			{
				manualDevices.Remove(targetOne);
			}
			
			Properties.Settings.Default.manuallyAdded = manualDevices.toJSON();
			Properties.Settings.Default.Save();
		}
		
		/// <summary>
		/// Saved immediately. If serialization fails, an empty JSON array is stored so
		/// getUploadFiles can still parse the setting.
		/// </summary>
		public void setUploadFiles(List<string> files)
		{
			// store the files which are left to transfer
			try
			{
				string jsonString = JsonConvert.SerializeObject(files);
				Properties.Settings.Default.uploadFiles = jsonString;
				
				Properties.Settings.Default.Save();
			}
			catch (Exception)
			{
				Properties.Settings.Default.uploadFiles = "[]";
				Properties.Settings.Default.Save();
			}
		}
		
		/// <summary>
		/// Any parse failure returns a new empty list instead of an exception.
		/// </summary>
		public List<string> getUploadFiles()
		{
			try 
			{
				return JsonConvert.DeserializeObject<List<string>>(Properties.Settings.Default.uploadFiles);
			}
			catch (Exception)
			{
				return new List<string>();
			}
		}
		
		public ManualDevicesDataSource getManualDevices()
		{
			return new ManualDevicesDataSource(Properties.Settings.Default.manuallyAdded);
		}
		
		/// <summary>
		/// Builds a fresh BindingSource on each call. Assigning it raises DataSourceChanged, whose
		/// handler enables the remove button only when rows exist.
		/// </summary>
		public void updateManualDevicesList()
		{
			ManualDevicesDataSource manDevDS = this.getManualDevices();
			
			BindingSource bs = new BindingSource();
			
			foreach (ManualDevice device in manDevDS)
			{
				bs.Add(device);
			}
			
			dataGridManualDevices.DataSource = bs;
			bs.ResetBindings(false);
		}
		
		/// <summary>
		/// AutoGenerateColumns is off, so only the three columns added here appear, bound by
		/// DataPropertyName to ManualDevice's name, longaddress and system properties.
		/// </summary>
		public void initManualDeviceGridView()
		{
			dataGridManualDevices.CellBorderStyle = DataGridViewCellBorderStyle.None;
			dataGridManualDevices.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridManualDevices.MultiSelect = false;
			dataGridManualDevices.RowHeadersVisible = false;
			
			DataGridViewCellStyle aDataGridViewCellStyle = new DataGridViewCellStyle();
			aDataGridViewCellStyle.SelectionBackColor = SystemColors.Highlight;
			aDataGridViewCellStyle.SelectionForeColor = SystemColors.HighlightText;
			aDataGridViewCellStyle.Font = dataGridManualDevices.Font; // Mono paints no cell without one
			aDataGridViewCellStyle.ForeColor = dataGridManualDevices.ForeColor; // nor text without one
			
			dataGridManualDevices.DefaultCellStyle = aDataGridViewCellStyle;
			
			dataGridManualDevices.AutoGenerateColumns = false;
			dataGridManualDevices.AllowUserToAddRows = false;
			
			DataGridViewColumn nameCol = new DataGridViewTextBoxColumn();
			nameCol.DataPropertyName = "name";
			nameCol.Name = "Name";
			nameCol.HeaderText = Strings.Name;
			dataGridManualDevices.Columns.Add(nameCol);
			
			
			DataGridViewColumn addressCol = new DataGridViewTextBoxColumn();
			addressCol.DataPropertyName = "longaddress";
			addressCol.Name = "Address";
			addressCol.HeaderText = Strings.IPAddress;
			addressCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dataGridManualDevices.Columns.Add(addressCol);
			
			DataGridViewColumn deviceCol = new DataGridViewTextBoxColumn();
			deviceCol.DataPropertyName = "system"; 
			deviceCol.Name = "Type";
			deviceCol.HeaderText = Strings.Type;
			dataGridManualDevices.Columns.Add(deviceCol);
			
			updateManualDevicesList();
		}
		
		
		/// <summary>
		/// Creates the receive-folder BindingSource over a new, empty list;
		/// loadFormValuesFromDefaults later swaps in the stored folders. Columns are generated from
		/// ReceiveFolder's properties, and initReceiveGridColumns adjusts them.
		/// </summary>
		public void initReceiveGridView()
		{
			receiveFoldersGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			receiveFoldersGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			receiveFoldersGridView.MultiSelect = false;
			
			DataGridViewCellStyle aDataGridViewCellStyle = new DataGridViewCellStyle();
			aDataGridViewCellStyle.SelectionBackColor = Color.White;
			aDataGridViewCellStyle.SelectionForeColor = Color.Black;
			aDataGridViewCellStyle.Font = receiveFoldersGridView.Font; // Mono paints no cell without one
			aDataGridViewCellStyle.ForeColor = receiveFoldersGridView.ForeColor; // nor text without one
			
			// reobtain datasource because we have changed the colors
			ReceiveFoldersDataSource folders = new ReceiveFoldersDataSource();
			receiveFoldersDataSourceBindingSource =  new BindingSource();
			receiveFoldersDataSourceBindingSource.DataSource = folders;
			
			receiveFoldersGridView.DataSource = receiveFoldersDataSourceBindingSource;
			receiveFoldersGridView.DefaultCellStyle = aDataGridViewCellStyle;
			receiveFoldersGridView.CellValidating += receiveFoldersGridView_CellValidating;
			receiveFoldersGridView.CellClick += receiveFoldersGridView_CellClick;
			receiveFoldersGridView.CellDoubleClick += receiveFoldersGridView_CellClick;
			receiveFoldersGridView.CellValueChanged += receiveFoldersGridView_CellValueChanged;
			// Mono generates the columns anew for each new list, so they are set up after each binding.
			receiveFoldersGridView.DataBindingComplete += (sender, e) => initReceiveGridColumns();
			initReceiveGridColumns();
		}
		
		/// <summary>
		/// Addresses columns by position, so ReceiveFolder's bound properties must keep this order:
		/// active flag, title, path, then a fourth that stays hidden. Column 0 is read-only, so the
		/// active flag changes only through the click handlers, which keep exactly one row active.
		/// </summary>
		private void initReceiveGridColumns()
		{
			receiveFoldersGridView.Columns[0].HeaderText = Strings.Default;
			receiveFoldersGridView.Columns[1].HeaderText = Strings.Title;
			receiveFoldersGridView.Columns[2].HeaderText = Strings.Path;
			receiveFoldersGridView.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			receiveFoldersGridView.Columns[3].Visible = false;
			receiveFoldersGridView.Columns[0].ReadOnly = true;
		}
		
		/// <summary>
		/// Header events carry index -1 and are ignored. The flag is cleared again by
		/// loadFormValuesFromDefaults and saveSettings.
		/// </summary>
		public void receiveFoldersGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				this.dataSourceChanged = true;
			}
		}
		
		/// <summary>
		/// Expects a selected row. It moves the current cell to the title column (1) and opens the
		/// editor; receiveFoldersGridView_CellValidating then refuses an empty title.
		/// </summary>
		void buttonEditTitle_Click(object sender, EventArgs e)
		{
			int index = receiveFoldersGridView.SelectedRows[0].Index;
			receiveFoldersGridView.CurrentCell = receiveFoldersGridView.Rows[index].Cells[1];
			receiveFoldersGridView.BeginEdit(true);
		}
		

		
		/// <summary>
		/// Blocks the caller until the dialog closes, by starting the thread and joining it.
		/// Returns null on Cancel and the selected path on any other result. The topmost helper
		/// form serves as owner so the dialog opens in front of other windows.
		/// </summary>
		private string selectFolderWithDialog(Environment.SpecialFolder rootfolder, string initialPath) {
			
			string selectedPath = null;
			
			// start as new Single Thread Apartment thread so we can perform cross-thread calls freely
			Thread t = new Thread(() => {
			           	FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			           	
			           	folderBrowserDialog.Description = Strings.chooseNewSavePath;
			           	folderBrowserDialog.RootFolder = rootfolder;
			           	
			           	if (initialPath != null) {
			           		folderBrowserDialog.SelectedPath = initialPath;
			           	}
			           	
			           	folderBrowserDialog.ShowNewFolderButton = true;
			           	
			           	Form owner = new Form() { TopMost = true, TopLevel = true };
			           	
			           	if (folderBrowserDialog.ShowDialog(owner) == DialogResult.Cancel)
			           	{
			           		return;
			           	}
			           	
			           	selectedPath = folderBrowserDialog.SelectedPath;
			});
			
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			t.Join();
			
			return selectedPath;
			
		}
		
		/// <summary>
		/// Windows 7 is NT 6.1: any major version above 6, or 6 with minor 1 or higher, returns
		/// true. Vista (6.0) and XP (5.x) return false.
		/// </summary>
		private static bool IsWin7OrHigher()
		{
			OperatingSystem os = Environment.OSVersion;
			return os.Platform == PlatformID.Win32NT && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 1));
		}
		
		/// <summary>
		/// Expects a selected row. The Windows 7 path opens at the user profile instead of the
		/// row's current folder; the older dialog starts at the current path.
		/// </summary>
		void buttonChangeFolder_Click(object sender, EventArgs e)
		{
			int index = receiveFoldersGridView.SelectedRows[0].Index;
			
			if (IsWin7OrHigher())
			{
				FolderSelectDialog fsDialog = new FolderSelectDialog();
				
				fsDialog.Title = Strings.selectTargetFolder;
				fsDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				
				if (fsDialog.ShowDialog(IntPtr.Zero))
				{
					receiveFoldersGridView.Rows[index].Cells[2].Value = fsDialog.FileName;
				}
			}
			else
			{
				string selectedPath = selectFolderWithDialog(Environment.SpecialFolder.MyComputer, (string) receiveFoldersGridView.Rows[index].Cells[2].Value);
				if (selectedPath != null)
				{
					receiveFoldersGridView.Rows[index].Cells[2].Value = selectedPath;
				}
			}
			
		}
		
		/// <summary>
		/// Makes the selected row the only active folder, writing through the cells into the bound
		/// ReceiveFolder objects. Unlike a click on column 0, it does not check that the folder
		/// exists.
		/// </summary>
		void buttonSelectFolder_Click(object sender, EventArgs e)
		{
			int index = receiveFoldersGridView.SelectedRows[0].Index;
			
			for(int i = 0; i < receiveFoldersGridView.RowCount; i++)
			{
				if (i != index) {
					receiveFoldersGridView.Rows[i].Cells[0].Value = false;
				}
				else {
					receiveFoldersGridView.Rows[i].Cells[0].Value = true;
				}
			}
		}
		
		/// <summary>
		/// A new folder is titled after its last path segment, for example
		/// C:\Users\me\Pictures\Trips gives "Trips"; a drive root such as D:\ gives an empty title.
		/// Delete stays disabled while fewer than two folders exist.
		/// </summary>
		void buttonAddRow_Click(object sender, EventArgs e)
		{
			if (IsWin7OrHigher())
			{
				FolderSelectDialog fsDialog = new FolderSelectDialog();
				
				fsDialog.Title = Strings.selectTargetFolder;
				fsDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				
				if (fsDialog.ShowDialog(IntPtr.Zero))
				{
					ReceiveFolder folder = new ReceiveFolder();
					folder.path = fsDialog.FileName;
					folder.title = Path.GetFileName(fsDialog.FileName); // default
					((ReceiveFoldersDataSource)this.receiveFoldersDataSourceBindingSource.DataSource).Add(folder);
					receiveFoldersDataSourceBindingSource.ResetBindings(false);
					
					if (((ReceiveFoldersDataSource)this.receiveFoldersDataSourceBindingSource.DataSource).Count < 2) {
						buttonDeleteRow.Enabled = false;
					}
					else {
						buttonDeleteRow.Enabled = true;
					}
					
					this.dataSourceChanged = true;
				}
			
			}
			else 
			{
				string selectedPath = selectFolderWithDialog(Environment.SpecialFolder.MyComputer, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				if (selectedPath != null)
				{
					ReceiveFolder folder = new ReceiveFolder();
					folder.path = selectedPath;
					folder.title = Path.GetFileName(selectedPath); // default
					((ReceiveFoldersDataSource)receiveFoldersDataSourceBindingSource.DataSource).Add(folder);
					receiveFoldersDataSourceBindingSource.ResetBindings(false);
					
					if (((ReceiveFoldersDataSource)this.receiveFoldersDataSourceBindingSource.DataSource).Count < 2) {
						buttonDeleteRow.Enabled = false;
					}
					else {
						buttonDeleteRow.Enabled = true;
					}
					
					this.dataSourceChanged = true;
				}
			}
		}
		
		/// <summary>
		/// Removes only when exactly one row is selected. The current cell is cleared first when
		/// that row is current, so no cell or edit stays on the row being removed.
		/// </summary>
		void buttonDeleteRow_Click(object sender, EventArgs e)
		{
			if (receiveFoldersGridView.SelectedRows.Count == 1)
			{
				int index = receiveFoldersGridView.SelectedRows[0].Index;
				
				foreach (DataGridViewRow item in this.receiveFoldersGridView.SelectedRows)
				{
				  if (item == receiveFoldersGridView.CurrentRow)
				  {
				    receiveFoldersGridView.CurrentCell = null;
				  }
				}
				
				((ReceiveFoldersDataSource)receiveFoldersDataSourceBindingSource.DataSource).RemoveAt(index);
				receiveFoldersDataSourceBindingSource.ResetBindings(false);
				
				this.dataSourceChanged = true;
			}
			
			// Recomputed whether or not a row was removed, so the button state always matches the
			// folder count.
			if (((ReceiveFoldersDataSource)receiveFoldersDataSourceBindingSource.DataSource).Count < 2) {
				buttonDeleteRow.Enabled = false;
			}
			else {
				buttonDeleteRow.Enabled = true;
			}
			
			// When the edited list has no active folder afterwards, the first folder is made active.
			if (((ReceiveFoldersDataSource)receiveFoldersDataSourceBindingSource.DataSource).getActiveFolder() == null) {
				((ReceiveFoldersDataSource)receiveFoldersDataSourceBindingSource.DataSource)[0].active = true;
				receiveFoldersDataSourceBindingSource.ResetBindings(false);
			}
		}
		
		/// <summary>
		/// Only the title column is validated. An empty value cancels leaving the cell and shows
		/// row error text, which clears again once a title is entered.
		/// </summary>
		public void receiveFoldersGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// should be only one cell possible
			if (e.RowIndex >= 0)
			{
				DataGridView dgv = (DataGridView) sender;
				
				if (e.ColumnIndex == 1) // title
				{
					if (String.IsNullOrEmpty(e.FormattedValue.ToString()))
					{
						dgv.Rows[e.RowIndex].ErrorText = Strings.titleMustNotBeEmpty;
						e.Cancel = true;
					}
					else
					{
						dgv.Rows[e.RowIndex].ErrorText = null;
						e.Cancel = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Wired to both click and double-click. Column 0 activates the row only if its folder
		/// exists, otherwise it shows an error; column 2 opens a folder picker; other columns edit
		/// in place.
		/// </summary>
		public void receiveFoldersGridView_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// should be only one cell possible
			if (e.RowIndex >= 0)
			{
				DataGridView dgv = (DataGridView) sender;
				
				if (e.ColumnIndex == 0) 
				{ 
					string path = (string) dgv.Rows[e.RowIndex].Cells[2].Value;
					
					if (Directory.Exists(path))
					{
						for(int i = 0; i < dgv.RowCount; i++)
						{
							if (i != e.RowIndex) {
								dgv.Rows[i].Cells[0].Value = false;
							}
							else {
								dgv.Rows[i].Cells[0].Value = true;
							}
						}
					}
					else
					{
						MessageBox.Show(String.Format(Strings.msgDirectoryDoesntExist, path), Strings.Error);
					}
				}
				else if (e.ColumnIndex == 2) // path
				{
					if (IsWin7OrHigher())
					{
						FolderSelectDialog fsDialog = new FolderSelectDialog();
						
						fsDialog.Title = Strings.selectTargetFolder;
						fsDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
						
						if (fsDialog.ShowDialog(IntPtr.Zero))
						{
							dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = fsDialog.FileName;
						}
					}
					else {
						string selectedPath = selectFolderWithDialog(Environment.SpecialFolder.MyComputer, (string) dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
						if (selectedPath != null)
						{
							dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = selectedPath;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// On resume, and only with restartAfterHibernation set, stops the published service after
		/// 5000 ms on a pool thread. A pending timer is disposed first, so repeated resumes leave a
		/// single one.
		/// </summary>
		private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			if (e.Mode == PowerModes.Resume)
			{
				// restart app if set
				if (Properties.Settings.Default.restartAfterHibernation)
				{
					if (restartTimer != null)
					{
						restartTimer.Dispose();
					}
					
					restartTimer = new Timer((obj) => {
					                 	stopPhotoSyncService();
					                 }, null, 5000, System.Threading.Timeout.Infinite);
				}
			}
		}
		
		
		bool dataSourceChanged = false;
		/// <summary>
		/// Kept so a later resume can dispose it; announcePhotoSyncService sets it to null when it
		/// publishes.
		/// </summary>
		public Timer restartTimer = null;
		
		private Sparkle sparkle;
		private ManagementEventWatcher _startWatcher = null;
		private ManagementEventWatcher _stopWatcher = null;
		
		/// <summary>
		/// Double-checked locking: the volatile field and the lock on syncRoot let only one thread
		/// construct the form. The first access runs the whole constructor, so the thread that
		/// touches it first owns the form's window.
		/// </summary>
		public static PhotoSync Instance
		{
			get
			{
				if (instance == null)
				{
					lock (syncRoot)
					{
						if (instance == null)
							instance = new PhotoSync();
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// Returns false while a transfer runs, for null input, when no files remain and when the
		/// scanner finds none. -openDDOnStartup and -openSettingsOnStartup return true at once and
		/// ignore any files; -useOldInstance is removed and the rest carry on. For example,
		/// [-useOldInstance, a.jpg] may show the drag area and then scans a.jpg.
		/// </summary>
		public bool sendFiles(string [] files)
		{
			if(!isTransferring)
			{
				if(files != null)
				{
					List<string> fileList = new List<string>(files);
					
					if (fileList.Contains("-openDDOnStartup"))
					{
						fileList.Remove("-openDDOnStartup");
						showDragDropForm();
						return true;
					}
					else if (fileList.Contains("-openSettingsOnStartup"))
					{
						fileList.Remove("-openSettingsOnStartup");
						menuItemSettings_Click(this, null);
						return true;
					}
					else if (fileList.Contains("-useOldInstance"))
					{
						fileList.Remove("-useOldInstance");
						
						if (!showDragDrop)
						{
							if(Properties.Settings.Default.showDragAndDrop || openOnStartup == 1)
							{
								showDragDropForm();
							}
						}
					}
					
					if(fileList.Count > 0)
					{
						BonjourScanner scannerForm = new BonjourScanner(fileList.ToArray(), false, null);
						
						if(scannerForm.foundFiles > 0)
						{
							Activate();
							
							// With no synchronization context, or no main window yet, the dialog
							// opens directly. Otherwise Send runs it synchronously on the
							// context's thread.
							if (SynchronizationContext.Current == null)
								scannerForm.ShowDialog();
							else
							{
								if (Process.GetCurrentProcess().MainWindowHandle == IntPtr.Zero) {
									scannerForm.ShowDialog();
								} else {
									object resultState = null;
									SynchronizationContext.Current.Send((state) => resultState = scannerForm.ShowDialog(), resultState);
								}
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			
			return true;
		}

		
		/// <summary>
		/// Packs the assembly version into one int as major*100 + minor*10 + build, for example
		/// 3.2.5 gives 325. A minor or build of 10 or more spills into the next place: 3.10.0 and
		/// 4.0.0 both give 400.
		/// </summary>
		private int version()
		{
			Assembly a = Assembly.GetExecutingAssembly();
			return a.GetName().Version.Major * 100 + a.GetName().Version.Minor * 10 + a.GetName().Version.Build;
		}
		
		// Called when our publishService has been published.
		private void publishService_DidPublishService(NetService service)
		{
			// Runs when Bonjour confirms the publish; clearing isPublishingService and setting the
			// running flag lets announcePhotoSyncService and stopPhotoSyncService act again.
			isPublishingService = false;
			photoSyncServiceIsRunning = true;
			
			setPhotoSyncServiceMenuItemText(Strings.ServiceStatus + ": " + Strings.PhotoSyncServiceRunning);
			menuItemRestartPhotoSyncService.Text = Strings.RestartPhotoSyncService;
				
			if(log.IsDebugEnabled)
				log.Debug(String.Format("Published Bonjour Service: domain({0}) type({1}) name({2})", service.Domain, service.Type, service.Name));
			
			string uuid = null;
			
			// The TXT record gets device from the Windows machine GUID when that registry value
			// exists, and system is always "win". If the key cannot be opened, no TXT record is
			// set at all.
			RegistryKey cryptography = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography");
			if (cryptography != null)
			{
				Hashtable records = new Hashtable();
					
				if(cryptography.GetValue("MachineGuid") != null)
				{
					uuid = cryptography.GetValue("MachineGuid").ToString();
					
					records.Add ("device", uuid);
				}
					
				records.Add("system", "win");
					
				service.TXTRecordData = NetService.DataFromTXTRecordDictionary(records);
				cryptography.Close();
			}
			
			trayIcon.Icon = Properties.Resources.animate_3;
		}
		
		
		/// <summary>
		/// Maps each Bonjour error type to a localized message; any type not listed falls back to
		/// BonjourUnknown.
		/// </summary>
		string GetServiceExceptionErrorText(DNSServiceErrorType errorType) {
			switch(errorType) {
				case DNSServiceErrorType.BadTime:
				return Strings.BonjourBadTime;
				
				case DNSServiceErrorType.DoubleNAT:
				return Strings.BonjourDoubleNAT;
				
				case DNSServiceErrorType.NATTraversal:
				return Strings.BonjourNATTraversal;
				
				case DNSServiceErrorType.NoSuchKey:
				return Strings.BonjourNoSuchKey;
				
				case DNSServiceErrorType.NoAuth:
				return Strings.BonjourNoAuth;
				
				case DNSServiceErrorType.NoSuchRecord:
				return Strings.BonjourNoSuchRecord;
				
				case DNSServiceErrorType.Refused:
				return Strings.BonjourRefused;
				
				case DNSServiceErrorType.BadInterfaceIndex:
				return Strings.BonjourBadInterfaceIndex;
				
				case DNSServiceErrorType.Incompatible:
				return Strings.BonjourIncompatible;
				
				case DNSServiceErrorType.Firewall:
				return Strings.BonjourFirewall;
				
				case DNSServiceErrorType.Invalid:
				return Strings.BonjourInvalid;
				
				case DNSServiceErrorType.NameConflict:
				return Strings.BonjourNameConflict;
				
				case DNSServiceErrorType.AlreadyRegistered:
				return Strings.BonjourAlreadyRegistered;
				
				case DNSServiceErrorType.NotInitialized:
				return Strings.BonjourNotInitialized;
				
				case DNSServiceErrorType.Unsupported:
				return Strings.BonjourUnsupported;
				
				case DNSServiceErrorType.BadFlags:
				return Strings.BonjourBadFlags;
				
				case DNSServiceErrorType.BadState:
				return Strings.BonjourBadState;
				
				case DNSServiceErrorType.BadReference:
				return Strings.BonjourBadReference;
				
				case DNSServiceErrorType.BadParam:
				return Strings.BonjourBadParam;
				
				case DNSServiceErrorType.NoMemory:
				return Strings.BonjourNoMemory;
				
				case DNSServiceErrorType.NoSuchName:
				return Strings.BonjourNoSuchName;
				
				case DNSServiceErrorType.Unknown:
				return Strings.BonjourUnknown;
			}
			
			return Strings.BonjourUnknown;
		}
		
		// Called if registration with our publishService has failed.
		private void publishService_DidNotPublishService(NetService service, DNSServiceException exception)
		{
			// Clears the publishing flag so a later announce can retry. The running flag is left
			// as it was; only the icon and a balloon report the failure.
			isPublishingService = false;
			trayIcon.Icon = Properties.Resources.error;
			trayIcon.ShowBalloonTip(0, Strings.errorPhotoSync, Strings.PhotoSyncServiceError + ": " + GetServiceExceptionErrorText(exception.ErrorType), ToolTipIcon.Error);
		}

		/// <summary>
		/// ASCII encoding replaces every character outside 0 to 127 with a question mark byte.
		/// </summary>
		private byte[] StringToByteArray(String str)
		{
			return new ASCIIEncoding().GetBytes(str);
		}
		
		const int WM_QUERYENDSESSION = 0x11;

		/// <summary>
		/// The shutdown query must set closingAllowed before the message is processed, or
		/// PhotoSync_FormClosing would cancel the close and hold up logoff.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_QUERYENDSESSION)
			{
				// allow windows to shutdown
    				closingAllowed = true;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Each step has its own try/catch so one failure does not skip the rest. The order is
		/// worker, Bonjour detector, published service, drag-and-drop form, then designer
		/// components; RequestStop only asks and does not wait.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(log.IsDebugEnabled)
				log.Debug("Dispose called");
			
			if(disposing)
			{
				if(log.IsDebugEnabled)
					log.Debug("disposing");
				
				try
				{
					if (workerObject != null)
					{
						if(log.IsDebugEnabled)
							log.Debug("stop worker");
						workerObject.RequestStop();
					}
				}
				catch (Exception e)
				{
					if(log.IsDebugEnabled)
						log.Debug("Worker: " + e.Message);
				}
				
				try
				{
					if (bonjourDetector != null)
					{
						if(log.IsDebugEnabled)
							log.Debug("stop bonjour detector");
						bonjourDetector.RequestStop();
					}
				}
				catch (Exception e)
				{
					if(log.IsDebugEnabled)
						log.Debug("Bonjour Detector: " + e.Message);
				}
				
				try
				{
					if (publishService != null)
						publishService.Stop();
				}
				catch (Exception e)
				{
					if(log.IsDebugEnabled)
						log.Debug("PublishService: " + e.Message);
				}
				
				try
				{
					if (ddform != null)
						ddform.Dispose();
				}
				catch (Exception e)
				{
					if(log.IsDebugEnabled)
						log.Debug("ddform: " + e.Message);
				}
				
				try
				{
					if (components != null)
						components.Dispose();
				}
				catch (Exception e)
				{
					if(log.IsDebugEnabled)
						log.Debug("components: " + e.Message);
				}
				
				
			}
			
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// A non-admin user on Windows NT gets an elevated copy started with -shellExtension 0
		/// through the runas verb, without waiting for it; a declined prompt or any failure is
		/// logged. Otherwise ContextMenuRemover runs in this process.
		/// </summary>
		private void RemoveContextMenu()
		{
			// remove stuff from the context menu, elevate if running as non-admin user
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && !Util.IsUserAnAdmin()) { // shell32 exists only on Windows
				if(log.IsInfoEnabled)
					log.Info("User is not an admin ... elevating");
				
				try
				{
					ProcessStartInfo startInfo = new ProcessStartInfo(Application.ExecutablePath, " -shellExtension 0");
					startInfo.UseShellExecute = true;
					startInfo.Verb = "runas";
					startInfo.WindowStyle = ProcessWindowStyle.Normal;
					
					Process.Start(startInfo);
				}
				catch (Exception e)
				{
					if(log.IsErrorEnabled)
						log.Error("Did not elevate: " + e.Message);
					return;
				}
			}
			else {
				new ContextMenuRemover();
			}
		}
		
		/// <summary>
		/// Same elevation path as RemoveContextMenu, passing -shellExtension 1; admins, and non-NT
		/// systems, run ContextMenuAdder in this process.
		/// </summary>
		private void AddContextMenu()
		{
			// add stuff to the context menu, elevate if running as non-admin user
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && !Util.IsUserAnAdmin()) { // shell32 exists only on Windows
				if(log.IsInfoEnabled)
					log.Info("User is not an admin ... elevating");
				
				try
				{
					ProcessStartInfo startInfo = new ProcessStartInfo(Application.ExecutablePath, " -shellExtension 1");
					startInfo.UseShellExecute = true;
					startInfo.Verb = "runas";
					startInfo.WindowStyle = ProcessWindowStyle.Normal;
					
					Process.Start(startInfo);
				}
				catch (Exception e)
				{
					if(log.IsErrorEnabled)
						log.Error("Did not elevate: " + e.Message);
					return;
				}
			}
			else {
				new ContextMenuAdder();
			}
		}
		
		
		/// <summary>
		/// Unlike the context-menu methods this has no platform check: a non-admin user always gets
		/// an elevated copy started with -setPermissions 1, and an admin runs PermissionChecker in
		/// this process.
		/// </summary>
		private void Elevate()
		{
			// set permissions if running as non-admin user
			if (!Util.IsUserAnAdmin()) {
				if(log.IsInfoEnabled)
					log.Info("User is not an admin ... elevating");
				
				try
				{
					ProcessStartInfo startInfo = new ProcessStartInfo(Application.ExecutablePath, " -setPermissions 1");
					startInfo.UseShellExecute = true;
					startInfo.Verb = "runas";
					startInfo.WindowStyle = ProcessWindowStyle.Normal;
					
					Process.Start(startInfo);
				}
				catch (Exception e)
				{
					if(log.IsErrorEnabled)
						log.Error("Did not elevate: " + e.Message);
					return;
				}
			}
			else {
				new PermissionChecker();
			}
		}
		
		/// <summary>
		/// Acts only when there is no active receive folder. It then replaces the whole folder list
		/// with one active folder named melnobex under My Pictures and creates it on disk. Settings
		/// are always saved at the end.
		/// </summary>
		private void initDefaultValues()
		{
			// initialize settings to defaults if none setting was set before
			
			if (getSavePath() == null)
			{
				ReceiveFolder defaultFolder = new ReceiveFolder();
				defaultFolder.path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), @"melnobex");
				defaultFolder.title = Strings.defaultFolder;
				defaultFolder.active = true;
				ReceiveFoldersDataSource folders = new ReceiveFoldersDataSource();
				folders.Add(defaultFolder);
				Properties.Settings.Default.receiveDirectories = folders;
				
				if(!Directory.Exists(defaultFolder.path))
					Directory.CreateDirectory(defaultFolder.path);
				
				// Autostart is registered here only in the no-folder branch; after that,
				// saveSettings keeps it in step with the check box.
				if(Properties.Settings.Default.loadOnStartup)
				{
					AutostartHelper.SetAutoStart("melnobex", Application.ExecutablePath, false);
				}
			}
			
			if(Properties.Settings.Default.machineName == null || Properties.Settings.Default.machineName.Length == 0)
			{
				Properties.Settings.Default.machineName = Environment.MachineName;
			}
			
			// Always saves, which also writes the port the constructor may have moved.
			Properties.Settings.Default.Save();
		}
		
		/// <summary>
		/// initDefaultValues runs before loadFormValuesFromDefaults so the grid already sees the
		/// default folder. The first run shows the quickstart and turns showQuickstart off. The
		/// worker starts last and only if none exists.
		/// </summary>
		private void PhotoSync_Load(object sender, EventArgs e)
		{
			initDefaultValues();
			
			startWatchFolder();
			
			if(log.IsDebugEnabled)
				log.Debug("melnobex_Load");
			
			loadFormValuesFromDefaults();
			
			if(getSavePath() == null)
			{
				trayIcon.ShowBalloonTip(0, Strings.errorPhotoSync, Strings.msgSavePathMissing, ToolTipIcon.Error);
				menuItemSettings_Click(this, null);
			}
			
			if(Properties.Settings.Default.firstRun)
			{
				Properties.Settings.Default.firstRun = false;
				Properties.Settings.Default.showQuickstart = false;
				Properties.Settings.Default.Save();
				
				quickstartForm = new QuickstartForm();
				quickstartForm.Show();
			}
			else if (Properties.Settings.Default.showQuickstart) 
			{
				quickstartForm = new QuickstartForm(true);
				quickstartForm.Show();
			}
			
			startBonjourServiceFinder();
			
			// Files left from the last run are offered before the start-up send saves its own.
			checkResume();
			
			if(initialArgs != null)
			{
				sendFiles(initialArgs);
				initialArgs = null;
			}
			
			// Any value except 2 hides the form after loading, leaving only the tray icon.
			if(openOnStartup != 2)
			{
				this.Hide();
			}
			
			if(workerObject == null)
				startWorker();
		}
		
		/// <summary>
		/// Each ReceiveFolder is copied into a new list, so grid edits change copies only; they
		/// reach settings when saveSettings assigns the grid's list back. Because VisibleChanged
		/// calls this on both show and hide, unsaved grid edits are dropped. fileSort 1 to 6
		/// selects index 0 to 5.
		/// </summary>
		public void loadFormValuesFromDefaults()
		{
			loadOnStartup.Checked = Properties.Settings.Default.loadOnStartup;
			searchForUpdates.Checked = Properties.Settings.Default.searchForUpdates;
			checkForFirewall.Checked = Properties.Settings.Default.dontCheckForFirewall;
			showQuickStartOnStartup.Checked = Properties.Settings.Default.showQuickstart;
			transferPreview.Checked = Properties.Settings.Default.transferPreview;
			shellExtension.Checked = Properties.Settings.Default.shellExtension;
			
			openAfterTransfer.Checked = Properties.Settings.Default.openAfterTransfer;
			ignorePermissionSettings.Checked = Properties.Settings.Default.ignorePermissionSettings;
			restartAfterHibernation.Checked = Properties.Settings.Default.restartAfterHibernation;
			chbCheckResume.Checked = Properties.Settings.Default.checkResume;
			showTransferWindow.Checked = Properties.Settings.Default.showTransferWindow;
			showDragAndDrop.Checked = Properties.Settings.Default.showDragAndDrop;
			chbShowBalloonTips.Checked = Properties.Settings.Default.showBalloonTips;
			chbUseRecordingDate.Checked = Properties.Settings.Default.useRecordingDate;
			
			comboSortOrder.SelectedIndex = Properties.Settings.Default.fileSort - 1;
			comboResize.SelectedIndex = Properties.Settings.Default.resizeImages;
			
			textMachineName.Text = Properties.Settings.Default.machineName;
			textBoxServerPort.Text = Convert.ToString(Properties.Settings.Default.port);

			// there should be a savepath on first run if not we have to use the default path
			if (Properties.Settings.Default.receiveDirectories == null)
			{
				Properties.Settings.Default.receiveDirectories = new ReceiveFoldersDataSource();
				
				if (Properties.Settings.Default.savePath.Length > 0)
				{
					ReceiveFolder defaultReceiveFolder = new ReceiveFolder();
					defaultReceiveFolder.path = Properties.Settings.Default.savePath;
					defaultReceiveFolder.title = Path.GetFileName(Properties.Settings.Default.savePath); // default
					defaultReceiveFolder.active = true;
					Properties.Settings.Default.receiveDirectories.Add(defaultReceiveFolder);
					
					Properties.Settings.Default.Save();
				}
			}
			
			ReceiveFoldersDataSource folders = new ReceiveFoldersDataSource();
			foreach(ReceiveFolder folder in Properties.Settings.Default.receiveDirectories)
			{
				ReceiveFolder copy = new ReceiveFolder();
				copy.path = folder.path;
				copy.title = folder.title;
				copy.active = folder.active;
				copy.uuid = folder.uuid;
				folders.Add(copy);
			}
			
			receiveFoldersGridView.CancelEdit(); // an edit still open, such as a refused empty title, would throw on the new list
			receiveFoldersGridView.CurrentCell = null;
			receiveFoldersDataSourceBindingSource.Position = 0; // Mono throws when it lies past the new list
			receiveFoldersDataSourceBindingSource.DataSource = folders;
			if (((ReceiveFoldersDataSource)this.receiveFoldersDataSourceBindingSource.DataSource).Count < 2) {
				buttonDeleteRow.Enabled = false;
			}
			else {
				buttonDeleteRow.Enabled = true;
			}
			
			updateManualDevicesList();
			
			dataSourceChanged = false;
		}
		
		/// <summary>
		/// Runs BonjourServiceDetector.DoWork on its own thread and spins until that thread is
		/// alive. Any failure here ends the process, with closingAllowed set first.
		/// </summary>
		private void startBonjourServiceFinder()
		{
			stopBonjourServiceFinder();
			
			try
			{
				bonjourDetector = new BonjourServiceDetector();
				bonjourDetectorThread = new Thread(bonjourDetector.DoWork);
				bonjourDetectorThread.Start();

				if(log.IsDebugEnabled)
					log.Debug("main thread: Starting worker thread...");

				while (!bonjourDetectorThread.IsAlive);
			}
			catch(Exception e)
			{
				if(log.IsErrorEnabled)
					log.Error("An exception occured: " + e.Message);
				
				closingAllowed = true;
				Environment.Exit(0);
			}
		}
		
		/// <summary>
		/// When workerObject is set, asks the detector to stop, spins until its thread has ended,
		/// and then drops both references.
		/// </summary>
		private void stopBonjourServiceFinder()
		{
			if(workerObject != null)
			{
				bonjourDetector.RequestStop();
				while(bonjourDetectorThread.IsAlive);
				bonjourDetector = null;
				bonjourDetectorThread = null;
			}
		}

		/// <summary>
		/// True while a service object exists, including the time between Publish and its callback.
		/// </summary>
		public bool isPublished()
		{
			return publishService != null;
		}
		
		/// <summary>
		/// Does nothing while a publish is in progress or nothing is published. Otherwise stops,
		/// unhooks and disposes the service, shows the error icon, and relabels the menu entry from
		/// restart to start.
		/// </summary>
		public void stopPhotoSyncService()
		{
			if (publishService != null && !isPublishingService)
			{
				publishService.Stop();
				
				publishService.DidPublishService -= publishService_DidPublishService;
		    	publishService.DidNotPublishService -= publishService_DidNotPublishService;
				
		    	publishService.Dispose();
				publishService = null;
				
				trayIcon.Icon = Properties.Resources.error;
				photoSyncServiceIsRunning = false;
				
				setPhotoSyncServiceMenuItemText(Strings.ServiceStatus + ": " + Strings.PhotoSyncServiceNotRunning);
				menuItemRestartPhotoSyncService.Text = Strings.StartPhotoSyncService;
			}
		}
		
		public void announcePhotoSyncService(bool withWarning)
		{
			// The two flags make concurrent callers publish only once: isPublishingService stays
			// true until one of the publish callbacks, or the catch below, clears it.
			if (!photoSyncServiceIsRunning && !isPublishingService)
			{
				isPublishingService = true;
				
				restartTimer = null;
				
				try
				{
					if (withWarning) {
						trayIcon.ShowBalloonTip(3000, Strings.Info, Strings.msgBonjourServiceFound, ToolTipIcon.Info);
					}
					
					stopPhotoSyncService();
					
					// Publishes under the stored machine name and port, so a changed name or port
					// only reaches the network after the service is stopped and announced again.
					publishService = new NetService(null, "_photosync._tcp", Properties.Settings.Default.machineName, (ushort) Properties.Settings.Default.port);
			        publishService.DidPublishService += publishService_DidPublishService;
			        publishService.DidNotPublishService += publishService_DidNotPublishService;
			        publishService.Publish();
				}
				catch (Exception e)
				{
					// A synchronous failure leaves the status as not running and clears
					// isPublishingService, so a later call can try again.
					setPhotoSyncServiceMenuItemText(Strings.ServiceStatus + ": " + Strings.PhotoSyncServiceNotRunning);
					menuItemRestartPhotoSyncService.Text = Strings.StartPhotoSyncService;
					
					trayIcon.ShowBalloonTip(0, Strings.errorPhotoSync, Strings.msgBonjourServiceNotAvailable + ", " + e.Message, ToolTipIcon.Error);
					stopPhotoSyncService();
					
					isPublishingService = false;
				}
			}
		}
		public void AddressChangedCallback(object sender, EventArgs e)
		{
		}
		
		
		/// <summary>
		/// Set by Savepath_Click; getLastDataPath prefers it over the active receive folder.
		/// </summary>
		public void setLastDataPath(string path)
		{
			this.lastDataPath = path;	
		}
		
		public string getLastDataPath()
		{
			if (this.lastDataPath != null) {
				return this.lastDataPath;
			}
			return getSavePath();
		}
		
		
		/// <summary>
		/// The worker receives the save path and openAfterTransfer at creation; buttonOK_Click
		/// restarts it when the port changes. On failure the quickstart is hidden and ListenerError
		/// is shown modally.
		/// </summary>
		private void startWorker()
		{
			stopWorker();
			
			try
			{
				workerObject = new Worker(this, getSavePath(), trayIcon, Properties.Settings.Default.openAfterTransfer);
				workerThread = new Thread(workerObject.DoWork);
				workerThread.Start();

				if(log.IsDebugEnabled)
					log.Debug("main thread: Starting worker thread...");
				
				while (!workerThread.IsAlive);
			}
			catch(Exception e)
			{
				if (quickstartForm != null && quickstartForm.Visible)
					quickstartForm.Hide();
				
				quickstartForm = null;
				
				if(log.IsErrorEnabled)
					log.Error("Cannot start listener: " + e.Message);
				ListenerError le = new ListenerError();
				le.ShowDialog();
			}
		}
		
		/// <summary>
		/// Requests a stop and spins until the worker thread ends; an error is logged, and both
		/// references are cleared in either case.
		/// </summary>
		private void stopWorker()
		{
			if(workerObject != null)
			{
				try
				{
					workerObject.RequestStop();
					while(workerThread.IsAlive);
				}
				catch(Exception e)
				{
					if(log.IsErrorEnabled)
						log.Error("Error stopping worker thread: " + e.Message);
				}
				workerThread = null;
				workerObject = null;
			}
		}

		private void PhotoSync_Resize(object sender, EventArgs e)
		{
			// Minimizing hides the window instead of leaving a minimized form, since it has no
			// taskbar button.
			if(FormWindowState.Minimized == this.WindowState)
			{
				this.Hide();
			}
		}
		
		/// <summary>
		/// The first double-click opens the drag-and-drop area; once it is open, a double-click
		/// reloads and shows the settings form.
		/// </summary>
		private void trayIcon_DoubleClick(object sender, EventArgs e)
		{
			if(!showDragDrop)
			{
				showDragDropForm();
			}
			else
			{
				this.loadFormValuesFromDefaults(); // as in menuItemSettings_Click
				this.Show();
				this.WindowState = FormWindowState.Normal;
			}
		}

		private void PhotoSync_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Without closingAllowed, the close is cancelled and the form only hides, so the tray
			// application keeps running.
			if(!closingAllowed)
			{
				e.Cancel = true;
				this.Hide();
			}
		}

		public void menuItemQuit_Click(Object sender, EventArgs e)
		{
			// Set before Exit so no FormClosing handler cancels the shutdown.
			this.closingAllowed = true;
			Environment.Exit(0);
		}

		public void menuItemSettings_Click(Object sender, EventArgs e)
		{
			this.loadFormValuesFromDefaults(); // Mono raises no VisibleChanged on the first Show after Load
			this.Show();
			this.WindowState = FormWindowState.Normal;
		}

		/// <summary>
		/// Called only from buttonOK_Click after the port text has been checked. A changed
		/// shell-extension box adds or removes the context menu, possibly through an elevated copy,
		/// before the new value is stored.
		/// </summary>
		private void saveSettings()
		{
			// change worker thread details
			if(workerObject != null)
			{
				// if openAfterTransfer has changed update listeners
				workerObject.setOpenAfterTransfer(openAfterTransfer.Checked);
			}
			
			// general settings
			Properties.Settings.Default.checkResume = this.chbCheckResume.Checked;
			Properties.Settings.Default.restartAfterHibernation = this.restartAfterHibernation.Checked;
			Properties.Settings.Default.loadOnStartup = loadOnStartup.Checked;
			Properties.Settings.Default.openAfterTransfer = openAfterTransfer.Checked;
			Properties.Settings.Default.ignorePermissionSettings = ignorePermissionSettings.Checked;
			Properties.Settings.Default.searchForUpdates = searchForUpdates.Checked;
			Properties.Settings.Default.dontCheckForFirewall = checkForFirewall.Checked;
			Properties.Settings.Default.showQuickstart = showQuickStartOnStartup.Checked;
			Properties.Settings.Default.transferPreview = transferPreview.Checked;
			
			if (Properties.Settings.Default.shellExtension != shellExtension.Checked)
			{
				if (!shellExtension.Checked)
				{
					this.RemoveContextMenu();
				}
				else 
				{
					AddContextMenu();
				}
			}
			
			Properties.Settings.Default.shellExtension = shellExtension.Checked;
			
			Properties.Settings.Default.showDragAndDrop = showDragAndDrop.Checked;
			Properties.Settings.Default.showTransferWindow = showTransferWindow.Checked;
			
			Properties.Settings.Default.fileSort = comboSortOrder.SelectedIndex + 1;
			Properties.Settings.Default.showBalloonTips = chbShowBalloonTips.Checked;
			Properties.Settings.Default.useRecordingDate = chbUseRecordingDate.Checked;
			Properties.Settings.Default.resizeImages = comboResize.SelectedIndex;
			
			// The grid's list of copied folders becomes the stored list, so grid edits are kept
			// only from here on.
			Properties.Settings.Default.receiveDirectories = (ReceiveFoldersDataSource)receiveFoldersDataSourceBindingSource.DataSource;
			
			// bonjour service settings
			bool restartBonjourSignal = false;
			
			// Compares against the raw text, so clearing the box counts as a change even when the
			// fallback equals the old name: an old name equal to Environment.MachineName with an
			// empty box still stops the service.
			if (!Properties.Settings.Default.machineName.Equals(textMachineName.Text))
			{
				restartBonjourSignal = true;
			}
			
			if (textMachineName.Text.Length == 0) {
				Properties.Settings.Default.machineName = Environment.MachineName;
			}
			else {
				Properties.Settings.Default.machineName = textMachineName.Text;
			}
			
			// server port settings are applied immediately because they are somewhat delicated
			int newPort = Convert.ToInt32(textBoxServerPort.Text);
			// BUFFER_SIZE (1024) also serves as the lowest accepted port, so 1024 to 65535 is
			// stored. 80 or 70000 would keep the old port.
			if(newPort >= BUFFER_SIZE && newPort <= 65535) {
				Properties.Settings.Default.port = newPort;
			}
			
			// save
			saveAutotransferSettings();
			Properties.Settings.Default.Save();
			
			if(loadOnStartup.Checked)
			{
				AutostartHelper.SetAutoStart("melnobex", Application.ExecutablePath, false);
			}
			else
			{
				AutostartHelper.UnSetAutoStart("melnobex", false);
			}
			
			dataSourceChanged = false;
			
			// restart bonjour to resubmit device name
			if (restartBonjourSignal)
			{
				// Stopping drops the published name; the service is published again under the new
				// machine name through announcePhotoSyncService.
				stopPhotoSyncService();
			}
		}

		/// <summary>
		/// Convert.ToInt32 throws on text such as "abc", and the catch shows the message and
		/// reselects the port text. currentPort is read before saving so a changed port restarts
		/// the worker and stops the published service.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				int newPort = Convert.ToInt32(textBoxServerPort.Text);
				int currentPort = Properties.Settings.Default.port;
				
				// catch invalid port input
				if(newPort < BUFFER_SIZE || newPort > 65535)
				{
					MessageBox.Show(Strings.serverPortMessage, Strings.Error,
					                MessageBoxButtons.OK, MessageBoxIcon.Error);
					textBoxServerPort.SelectAll();
					
					return;
				}
				
				saveSettings();
				
				stopWatchFolder();
				// Restarting the poll makes a changed path or filename, or a disabled
				// autotransfer, take effect right away.
				startWatchFolder();
				
				if (currentPort != newPort) // restart services because they must use a new port
				{
					stopWorker();
					startWorker();
					
					stopPhotoSyncService();
					
					this.Hide();
				}
				else 
				{
					this.Hide();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, Strings.Error,
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
				textBoxServerPort.SelectAll();
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Only hides; the VisibleChanged reload then drops every unsaved edit.
			this.Hide();
		}
		/// <summary>
		/// From a non-UI thread, Invoke calls this method again on the UI thread and waits for it;
		/// the return stops the off-thread call from touching the menu.
		/// </summary>
		public void setSyncMenuItemText(String message)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SyncMenuItemTextDelegate(setSyncMenuItemText), new object[] { message });
				return;
			}
			menuItemSyncing.Text = message;
		}
		
		private delegate void SyncMenuItemTextDelegate(String message);
		
		/// <summary>
		/// Checks the control's own thread but invokes through the form; both belong to the UI
		/// thread, so the call runs synchronously there.
		/// </summary>
		private void setTextBoxText(TextBox ctrl, string text ) {
			if (ctrl.InvokeRequired) {
				TextBoxStringArgReturningVoidDelegate d = new TextBoxStringArgReturningVoidDelegate(setTextBoxText);
				this.Invoke(d, new object[] {ctrl, text});
			}
			else {
				ctrl.Text = text;
			}
		}
		
		private delegate void TextBoxStringArgReturningVoidDelegate(TextBox ctrl, string text);
		
		public void setPhotoSyncServiceMenuItemText(String message)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SyncMenuItemTextDelegate(setPhotoSyncServiceMenuItemText), new object[] { message });
				return;
			}
			
			menuItemServiceStatus.Text = message;
		}
		
		public void setBonjourServiceMenuItemText(String message)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SyncMenuItemTextDelegate(setBonjourServiceMenuItemText), new object[] { message });
				return;
			}
			
			menuItemBonjourStatus.Text = message;
		}
		
		private void menuItemCancelTransfer_Click(object sender, EventArgs e)
		{
			
		}
		
		/// <summary>
		/// Shows only the last segment of the path, for example D:\Photos\Inbox gives the folder
		/// label followed by ": ...\Inbox".
		/// </summary>
		public string getSyncFolderMenuText()
		{
			return Strings.syncFolder + ": ...\\" + Path.GetFileName(getLastDataPath());
		}
		
		private void photoSyncMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			menuItemSyncFolder.Text = getSyncFolderMenuText();
			
			// The menu switches to a disabled "not transferring" entry only when the worker
			// reports a transfer state other than 1 and isTransferring is false.
			if(workerObject == null || workerObject.getTransferState() != 1)
			{
				if(!isTransferring)
				{
					menuItemSyncing.Text = Strings.notTransferring;
					menuItemSyncing.Enabled = false;
				}
			}
			
			// With more than one folder the submenu is rebuilt on every opening; each item's Name
			// carries the folder path for Savepath_Click. With one folder the submenu is left
			// unchanged.
			if (Properties.Settings.Default.receiveDirectories.Count > 1)
			{
				menuItemSyncFolder.DropDownItems.Clear();
				
				foreach (ReceiveFolder folder in Properties.Settings.Default.receiveDirectories)
				{
					ToolStripMenuItem menu = new ToolStripMenuItem();
					menu.Text = folder.title + " (" + folder.path + ")";
					menu.Checked = folder.active;
					menu.Name = folder.path;
					menu.Click += Savepath_Click;
					
					menuItemSyncFolder.DropDownItems.Add(menu);
				}
			}
		}

		
		/// <summary>
		/// Matches by path, so two folders with the same path would both become active. Edits the
		/// stored folders directly and saves at once, without going through OK.
		/// </summary>
		void Savepath_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item = (ToolStripMenuItem)sender;
			
			foreach (ReceiveFolder folder in Properties.Settings.Default.receiveDirectories)
			{
				if (item.Name.Equals(folder.path)) {
					folder.active = true;
					setLastDataPath(folder.path);
					
					menuItemSyncFolder.Text = Strings.syncFolder + ": ...\\" + Path.GetFileName(getLastDataPath());
					
					foreach(var di in menuItemSyncFolder.DropDownItems)
					{
						((ToolStripMenuItem)di).Checked = false;
					}
					
					item.Checked = true;
				}
				else {
					folder.active = false;
				}
			}
			
			Properties.Settings.Default.Save();
		}
		
		public void menuItemSyncFolder_Click(object sender, EventArgs e)
		{
			// Opens the folder in the Windows shell only if it exists; a missing folder does
			// nothing.
			if(Directory.Exists(getLastDataPath()))
				Process.Start(getLastDataPath());
		}
		
		public void menuItemQuickstart_Click(object sender, EventArgs e)
		{
			QuickstartForm f = new QuickstartForm();
			f.Show();
		}
		
		private void menuItemAbout_Click(object sender, EventArgs e)
		{
			AboutForm f = new AboutForm();
			f.ShowDialog();
		}
		
		public void menuItemCheckForUpdates_Click(object sender, EventArgs e)
		{
			checkForUpdates(false);
		}
		
		/// <summary>
		/// isStartup suppresses the up-to-date message, so only a manual check reports it. Any
		/// failure, including one while fetching the appcast, is logged and nothing is shown.
		/// </summary>
		private void checkForUpdates(bool isStartup)
		{
			try
			{
				if (this.sparkle == null) {
					return;
				}
				
				NetSparkleConfiguration config = this.sparkle.GetApplicationConfig();
				NetSparkleAppCastItem latestVersion = null;
				
				if (this.sparkle.IsUpdateRequired(config, out latestVersion))
				{
					this.sparkle.ShowUpdateNeededUI(latestVersion);
				}
				else
				{
					if (!isStartup) {
					
						Assembly a = Assembly.GetExecutingAssembly();
						string v = "v" + a.GetName().Version.ToString();
					
						MessageBox.Show(String.Format(Strings.isActualVersion, v), Strings.Info);
					}
				}
			}
			catch (Exception e)
			{
				if(log.IsErrorEnabled)
					log.Error(e.Message);
			}
		}

		public void menuItemSend_Click(object sender, EventArgs e)
		{
			String lastDirectory = Properties.Settings.Default.InitialDirectory;
			
			if(lastDirectory == null || lastDirectory.Length == 0)
				lastDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			
			// The eight strings are joined as label, pattern, label, pattern; {n:#} has no effect
			// on strings, so each part is inserted as is. FilterIndex is 1-based, so 1 selects all
			// photos and videos and 4 selects RAW.
			sendToDialog.Filter = String.Format("{0:#}{1:#}{2:#}{3:#}{4:#}{5:#}{6:#}{7:#}",
			                                    Strings.FilterAllPhotosAndVideos,
			                                    "|*.jpg;*.jpeg;*.png;*.gif;*.tiff;*.tif;*.heic;*.mov;*.mp4;*.m4v;*.avi;*.mpg;*.mts;*.asf;*.wma;*.wmv;*.wm;*.crw;*.cr2;*.raw;*.rw2;*.nef;*.srf;*.sr2;*.arw;*.pef;*.orf;*.raf;*.dng;*.mrw|",
			                                    Strings.FilterPhotos,
			                                    " (*.jpg;*.jpeg;*.png;*.gif;*.tiff;*.tif;*.heic)|*.jpg;*.jpeg;*.png;*.gif;*.tiff;*.tif;*.heic|",
			                                    Strings.FilterVideos,
			                                    " (*.mov;*.mp4;*.m4v;*.avi;*.mpg;*.mts;*.asf;*.wma;*.wmv;*.wm)|*.mov;*.mp4;*.m4v;*.avi;*.mpg;*.mts;*.asf;*.wma;*.wmv;*.wm|",
			                                    Strings.FilterRAW,
			                                    " (*.crw;*.cr2;*.raw;*.rw2;*.nef;*.srf;*.sr2;*.arw;*.pef;*.orf;*.raf;*.dng;*.mrw)|*.crw;*.cr2;*.raw;*.rw2;*.nef;*.srf;*.sr2;*.arw;*.pef;*.orf;*.raf;*.dng;*.mrw"
			                                   );
			
			sendToDialog.FilterIndex = Properties.Settings.Default.FilterIndex;
			sendToDialog.InitialDirectory = lastDirectory;
			
			if (sendToDialog.ShowDialog() == DialogResult.OK)
			{
				// The chosen files' folder and the chosen filter are remembered for the next send.
				Properties.Settings.Default.InitialDirectory = Path.GetDirectoryName(sendToDialog.FileName);
				Properties.Settings.Default.FilterIndex = sendToDialog.FilterIndex;
				Properties.Settings.Default.Save();
				
				if(sendToDialog.FileNames.Length > 0)
					sendFiles(sendToDialog.FileNames);
			}
		}

		public void menuItemHelpCenter_Click(object sender, EventArgs e)
		{
			// Opens the help page in the default browser; a failure is only logged.
			try
			{
				System.Diagnostics.Process.Start(@"https://help.example/help/");
			}
			catch(Exception ex)
			{
				if(log.IsErrorEnabled)
					log.Error("Cannot open help center: " + ex.Message);
			}
		}
		
		public void menuItemSupport_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(@"https://help.example/tutorials");
			}
			catch(Exception ex)
			{
				if(log.IsErrorEnabled)
					log.Error("Cannot open support: " + ex.Message);
			}
		}
		
		/// <summary>
		/// Resets the flag and the menu text; hideDragDropForm and a failed showDragDropForm both
		/// rely on it.
		/// </summary>
		public void dragDropFormClosed()
		{
			showDragDrop = false;
			menuItemDragDrop.Text = Strings.ShowDragDrop;
		}
		
		public void enableDragDrop()
		{
			try
			{
				if(ddform != null)
				{
					ddform.AllowDrop = true;
				}
			}
			catch(Exception ex)
			{
				if(log.IsErrorEnabled)
					log.Error(ex.Message);
			}
		}
		
		/// <summary>
		/// The flag and menu text are reset first, so they change even if closing fails and the
		/// error is only logged.
		/// </summary>
		public void hideDragDropForm()
		{
			dragDropFormClosed();
			try
			{
				ddform.Close();
				ddform.Dispose();
				ddform = null;
			}
			catch(Exception ex)
			{
				if(log.IsErrorEnabled)
					log.Error("Error closing drag & drop area: " + ex.Message);
			}
		}
		
		public void showDragDropForm()
		{
			// One area at a time: an open one is brought to the front.
			if (ddform != null && !ddform.IsDisposed)
			{
				ddform.Activate();
				return;
			}
			ddform = new DragDropForm(this);
			
			try
			{
				showDragDrop = true;
				menuItemDragDrop.Text = Strings.HideDragDrop;
				
				ddform.Show();
				// Places the area 40 px from the right and bottom edges of the primary screen: a
				// 1920x1080 screen and a 200x150 form give (1680, 890). Bounds includes the
				// taskbar area.
				ddform.SetDesktopLocation(Screen.PrimaryScreen.Bounds.Width - ddform.Width - 40, Screen.PrimaryScreen.Bounds.Height - ddform.Height - 40);
			}
			catch(Exception ex)
			{
				if(log.IsErrorEnabled)
					log.Error("Error: Cannot open drag & drop area: " + ex.Message);
				dragDropFormClosed();
			}
		}
		
		private void menuItemDragDrop_Click(object sender, EventArgs e)
		{
			// The flag is flipped first; showDragDropForm sets it true again and hideDragDropForm
			// clears it through dragDropFormClosed.
			showDragDrop = !showDragDrop;
			
			if(showDragDrop)
			{
				showDragDropForm();
			}
			else
			{
				hideDragDropForm();
			}
		}
		
		public void menuItemAppLog_Click(object sender, EventArgs e)
		{
			AppLogForm appLogForm = new AppLogForm();
			appLogForm.Show();
		}
		
		private void PhotoSync_VisibleChanged(object sender, EventArgs e)
		{
			// Runs on both show and hide, so every opening starts from the stored settings.
			this.loadFormValuesFromDefaults();
		}
		
		public void menuItemRestartPhotoSyncService_Click(object sender, EventArgs e)
		{
			// Only stops the service; the menu text then offers to start it.
			stopPhotoSyncService();
		}

		public bool photoSyncServiceIsRunning = false;
		
		/// <summary>
		/// True between Publish and its success or failure callback; blocks stopPhotoSyncService
		/// and further announce calls in that window.
		/// </summary>
		bool isPublishingService = false;
		bool showDragDrop = false;
		
		DragDropForm ddform;
		/// <summary>
		/// Volatile because transfers run on other threads; while true, sendFiles refuses new
		/// files.
		/// </summary>
		public volatile bool isTransferring = false;
		
		public bool m_complete = false;
		
		private static volatile PhotoSync instance;
		private static object syncRoot = new Object();
		
		private NetService publishService;
		/// <summary>
		/// Besides sizing m_buffer, it is the lower bound of the accepted server port range.
		/// </summary>
		private const int BUFFER_SIZE = 1024;

		private QuickstartForm quickstartForm;
		
		private Worker workerObject;
		private BonjourServiceDetector bonjourDetector;
		
		/// <summary>
		/// The only way past PhotoSync_FormClosing; every real exit path sets it first.
		/// </summary>
		bool closingAllowed = false;
		Thread workerThread;
		Thread bonjourDetectorThread;
		
		private string lastDataPath;
		
		private void tabControl_Selected(object sender, TabControlEventArgs e)
		{
			
		}
		
		private void button1_Click(object sender, EventArgs e)
		{
			AddressChangedCallback(null, null);
		}

		/// <summary>
		/// Each removal reloads, edits and saves the JSON setting, while the grid is refreshed only
		/// once at the end, so the bound items stay valid throughout the loop.
		/// </summary>
		private void buttonRemoveManualDevice_Click(object sender, EventArgs e)
		{
			if (dataGridManualDevices.SelectedRows.Count >= 1)
			{
				for(int i = 0; i < dataGridManualDevices.SelectedRows.Count; i++)
				{
					ManualDevice device = (ManualDevice) dataGridManualDevices.SelectedRows[i].DataBoundItem;
					removeManualDevice(device);
				}
				
				updateManualDevicesList();
			}
			
		}
		
		private void dataGridManualDevices_DataSourceChanged(object sender, EventArgs e)
		{
			// An empty grid disables removal, so the handler above never runs without rows.
			if (dataGridManualDevices.RowCount == 0)
			{
				buttonRemoveManualDevice.Enabled = false;
			}
			else
			{
				buttonRemoveManualDevice.Enabled = true;
			}
		}
		
		/// <summary>
		/// A single left click opens the tray menu by calling NotifyIcon's non-public
		/// ShowContextMenu through reflection; a double-click goes to trayIcon_DoubleClick instead.
		/// </summary>
		private void trayIcon_MouseUp(object sender, MouseEventArgs e)
		{
			// fix: show context menu with left click
			if (e.Button == MouseButtons.Left)
			{
				if (e.Clicks < 2) // single click
				{
					MethodInfo mi = typeof(NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.Instance | BindingFlags.NonPublic);
					if (mi != null) mi.Invoke(this.trayIcon, null); // Mono's NotifyIcon has no ShowContextMenu
				}
			}
		}
		
		private void buttonResetSettings_Click(object sender, EventArgs e)
		{
			
			// Yes resets stored settings to their defaults, rereads them, recreates the default
			// receive folder with a save, and then restarts the program with closingAllowed
			// already set.
			DialogResult aResult = MessageBox.Show(Strings.resetToDefaultsQuestion, Strings.Application, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			
			if (DialogResult.Yes == aResult) {
				
				Properties.Settings.Default.Reset();
				Properties.Settings.Default.Reload();
				
				this.initDefaultValues();
				
				this.closingAllowed = true;
				Application.Restart();
			}
		}
		
		/// <summary>
		/// Layout and default texts come from the form's resources; the constructor overwrites most
		/// texts with Strings afterwards. The form starts minimized, as a fixed dialog without a
		/// taskbar button.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhotoSync));
			this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.photoSyncMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemSyncFolder = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSyncing = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemCancelTransfer = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSend = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemDragDrop = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemBonjourStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemServiceStatus = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemRestartPhotoSyncService = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemHelpCenter = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSupport = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemAppLog = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemSep = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemQuickstart = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemCheckForUpdates = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemQuit = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.serviceController = new System.ServiceProcess.ServiceController();
			this.sendToDialog = new System.Windows.Forms.OpenFileDialog();
			this.send = new System.Windows.Forms.TabPage();
			this.chbCheckResume = new System.Windows.Forms.CheckBox();
			this.buttonRemoveManualDevice = new System.Windows.Forms.Button();
			this.labelManualDevices = new System.Windows.Forms.Label();
			this.dataGridManualDevices = new System.Windows.Forms.DataGridView();
			this.label4 = new System.Windows.Forms.Label();
			this.comboResize = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboSortOrder = new System.Windows.Forms.ComboBox();
			this.startupOptions = new System.Windows.Forms.TabPage();
			this.loadOnStartup = new System.Windows.Forms.CheckBox();
			this.showQuickStartOnStartup = new System.Windows.Forms.CheckBox();
			this.searchForUpdates = new System.Windows.Forms.CheckBox();
			this.showDragAndDrop = new System.Windows.Forms.CheckBox();
			this.receive = new System.Windows.Forms.TabPage();
			this.chbUseRecordingDate = new System.Windows.Forms.CheckBox();
			this.chbShowBalloonTips = new System.Windows.Forms.CheckBox();
			this.ignorePermissionSettings = new System.Windows.Forms.CheckBox();
			this.buttonSelectFolder = new System.Windows.Forms.Button();
			this.buttonChangeFolder = new System.Windows.Forms.Button();
			this.buttonEditTitle = new System.Windows.Forms.Button();
			this.buttonDeleteRow = new System.Windows.Forms.Button();
			this.buttonAddRow = new System.Windows.Forms.Button();
			this.receiveFoldersGridView = new System.Windows.Forms.DataGridView();
			this.openAfterTransfer = new System.Windows.Forms.CheckBox();
			this.pathLabel = new System.Windows.Forms.Label();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.visualAppearance = new System.Windows.Forms.TabPage();
			this.shellExtension = new System.Windows.Forms.CheckBox();
			this.showTransferWindow = new System.Windows.Forms.CheckBox();
			this.transferPreview = new System.Windows.Forms.CheckBox();
			this.deviceAutoDetection = new System.Windows.Forms.TabPage();
			this.textBoxServerPort = new System.Windows.Forms.TextBox();
			this.labelServerPort = new System.Windows.Forms.Label();
			this.restartAfterHibernation = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textMachineName = new System.Windows.Forms.TextBox();
			this.serviceSupport = new System.Windows.Forms.TabPage();
			this.buttonResetSettings = new System.Windows.Forms.Button();
			this.autotransfer = new System.Windows.Forms.TabPage();
			this.labelAutotransferFilename = new System.Windows.Forms.Label();
			this.labelAutotransferPath = new System.Windows.Forms.Label();
			this.labelTargetAlbum = new System.Windows.Forms.Label();
			this.labelAutotransferDevice = new System.Windows.Forms.Label();
			this.textBoxAutotransferFilename = new System.Windows.Forms.TextBox();
			this.textBoxAutotransferPath = new System.Windows.Forms.TextBox();
			this.textBoxAutotransferTargetAlbum = new System.Windows.Forms.TextBox();
			this.buttonRemoveDevice = new System.Windows.Forms.Button();
			this.textBoxAutotransferDevice = new System.Windows.Forms.TextBox();
			this.checkBoxAutotransferDeleteAfterTransfer = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableAutotransfer = new System.Windows.Forms.CheckBox();
			this.buttonSelectAutotransferPath = new System.Windows.Forms.Button();
			this.buttonSetDevice = new System.Windows.Forms.Button();
			this.settingsSections = new System.Windows.Forms.TreeView();
			this.checkForFirewall = new System.Windows.Forms.CheckBox();
			this.photoSyncMenu.SuspendLayout();
			this.send.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridManualDevices)).BeginInit();
			this.startupOptions.SuspendLayout();
			this.receive.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.receiveFoldersGridView)).BeginInit();
			this.tabControl.SuspendLayout();
			this.visualAppearance.SuspendLayout();
			this.deviceAutoDetection.SuspendLayout();
			this.serviceSupport.SuspendLayout();
			this.autotransfer.SuspendLayout();
			this.SuspendLayout();
			// 
			// trayIcon
			// 
			this.trayIcon.ContextMenuStrip = this.photoSyncMenu;
			resources.ApplyResources(this.trayIcon, "trayIcon");
			this.trayIcon.DoubleClick += new System.EventHandler(this.trayIcon_DoubleClick);
			this.trayIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trayIcon_MouseUp);
			// 
			// photoSyncMenu
			// 
			this.photoSyncMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menuItemSyncFolder,
				this.menuItemSyncing,
				this.menuItemCancelTransfer,
				this.menuItemSend,
				this.menuItemDragDrop,
				this.toolStripMenuItem1,
				this.menuItemBonjourStatus,
				this.menuItemServiceStatus,
				this.menuItemRestartPhotoSyncService,
				this.toolStripSeparator1,
				this.menuItemSettings,
				this.menuItemHelp,
				this.menuItemSep,
				this.menuItemQuickstart,
				this.menuItemCheckForUpdates,
				this.menuItemAbout,
				this.toolStripMenuItem2,
				this.menuItemQuit});
			this.photoSyncMenu.Name = "photoSyncMenu";
			resources.ApplyResources(this.photoSyncMenu, "photoSyncMenu");
			this.photoSyncMenu.Opening += new System.ComponentModel.CancelEventHandler(this.photoSyncMenu_Opening);
			// 
			// menuItemSyncFolder
			// 
			this.menuItemSyncFolder.Name = "menuItemSyncFolder";
			resources.ApplyResources(this.menuItemSyncFolder, "menuItemSyncFolder");
			this.menuItemSyncFolder.Click += new System.EventHandler(this.menuItemSyncFolder_Click);
			// 
			// menuItemSyncing
			// 
			this.menuItemSyncing.Name = "menuItemSyncing";
			resources.ApplyResources(this.menuItemSyncing, "menuItemSyncing");
			// 
			// menuItemCancelTransfer
			// 
			this.menuItemCancelTransfer.Name = "menuItemCancelTransfer";
			resources.ApplyResources(this.menuItemCancelTransfer, "menuItemCancelTransfer");
			this.menuItemCancelTransfer.Click += new System.EventHandler(this.menuItemCancelTransfer_Click);
			// 
			// menuItemSend
			// 
			this.menuItemSend.Name = "menuItemSend";
			resources.ApplyResources(this.menuItemSend, "menuItemSend");
			this.menuItemSend.Click += new System.EventHandler(this.menuItemSend_Click);
			// 
			// menuItemDragDrop
			// 
			this.menuItemDragDrop.Name = "menuItemDragDrop";
			resources.ApplyResources(this.menuItemDragDrop, "menuItemDragDrop");
			this.menuItemDragDrop.Click += new System.EventHandler(this.menuItemDragDrop_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// menuItemBonjourStatus
			// 
			this.menuItemBonjourStatus.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.menuItemBonjourStatus.Name = "menuItemBonjourStatus";
			resources.ApplyResources(this.menuItemBonjourStatus, "menuItemBonjourStatus");
			// 
			// menuItemServiceStatus
			// 
			this.menuItemServiceStatus.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.menuItemServiceStatus.Name = "menuItemServiceStatus";
			resources.ApplyResources(this.menuItemServiceStatus, "menuItemServiceStatus");
			// 
			// menuItemRestartPhotoSyncService
			// 
			this.menuItemRestartPhotoSyncService.Name = "menuItemRestartPhotoSyncService";
			resources.ApplyResources(this.menuItemRestartPhotoSyncService, "menuItemRestartPhotoSyncService");
			this.menuItemRestartPhotoSyncService.Click += new System.EventHandler(this.menuItemRestartPhotoSyncService_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// menuItemSettings
			// 
			this.menuItemSettings.Name = "menuItemSettings";
			resources.ApplyResources(this.menuItemSettings, "menuItemSettings");
			this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menuItemHelpCenter,
				this.menuItemSupport,
				this.menuItemAppLog});
			this.menuItemHelp.Name = "menuItemHelp";
			resources.ApplyResources(this.menuItemHelp, "menuItemHelp");
			// 
			// menuItemHelpCenter
			// 
			this.menuItemHelpCenter.Name = "menuItemHelpCenter";
			resources.ApplyResources(this.menuItemHelpCenter, "menuItemHelpCenter");
			this.menuItemHelpCenter.Click += new System.EventHandler(this.menuItemHelpCenter_Click);
			// 
			// menuItemSupport
			// 
			this.menuItemSupport.Name = "menuItemSupport";
			resources.ApplyResources(this.menuItemSupport, "menuItemSupport");
			this.menuItemSupport.Click += new System.EventHandler(this.menuItemSupport_Click);
			// 
			// menuItemAppLog
			// 
			this.menuItemAppLog.Name = "menuItemAppLog";
			resources.ApplyResources(this.menuItemAppLog, "menuItemAppLog");
			this.menuItemAppLog.Click += new System.EventHandler(this.menuItemAppLog_Click);
			// 
			// menuItemSep
			// 
			this.menuItemSep.Name = "menuItemSep";
			resources.ApplyResources(this.menuItemSep, "menuItemSep");
			// 
			// menuItemQuickstart
			// 
			this.menuItemQuickstart.Name = "menuItemQuickstart";
			resources.ApplyResources(this.menuItemQuickstart, "menuItemQuickstart");
			this.menuItemQuickstart.Click += new System.EventHandler(this.menuItemQuickstart_Click);
			// 
			// menuItemCheckForUpdates
			// 
			this.menuItemCheckForUpdates.Name = "menuItemCheckForUpdates";
			resources.ApplyResources(this.menuItemCheckForUpdates, "menuItemCheckForUpdates");
			this.menuItemCheckForUpdates.Click += new System.EventHandler(this.menuItemCheckForUpdates_Click);
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Name = "menuItemAbout";
			resources.ApplyResources(this.menuItemAbout, "menuItemAbout");
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// menuItemQuit
			// 
			this.menuItemQuit.Name = "menuItemQuit";
			resources.ApplyResources(this.menuItemQuit, "menuItemQuit");
			this.menuItemQuit.Click += new System.EventHandler(this.menuItemQuit_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// serviceController
			// 
			if (Type.GetType("Mono.Runtime") == null) this.serviceController.ServiceName = "Bonjour Service"; // Mono's ServiceController throws here
			// 
			// sendToDialog
			// 
			this.sendToDialog.AddExtension = false;
			resources.ApplyResources(this.sendToDialog, "sendToDialog");
			this.sendToDialog.Multiselect = true;
			this.sendToDialog.ShowReadOnly = true;
			this.sendToDialog.SupportMultiDottedExtensions = true;
			// 
			// send
			// 
			this.send.BackColor = System.Drawing.SystemColors.Control;
			this.send.Controls.Add(this.chbCheckResume);
			this.send.Controls.Add(this.buttonRemoveManualDevice);
			this.send.Controls.Add(this.labelManualDevices);
			this.send.Controls.Add(this.dataGridManualDevices);
			this.send.Controls.Add(this.label4);
			this.send.Controls.Add(this.comboResize);
			this.send.Controls.Add(this.label2);
			this.send.Controls.Add(this.comboSortOrder);
			resources.ApplyResources(this.send, "send");
			this.send.Name = "send";
			// 
			// chbCheckResume
			// 
			resources.ApplyResources(this.chbCheckResume, "chbCheckResume");
			this.chbCheckResume.Name = "chbCheckResume";
			this.chbCheckResume.UseVisualStyleBackColor = true;
			// 
			// buttonRemoveManualDevice
			// 
			resources.ApplyResources(this.buttonRemoveManualDevice, "buttonRemoveManualDevice");
			this.buttonRemoveManualDevice.Name = "buttonRemoveManualDevice";
			this.buttonRemoveManualDevice.UseVisualStyleBackColor = true;
			this.buttonRemoveManualDevice.Click += new System.EventHandler(this.buttonRemoveManualDevice_Click);
			// 
			// labelManualDevices
			// 
			resources.ApplyResources(this.labelManualDevices, "labelManualDevices");
			this.labelManualDevices.Name = "labelManualDevices";
			// 
			// dataGridManualDevices
			// 
			this.dataGridManualDevices.AllowUserToAddRows = false;
			this.dataGridManualDevices.AllowUserToDeleteRows = false;
			this.dataGridManualDevices.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.dataGridManualDevices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this.dataGridManualDevices, "dataGridManualDevices");
			this.dataGridManualDevices.Name = "dataGridManualDevices";
			this.dataGridManualDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridManualDevices.DataSourceChanged += new System.EventHandler(this.dataGridManualDevices_DataSourceChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// comboResize
			// 
			this.comboResize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboResize.FormattingEnabled = true;
			resources.ApplyResources(this.comboResize, "comboResize");
			this.comboResize.Name = "comboResize";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboSortOrder
			// 
			this.comboSortOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboSortOrder.FormattingEnabled = true;
			resources.ApplyResources(this.comboSortOrder, "comboSortOrder");
			this.comboSortOrder.Name = "comboSortOrder";
			// 
			// startupOptions
			// 
			this.startupOptions.BackColor = System.Drawing.SystemColors.Control;
			this.startupOptions.Controls.Add(this.checkForFirewall);
			this.startupOptions.Controls.Add(this.loadOnStartup);
			this.startupOptions.Controls.Add(this.showQuickStartOnStartup);
			this.startupOptions.Controls.Add(this.searchForUpdates);
			this.startupOptions.Controls.Add(this.showDragAndDrop);
			resources.ApplyResources(this.startupOptions, "startupOptions");
			this.startupOptions.Name = "startupOptions";
			// 
			// loadOnStartup
			// 
			resources.ApplyResources(this.loadOnStartup, "loadOnStartup");
			this.loadOnStartup.Name = "loadOnStartup";
			this.loadOnStartup.UseVisualStyleBackColor = true;
			// 
			// showQuickStartOnStartup
			// 
			resources.ApplyResources(this.showQuickStartOnStartup, "showQuickStartOnStartup");
			this.showQuickStartOnStartup.Name = "showQuickStartOnStartup";
			this.showQuickStartOnStartup.UseVisualStyleBackColor = true;
			// 
			// searchForUpdates
			// 
			resources.ApplyResources(this.searchForUpdates, "searchForUpdates");
			this.searchForUpdates.Name = "searchForUpdates";
			this.searchForUpdates.UseVisualStyleBackColor = true;
			// 
			// showDragAndDrop
			// 
			resources.ApplyResources(this.showDragAndDrop, "showDragAndDrop");
			this.showDragAndDrop.Name = "showDragAndDrop";
			this.showDragAndDrop.UseVisualStyleBackColor = true;
			// 
			// receive
			// 
			this.receive.BackColor = System.Drawing.SystemColors.Control;
			this.receive.Controls.Add(this.chbUseRecordingDate);
			this.receive.Controls.Add(this.chbShowBalloonTips);
			this.receive.Controls.Add(this.ignorePermissionSettings);
			this.receive.Controls.Add(this.buttonSelectFolder);
			this.receive.Controls.Add(this.buttonChangeFolder);
			this.receive.Controls.Add(this.buttonEditTitle);
			this.receive.Controls.Add(this.buttonDeleteRow);
			this.receive.Controls.Add(this.buttonAddRow);
			this.receive.Controls.Add(this.receiveFoldersGridView);
			this.receive.Controls.Add(this.openAfterTransfer);
			this.receive.Controls.Add(this.pathLabel);
			resources.ApplyResources(this.receive, "receive");
			this.receive.Name = "receive";
			// 
			// chbUseRecordingDate
			// 
			resources.ApplyResources(this.chbUseRecordingDate, "chbUseRecordingDate");
			this.chbUseRecordingDate.Name = "chbUseRecordingDate";
			this.chbUseRecordingDate.UseVisualStyleBackColor = true;
			// 
			// chbShowBalloonTips
			// 
			resources.ApplyResources(this.chbShowBalloonTips, "chbShowBalloonTips");
			this.chbShowBalloonTips.Name = "chbShowBalloonTips";
			this.chbShowBalloonTips.UseVisualStyleBackColor = true;
			// 
			// ignorePermissionSettings
			// 
			resources.ApplyResources(this.ignorePermissionSettings, "ignorePermissionSettings");
			this.ignorePermissionSettings.Name = "ignorePermissionSettings";
			this.ignorePermissionSettings.UseVisualStyleBackColor = true;
			// 
			// buttonSelectFolder
			// 
			resources.ApplyResources(this.buttonSelectFolder, "buttonSelectFolder");
			this.buttonSelectFolder.Name = "buttonSelectFolder";
			this.buttonSelectFolder.UseVisualStyleBackColor = true;
			this.buttonSelectFolder.Click += new System.EventHandler(this.buttonSelectFolder_Click);
			// 
			// buttonChangeFolder
			// 
			resources.ApplyResources(this.buttonChangeFolder, "buttonChangeFolder");
			this.buttonChangeFolder.Name = "buttonChangeFolder";
			this.buttonChangeFolder.UseVisualStyleBackColor = true;
			this.buttonChangeFolder.Click += new System.EventHandler(this.buttonChangeFolder_Click);
			// 
			// buttonEditTitle
			// 
			resources.ApplyResources(this.buttonEditTitle, "buttonEditTitle");
			this.buttonEditTitle.Name = "buttonEditTitle";
			this.buttonEditTitle.UseVisualStyleBackColor = true;
			this.buttonEditTitle.Click += new System.EventHandler(this.buttonEditTitle_Click);
			// 
			// buttonDeleteRow
			// 
			resources.ApplyResources(this.buttonDeleteRow, "buttonDeleteRow");
			this.buttonDeleteRow.Name = "buttonDeleteRow";
			this.buttonDeleteRow.UseVisualStyleBackColor = true;
			this.buttonDeleteRow.Click += new System.EventHandler(this.buttonDeleteRow_Click);
			// 
			// buttonAddRow
			// 
			resources.ApplyResources(this.buttonAddRow, "buttonAddRow");
			this.buttonAddRow.Name = "buttonAddRow";
			this.buttonAddRow.UseVisualStyleBackColor = true;
			this.buttonAddRow.Click += new System.EventHandler(this.buttonAddRow_Click);
			// 
			// receiveFoldersGridView
			// 
			this.receiveFoldersGridView.AllowUserToAddRows = false;
			this.receiveFoldersGridView.AllowUserToDeleteRows = false;
			this.receiveFoldersGridView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.receiveFoldersGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(this.receiveFoldersGridView, "receiveFoldersGridView");
			this.receiveFoldersGridView.Name = "receiveFoldersGridView";
			// 
			// openAfterTransfer
			// 
			resources.ApplyResources(this.openAfterTransfer, "openAfterTransfer");
			this.openAfterTransfer.Name = "openAfterTransfer";
			this.openAfterTransfer.UseVisualStyleBackColor = true;
			// 
			// pathLabel
			// 
			resources.ApplyResources(this.pathLabel, "pathLabel");
			this.pathLabel.Name = "pathLabel";
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.startupOptions);
			this.tabControl.Controls.Add(this.send);
			this.tabControl.Controls.Add(this.receive);
			this.tabControl.Controls.Add(this.visualAppearance);
			this.tabControl.Controls.Add(this.deviceAutoDetection);
			this.tabControl.Controls.Add(this.serviceSupport);
			this.tabControl.Controls.Add(this.autotransfer);
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
			// 
			// visualAppearance
			// 
			this.visualAppearance.BackColor = System.Drawing.SystemColors.Control;
			this.visualAppearance.Controls.Add(this.shellExtension);
			this.visualAppearance.Controls.Add(this.showTransferWindow);
			this.visualAppearance.Controls.Add(this.transferPreview);
			resources.ApplyResources(this.visualAppearance, "visualAppearance");
			this.visualAppearance.Name = "visualAppearance";
			// 
			// shellExtension
			// 
			resources.ApplyResources(this.shellExtension, "shellExtension");
			this.shellExtension.Name = "shellExtension";
			this.shellExtension.UseVisualStyleBackColor = true;
			// 
			// showTransferWindow
			// 
			resources.ApplyResources(this.showTransferWindow, "showTransferWindow");
			this.showTransferWindow.Name = "showTransferWindow";
			this.showTransferWindow.UseVisualStyleBackColor = true;
			// 
			// transferPreview
			// 
			resources.ApplyResources(this.transferPreview, "transferPreview");
			this.transferPreview.Name = "transferPreview";
			this.transferPreview.UseVisualStyleBackColor = true;
			// 
			// deviceAutoDetection
			// 
			this.deviceAutoDetection.BackColor = System.Drawing.SystemColors.Control;
			this.deviceAutoDetection.Controls.Add(this.textBoxServerPort);
			this.deviceAutoDetection.Controls.Add(this.labelServerPort);
			this.deviceAutoDetection.Controls.Add(this.restartAfterHibernation);
			this.deviceAutoDetection.Controls.Add(this.label3);
			this.deviceAutoDetection.Controls.Add(this.textMachineName);
			resources.ApplyResources(this.deviceAutoDetection, "deviceAutoDetection");
			this.deviceAutoDetection.Name = "deviceAutoDetection";
			// 
			// textBoxServerPort
			// 
			resources.ApplyResources(this.textBoxServerPort, "textBoxServerPort");
			this.textBoxServerPort.Name = "textBoxServerPort";
			// 
			// labelServerPort
			// 
			resources.ApplyResources(this.labelServerPort, "labelServerPort");
			this.labelServerPort.Name = "labelServerPort";
			// 
			// restartAfterHibernation
			// 
			resources.ApplyResources(this.restartAfterHibernation, "restartAfterHibernation");
			this.restartAfterHibernation.Name = "restartAfterHibernation";
			this.restartAfterHibernation.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textMachineName
			// 
			resources.ApplyResources(this.textMachineName, "textMachineName");
			this.textMachineName.Name = "textMachineName";
			// 
			// serviceSupport
			// 
			this.serviceSupport.BackColor = System.Drawing.SystemColors.Control;
			this.serviceSupport.Controls.Add(this.buttonResetSettings);
			resources.ApplyResources(this.serviceSupport, "serviceSupport");
			this.serviceSupport.Name = "serviceSupport";
			// 
			// buttonResetSettings
			// 
			resources.ApplyResources(this.buttonResetSettings, "buttonResetSettings");
			this.buttonResetSettings.Name = "buttonResetSettings";
			this.buttonResetSettings.UseVisualStyleBackColor = true;
			this.buttonResetSettings.Click += new System.EventHandler(this.buttonResetSettings_Click);
			// 
			// autotransfer
			// 
			this.autotransfer.BackColor = System.Drawing.SystemColors.Control;
			this.autotransfer.Controls.Add(this.labelAutotransferFilename);
			this.autotransfer.Controls.Add(this.labelAutotransferPath);
			this.autotransfer.Controls.Add(this.labelTargetAlbum);
			this.autotransfer.Controls.Add(this.labelAutotransferDevice);
			this.autotransfer.Controls.Add(this.textBoxAutotransferFilename);
			this.autotransfer.Controls.Add(this.textBoxAutotransferPath);
			this.autotransfer.Controls.Add(this.textBoxAutotransferTargetAlbum);
			this.autotransfer.Controls.Add(this.buttonRemoveDevice);
			this.autotransfer.Controls.Add(this.textBoxAutotransferDevice);
			this.autotransfer.Controls.Add(this.checkBoxAutotransferDeleteAfterTransfer);
			this.autotransfer.Controls.Add(this.checkBoxEnableAutotransfer);
			this.autotransfer.Controls.Add(this.buttonSelectAutotransferPath);
			this.autotransfer.Controls.Add(this.buttonSetDevice);
			resources.ApplyResources(this.autotransfer, "autotransfer");
			this.autotransfer.Name = "autotransfer";
			// 
			// labelAutotransferFilename
			// 
			resources.ApplyResources(this.labelAutotransferFilename, "labelAutotransferFilename");
			this.labelAutotransferFilename.Name = "labelAutotransferFilename";
			// 
			// labelAutotransferPath
			// 
			resources.ApplyResources(this.labelAutotransferPath, "labelAutotransferPath");
			this.labelAutotransferPath.Name = "labelAutotransferPath";
			// 
			// labelTargetAlbum
			// 
			resources.ApplyResources(this.labelTargetAlbum, "labelTargetAlbum");
			this.labelTargetAlbum.Name = "labelTargetAlbum";
			// 
			// labelAutotransferDevice
			// 
			resources.ApplyResources(this.labelAutotransferDevice, "labelAutotransferDevice");
			this.labelAutotransferDevice.Name = "labelAutotransferDevice";
			// 
			// textBoxAutotransferFilename
			// 
			resources.ApplyResources(this.textBoxAutotransferFilename, "textBoxAutotransferFilename");
			this.textBoxAutotransferFilename.Name = "textBoxAutotransferFilename";
			// 
			// textBoxAutotransferPath
			// 
			resources.ApplyResources(this.textBoxAutotransferPath, "textBoxAutotransferPath");
			this.textBoxAutotransferPath.Name = "textBoxAutotransferPath";
			// 
			// textBoxAutotransferTargetAlbum
			// 
			resources.ApplyResources(this.textBoxAutotransferTargetAlbum, "textBoxAutotransferTargetAlbum");
			this.textBoxAutotransferTargetAlbum.Name = "textBoxAutotransferTargetAlbum";
			// 
			// buttonRemoveDevice
			// 
			resources.ApplyResources(this.buttonRemoveDevice, "buttonRemoveDevice");
			this.buttonRemoveDevice.Name = "buttonRemoveDevice";
			this.buttonRemoveDevice.UseVisualStyleBackColor = true;
			this.buttonRemoveDevice.Click += new System.EventHandler(this.buttonRemoveDevice_Click);
			// 
			// textBoxAutotransferDevice
			// 
			resources.ApplyResources(this.textBoxAutotransferDevice, "textBoxAutotransferDevice");
			this.textBoxAutotransferDevice.Name = "textBoxAutotransferDevice";
			this.textBoxAutotransferDevice.ReadOnly = true;
			// 
			// checkBoxAutotransferDeleteAfterTransfer
			// 
			resources.ApplyResources(this.checkBoxAutotransferDeleteAfterTransfer, "checkBoxAutotransferDeleteAfterTransfer");
			this.checkBoxAutotransferDeleteAfterTransfer.Name = "checkBoxAutotransferDeleteAfterTransfer";
			this.checkBoxAutotransferDeleteAfterTransfer.UseVisualStyleBackColor = true;
			// 
			// checkBoxEnableAutotransfer
			// 
			resources.ApplyResources(this.checkBoxEnableAutotransfer, "checkBoxEnableAutotransfer");
			this.checkBoxEnableAutotransfer.Name = "checkBoxEnableAutotransfer";
			this.checkBoxEnableAutotransfer.UseVisualStyleBackColor = true;
			// 
			// buttonSelectAutotransferPath
			// 
			resources.ApplyResources(this.buttonSelectAutotransferPath, "buttonSelectAutotransferPath");
			this.buttonSelectAutotransferPath.Name = "buttonSelectAutotransferPath";
			this.buttonSelectAutotransferPath.UseVisualStyleBackColor = true;
			// 
			// buttonSetDevice
			// 
			resources.ApplyResources(this.buttonSetDevice, "buttonSetDevice");
			this.buttonSetDevice.Name = "buttonSetDevice";
			this.buttonSetDevice.UseVisualStyleBackColor = true;
			this.buttonSetDevice.Click += new System.EventHandler(this.buttonSetDevice_Click);
			// 
			// settingsSections
			// 
			this.settingsSections.HideSelection = false;
			resources.ApplyResources(this.settingsSections, "settingsSections");
			this.settingsSections.Name = "settingsSections";
			// 
			// checkForFirewall
			// 
			resources.ApplyResources(this.checkForFirewall, "checkForFirewall");
			this.checkForFirewall.Name = "checkForFirewall";
			this.checkForFirewall.UseVisualStyleBackColor = true;
			// 
			// PhotoSync
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.settingsSections);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PhotoSync";
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PhotoSync_FormClosing);
			this.Load += new System.EventHandler(this.PhotoSync_Load);
			this.VisibleChanged += new System.EventHandler(this.PhotoSync_VisibleChanged);
			this.Resize += new System.EventHandler(this.PhotoSync_Resize);
			this.photoSyncMenu.ResumeLayout(false);
			this.send.ResumeLayout(false);
			this.send.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridManualDevices)).EndInit();
			this.startupOptions.ResumeLayout(false);
			this.startupOptions.PerformLayout();
			this.receive.ResumeLayout(false);
			this.receive.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.receiveFoldersGridView)).EndInit();
			this.tabControl.ResumeLayout(false);
			this.visualAppearance.ResumeLayout(false);
			this.deviceAutoDetection.ResumeLayout(false);
			this.deviceAutoDetection.PerformLayout();
			this.serviceSupport.ResumeLayout(false);
			this.autotransfer.ResumeLayout(false);
			this.autotransfer.PerformLayout();
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Holds trayIcon and photoSyncMenu; Dispose releases it last.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.NotifyIcon trayIcon;
		private System.Windows.Forms.ContextMenuStrip photoSyncMenu;
		private System.Windows.Forms.ToolStripMenuItem menuItemSettings;
		private System.Windows.Forms.ToolStripSeparator menuItemSep;
		private System.Windows.Forms.ToolStripMenuItem menuItemQuit;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;
		public System.ServiceProcess.ServiceController serviceController;
		public System.Windows.Forms.ToolStripMenuItem menuItemSyncing;
		private System.Windows.Forms.ToolStripMenuItem menuItemSyncFolder;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem menuItemQuickstart;
		private System.Windows.Forms.ToolStripMenuItem menuItemAbout;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem menuItemCheckForUpdates;
		private System.Windows.Forms.ToolStripMenuItem menuItemSend;
		private System.Windows.Forms.OpenFileDialog sendToDialog;
		private System.Windows.Forms.ToolStripMenuItem menuItemHelp;
		private System.Windows.Forms.ToolStripMenuItem menuItemHelpCenter;
		private System.Windows.Forms.ToolStripMenuItem menuItemSupport;
		private System.Windows.Forms.ToolStripMenuItem menuItemDragDrop;
		private System.Windows.Forms.ToolStripMenuItem menuItemAppLog;
		public System.Windows.Forms.ToolStripMenuItem menuItemCancelTransfer;
		private System.Windows.Forms.ToolStripMenuItem menuItemBonjourStatus;
		private System.Windows.Forms.ToolStripMenuItem menuItemServiceStatus;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuItemRestartPhotoSyncService;
		private System.Windows.Forms.TabPage send;
		private System.Windows.Forms.TabPage startupOptions;
		private System.Windows.Forms.CheckBox loadOnStartup;
		private System.Windows.Forms.CheckBox showQuickStartOnStartup;
		private System.Windows.Forms.CheckBox searchForUpdates;
		private System.Windows.Forms.CheckBox showDragAndDrop;
		private System.Windows.Forms.TabPage receive;
		private System.Windows.Forms.CheckBox openAfterTransfer;
		private System.Windows.Forms.Label pathLabel;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboSortOrder;
		private System.Windows.Forms.DataGridView receiveFoldersGridView;
		private System.Windows.Forms.Button buttonDeleteRow;
		private System.Windows.Forms.Button buttonAddRow;
		/// <summary>
		/// Not created in InitializeComponent but in initReceiveGridView, which must run before
		/// anything reads it.
		/// </summary>
		private System.Windows.Forms.BindingSource receiveFoldersDataSourceBindingSource;
		private System.Windows.Forms.Button buttonSelectFolder;
		private System.Windows.Forms.Button buttonChangeFolder;
		private System.Windows.Forms.Button buttonEditTitle;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboResize;
		private System.Windows.Forms.CheckBox ignorePermissionSettings;
		private System.Windows.Forms.CheckBox chbShowBalloonTips;
		private System.Windows.Forms.CheckBox chbUseRecordingDate;
		private System.Windows.Forms.TreeView settingsSections;
		private System.Windows.Forms.TabPage visualAppearance;
		private System.Windows.Forms.CheckBox showTransferWindow;
		private System.Windows.Forms.CheckBox transferPreview;
		private System.Windows.Forms.TabPage deviceAutoDetection;
		private System.Windows.Forms.CheckBox restartAfterHibernation;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textMachineName;
		private System.Windows.Forms.CheckBox shellExtension;
		private System.Windows.Forms.DataGridView dataGridManualDevices;
		private System.Windows.Forms.Label labelManualDevices;
		private System.Windows.Forms.Button buttonRemoveManualDevice;
		private System.Windows.Forms.CheckBox chbCheckResume;
		private System.Windows.Forms.Label labelServerPort;
		private System.Windows.Forms.TextBox textBoxServerPort;
		private System.Windows.Forms.TabPage serviceSupport;
		private System.Windows.Forms.Button buttonResetSettings;
		private System.Windows.Forms.TabPage autotransfer;
		private System.Windows.Forms.CheckBox checkBoxEnableAutotransfer;
		private System.Windows.Forms.Button buttonSetDevice;
		private System.Windows.Forms.TextBox textBoxAutotransferDevice;
		private System.Windows.Forms.Button buttonRemoveDevice;
		private System.Windows.Forms.Label labelTargetAlbum;
		private System.Windows.Forms.Label labelAutotransferDevice;
		private System.Windows.Forms.TextBox textBoxAutotransferTargetAlbum;
		private System.Windows.Forms.Label labelAutotransferFilename;
		private System.Windows.Forms.TextBox textBoxAutotransferFilename;
		private System.Windows.Forms.CheckBox checkBoxAutotransferDeleteAfterTransfer;
		private System.Windows.Forms.Label labelAutotransferPath;
		private System.Windows.Forms.TextBox textBoxAutotransferPath;
		private System.Windows.Forms.Button buttonSelectAutotransferPath;
		private System.Windows.Forms.CheckBox checkForFirewall;
	}
}
