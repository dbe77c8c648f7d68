/*
 * Exercises the program's service announcement, its detector and its browser through the
 * ZeroconfService library. The tests steer that library with the MELNOBEX_ZEROCONF_DIR environment
 * variable. xUnit builds a new instance for every test, so the constructor sets the variable
 * afresh and Dispose puts back its earlier value. Private members of the shared main form are
 * reached by reflection and read or called through ProgramFixture.Ui. Every wait on the detector
 * allows one full cycle plus 5 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZeroconfService;

namespace PhotoSync.Tests
{
    /// <summary>
    /// Publishing, browsing, resolving and removing through the program's own announce and browse
    /// code over the Bonjour stand-in; each test has a folder of its own.
    /// </summary>
    public class BonjourTests : IDisposable
    {
        private const string FolderVariable = "MELNOBEX_ZEROCONF_DIR";
        /// <summary>
        /// BonjourServiceDetector.Cycle plus 5000, in the milliseconds WaitFor takes, so one full
        /// detector cycle fits into each wait.
        /// </summary>
        private const int DetectorWait = BonjourServiceDetector.Cycle + 5000;
        /// <summary>
        /// A new GUID per instance, so no test sees services left in another test's folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "melnobex-tests", "zeroconf-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor changes the variable, so Dispose can restore the old value,
        /// null included.
        /// </summary>
        private readonly string before = Environment.GetEnvironmentVariable(FolderVariable);

        public BonjourTests()
        {
            Environment.SetEnvironmentVariable(FolderVariable, folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(FolderVariable, before);
        }

        private static T Field<T>(string name)
        {
            // Reads a non-public instance field of the main form by name. A wrong name makes
            // GetField return null, and this line then throws a NullReferenceException.
            return (T)typeof(PhotoSync).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ProgramFixture.Main);
        }

        private static string MenuText(string item)
        {
            // Read through ProgramFixture.Ui, so the menu item is accessed on the form's thread.
            return ProgramFixture.Ui(() => Field<ToolStripMenuItem>(item).Text);
        }

        [Fact]
        public void RestartServiceAnnouncesTheProgramAgainAndABrowserFindsResolvesAndLosesIt()
        {
            PhotoSync main = ProgramFixture.Main;
            // The detector has to have announced the service once before the restart is tried.
            Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => main.photoSyncServiceIsRunning), DetectorWait));
            Assert.False(ProgramFixture.Ui(() =>
            {
                // The click stops the service and returns with the flag false; the new
                // announcement is left to the detector.
                main.menuItemRestartPhotoSyncService_Click(null, EventArgs.Empty);
                return main.photoSyncServiceIsRunning;
            }));

            // The detector announces it again, now into this test's folder.
            string name = Properties.Settings.Default.machineName;
            int port = Properties.Settings.Default.port;
            List<NetService> removed = new List<NetService>();
            NetService found = null, resolved = null;
            NetServiceBrowser browser = new NetServiceBrowser();
            // Only the program's own service is used. Finding it starts a resolve, whose result is
            // kept in resolved.
            browser.DidFindService += (b, service, moreComing) =>
            {
                if (service.Name != name)
                    return;
                found = service;
                service.DidResolveService += s => resolved = s;
                service.ResolveWithTimeout(5);
            };
            // Removals may be reported from another thread, so the list is locked both here and
            // where it is checked.
            browser.DidRemoveService += (b, service, moreComing) => { lock (removed) removed.Add(service); };
            browser.SearchForService("_photosync._tcp.", "");
            try
            {
                // Both the resolve and the detector's new announcement must happen within one
                // wait.
                Assert.True(ProgramFixture.WaitFor(() => resolved != null && ProgramFixture.Ui(() => main.photoSyncServiceIsRunning), DetectorWait));
                // What the autotransfer settings keep of a resolved device (PhotoSync.cs:752-756).
                Assert.Equal(Environment.MachineName, resolved.HostName.Replace("." + resolved.Domain, ""));
                Assert.Equal(port, resolved.Port);
                // Exactly one address is expected: the IPv4 loopback at the program's port.
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), Assert.Single(resolved.Addresses));
                Assert.Equal(Strings.BonjourStatus + ": " + Strings.Running, MenuText("menuItemBonjourStatus"));
                Assert.Equal(Strings.ServiceStatus + ": " + Strings.PhotoSyncServiceRunning, MenuText("menuItemServiceStatus"));
                Assert.Equal(Strings.RestartPhotoSyncService, MenuText("menuItemRestartPhotoSyncService"));

                ProgramFixture.Ui(() => main.stopPhotoSyncService());
                // Stopping the service withdraws it, which the browser reports as a removal.
                Assert.True(ProgramFixture.WaitFor(() => removed.Count > 0));
                // The extra second gives a duplicate removal time to arrive. The single-removal
                // check then also catches a second report, and the removed service must be the
                // very object that was found.
                Thread.Sleep(1000);
                lock (removed)
                    Assert.Same(found, Assert.Single(removed));
            }
            finally
            {
                // The browser is stopped even after a failed assert, so it does not keep reporting
                // into later tests.
                browser.Stop();
            }
        }

        [Fact]
        public void TheProgramsBrowserListsADevicePublishedElsewhereAndDropsItWhenItGoes()
        {
            PhotoSync main = ProgramFixture.Main;
            // The random name keeps this service apart from the program's own; port 18080 is only
            // announced, and nothing listens on it.
            NetService phone = new NetService(null, "_photosync._tcp", "Phone " + Guid.NewGuid().ToString("N"), 18080);
            // The TXT record is set in the publish callback, once publishing has succeeded.
            phone.DidPublishService += service =>
                service.TXTRecordData = NetService.DataFromTXTRecordDictionary(new Hashtable { { "device", "iPhone" }, { "system", "ios" } });
            phone.Publish();
            ProgramFixture.Ui(() => main.startBrowsing());
            try
            {
                List<DeviceData> list = Field<List<DeviceData>>("list");
                // list belongs to the form and is searched on the UI thread. The device counts as
                // listed once an entry carries the published name.
                Func<bool> listed = () => ProgramFixture.Ui(() => list.Exists(device => device.name == phone.Name));
                Assert.True(ProgramFixture.WaitFor(listed));

                // Withdrawing the service has to drop the entry again within the default 10 s.
                phone.Stop();
                Assert.True(ProgramFixture.WaitFor(() => !listed()));
            }
            finally
            {
                phone.Dispose();
                // stopBrowsing is private, so it is reached by reflection and run on the UI
                // thread, ending the browse started above.
                ProgramFixture.Ui(() => typeof(PhotoSync).GetMethod("stopBrowsing", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null));
            }
        }

        [Fact]
        public void TheDetectorStopsTheServiceWhileBonjourIsGoneAndAnnouncesItWhenItIsBack()
        {
            PhotoSync main = ProgramFixture.Main;
            Func<string, bool> shows = state => MenuText("menuItemBonjourStatus") == Strings.BonjourStatus + ": " + state;
            // The service has to be running before the folder is pulled away.
            Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => main.photoSyncServiceIsRunning), DetectorWait));

            // A folder under a plain file cannot be had: the Bonjour service is gone.
            File.WriteAllText(folder + ".file", "");
            // A path below a plain file can never become a folder.
            Environment.SetEnvironmentVariable(FolderVariable, Path.Combine(folder + ".file", "zeroconf"));
            // Within one cycle plus 5 s, the detector must show the not-running status and the
            // program's service must have stopped.
            Assert.True(ProgramFixture.WaitFor(() => shows(Strings.NotRunning) && !ProgramFixture.Ui(() => main.photoSyncServiceIsRunning), DetectorWait));

            // With the folder back, the detector shows running again and announces the service
            // anew.
            Environment.SetEnvironmentVariable(FolderVariable, folder);
            Assert.True(ProgramFixture.WaitFor(() => shows(Strings.Running) && ProgramFixture.Ui(() => main.photoSyncServiceIsRunning), DetectorWait));
            // Exactly one .service file: the service was announced into this folder once, not
            // twice.
            Assert.Single(Directory.GetFiles(folder, "*.service"));
        }
    }
}
