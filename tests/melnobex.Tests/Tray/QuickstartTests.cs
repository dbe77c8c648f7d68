using System.Windows.Forms;
using Xunit;

namespace PhotoSync.Tests
{
    /// <summary>The quick start window, on the program's UI thread.</summary>
    public class QuickstartTests
    {
        /// <summary>"Don't show again" clears and saves the option; "later" keeps it.</summary>
        [Theory]
        [InlineData("buttonDontShowAgain", false)]
        [InlineData("buttonLater", true)]
        public void ShowAtStartOption(string button, bool expected)
        {
            // The program's start reloads the settings, so it comes first.
            ProgramFixture.Main.ToString();
            Properties.Settings.Default.showQuickstart = true;
            Properties.Settings.Default.Save();

            Assert.True(ProgramFixture.Ui(() =>
            {
                QuickstartForm form = new QuickstartForm(true);
                form.Show();
                ((Button)form.Controls.Find(button, true)[0]).PerformClick();
                return form.IsDisposed;
            }));
            Properties.Settings.Default.Reload();
            Assert.Equal(expected, Properties.Settings.Default.showQuickstart);
        }

        /// <summary>The window from the menu and the first start only continues.</summary>
        [Fact]
        public void MenuWindowOffersNoDontShowAgain()
        {
            ProgramFixture.Ui(() =>
            {
                using (QuickstartForm form = new QuickstartForm())
                {
                    Assert.Empty(form.Controls.Find("buttonDontShowAgain", true));
                    Assert.Single(form.Controls.Find("buttonContinue", true));
                }
            });
        }
    }
}
