/*
 * Checks the Explorer context-menu entries under HKEY_CLASSES_ROOT, both for all files and for
 * folders. One test runs Program.Main through reflection with the "-shellExtension" argument. The
 * other ticks the settings window's option and invokes its OK handler. Each test reads the
 * registry back, first after adding the entries and then after removing them.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace PhotoSync.Tests
{
    public class ContextMenuTests
    {
        /// <summary>
        /// The two keys are for any file (*) and for directories, and each has a command subkey.
        /// </summary>
        private static readonly string[] Keys = { @"*\shell\melnobex", @"Directory\shell\melnobex" };

        /// <summary>
        /// Main is not public, so it is found through reflection and given the arguments as one
        /// string array, as a command-line start would.
        /// </summary>
        private static void RunMain(params string[] args)
        {
            typeof(PhotoSync).Assembly.GetType("PhotoSync.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { args });
        }

        /// <summary>The elevated "-shellExtension 1" start writes the entries, "0" removes them.</summary>
        [Fact]
        public void ShellExtensionStartWritesAndRemovesEntries()
        {
            RunMain("-shellExtension", "1");
            foreach (string name in Keys)
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(name))
                using (RegistryKey command = key.OpenSubKey("command"))
                {
                    Assert.Equal(Strings.sendToPhotoSync, key.GetValue(""));
                    // %1 is where the shell puts the clicked path. The command passes it with
                    // -useOldInstance.
                    Assert.EndsWith("\" -useOldInstance \"%1\"", (string)command.GetValue(""));
                }
            }

            RunMain("-shellExtension", "0");
            foreach (string name in Keys)
                Assert.Null(Registry.ClassesRoot.OpenSubKey(name));
        }

        /// <summary>The settings window's option writes the same entries on OK, and removes them unticked.</summary>
        [Fact]
        public void SettingsOptionWritesAndRemovesEntries()
        {
            // The program's start reloads the settings, so it comes first.
            ProgramFixture.Main.ToString();
            foreach (bool ticked in new[] { true, false })
            {
                // The opposite value is saved first, so a passing assert shows that OK changed the
                // value and did not just keep it.
                Properties.Settings.Default.shellExtension = !ticked;
                Properties.Settings.Default.Save();
                ProgramFixture.Ui(() =>
                {
                    ProgramFixture.Main.loadFormValuesFromDefaults();
                    ((CheckBox)ProgramFixture.Main.Controls.Find("shellExtension", true)[0]).Checked = ticked;
                    typeof(PhotoSync).GetMethod("buttonOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(ProgramFixture.Main, new object[] { null, EventArgs.Empty });
                });
                // Reloading reads the saved settings, so the check covers what OK persisted.
                Properties.Settings.Default.Reload();
                Assert.Equal(ticked, Properties.Settings.Default.shellExtension);
                foreach (string name in Keys)
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(name))
                        Assert.Equal(ticked ? Strings.sendToPhotoSync : null, key == null ? null : key.GetValue(""));
            }
        }
    }
}
