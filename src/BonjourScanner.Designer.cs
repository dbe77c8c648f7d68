using ZeroconfService;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace PhotoSync
{
    partial class BonjourScanner
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BonjourScanner));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelFoundDevices = new System.Windows.Forms.Label();
            this.buttonSend = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.busySpinner = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.gridView = new System.Windows.Forms.DataGridView();
            this.albumList = new System.Windows.Forms.ComboBox();
            this.labelFolder = new System.Windows.Forms.Label();
            this.modeSelection = new System.Windows.Forms.ComboBox();
            this.manualPanel = new System.Windows.Forms.Panel();
            this.labelDeviceStatus = new System.Windows.Forms.Label();
            this.buttonCheck = new System.Windows.Forms.Button();
            this.textPort = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textIP = new System.Windows.Forms.TextBox();
            this.labelHttp = new System.Windows.Forms.Label();
            this.syncButton = new System.Windows.Forms.PictureBox();
            this.labelInstructions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.busySpinner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.manualPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.syncButton)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::PhotoSync.Properties.Resources.appicon_128;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // labelFoundDevices
            // 
            resources.ApplyResources(this.labelFoundDevices, "labelFoundDevices");
            this.labelFoundDevices.Name = "labelFoundDevices";
            // 
            // buttonSend
            // 
            resources.ApplyResources(this.buttonSend, "buttonSend");
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // busySpinner
            // 
            this.busySpinner.Image = global::PhotoSync.Properties.Resources.spinner;
            resources.ApplyResources(this.busySpinner, "busySpinner");
            this.busySpinner.Name = "busySpinner";
            this.busySpinner.TabStop = false;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // gridView
            // 
            this.gridView.AllowUserToAddRows = false;
            this.gridView.AllowUserToDeleteRows = false;
            this.gridView.BackgroundColor = System.Drawing.Color.White;
            this.gridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.gridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.gridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.gridView, "gridView");
            this.gridView.Name = "gridView";
            this.gridView.ReadOnly = true;
            this.gridView.RowHeadersVisible = false;
            this.gridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridView.SelectionChanged += new System.EventHandler(this.gridView_SelectionChanged);
            // 
            // albumList
            // 
            this.albumList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.albumList.FormattingEnabled = true;
            resources.ApplyResources(this.albumList, "albumList");
            this.albumList.Name = "albumList";
            this.albumList.SelectedIndexChanged += new System.EventHandler(this.albumList_SelectedIndexChanged);
            // 
            // labelFolder
            // 
            resources.ApplyResources(this.labelFolder, "labelFolder");
            this.labelFolder.Name = "labelFolder";
            // 
            // modeSelection
            // 
            this.modeSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modeSelection.FormattingEnabled = true;
            resources.ApplyResources(this.modeSelection, "modeSelection");
            this.modeSelection.Name = "modeSelection";
            this.modeSelection.SelectedIndexChanged += new System.EventHandler(this.modeSelection_SelectedIndexChanged);
            // 
            // manualPanel
            // 
            this.manualPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.manualPanel.Controls.Add(this.labelDeviceStatus);
            this.manualPanel.Controls.Add(this.buttonCheck);
            this.manualPanel.Controls.Add(this.textPort);
            this.manualPanel.Controls.Add(this.label4);
            this.manualPanel.Controls.Add(this.textIP);
            this.manualPanel.Controls.Add(this.labelHttp);
            this.manualPanel.Controls.Add(this.syncButton);
            this.manualPanel.Controls.Add(this.labelInstructions);
            resources.ApplyResources(this.manualPanel, "manualPanel");
            this.manualPanel.Name = "manualPanel";
            // 
            // labelDeviceStatus
            // 
            this.labelDeviceStatus.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelDeviceStatus, "labelDeviceStatus");
            this.labelDeviceStatus.ForeColor = System.Drawing.Color.Black;
            this.labelDeviceStatus.Name = "labelDeviceStatus";
            // 
            // buttonCheck
            // 
            resources.ApplyResources(this.buttonCheck, "buttonCheck");
            this.buttonCheck.Name = "buttonCheck";
            this.buttonCheck.UseVisualStyleBackColor = true;
            this.buttonCheck.Click += new System.EventHandler(this.buttonCheck_Click);
            // 
            // textPort
            // 
            resources.ApplyResources(this.textPort, "textPort");
            this.textPort.Name = "textPort";
            this.textPort.TextChanged += new System.EventHandler(this.textPort_TextChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textIP
            // 
            resources.ApplyResources(this.textIP, "textIP");
            this.textIP.Name = "textIP";
            this.textIP.TextChanged += new System.EventHandler(this.textIP_TextChanged);
            // 
            // labelHttp
            // 
            resources.ApplyResources(this.labelHttp, "labelHttp");
            this.labelHttp.Name = "labelHttp";
            // 
            // syncButton
            // 
            this.syncButton.Image = global::PhotoSync.Properties.Resources.syncButton_32;
            resources.ApplyResources(this.syncButton, "syncButton");
            this.syncButton.Name = "syncButton";
            this.syncButton.TabStop = false;
            // 
            // labelInstructions
            // 
            resources.ApplyResources(this.labelInstructions, "labelInstructions");
            this.labelInstructions.Name = "labelInstructions";
            // 
            // BonjourScanner
            // 
            this.AcceptButton = this.buttonSend;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ControlBox = false;
            this.Controls.Add(this.manualPanel);
            this.Controls.Add(this.modeSelection);
            this.Controls.Add(this.labelFolder);
            this.Controls.Add(this.albumList);
            this.Controls.Add(this.gridView);
            this.Controls.Add(this.busySpinner);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.labelFoundDevices);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BonjourScanner";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.busySpinner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.manualPanel.ResumeLayout(false);
            this.manualPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.syncButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelFoundDevices;
        private System.Windows.Forms.Button buttonSend;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.PictureBox busySpinner;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGridView gridView;
        private System.Windows.Forms.ComboBox albumList;
        private System.Windows.Forms.Label labelFolder;
        private System.Windows.Forms.ComboBox modeSelection;
        private System.Windows.Forms.Panel manualPanel;
        private System.Windows.Forms.PictureBox syncButton;
        private System.Windows.Forms.Label labelInstructions;
        private System.Windows.Forms.Button buttonCheck;
        private System.Windows.Forms.TextBox textPort;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textIP;
        private System.Windows.Forms.Label labelHttp;
        private System.Windows.Forms.Label labelDeviceStatus;
    }
}
