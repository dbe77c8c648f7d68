using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PhoneStandIn;
using Xunit;

namespace PhotoSync.Tests
{
    public class SendJobTests
    {
        [Fact]
        public void SendPutsEveryFileByteForByteIntoTheAlbumMadeInTheScanner()
        {
            string dir = SendKit.NewFolder();
            string name = "Phone " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Phone phone = new Phone(SendKit.FreePort(), Path.Combine(dir, "phone"), false, name);
            string[] files = { SendKit.NewFile(dir, "a.jpg"), SendKit.NewFile(dir, "b.png"), SendKit.NewFile(dir, "c.mov", 300000) };
            SendKit.NewFile(dir, "Trip/d.jpg");
            SendKit.NewFile(dir, "Trip/e.jpg");
            SendKit.SendSettings(1, false);
            phone.Start();
            try
            {
                BonjourScanner scanner = ProgramFixture.Ui(() =>
                {
                    BonjourScanner form = new BonjourScanner(files.Concat(new[] { Path.Combine(dir, "Trip") }).ToArray(), false, null);
                    form.Show();
                    return form;
                });
                DataGridView grid = SendKit.Get<DataGridView>(scanner, "gridView");
                ComboBox albums = SendKit.Get<ComboBox>(scanner, "albumList");

                // The phone is found over Bonjour and listed with its model.
                DataGridViewRow row = null;
                Assert.True(ProgramFixture.WaitFor(() => (row = ProgramFixture.Ui(() => grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => name.Equals(r.Cells[0].Value)))) != null, 20000));
                Assert.Equal("iPhone", ProgramFixture.Ui(() => row.Cells[1].Value));

                // The first row, chosen by the grid itself, may be another device whose albums
                // would land under whichever row is chosen when they come.
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => SendKit.Get<System.Collections.Generic.List<string>>(scanner, "retrieving").Count == 0), 30000));

                // Choosing it lists its albums after "Create new album"; that entry asks for a name.
                ProgramFixture.Ui(() => grid.CurrentCell = row.Cells[0]);
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => albums.Visible && albums.Items.Count == 2)));
                ProgramFixture.Main.BeginInvoke(new Action(() => albums.SelectedIndex = 0));
                CreateNewAlbum dialog = null;
                Assert.True(ProgramFixture.WaitFor(() => (dialog = ProgramFixture.Ui(() => Application.OpenForms.OfType<CreateNewAlbum>().FirstOrDefault())) != null));
                ProgramFixture.Ui(() =>
                {
                    TextBox albumName = SendKit.Get<TextBox>(dialog, "textName");
                    Assert.Equal("Trip", albumName.Text);   // the folder the last file came from
                    albumName.Text = "Holiday";
                    dialog.AcceptButton.PerformClick();
                });
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => "Holiday".Equals(albums.Text))));

                ProgramFixture.Ui(() => SendKit.Get<Button>(scanner, "buttonSend").PerformClick());

                string album = Path.Combine(dir, "phone", "Holiday");
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => !Application.OpenForms.OfType<TransferWindow>().Any() && !scanner.Visible), 30000));
                string[] sent = files.Concat(Directory.GetFiles(Path.Combine(dir, "Trip"))).ToArray();
                Assert.Equal(sent.Select(Path.GetFileName).OrderBy(f => f), Directory.GetFiles(album).Select(Path.GetFileName).OrderBy(f => f));
                foreach (string file in sent)
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(album, Path.GetFileName(file))));
                Assert.Equal("[]", Properties.Settings.Default.uploadFiles);
            }
            finally
            {
                ProgramFixture.Ui(() => Application.OpenForms.OfType<BonjourScanner>().ToList().ForEach(f => SendKit.Get<Button>(f, "buttonCancel").PerformClick()));
                phone.Stop();
            }
        }
    }
}
