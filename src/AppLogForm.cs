/*
 * Displays the application's log file read-only and lets the user truncate it. The constructor
 * loads the file text, shows an error message in its place if reading fails, and puts the caret at
 * the end.
 */
using System;
using System.IO;
using System.Text;

namespace PhotoSync
{
    public partial class AppLogForm : System.Windows.Forms.Form
    {
        public AppLogForm()
        {
            InitializeComponent();

            this.Text = global::PhotoSync.Strings.applog;
            labelLogField.Text = global::PhotoSync.Strings.labelLogField;
            button1.Text = global::PhotoSync.Strings.Close;
            buttonClear.Text = global::PhotoSync.Strings.Clear;

            try
            {
                logtext.Text = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"melnobex","Logs","melnobex-log.txt"),Encoding.Default);
            }
            catch (Exception ex)
            {
                logtext.Text = global::PhotoSync.Strings.msgCannotReadLogfile + ": " + ex.Message;
            }
            // Puts the caret after the last character of whatever text was loaded, log or error
            // message.
            logtext.SelectionStart = logtext.Text.Length;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            // File.Create truncates the file to zero length, creating it if absent; Close releases
            // the handle so the following read can open it and show the now-empty log.
            File.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "melnobex", "Logs", "melnobex-log.txt")).Close();
            logtext.Text = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "melnobex", "Logs", "melnobex-log.txt"), Encoding.Default);
        }
    }
}
