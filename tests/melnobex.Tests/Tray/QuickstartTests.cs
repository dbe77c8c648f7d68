using System.Windows.Forms;
using Xunit;

namespace PhotoSync.Tests
{
    public class QuickstartTests
    {
        /// <summary>"Don't show again" clears and saves the option; "later" keeps it.</summary>
        [Theory]
        [InlineData("buttonDontShowAgain", false)]
        [InlineData("buttonLater", true)]
        public void ShowAtStartOption(string button, bool expected)
        {
            Properties.Settings.Default.showQuickstart = true;
            Properties.Settings.Default.Save();

            QuickstartForm form = new QuickstartForm(true);
            form.Show();
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();

            Assert.True(form.IsDisposed);
            Properties.Settings.Default.Reload();
            Assert.Equal(expected, Properties.Settings.Default.showQuickstart);
        }

        /// <summary>The window from the menu and the first start only continues.</summary>
        [Fact]
        public void MenuWindowOffersNoDontShowAgain()
        {
            using (QuickstartForm form = new QuickstartForm())
            {
                Assert.Empty(form.Controls.Find("buttonDontShowAgain", true));
                Assert.Single(form.Controls.Find("buttonContinue", true));
            }
        }
    }
}
