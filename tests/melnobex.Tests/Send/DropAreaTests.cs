using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PhotoSync.Tests
{
    /// <summary>The drop area, on the program's UI thread.</summary>
    public class DropAreaTests
    {
        /// <summary>Asked for again, as by a start with -openDDOnStartup, the open area stays the only one; Hide hides it.</summary>
        [Fact]
        public void OneDropAreaAtATime()
        {
            ProgramFixture.Ui(() =>
            {
                ProgramFixture.Main.sendFiles(new[] { "-openDDOnStartup" });
                ProgramFixture.Main.sendFiles(new[] { "-openDDOnStartup" });
                Assert.Single(Application.OpenForms.OfType<DragDropForm>());
                ProgramFixture.Main.hideDragDropForm();
                Assert.Empty(Application.OpenForms.OfType<DragDropForm>());
            });
        }

        /// <summary>A drop that yields no files, after a drop of files, queues nothing to send.</summary>
        [Fact]
        public void ADropWithoutFilesSendsNothing()
        {
            ProgramFixture.Ui(() =>
            {
                ProgramFixture.Main.showDragDropForm();
                DragDropForm area = Application.OpenForms.OfType<DragDropForm>().Single();
                FieldInfo files = typeof(DragDropForm).GetField("files", BindingFlags.NonPublic | BindingFlags.Instance);
                files.SetValue(area, new[] { "/tmp/melnobex-tests/earlier.jpg" });   // the last drop's files

                DragEventArgs text = new DragEventArgs(new DataObject(DataFormats.Text, "plain words"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                typeof(DragDropForm).GetMethod("DragDropForm_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(area, new object[] { area, text });

                Assert.Null(files.GetValue(area));
                Assert.True(area.AllowDrop);
                ProgramFixture.Main.hideDragDropForm();
            });
        }
    }
}
