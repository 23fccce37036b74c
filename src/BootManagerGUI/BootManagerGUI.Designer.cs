namespace BootManagerGUI
{
    partial class BootManagerGUI
    {
        private System.ComponentModel.IContainer components = null;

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
            this.gbConnection = new System.Windows.Forms.GroupBox();
            this.lPort = new System.Windows.Forms.Label();
            this.cbPort = new System.Windows.Forms.ComboBox();
            this.lBaud = new System.Windows.Forms.Label();
            this.cbBaud = new System.Windows.Forms.ComboBox();
            this.bConnect = new System.Windows.Forms.Button();
            this.gbFirmware = new System.Windows.Forms.GroupBox();
            this.tbFile = new System.Windows.Forms.TextBox();
            this.bBrowse = new System.Windows.Forms.Button();
            this.lSize = new System.Windows.Forms.Label();
            this.bClear = new System.Windows.Forms.Button();
            this.gbTarget = new System.Windows.Forms.GroupBox();
            this.lVersionCaption = new System.Windows.Forms.Label();
            this.lVersion = new System.Windows.Forms.Label();
            this.lTargetCaption = new System.Windows.Forms.Label();
            this.lTarget = new System.Windows.Forms.Label();
            this.lStatusCaption = new System.Windows.Forms.Label();
            this.lStatus = new System.Windows.Forms.Label();
            this.lFirmwareCaption = new System.Windows.Forms.Label();
            this.lFirmware = new System.Windows.Forms.Label();
            this.bPoll = new System.Windows.Forms.Button();
            this.bQuery = new System.Windows.Forms.Button();
            this.bRun = new System.Windows.Forms.Button();
            this.bProgram = new System.Windows.Forms.Button();
            this.bUpload = new System.Windows.Forms.Button();
            this.bSettings = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.gbConnection.SuspendLayout();
            this.gbFirmware.SuspendLayout();
            this.gbTarget.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbConnection
            // 
            this.gbConnection.Controls.Add(this.lPort);
            this.gbConnection.Controls.Add(this.cbPort);
            this.gbConnection.Controls.Add(this.lBaud);
            this.gbConnection.Controls.Add(this.cbBaud);
            this.gbConnection.Controls.Add(this.bConnect);
            this.gbConnection.Location = new System.Drawing.Point(3, 5);
            this.gbConnection.Name = "gbConnection";
            this.gbConnection.Size = new System.Drawing.Size(454, 50);
            this.gbConnection.TabIndex = 0;
            this.gbConnection.TabStop = false;
            this.gbConnection.Text = "Connection";
            // 
            // lPort
            // 
            this.lPort.AutoSize = true;
            this.lPort.Location = new System.Drawing.Point(10, 22);
            this.lPort.Name = "lPort";
            this.lPort.Size = new System.Drawing.Size(26, 13);
            this.lPort.TabIndex = 0;
            this.lPort.Text = "Port";
            // 
            // cbPort
            // 
            this.cbPort.Location = new System.Drawing.Point(45, 19);
            this.cbPort.Name = "cbPort";
            this.cbPort.Size = new System.Drawing.Size(150, 21);
            this.cbPort.TabIndex = 1;
            this.cbPort.Validated += new System.EventHandler(this.SerialParams_Changed);
            // 
            // lBaud
            // 
            this.lBaud.AutoSize = true;
            this.lBaud.Location = new System.Drawing.Point(210, 22);
            this.lBaud.Name = "lBaud";
            this.lBaud.Size = new System.Drawing.Size(32, 13);
            this.lBaud.TabIndex = 2;
            this.lBaud.Text = "Baud";
            // 
            // cbBaud
            // 
            this.cbBaud.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBaud.Items.AddRange(new object[] {
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.cbBaud.Location = new System.Drawing.Point(250, 19);
            this.cbBaud.Name = "cbBaud";
            this.cbBaud.Size = new System.Drawing.Size(90, 21);
            this.cbBaud.TabIndex = 3;
            this.cbBaud.SelectedIndexChanged += new System.EventHandler(this.SerialParams_Changed);
            // 
            // bConnect
            // 
            this.bConnect.Location = new System.Drawing.Point(360, 17);
            this.bConnect.Name = "bConnect";
            this.bConnect.Size = new System.Drawing.Size(85, 23);
            this.bConnect.TabIndex = 4;
            this.bConnect.Text = "C&onnect";
            this.bConnect.UseVisualStyleBackColor = true;
            this.bConnect.Click += new System.EventHandler(this.bConnect_Click);
            // 
            // gbFirmware
            // 
            this.gbFirmware.Controls.Add(this.tbFile);
            this.gbFirmware.Controls.Add(this.bBrowse);
            this.gbFirmware.Controls.Add(this.lSize);
            this.gbFirmware.Controls.Add(this.bClear);
            this.gbFirmware.Location = new System.Drawing.Point(3, 60);
            this.gbFirmware.Name = "gbFirmware";
            this.gbFirmware.Size = new System.Drawing.Size(454, 75);
            this.gbFirmware.TabIndex = 1;
            this.gbFirmware.TabStop = false;
            this.gbFirmware.Text = "Firmware file";
            // 
            // tbFile
            // 
            this.tbFile.Location = new System.Drawing.Point(10, 20);
            this.tbFile.Name = "tbFile";
            this.tbFile.ReadOnly = true;
            this.tbFile.Size = new System.Drawing.Size(340, 20);
            this.tbFile.TabIndex = 0;
            // 
            // bBrowse
            // 
            this.bBrowse.Location = new System.Drawing.Point(360, 18);
            this.bBrowse.Name = "bBrowse";
            this.bBrowse.Size = new System.Drawing.Size(85, 23);
            this.bBrowse.TabIndex = 1;
            this.bBrowse.Text = "&Browse...";
            this.bBrowse.UseVisualStyleBackColor = true;
            this.bBrowse.Click += new System.EventHandler(this.bBrowse_Click);
            // 
            // lSize
            // 
            this.lSize.AutoSize = true;
            this.lSize.Location = new System.Drawing.Point(10, 50);
            this.lSize.Name = "lSize";
            this.lSize.Size = new System.Drawing.Size(86, 13);
            this.lSize.TabIndex = 2;
            this.lSize.Text = "No file selected";
            // 
            // bClear
            // 
            this.bClear.Location = new System.Drawing.Point(360, 46);
            this.bClear.Name = "bClear";
            this.bClear.Size = new System.Drawing.Size(85, 23);
            this.bClear.TabIndex = 3;
            this.bClear.Text = "C&lear";
            this.bClear.UseVisualStyleBackColor = true;
            this.bClear.Click += new System.EventHandler(this.bClear_Click);
            // 
            // gbTarget
            // 
            this.gbTarget.Controls.Add(this.lVersionCaption);
            this.gbTarget.Controls.Add(this.lVersion);
            this.gbTarget.Controls.Add(this.lTargetCaption);
            this.gbTarget.Controls.Add(this.lTarget);
            this.gbTarget.Controls.Add(this.lStatusCaption);
            this.gbTarget.Controls.Add(this.lStatus);
            this.gbTarget.Controls.Add(this.lFirmwareCaption);
            this.gbTarget.Controls.Add(this.lFirmware);
            this.gbTarget.Location = new System.Drawing.Point(3, 140);
            this.gbTarget.Name = "gbTarget";
            this.gbTarget.Size = new System.Drawing.Size(454, 95);
            this.gbTarget.TabIndex = 2;
            this.gbTarget.TabStop = false;
            this.gbTarget.Text = "Target";
            // 
            // lVersionCaption
            // 
            this.lVersionCaption.AutoSize = true;
            this.lVersionCaption.Location = new System.Drawing.Point(10, 20);
            this.lVersionCaption.Name = "lVersionCaption";
            this.lVersionCaption.Size = new System.Drawing.Size(45, 13);
            this.lVersionCaption.TabIndex = 0;
            this.lVersionCaption.Text = "Version:";
            // 
            // lVersion
            // 
            this.lVersion.AutoSize = true;
            this.lVersion.Location = new System.Drawing.Point(80, 20);
            this.lVersion.Name = "lVersion";
            this.lVersion.Size = new System.Drawing.Size(53, 13);
            this.lVersion.TabIndex = 1;
            this.lVersion.Text = "Unknown";
            // 
            // lTargetCaption
            // 
            this.lTargetCaption.AutoSize = true;
            this.lTargetCaption.Location = new System.Drawing.Point(10, 38);
            this.lTargetCaption.Name = "lTargetCaption";
            this.lTargetCaption.Size = new System.Drawing.Size(41, 13);
            this.lTargetCaption.TabIndex = 2;
            this.lTargetCaption.Text = "Target:";
            // 
            // lTarget
            // 
            this.lTarget.AutoSize = true;
            this.lTarget.Location = new System.Drawing.Point(80, 38);
            this.lTarget.Name = "lTarget";
            this.lTarget.Size = new System.Drawing.Size(53, 13);
            this.lTarget.TabIndex = 3;
            this.lTarget.Text = "Unknown";
            // 
            // lStatusCaption
            // 
            this.lStatusCaption.AutoSize = true;
            this.lStatusCaption.Location = new System.Drawing.Point(10, 56);
            this.lStatusCaption.Name = "lStatusCaption";
            this.lStatusCaption.Size = new System.Drawing.Size(40, 13);
            this.lStatusCaption.TabIndex = 4;
            this.lStatusCaption.Text = "Status:";
            // 
            // lStatus
            // 
            this.lStatus.AutoSize = true;
            this.lStatus.Location = new System.Drawing.Point(80, 56);
            this.lStatus.Name = "lStatus";
            this.lStatus.Size = new System.Drawing.Size(53, 13);
            this.lStatus.TabIndex = 5;
            this.lStatus.Text = "Unknown";
            // 
            // lFirmwareCaption
            // 
            this.lFirmwareCaption.AutoSize = true;
            this.lFirmwareCaption.Location = new System.Drawing.Point(10, 74);
            this.lFirmwareCaption.Name = "lFirmwareCaption";
            this.lFirmwareCaption.Size = new System.Drawing.Size(52, 13);
            this.lFirmwareCaption.TabIndex = 6;
            this.lFirmwareCaption.Text = "Firmware:";
            // 
            // lFirmware
            // 
            this.lFirmware.AutoSize = true;
            this.lFirmware.Location = new System.Drawing.Point(80, 74);
            this.lFirmware.Name = "lFirmware";
            this.lFirmware.Size = new System.Drawing.Size(53, 13);
            this.lFirmware.TabIndex = 7;
            this.lFirmware.Text = "Unknown";
            // 
            // bPoll
            // 
            this.bPoll.Location = new System.Drawing.Point(3, 242);
            this.bPoll.Name = "bPoll";
            this.bPoll.Size = new System.Drawing.Size(70, 23);
            this.bPoll.TabIndex = 3;
            this.bPoll.Text = "&Poll";
            this.bPoll.UseVisualStyleBackColor = true;
            this.bPoll.Click += new System.EventHandler(this.bPoll_Click);
            // 
            // bQuery
            // 
            this.bQuery.Location = new System.Drawing.Point(79, 242);
            this.bQuery.Name = "bQuery";
            this.bQuery.Size = new System.Drawing.Size(70, 23);
            this.bQuery.TabIndex = 4;
            this.bQuery.Text = "&Query";
            this.bQuery.UseVisualStyleBackColor = true;
            this.bQuery.Click += new System.EventHandler(this.bQuery_Click);
            // 
            // bRun
            // 
            this.bRun.Location = new System.Drawing.Point(155, 242);
            this.bRun.Name = "bRun";
            this.bRun.Size = new System.Drawing.Size(70, 23);
            this.bRun.TabIndex = 5;
            this.bRun.Text = "&Run";
            this.bRun.UseVisualStyleBackColor = true;
            this.bRun.Click += new System.EventHandler(this.bRun_Click);
            // 
            // bProgram
            // 
            this.bProgram.Location = new System.Drawing.Point(231, 242);
            this.bProgram.Name = "bProgram";
            this.bProgram.Size = new System.Drawing.Size(70, 23);
            this.bProgram.TabIndex = 6;
            this.bProgram.Text = "Pro&gram";
            this.bProgram.UseVisualStyleBackColor = true;
            this.bProgram.Click += new System.EventHandler(this.bProgram_Click);
            // 
            // bUpload
            // 
            this.bUpload.Location = new System.Drawing.Point(307, 242);
            this.bUpload.Name = "bUpload";
            this.bUpload.Size = new System.Drawing.Size(70, 23);
            this.bUpload.TabIndex = 7;
            this.bUpload.Text = "&Upload";
            this.bUpload.UseVisualStyleBackColor = true;
            this.bUpload.Click += new System.EventHandler(this.bUpload_Click);
            // 
            // bSettings
            // 
            this.bSettings.Location = new System.Drawing.Point(383, 242);
            this.bSettings.Name = "bSettings";
            this.bSettings.Size = new System.Drawing.Size(74, 23);
            this.bSettings.TabIndex = 8;
            this.bSettings.Text = "&Settings";
            this.bSettings.UseVisualStyleBackColor = true;
            this.bSettings.Click += new System.EventHandler(this.bSettings_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(3, 272);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(454, 20);
            this.progressBar.TabIndex = 9;
            // 
            // BootManagerGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 298);
            this.Controls.Add(this.gbConnection);
            this.Controls.Add(this.gbFirmware);
            this.Controls.Add(this.gbTarget);
            this.Controls.Add(this.bPoll);
            this.Controls.Add(this.bQuery);
            this.Controls.Add(this.bRun);
            this.Controls.Add(this.bProgram);
            this.Controls.Add(this.bUpload);
            this.Controls.Add(this.bSettings);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "BootManagerGUI";
            this.Text = "Boot Manager";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BootManagerGUI_FormClosing);
            this.gbConnection.ResumeLayout(false);
            this.gbConnection.PerformLayout();
            this.gbFirmware.ResumeLayout(false);
            this.gbFirmware.PerformLayout();
            this.gbTarget.ResumeLayout(false);
            this.gbTarget.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbConnection;
        private System.Windows.Forms.Label lPort;
        private System.Windows.Forms.ComboBox cbPort;
        private System.Windows.Forms.Label lBaud;
        private System.Windows.Forms.ComboBox cbBaud;
        private System.Windows.Forms.Button bConnect;
        private System.Windows.Forms.GroupBox gbFirmware;
        private System.Windows.Forms.TextBox tbFile;
        private System.Windows.Forms.Button bBrowse;
        private System.Windows.Forms.Label lSize;
        private System.Windows.Forms.Button bClear;
        private System.Windows.Forms.GroupBox gbTarget;
        private System.Windows.Forms.Label lVersionCaption;
        private System.Windows.Forms.Label lVersion;
        private System.Windows.Forms.Label lTargetCaption;
        private System.Windows.Forms.Label lTarget;
        private System.Windows.Forms.Label lStatusCaption;
        private System.Windows.Forms.Label lStatus;
        private System.Windows.Forms.Label lFirmwareCaption;
        private System.Windows.Forms.Label lFirmware;
        private System.Windows.Forms.Button bPoll;
        private System.Windows.Forms.Button bQuery;
        private System.Windows.Forms.Button bRun;
        private System.Windows.Forms.Button bProgram;
        private System.Windows.Forms.Button bUpload;
        private System.Windows.Forms.Button bSettings;
        private System.Windows.Forms.ProgressBar progressBar;
    }
}
