using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSync
{
    /// <summary>
    /// Asks for the name of a new album on the device, suggesting the name of the folder the
    /// files come from. albumname holds the name after Create and stays empty on cancel.
    /// </summary>
    public class CreateNewAlbum : Form
    {
        public string albumname = "";

        private TextBox textName;

        public CreateNewAlbum(string lastParentDirectory)
            : this(Strings.titleCreateNewAlbum, Strings.labelAlbumName, lastParentDirectory)
        {
        }

        protected CreateNewAlbum(string title, string description, string suggestion)
        {
            Label label = new Label() { Text = description, Location = new Point(12, 12), Size = new Size(336, 34) };
            textName = new TextBox() { Text = suggestion, Location = new Point(12, 50), Width = 336 };
            Button buttonCreate = new Button() { Text = Strings.create, Location = new Point(192, 84), Size = new Size(75, 25) };
            Button buttonCancel = new Button() { Text = Strings.Cancel, Location = new Point(273, 84), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            buttonCreate.Click += buttonCreate_Click;

            Text = title;
            ClientSize = new Size(360, 121);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = buttonCreate;
            CancelButton = buttonCancel;
            Controls.AddRange(new Control[] { label, textName, buttonCreate, buttonCancel });
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            albumname = textName.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
