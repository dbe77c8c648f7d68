using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PhotoSync.Tests
{
    /// <summary>The settings window's own buttons, run on the program's UI thread.</summary>
    public class SettingsWindowTests
    {
        public SettingsWindowTests()
        {
            // The program's start reloads the settings, so it comes first.
            ProgramFixture.Main.ToString();
        }

        private static T Control<T>(string field)
        {
            return (T)typeof(PhotoSync).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ProgramFixture.Main);
        }

        private static void Click(string handler, object sender = null, object args = null)
        {
            typeof(PhotoSync).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Invoke(ProgramFixture.Main, new object[] { sender, args ?? EventArgs.Empty });
        }

        /// <summary>Saved receive folders (existing folders), the one at active active.</summary>
        private static ReceiveFolder[] SaveFolders(int count, int active)
        {
            ReceiveFoldersDataSource folders = new ReceiveFoldersDataSource();
            for (int i = 0; i < count; i++)
            {
                string path = Path.Combine(Path.GetTempPath(), "melnobex-settings-" + i);
                Directory.CreateDirectory(path);
                folders.Add(new ReceiveFolder { path = path, title = "f" + i, active = i == active });
            }
            Properties.Settings.Default.receiveDirectories = folders;
            Properties.Settings.Default.Save();
            ProgramFixture.Ui(() => ProgramFixture.Main.loadFormValuesFromDefaults());
            return folders.ToArray();
        }

        /// <summary>Selects one row of the receive grid, as a click on it does.</summary>
        private static DataGridView Select(int row)
        {
            DataGridView grid = Control<DataGridView>("receiveFoldersGridView");
            grid.ClearSelection();
            grid.Rows[row].Selected = true;
            return grid;
        }

        private static ReceiveFoldersDataSource Edited()
        {
            return (ReceiveFoldersDataSource)Control<BindingSource>("receiveFoldersDataSourceBindingSource").DataSource;
        }

        /// <summary>OK saves every edited option (read back after a reload), Cancel drops them.</summary>
        [Theory]
        [InlineData("buttonOK_Click", true)]
        [InlineData("buttonCancel_Click", false)]
        public void OkSavesOptionsAndCancelDropsThem(string button, bool saved)
        {
            Properties.Settings.Default.showQuickstart = false;
            Properties.Settings.Default.openAfterTransfer = false;
            Properties.Settings.Default.loadOnStartup = false;
            Properties.Settings.Default.fileSort = 1;
            Properties.Settings.Default.resizeImages = 0;
            Properties.Settings.Default.machineName = "before";
            Properties.Settings.Default.Save();
            // A first start registers the start at log-on; the options saved here say it is off.
            AutostartHelper.UnSetAutoStart("melnobex", false);

            ProgramFixture.Ui(() =>
            {
                ProgramFixture.Main.loadFormValuesFromDefaults();
                Control<CheckBox>("showQuickStartOnStartup").Checked = true;
                Control<CheckBox>("openAfterTransfer").Checked = true;
                Control<CheckBox>("loadOnStartup").Checked = true;
                Control<ComboBox>("comboSortOrder").SelectedIndex = 3;
                Control<ComboBox>("comboResize").SelectedIndex = 2;
                Control<TextBox>("textMachineName").Text = "after";
                Click(button);
            });

            Properties.Settings.Default.Reload();
            Assert.Equal(saved, Properties.Settings.Default.showQuickstart);
            Assert.Equal(saved, Properties.Settings.Default.openAfterTransfer);
            Assert.Equal(saved, Properties.Settings.Default.loadOnStartup);
            Assert.Equal(saved, AutostartHelper.IsAutoStartEnabled("melnobex", Application.ExecutablePath));
            Assert.Equal(saved ? 4 : 1, Properties.Settings.Default.fileSort);
            Assert.Equal(saved ? 2 : 0, Properties.Settings.Default.resizeImages);
            Assert.Equal(saved ? "after" : "before", Properties.Settings.Default.machineName);

            ProgramFixture.Ui(() => ProgramFixture.Main.loadFormValuesFromDefaults());
            Assert.Equal(saved, Control<CheckBox>("showQuickStartOnStartup").Checked);
            Assert.Equal(saved ? 3 : 0, Control<ComboBox>("comboSortOrder").SelectedIndex);
            Assert.Equal(saved ? "after" : "before", Control<TextBox>("textMachineName").Text);

            ProgramFixture.Ui(() => Control<CheckBox>("loadOnStartup").Checked = false);
            ProgramFixture.Ui(() => Click("buttonOK_Click"));
            Assert.False(AutostartHelper.IsAutoStartEnabled("melnobex", Application.ExecutablePath));
        }

        /// <summary>
        /// Opening the window shows the saved values, also the first time, whatever an earlier
        /// opening left (a later row current), and the new folder list keeps its column setup.
        /// </summary>
        [Fact]
        public void OpeningShowsTheSavedValues()
        {
            Properties.Settings.Default.showQuickstart = false;
            SaveFolders(3, 0);
            Properties.Settings.Default.showQuickstart = true;
            Properties.Settings.Default.Save();
            ProgramFixture.Ui(() =>
            {
                Click("menuItemSettings_Click");
                Assert.True(Control<CheckBox>("showQuickStartOnStartup").Checked);
                Control<TabControl>("tabControl").SelectedTab = Control<TabPage>("receive");
                DataGridView grid = Control<DataGridView>("receiveFoldersGridView");
                grid.CurrentCell = grid.Rows[2].Cells[1];
            });

            Properties.Settings.Default.receiveDirectories = new ReceiveFoldersDataSource { new ReceiveFolder { path = Path.GetTempPath(), title = "t", active = true } };
            Properties.Settings.Default.Save();
            ProgramFixture.Ui(() =>
            {
                Click("buttonCancel_Click");
                Click("menuItemSettings_Click");
                DataGridView grid = Control<DataGridView>("receiveFoldersGridView");
                Assert.Single(Edited());
                Assert.True(grid.Columns[0].ReadOnly);
                Assert.False(grid.Columns[3].Visible);
                Click("buttonCancel_Click");
            });
        }

        /// <summary>
        /// The defaults, as a first start or Reset (less its question and restart) apply them,
        /// register the start at log-on, and the window shows the option ticked.
        /// </summary>
        [Fact]
        public void TheDefaultsRegisterTheStartAtLogOn()
        {
            AutostartHelper.UnSetAutoStart("melnobex", false);
            ProgramFixture.Ui(() =>
            {
                Properties.Settings.Default.Reset();
                Properties.Settings.Default.Reload();
                typeof(PhotoSync).GetMethod("initDefaultValues", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ProgramFixture.Main, null);
                // The restarted program's Load ends the first run, as later tests expect.
                Properties.Settings.Default.firstRun = false;
                Properties.Settings.Default.Save();
                ProgramFixture.Main.loadFormValuesFromDefaults();
                Assert.True(Control<CheckBox>("loadOnStartup").Checked);
            });
            Assert.True(AutostartHelper.IsAutoStartEnabled("melnobex", Application.ExecutablePath));
        }

        /// <summary>
        /// Deleting the active folder makes the first one active in the edited list; OK saves one
        /// active folder, and each folder keeps its own uuid.
        /// </summary>
        [Fact]
        public void DeletingTheActiveFolderActivatesTheFirst()
        {
            ReceiveFolder[] saved = SaveFolders(3, 1);

            ProgramFixture.Ui(() =>
            {
                Select(1);
                Click("buttonDeleteRow_Click");
                Assert.True(Edited()[0].active);
                Click("buttonOK_Click");
            });

            Properties.Settings.Default.Reload();
            ReceiveFoldersDataSource folders = Properties.Settings.Default.receiveDirectories;
            Assert.Equal(new[] { saved[0].uuid, saved[2].uuid }, folders.Select(f => f.uuid));
            Assert.Equal(new[] { true, false }, folders.Select(f => f.active));
        }

        /// <summary>Activate and a click in the first column leave only that folder active.</summary>
        [Theory]
        [InlineData("buttonSelectFolder_Click")]
        [InlineData("receiveFoldersGridView_CellClick")]
        public void ActivatingAFolderDeactivatesTheOthers(string handler)
        {
            SaveFolders(3, 0);

            ProgramFixture.Ui(() =>
            {
                Click(handler, Select(2), new DataGridViewCellEventArgs(0, 2));
                Click("buttonOK_Click");
            });

            Properties.Settings.Default.Reload();
            Assert.Equal(new[] { false, false, true }, Properties.Settings.Default.receiveDirectories.Select(f => f.active));
        }

        /// <summary>
        /// An empty title is refused and keeps its editor open; the window still opens again after
        /// Cancel, with the saved titles.
        /// </summary>
        [Fact]
        public void TheWindowOpensAgainAfterARefusedEmptyTitle()
        {
            SaveFolders(2, 0);
            ProgramFixture.Ui(() =>
            {
                Click("menuItemSettings_Click");
                Control<TabControl>("tabControl").SelectedTab = Control<TabPage>("receive");
                DataGridView grid = Select(1);
                Click("buttonEditTitle_Click");
                grid.EditingControl.Text = "";
                Assert.False(grid.EndEdit());
                Click("buttonCancel_Click");
                Click("menuItemSettings_Click");
                Assert.Equal(new[] { "f0", "f1" }, Edited().Select(f => f.title));
                Click("buttonCancel_Click");
            });
        }

        /// <summary>OK with autotransfer switched off stops the timer that runs for it.</summary>
        [Fact]
        public void OkStopsTheAutotransferTimer()
        {
            FieldInfo timer = typeof(PhotoSync).GetField("autotransferTimer", BindingFlags.NonPublic | BindingFlags.Instance);
            ProgramFixture.Ui(() =>
            {
                ProgramFixture.Main.loadFormValuesFromDefaults();
                Control<TextBox>("textBoxAutotransferFilename").Text = "handover.jpg";
                Control<TextBox>("textBoxAutotransferTargetAlbum").Text = "album";
                Control<TextBox>("textBoxAutotransferDevice").Text = "phone";
                Control<TextBox>("textBoxAutotransferPath").Text = Path.GetTempPath();
                Control<CheckBox>("checkBoxEnableAutotransfer").Checked = true;
                Click("buttonOK_Click");
            });
            Assert.NotNull(timer.GetValue(ProgramFixture.Main));

            ProgramFixture.Ui(() =>
            {
                Control<CheckBox>("checkBoxEnableAutotransfer").Checked = false;
                Click("buttonOK_Click");
            });
            Assert.Null(timer.GetValue(ProgramFixture.Main));
        }
    }
}
