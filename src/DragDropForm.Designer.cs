namespace PhotoSync {
    using System;
    using System.Windows.Forms;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Windows.Forms", "11.0.0.0")]
    partial class DragDropForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DragDropForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.photoSyncMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemSyncFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSend = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDragDrop = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemRestartPhotoSyncService = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemHelpCenter = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAppLog = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemQuickstart = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCheckForUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.labelRightClick = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.photoSyncMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(114)))), ((int)(((byte)(114)))), ((int)(((byte)(113)))));
            this.pictureBox1.Image = global::PhotoSync.Properties.Resources.drag_and_drop;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.ImageKey = global::PhotoSync.Strings.StorageLocation;
            this.label1.Name = "label1";
            // 
            // photoSyncMenu
            // 
            this.photoSyncMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemSyncFolder,
            this.menuItemSend,
            this.menuItemDragDrop,
            this.toolStripMenuItem4,
            this.menuItemRestartPhotoSyncService,
            this.toolStripMenuItem3,
            this.menuItemSettings,
            this.menuItemHelp,
            this.toolStripMenuItem2,
            this.menuItemQuickstart,
            this.menuItemCheckForUpdates,
            this.menuItemAbout,
            this.toolStripMenuItem1,
            this.menuItemQuit});
            this.photoSyncMenu.Name = "photoSyncMenu";
            resources.ApplyResources(this.photoSyncMenu, "photoSyncMenu");
            this.photoSyncMenu.Opening += new System.ComponentModel.CancelEventHandler(this.photoSyncMenu_Opening);
            // 
            // menuItemSyncFolder
            // 
            this.menuItemSyncFolder.Name = "menuItemSyncFolder";
            resources.ApplyResources(this.menuItemSyncFolder, "menuItemSyncFolder");
            this.menuItemSyncFolder.Click += new System.EventHandler(this.menuItemSyncFolder_Click);
            // 
            // menuItemSend
            // 
            this.menuItemSend.Name = "menuItemSend";
            resources.ApplyResources(this.menuItemSend, "menuItemSend");
            this.menuItemSend.Click += new System.EventHandler(this.menuItemSend_Click);
            // 
            // menuItemDragDrop
            // 
            this.menuItemDragDrop.Name = "menuItemDragDrop";
            resources.ApplyResources(this.menuItemDragDrop, "menuItemDragDrop");
            this.menuItemDragDrop.Click += new System.EventHandler(this.menuItemDragDrop_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // menuItemRestartPhotoSyncService
            // 
            this.menuItemRestartPhotoSyncService.Name = "menuItemRestartPhotoSyncService";
            resources.ApplyResources(this.menuItemRestartPhotoSyncService, "menuItemRestartPhotoSyncService");
            this.menuItemRestartPhotoSyncService.Click += new System.EventHandler(this.menuItemRestartPhotoSyncService_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Name = "menuItemSettings";
            resources.ApplyResources(this.menuItemSettings, "menuItemSettings");
            this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemHelpCenter,
            this.menuItemSupport,
            this.menuItemAppLog});
            this.menuItemHelp.Name = "menuItemHelp";
            resources.ApplyResources(this.menuItemHelp, "menuItemHelp");
            // 
            // menuItemHelpCenter
            // 
            this.menuItemHelpCenter.Name = "menuItemHelpCenter";
            resources.ApplyResources(this.menuItemHelpCenter, "menuItemHelpCenter");
            this.menuItemHelpCenter.Click += new System.EventHandler(this.menuItemHelpCenter_Click);
            // 
            // menuItemSupport
            // 
            this.menuItemSupport.Name = "menuItemSupport";
            resources.ApplyResources(this.menuItemSupport, "menuItemSupport");
            this.menuItemSupport.Click += new System.EventHandler(this.menuItemSupport_Click);
            // 
            // menuItemAppLog
            // 
            this.menuItemAppLog.Name = "menuItemAppLog";
            resources.ApplyResources(this.menuItemAppLog, "menuItemAppLog");
            this.menuItemAppLog.Click += new System.EventHandler(this.menuItemAppLog_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // menuItemQuickstart
            // 
            this.menuItemQuickstart.Name = "menuItemQuickstart";
            resources.ApplyResources(this.menuItemQuickstart, "menuItemQuickstart");
            this.menuItemQuickstart.Click += new System.EventHandler(this.menuItemQuickstart_Click);
            // 
            // menuItemCheckForUpdates
            // 
            this.menuItemCheckForUpdates.Name = "menuItemCheckForUpdates";
            resources.ApplyResources(this.menuItemCheckForUpdates, "menuItemCheckForUpdates");
            this.menuItemCheckForUpdates.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Name = "menuItemAbout";
            resources.ApplyResources(this.menuItemAbout, "menuItemAbout");
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // menuItemQuit
            // 
            this.menuItemQuit.Name = "menuItemQuit";
            resources.ApplyResources(this.menuItemQuit, "menuItemQuit");
            this.menuItemQuit.Click += new System.EventHandler(this.menuItemQuit_Click);
            // 
            // labelRightClick
            // 
            resources.ApplyResources(this.labelRightClick, "labelRightClick");
            this.labelRightClick.ForeColor = System.Drawing.Color.White;
            this.labelRightClick.ImageKey = global::PhotoSync.Strings.StorageLocation;
            this.labelRightClick.Name = "labelRightClick";
            // 
            // DragDropForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(114)))), ((int)(((byte)(114)))), ((int)(((byte)(113)))));
            this.ContextMenuStrip = this.photoSyncMenu;
            this.Controls.Add(this.labelRightClick);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DragDropForm";
            this.Opacity = 0.7D;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DragDropForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.photoSyncMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private ContextMenuStrip photoSyncMenu;
        private ToolStripMenuItem menuItemSettings;
        private ToolStripMenuItem menuItemAbout;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem menuItemDragDrop;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem menuItemQuit;
        private ToolStripMenuItem menuItemSyncFolder;
        private ToolStripMenuItem menuItemSend;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem menuItemRestartPhotoSyncService;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem menuItemHelp;
        private ToolStripMenuItem menuItemQuickstart;
        private ToolStripMenuItem menuItemCheckForUpdates;
        private ToolStripMenuItem menuItemHelpCenter;
        private ToolStripMenuItem menuItemSupport;
        private ToolStripMenuItem menuItemAppLog;
        private Label labelRightClick;


    }
}
