/*
 * Fixed-size dialog that shows release notes in an embedded browser, with a localized title and a
 * Close button. The Close button, also the accept button so Enter triggers it, just closes the
 * form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PhotoSync
{
    public class VersionInformationForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private WebBrowser releaseNotes;
        private Button buttonClose;

        public VersionInformationForm()
        {
            InitializeComponent();
            this.Text = Strings.versionInformation;
            buttonClose.Text = Strings.Close;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The browser loads one fixed page. Navigation, drops, its context menu and script error
        /// dialogs are all turned off, so it stays on that page.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VersionInformationForm));
            this.panel1 = new Panel();
            this.releaseNotes = new WebBrowser();
            this.buttonClose = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.releaseNotes);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // releaseNotes
            // 
            this.releaseNotes.AllowNavigation = false;
            this.releaseNotes.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.releaseNotes, "releaseNotes");
            this.releaseNotes.IsWebBrowserContextMenuEnabled = false;
            this.releaseNotes.Name = "releaseNotes";
            this.releaseNotes.ScriptErrorsSuppressed = true;
            this.releaseNotes.Url = new Uri("https://www.vendor.example/app/en/releasenotes.html", UriKind.Absolute);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            // 
            // VersionInformationForm
            // 
            this.AcceptButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionInformationForm";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
