namespace WaveConfigurator.Forms
{
    partial class frmMain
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
            this.gbxConnection = new System.Windows.Forms.GroupBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.cbxPort = new System.Windows.Forms.ComboBox();
            this.lblAddress = new System.Windows.Forms.Label();
            this.txtAddress = new System.Windows.Forms.TextBox();
            this.lblBaudRate = new System.Windows.Forms.Label();
            this.cbxBaudRate = new System.Windows.Forms.ComboBox();
            this.lblParity = new System.Windows.Forms.Label();
            this.cbxParity = new System.Windows.Forms.ComboBox();
            this.lblStopBits = new System.Windows.Forms.Label();
            this.cbxStopBits = new System.Windows.Forms.ComboBox();
            this.btnScan = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lvwProperties = new System.Windows.Forms.ListView();
            this.chkRealTimeData = new System.Windows.Forms.CheckBox();
            this.pnlWave = new System.Windows.Forms.Panel();
            this.gbxSupportRegister = new System.Windows.Forms.GroupBox();
            this.lblSupportAddress = new System.Windows.Forms.Label();
            this.txtSupportAddress = new System.Windows.Forms.TextBox();
            this.cbxDataType = new System.Windows.Forms.ComboBox();
            this.btnAddSupportRegister = new System.Windows.Forms.Button();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.gbxConnection.SuspendLayout();
            this.gbxSupportRegister.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxConnection
            // 
            this.gbxConnection.Controls.Add(this.lblPort);
            this.gbxConnection.Controls.Add(this.cbxPort);
            this.gbxConnection.Controls.Add(this.lblAddress);
            this.gbxConnection.Controls.Add(this.txtAddress);
            this.gbxConnection.Controls.Add(this.lblBaudRate);
            this.gbxConnection.Controls.Add(this.cbxBaudRate);
            this.gbxConnection.Controls.Add(this.lblParity);
            this.gbxConnection.Controls.Add(this.cbxParity);
            this.gbxConnection.Controls.Add(this.lblStopBits);
            this.gbxConnection.Controls.Add(this.cbxStopBits);
            this.gbxConnection.Controls.Add(this.btnScan);
            this.gbxConnection.Controls.Add(this.btnTest);
            this.gbxConnection.Controls.Add(this.btnConnect);
            this.gbxConnection.Controls.Add(this.btnDisconnect);
            this.gbxConnection.Controls.Add(this.lblStatus);
            this.gbxConnection.Location = new System.Drawing.Point(12, 12);
            this.gbxConnection.Name = "gbxConnection";
            this.gbxConnection.Size = new System.Drawing.Size(616, 112);
            this.gbxConnection.TabIndex = 0;
            this.gbxConnection.TabStop = false;
            this.gbxConnection.Text = "Connection";
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(10, 24);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(26, 13);
            this.lblPort.TabIndex = 0;
            this.lblPort.Text = "Port";
            // 
            // cbxPort
            // 
            this.cbxPort.FormattingEnabled = true;
            this.cbxPort.Location = new System.Drawing.Point(80, 20);
            this.cbxPort.Name = "cbxPort";
            this.cbxPort.Size = new System.Drawing.Size(150, 21);
            this.cbxPort.TabIndex = 1;
            // 
            // lblAddress
            // 
            this.lblAddress.AutoSize = true;
            this.lblAddress.Location = new System.Drawing.Point(250, 24);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(80, 13);
            this.lblAddress.TabIndex = 2;
            this.lblAddress.Text = "Modbus Address";
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new System.Drawing.Point(350, 20);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new System.Drawing.Size(60, 20);
            this.txtAddress.TabIndex = 3;
            // 
            // lblBaudRate
            // 
            this.lblBaudRate.AutoSize = true;
            this.lblBaudRate.Location = new System.Drawing.Point(10, 54);
            this.lblBaudRate.Name = "lblBaudRate";
            this.lblBaudRate.Size = new System.Drawing.Size(58, 13);
            this.lblBaudRate.TabIndex = 4;
            this.lblBaudRate.Text = "Baud Rate";
            // 
            // cbxBaudRate
            // 
            this.cbxBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxBaudRate.FormattingEnabled = true;
            this.cbxBaudRate.Location = new System.Drawing.Point(80, 50);
            this.cbxBaudRate.Name = "cbxBaudRate";
            this.cbxBaudRate.Size = new System.Drawing.Size(150, 21);
            this.cbxBaudRate.TabIndex = 5;
            // 
            // lblParity
            // 
            this.lblParity.AutoSize = true;
            this.lblParity.Location = new System.Drawing.Point(250, 54);
            this.lblParity.Name = "lblParity";
            this.lblParity.Size = new System.Drawing.Size(33, 13);
            this.lblParity.TabIndex = 6;
            this.lblParity.Text = "Parity";
            // 
            // cbxParity
            // 
            this.cbxParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxParity.FormattingEnabled = true;
            this.cbxParity.Location = new System.Drawing.Point(350, 50);
            this.cbxParity.Name = "cbxParity";
            this.cbxParity.Size = new System.Drawing.Size(90, 21);
            this.cbxParity.TabIndex = 7;
            // 
            // lblStopBits
            // 
            this.lblStopBits.AutoSize = true;
            this.lblStopBits.Location = new System.Drawing.Point(455, 54);
            this.lblStopBits.Name = "lblStopBits";
            this.lblStopBits.Size = new System.Drawing.Size(49, 13);
            this.lblStopBits.TabIndex = 8;
            this.lblStopBits.Text = "Stop Bits";
            // 
            // cbxStopBits
            // 
            this.cbxStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxStopBits.FormattingEnabled = true;
            this.cbxStopBits.Location = new System.Drawing.Point(510, 50);
            this.cbxStopBits.Name = "cbxStopBits";
            this.cbxStopBits.Size = new System.Drawing.Size(96, 21);
            this.cbxStopBits.TabIndex = 9;
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(10, 80);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(75, 23);
            this.btnScan.TabIndex = 10;
            this.btnScan.Text = "Scan";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(91, 80);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 11;
            this.btnTest.Text = "Test";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(172, 80);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 23);
            this.btnConnect.TabIndex = 12;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Location = new System.Drawing.Point(253, 80);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(75, 23);
            this.btnDisconnect.TabIndex = 13;
            this.btnDisconnect.Text = "Disconnect";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(340, 85);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 13);
            this.lblStatus.TabIndex = 14;
            // 
            // lvwProperties
            // 
            this.lvwProperties.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDescription,
            this.colValue});
            this.lvwProperties.FullRowSelect = true;
            this.lvwProperties.HideSelection = false;
            this.lvwProperties.Location = new System.Drawing.Point(12, 132);
            this.lvwProperties.Name = "lvwProperties";
            this.lvwProperties.MultiSelect = false;
            this.lvwProperties.Size = new System.Drawing.Size(300, 400);
            this.lvwProperties.TabIndex = 1;
            this.lvwProperties.UseCompatibleStateImageBehavior = false;
            this.lvwProperties.View = System.Windows.Forms.View.Details;
            this.lvwProperties.DoubleClick += new System.EventHandler(this.lvwProperties_DoubleClick);
            // 
            // chkRealTimeData
            // 
            this.chkRealTimeData.AutoSize = true;
            this.chkRealTimeData.Location = new System.Drawing.Point(324, 132);
            this.chkRealTimeData.Name = "chkRealTimeData";
            this.chkRealTimeData.Size = new System.Drawing.Size(96, 17);
            this.chkRealTimeData.TabIndex = 2;
            this.chkRealTimeData.Text = "Real-time data";
            this.chkRealTimeData.UseVisualStyleBackColor = true;
            this.chkRealTimeData.CheckedChanged += new System.EventHandler(this.chkRealTimeData_CheckedChanged);
            // 
            // pnlWave
            // 
            this.pnlWave.BackColor = System.Drawing.Color.White;
            this.pnlWave.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlWave.Location = new System.Drawing.Point(324, 157);
            this.pnlWave.Name = "pnlWave";
            this.pnlWave.Size = new System.Drawing.Size(304, 375);
            this.pnlWave.TabIndex = 3;
            this.pnlWave.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlWave_Paint);
            // 
            // gbxSupportRegister
            // 
            this.gbxSupportRegister.Controls.Add(this.lblSupportAddress);
            this.gbxSupportRegister.Controls.Add(this.txtSupportAddress);
            this.gbxSupportRegister.Controls.Add(this.cbxDataType);
            this.gbxSupportRegister.Controls.Add(this.btnAddSupportRegister);
            this.gbxSupportRegister.Location = new System.Drawing.Point(12, 540);
            this.gbxSupportRegister.Name = "gbxSupportRegister";
            this.gbxSupportRegister.Size = new System.Drawing.Size(616, 52);
            this.gbxSupportRegister.TabIndex = 4;
            this.gbxSupportRegister.TabStop = false;
            this.gbxSupportRegister.Text = "Support Register";
            // 
            // lblSupportAddress
            // 
            this.lblSupportAddress.AutoSize = true;
            this.lblSupportAddress.Location = new System.Drawing.Point(10, 24);
            this.lblSupportAddress.Name = "lblSupportAddress";
            this.lblSupportAddress.Size = new System.Drawing.Size(45, 13);
            this.lblSupportAddress.TabIndex = 0;
            this.lblSupportAddress.Text = "Address";
            // 
            // txtSupportAddress
            // 
            this.txtSupportAddress.Location = new System.Drawing.Point(80, 20);
            this.txtSupportAddress.Name = "txtSupportAddress";
            this.txtSupportAddress.Size = new System.Drawing.Size(80, 20);
            this.txtSupportAddress.TabIndex = 1;
            // 
            // cbxDataType
            // 
            this.cbxDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxDataType.FormattingEnabled = true;
            this.cbxDataType.Location = new System.Drawing.Point(170, 20);
            this.cbxDataType.Name = "cbxDataType";
            this.cbxDataType.Size = new System.Drawing.Size(90, 21);
            this.cbxDataType.TabIndex = 2;
            // 
            // btnAddSupportRegister
            // 
            this.btnAddSupportRegister.Location = new System.Drawing.Point(270, 19);
            this.btnAddSupportRegister.Name = "btnAddSupportRegister";
            this.btnAddSupportRegister.Size = new System.Drawing.Size(75, 23);
            this.btnAddSupportRegister.TabIndex = 3;
            this.btnAddSupportRegister.Text = "Add";
            this.btnAddSupportRegister.UseVisualStyleBackColor = true;
            this.btnAddSupportRegister.Click += new System.EventHandler(this.btnAddSupportRegister_Click);
            // 
            // colDescription
            // 
            this.colDescription.Text = "Description";
            this.colDescription.Width = 165;
            // 
            // colValue
            // 
            this.colValue.Text = "Value";
            this.colValue.Width = 115;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 604);
            this.Controls.Add(this.gbxConnection);
            this.Controls.Add(this.lvwProperties);
            this.Controls.Add(this.chkRealTimeData);
            this.Controls.Add(this.pnlWave);
            this.Controls.Add(this.gbxSupportRegister);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.Text = "Wave Configurator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.gbxConnection.ResumeLayout(false);
            this.gbxConnection.PerformLayout();
            this.gbxSupportRegister.ResumeLayout(false);
            this.gbxSupportRegister.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox gbxConnection;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.ComboBox cbxPort;
        private System.Windows.Forms.Label lblAddress;
        private System.Windows.Forms.TextBox txtAddress;
        private System.Windows.Forms.Label lblBaudRate;
        private System.Windows.Forms.ComboBox cbxBaudRate;
        private System.Windows.Forms.Label lblParity;
        private System.Windows.Forms.ComboBox cbxParity;
        private System.Windows.Forms.Label lblStopBits;
        private System.Windows.Forms.ComboBox cbxStopBits;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ListView lvwProperties;
        private System.Windows.Forms.CheckBox chkRealTimeData;
        private System.Windows.Forms.Panel pnlWave;
        private System.Windows.Forms.GroupBox gbxSupportRegister;
        private System.Windows.Forms.Label lblSupportAddress;
        private System.Windows.Forms.TextBox txtSupportAddress;
        private System.Windows.Forms.ComboBox cbxDataType;
        private System.Windows.Forms.Button btnAddSupportRegister;
        private System.Windows.Forms.ColumnHeader colDescription;
        private System.Windows.Forms.ColumnHeader colValue;
    }
}
