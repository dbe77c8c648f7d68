using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PhoneStandIn;
using Xunit;

namespace PhotoSync.Tests
{
    /// <summary>The send job, from the scanner's device and album choice to the files on the phone stand-in.</summary>
    public class SendJobTests
    {
        [Fact]
        public void SendPutsEveryFileByteForByteIntoTheAlbumMadeInTheScanner()
        {
            SendAndCheck(false, "Holiday", albums =>
            {
                // "Create new album" comes first and asks for a name.
                CreateNewAlbum dialog = Opened<CreateNewAlbum>(() => albums.SelectedIndex = 0);
                ProgramFixture.Ui(() =>
                {
                    TextBox albumName = dialog.Controls.OfType<TextBox>().Single();
                    Assert.Equal("Trip", albumName.Text);   // the folder the last file came from
                    albumName.Text = "Holiday";
                    dialog.AcceptButton.PerformClick();
                });
            });
        }

        [Fact]
        public void SendPutsEveryFileIntoThePhotoKitAlbumMadeInANewFolder()
        {
            SendAndCheck(true, "Rome", albums =>
            {
                // The current album comes first, then "Choose another album", which opens the tree.
                PhotokitAlbumSelection picker = Opened<PhotokitAlbumSelection>(() => albums.SelectedIndex = 1);
                TreeView tree = SendKit.Get<TreeView>(picker, "albumTree");
                foreach (string button in new[] { "buttonAddFolder", "buttonAddAlbum" })
                {
                    CreateNewAlbumTitle dialog = Opened<CreateNewAlbumTitle>(() => SendKit.Get<Button>(picker, button).PerformClick());
                    string title = button == "buttonAddFolder" ? "Trips" : "Rome";
                    ProgramFixture.Ui(() =>
                    {
                        dialog.Controls.OfType<TextBox>().Single().Text = title;
                        dialog.AcceptButton.PerformClick();
                    });
                    Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => tree.SelectedNode != null && tree.SelectedNode.Text == title)));
                }
                Assert.Equal("Trips", ProgramFixture.Ui(() => tree.SelectedNode.Parent.Text));
                ProgramFixture.Ui(() => SendKit.Get<Button>(picker, "buttonOK").PerformClick());
            });
        }

        [Fact]
        public void ThePickerTakesTheLoadingNodeForNoAlbumAndAddsNoAlbumTheDeviceDidNotMake()
        {
            AlbumData folder = new AlbumData { id = "f", name = "Trips", type = "folder", address = "127.0.0.1:" + SendKit.FreePort() };
            PhotokitAlbumSelection picker = ProgramFixture.Ui(() => new PhotokitAlbumSelection(new List<AlbumData> { folder }, ""));
            TreeView tree = SendKit.Get<TreeView>(picker, "albumTree");
            try
            {
                ProgramFixture.Ui(() =>
                {
                    picker.Show();
                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    Assert.False(SendKit.Get<Button>(picker, "buttonOK").Enabled);
                    tree.SelectedNode = tree.Nodes[0];
                });
                // Nothing answers at the folder's address, so the album is not made.
                CreateNewAlbumTitle dialog = Opened<CreateNewAlbumTitle>(() => SendKit.Get<Button>(picker, "buttonAddAlbum").PerformClick());
                ProgramFixture.Ui(() =>
                {
                    dialog.Controls.OfType<TextBox>().Single().Text = "Rome";
                    dialog.AcceptButton.PerformClick();
                });
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => !SendKit.Get<PictureBox>(picker, "busySpinner").Visible)));
                Assert.Equal(new[] { Strings.loading }, ProgramFixture.Ui(() => tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
            }
            finally
            {
                ProgramFixture.Ui(() => picker.Close());
            }
        }

        [Fact]
        public void TheDevicePickerOpensWithoutFilesAndListsASavedDevice()
        {
            using (HeldDevice device = new HeldDevice())
            {
                SendKit.SendSettings(5, false);
                Properties.Settings.Default.manuallyAdded = "[" + device.Saved + "]";
                BonjourScanner picker = ProgramFixture.Ui(() =>
                {
                    BonjourScanner form = new BonjourScanner(true, null);
                    form.Show();
                    return form;
                });
                try
                {
                    DataGridView grid = SendKit.Get<DataGridView>(picker, "gridView");
                    Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => grid.Rows.Cast<DataGridViewRow>().Any(r => device.Name.Equals(r.Cells[0].Value))), 20000));
                }
                finally
                {
                    ProgramFixture.Ui(() => SendKit.Get<Button>(picker, "buttonCancel").PerformClick());
                }
            }
        }

        [Fact]
        public void AlbumsThatComeLateStayWithTheirDeviceAndTheChosenDeviceShowsItsOwn()
        {
            using (HeldDevice first = new HeldDevice())
            using (HeldDevice second = new HeldDevice())
            {
                SendKit.SendSettings(5, false);
                Properties.Settings.Default.manuallyAdded = "[" + first.Saved + "," + second.Saved + "]";
                string[] files = { SendKit.NewFile(SendKit.NewFolder(), "a.jpg") };
                BonjourScanner scanner = ProgramFixture.Ui(() =>
                {
                    // Browsing an empty Bonjour folder, the scanner lists the two saved devices
                    // alone, so no device found or gone meanwhile rebuilds the rows.
                    string zeroconf = Environment.GetEnvironmentVariable("MELNOBEX_ZEROCONF_DIR");
                    Environment.SetEnvironmentVariable("MELNOBEX_ZEROCONF_DIR", SendKit.NewFolder());
                    BonjourScanner form;
                    try { form = new BonjourScanner(files, false, null); }
                    finally { Environment.SetEnvironmentVariable("MELNOBEX_ZEROCONF_DIR", zeroconf); }
                    form.Show();
                    return form;
                });
                try
                {
                    DataGridView grid = SendKit.Get<DataGridView>(scanner, "gridView");
                    List<string> retrieving = SendKit.Get<List<string>>(scanner, "retrieving");
                    Func<HeldDevice, DataGridViewRow> row = device => grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => device.Name.Equals(r.Cells[0].Value));
                    Func<HeldDevice, bool> asked = device => ProgramFixture.Ui(() => retrieving.Contains("127.0.0.1:" + device.Port));
                    Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() =>
                    {
                        // Mono's grid can throw while it rebuilds its rows for the second device,
                        // and leave a listed device without a row; the list is then bound again.
                        if ((row(first) == null || row(second) == null) && SendKit.Get<List<DeviceData>>(scanner, "list").Count == 2)
                        {
                            try { SendKit.Get<BindingSource>(scanner, "source").ResetBindings(false); }
                            catch (ArgumentOutOfRangeException) { }
                        }
                        return row(first) != null && row(second) != null;
                    }), 30000));

                    // The second device is chosen before the first one's albums come.
                    ProgramFixture.Ui(() => grid.CurrentCell = row(first).Cells[0]);
                    ProgramFixture.Ui(() => grid.CurrentCell = row(second).Cells[0]);
                    first.Release();
                    Assert.True(ProgramFixture.WaitFor(() => !asked(first)));
                    second.Release();
                    Assert.True(ProgramFixture.WaitFor(() => !asked(second)));
                    // Chosen again, the device shows its own albums from the cache.
                    Assert.Equal(second.Name + " album", ProgramFixture.Ui(() =>
                    {
                        grid.CurrentCell = row(second).Cells[0];
                        return SendKit.Get<ComboBox>(scanner, "albumList").Text;
                    }));
                }
                finally
                {
                    ProgramFixture.Ui(() =>
                    {
                        // Mono's grid can fail to move off the chosen row as the list is cleared.
                        SendKit.Get<DataGridView>(scanner, "gridView").CurrentCell = null;
                        SendKit.Get<Button>(scanner, "buttonCancel").PerformClick();
                    });
                }
            }
        }

        /// <summary>
        /// Sends three files and a folder to a phone found over Bonjour, into the album the given
        /// step chooses, and checks that they arrive unchanged in that album's folder.
        /// </summary>
        private static void SendAndCheck(bool photokit, string album, Action<ComboBox> chooseAlbum)
        {
            string dir = SendKit.NewFolder();
            string name = "Phone " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Phone phone = new Phone(SendKit.FreePort(), Path.Combine(dir, "phone"), photokit, name);
            List<string> sent = new List<string> { SendKit.NewFile(dir, "a.jpg"), SendKit.NewFile(dir, "b.png"), SendKit.NewFile(dir, "c.mov", 300000) };
            string[] paths = sent.Concat(new[] { Path.Combine(dir, "Trip") }).ToArray();
            sent.Add(SendKit.NewFile(dir, "Trip/d.jpg"));
            sent.Add(SendKit.NewFile(dir, "Trip/e.jpg"));
            SendKit.SendSettings(1, false);
            phone.Start();
            try
            {
                BonjourScanner scanner = ProgramFixture.Ui(() =>
                {
                    BonjourScanner form = new BonjourScanner(paths, false, null);
                    form.Show();
                    return form;
                });
                DataGridView grid = SendKit.Get<DataGridView>(scanner, "gridView");
                ComboBox albums = SendKit.Get<ComboBox>(scanner, "albumList");

                // The phone is found over Bonjour and listed with its model. Each device found
                // rebuilds the rows, so the phone's row is looked up anew each time.
                Func<DataGridViewRow> row = () => grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => name.Equals(r.Cells[0].Value));
                object model = null;
                Assert.True(ProgramFixture.WaitFor(() => (model = ProgramFixture.Ui(() => row() == null ? null : row().Cells[1].Value)) != null, 20000));
                Assert.Equal("iPhone", model);

                // The first row, chosen by the grid itself, may be another device whose albums
                // would land under whichever row is chosen when they come.
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => SendKit.Get<List<string>>(scanner, "retrieving").Count == 0), 30000));
                // Chosen again while waiting, for a device found meanwhile rebuilds the rows and moves the choice.
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() =>
                {
                    if (grid.CurrentRow != row())
                        grid.CurrentCell = row().Cells[0];
                    return albums.Visible && albums.Items.Count == 2;
                })));
                chooseAlbum(albums);
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => album.Equals(albums.Text))));

                ProgramFixture.Ui(() => SendKit.Get<Button>(scanner, "buttonSend").PerformClick());

                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => !Application.OpenForms.OfType<TransferWindow>().Any() && !scanner.Visible), 30000));
                string folder = Path.Combine(dir, "phone", album);
                Assert.Equal(sent.Select(Path.GetFileName).OrderBy(f => f), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
                foreach (string file in sent)
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(folder, Path.GetFileName(file))));
                Assert.Equal("[]", Properties.Settings.Default.uploadFiles);
            }
            finally
            {
                ProgramFixture.Ui(() => Application.OpenForms.OfType<BonjourScanner>().ToList().ForEach(f => SendKit.Get<Button>(f, "buttonCancel").PerformClick()));
                phone.Stop();
            }
        }

        /// <summary>Runs a step that opens a modal dialog, and waits for the dialog.</summary>
        private static T Opened<T>(Action step) where T : Form
        {
            ProgramFixture.Main.BeginInvoke(step);
            T dialog = null;
            Assert.True(ProgramFixture.WaitFor(() => (dialog = ProgramFixture.Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible))) != null));
            return dialog;
        }
    }
}
