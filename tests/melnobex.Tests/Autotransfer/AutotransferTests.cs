/*
 * Runs the program's autotransfer end to end against an in-process Phone HTTP server, which stores
 * each upload under <dir>/phone/<album name>/. Two tests drive the settings form through private
 * methods called on the UI thread. The other two write Properties.Settings.Default and construct
 * Autotransfer directly. Each test starts its Phone on a free port before the transfer and stops
 * it in finally. The form tests also switch autotransfer off in finally, because the settings and
 * the main form are shared with later tests. Results come from other threads, so they are polled
 * with ProgramFixture.WaitFor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PhoneStandIn;
using Xunit;
using ZeroconfService;

namespace PhotoSync.Tests
{
    public class AutotransferTests
    {
        [Fact]
        public void AFileCopiedIntoTheWatchedFolderGoesToTheChosenAlbumUntilAutotransferIsSwitchedOff()
        {
            string dir = SendKit.NewFolder();
            string watched = SendKit.NewFolder("handover");
            // The random eight-character suffix gives this test's server a service name of its
            // own, so the resolve below can only find this server.
            string name = "Phone " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Uploads land in <dir>/phone/<album name>/, which is where the asserts below look;
            // Start publishes the service under name.
            Phone phone = new Phone(SendKit.FreePort(), Path.Combine(dir, "phone"), false, name);
            PhotoSync main = ProgramFixture.Main;
            phone.Start();
            try
            {
                // The phone as the scanner hands it over: its service, resolved.
                ServiceData chosen = ProgramFixture.Ui(() =>
                {
                    ServiceData data = new ServiceData();
                    data.service = new NetService("local.", "_photosync._tcp.", name);
                    data.service.ResolveWithTimeout(5);
                    return data;
                });
                // Resolution finishes asynchronously. Polling Addresses on the form's thread for
                // up to the default 10 s means didSelectDevice only gets a service that has
                // addresses.
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => chosen.service.Addresses != null)));
                ProgramFixture.Ui(() =>
                {
                    // didSelectDevice is private, so Call invokes it by reflection. It receives
                    // the same device twice: as a DeviceData entry and as the resolved
                    // ServiceData.
                    Call(main, "didSelectDevice", new DeviceData { name = name, device = chosen.Device }, chosen);
                    SendKit.Get<TextBox>(main, "textBoxAutotransferTargetAlbum").Text = "Holiday";
                    SendKit.Get<TextBox>(main, "textBoxAutotransferFilename").Text = "photo.jpg";
                    SendKit.Get<TextBox>(main, "textBoxAutotransferPath").Text = watched;
                    // With delete after transfer on, the source vanishing from the watched folder
                    // is the sign, checked below, that the transfer finished.
                    SendKit.Get<CheckBox>(main, "checkBoxAutotransferDeleteAfterTransfer").Checked = true;
                    SendKit.Get<CheckBox>(main, "checkBoxEnableAutotransfer").Checked = true;
                    // buttonOK_Click stores the form's values; the next assert shows that the
                    // enabled switch reached the settings.
                    Call(main, "buttonOK_Click", null, null);
                });
                Assert.True(Properties.Settings.Default.autotransferEnabled);

                string photo = Path.Combine(watched, "photo.jpg");
                byte[] bytes = File.ReadAllBytes(SendKit.NewFile(dir, "photo.jpg"));
                // The copy in the watched folder is named photo.jpg, matching
                // textBoxAutotransferFilename. The file NewFile made stays in dir, outside the
                // watched folder.
                File.WriteAllBytes(photo, bytes);
                string arrived = Path.Combine(dir, "phone", "Holiday", "photo.jpg");
                // Both conditions must hold within 30 s: the bytes reached the server's Holiday
                // folder, and the program removed the source because delete after transfer is on.
                Assert.True(ProgramFixture.WaitFor(() => File.Exists(arrived) && !File.Exists(photo), 30000));
                Assert.Equal(bytes, File.ReadAllBytes(arrived));

                // Switched off and OK: the file stays where it is.
                ProgramFixture.Ui(() =>
                {
                    SendKit.Get<CheckBox>(main, "checkBoxEnableAutotransfer").Checked = false;
                    Call(main, "buttonOK_Click", null, null);
                });
                // The copy on the server is removed first, so any new transfer would show up as a
                // new file at arrived.
                File.Delete(arrived);
                File.WriteAllBytes(photo, bytes);
                // There is nothing to poll for when a transfer must not happen, so the test waits
                // a fixed 9 s and then checks that the file stayed and nothing arrived.
                Thread.Sleep(9000);
                Assert.True(File.Exists(photo));
                Assert.False(File.Exists(arrived));
            }
            finally
            {
                // Autotransfer is switched off even when an assert failed, since later tests share
                // the settings and the form.
                ProgramFixture.Ui(() =>
                {
                    SendKit.Get<CheckBox>(main, "checkBoxEnableAutotransfer").Checked = false;
                    Call(main, "buttonOK_Click", null, null);
                });
                phone.Stop();
            }
        }

        [Fact]
        public void ADeviceAddedByIPAddressIsSavedAsTheTarget()
        {
            PhotoSync main = ProgramFixture.Main;
            // A saved manual device as the scanner hands it over: its alive answer and an
            // unresolved service.
            ServiceData chosen = new ServiceData(new ManualDevice { address = "127.0.0.1", port = 9206, system = "iOS", devicetype = "iPhone", name = "Phone 9206" });
            // The service is never resolved, so the address and port asserted below can only come
            // from the ManualDevice.
            chosen.service = new NetService("local.", "_photosync._tcp.", "photosync");
            CheckBox enabled = SendKit.Get<CheckBox>(main, "checkBoxEnableAutotransfer");
            try
            {
                ProgramFixture.Ui(() =>
                {
                    Call(main, "didSelectDevice", new DeviceData { name = "Phone 9206", device = chosen.Device }, chosen);
                    SendKit.Get<TextBox>(main, "textBoxAutotransferTargetAlbum").Text = "Holiday";
                    SendKit.Get<TextBox>(main, "textBoxAutotransferFilename").Text = "photo.jpg";
                    enabled.Checked = true;
                    // The part of OK that stores the device; OK itself shows a fault in a
                    // message box, which would hold this thread.
                    Call(main, "saveAutotransferSettings");
                });
                // Only the settings are checked here; no server runs on port 9206.
                Assert.Equal("127.0.0.1", Properties.Settings.Default.autotransferDeviceAddress);
                Assert.Equal(9206, Properties.Settings.Default.autotransferDevicePort);
                // The stored title is the name followed by the device type in parentheses.
                Assert.Equal("Phone 9206 (iPhone)", Properties.Settings.Default.autotransferDeviceTitle);
            }
            finally
            {
                // saveAutotransferSettings is used again rather than buttonOK_Click, because OK's
                // message box would block this thread.
                ProgramFixture.Ui(() =>
                {
                    enabled.Checked = false;
                    Call(main, "saveAutotransferSettings");
                });
            }
        }

        [Fact]
        public void AnAddressThatDoesNotAnswerFallsBackToTheHostName()
        {
            string dir = SendKit.NewFolder();
            int port = SendKit.FreePort();
            Phone phone = new Phone(port, Path.Combine(dir, "phone"), false, "Phone " + Guid.NewGuid().ToString("N"));
            // Reading Main forces the one-time program start first. That start deletes the user
            // config and reloads the settings, so it would wipe the values written below if it ran
            // after them.
            ProgramFixture.Main.ToString();
            Properties.Settings.Default.autotransferDeviceAddress = "127.0.0.2";
            Properties.Settings.Default.autotransferDeviceHostname = "localhost";
            Properties.Settings.Default.autotransferDevicePort = port;
            Properties.Settings.Default.autotransferDeviceTargetAlbum = "Fallback";
            Properties.Settings.Default.autotransferDeleteAterTransfer = false;
            string photo = SendKit.NewFile(dir, "photo.jpg");
            phone.Start();
            try
            {
                bool? result = null;
                // Only the constructor is called; the test then waits for the callback. result
                // stays null until the callback reports, and WaitFor polls for that for up to 30
                // s.
                new Autotransfer(dir, "photo.jpg", done => result = done);
                Assert.True(ProgramFixture.WaitFor(() => result != null, 30000));
                Assert.True(result.Value);
                Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(dir, "phone", "Fallback", "photo.jpg")));
                // The source stays because autotransferDeleteAterTransfer was set to false above.
                Assert.True(File.Exists(photo));
            }
            finally
            {
                phone.Stop();
            }
        }

        [Fact]
        public void AFileThatCannotBeDeletedAfterItsTransferIsStillReportedAsSent()
        {
            string dir = SendKit.NewFolder();
            int port = SendKit.FreePort();
            Phone phone = new Phone(port, Path.Combine(dir, "phone"), false, "Phone " + Guid.NewGuid().ToString("N"));
            ProgramFixture.Main.ToString();
            Properties.Settings.Default.autotransferDeviceAddress = "127.0.0.1";
            Properties.Settings.Default.autotransferDevicePort = port;
            Properties.Settings.Default.autotransferDeviceTargetAlbum = "Kept";
            Properties.Settings.Default.autotransferDeleteAterTransfer = true;
            string photo = SendKit.NewFile(dir, "photo.jpg");
            // Deleting it is denied, even to root.
            Process.Start("chattr", "+i " + photo).WaitForExit();
            phone.Start();
            try
            {
                bool? result = null;
                new Autotransfer(dir, "photo.jpg", done => result = done);
                Assert.True(ProgramFixture.WaitFor(() => result != null, 30000));
                // The result is true even though the source could not be deleted: a failed delete
                // does not turn a finished upload into a failure.
                Assert.True(result.Value);
                Assert.True(File.Exists(Path.Combine(dir, "phone", "Kept", "photo.jpg")));
            }
            finally
            {
                // The flag is cleared in finally, even after a failure, so the file can be removed
                // afterwards.
                Process.Start("chattr", "-i " + photo).WaitForExit();
                phone.Stop();
            }
        }

        /// <summary>
        /// Only non-public instance methods are found. A public or misspelled name makes GetMethod
        /// return null, and the Invoke call then throws. An exception inside the called method
        /// arrives wrapped in TargetInvocationException.
        /// </summary>
        private static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }
}
