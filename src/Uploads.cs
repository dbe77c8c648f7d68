/*
 * Dialog holding a single list view whose layout comes from resources. It only builds the control:
 * it adds no items and handles no events.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace PhotoSync
{
    public class Uploads : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ListView listView1;

        public Uploads()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Uploads));
            this.listView1 = new ListView();
            this.SuspendLayout();
            // 
            // listView1
            // 
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // Uploads
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listView1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Uploads";
            this.ResumeLayout(false);
        }
    }
}
