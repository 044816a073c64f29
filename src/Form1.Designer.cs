namespace Enable_Tool_NG
{
    internal partial class Form1 : MetroFramework.Forms.MetroForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the controls of the main window and wires the handlers the rest of the class
        /// does not wire itself. The constructor sets the language-dependent texts afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new MetroFramework.Controls.MetroTabControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_State = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel_Cycletime = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip_Form1 = new System.Windows.Forms.ToolTip(this.components);
            this.metroStyleManager1 = new MetroFramework.Components.MetroStyleManager(this.components);
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonSwitchVariableConfig = new MetroFramework.Controls.MetroButton();
            this.btnStoreParameters = new MetroFramework.Controls.MetroButton();
            this.btnResetEcu = new MetroFramework.Controls.MetroButton();
            this.btnUpdateEcu = new MetroFramework.Controls.MetroButton();
            this.btnCreateSnapshot = new MetroFramework.Controls.MetroButton();
            this.btnWriteSnapshot = new MetroFramework.Controls.MetroButton();
            this.checkBox_Write_XC_ = new MetroFramework.Controls.MetroCheckBox();
            this.checkBox_Write_MEM_ = new MetroFramework.Controls.MetroCheckBox();
            this.checkBox_Write_M_ = new MetroFramework.Controls.MetroCheckBox();
            this.checkBox_Write_PROD_ = new MetroFramework.Controls.MetroCheckBox();
            this.metroLabel2 = new MetroFramework.Controls.MetroLabel();
            this.IntervalText = new MetroFramework.Controls.MetroTextBox();
            this.labelLogFileName = new MetroFramework.Controls.MetroLabel();
            this.textBoxLogfileName = new MetroFramework.Controls.MetroTextBox();
            this.buttonLoggingStart = new MetroFramework.Controls.MetroButton();
            this.buttonLoggingStop = new MetroFramework.Controls.MetroButton();
            this.progressBar1 = new MetroFramework.Controls.MetroProgressBar();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.licenseTab = new System.Windows.Forms.TabPage();
            this.tabEolTest = new System.Windows.Forms.TabPage();
            this.serviceTab = new System.Windows.Forms.TabPage();
            this.customerIxrevanTab = new System.Windows.Forms.TabPage();
            this.pFileEncodeDecodeTab = new System.Windows.Forms.TabPage();
            this.tabDatasetEditor = new System.Windows.Forms.TabPage();
            this.tabBmsService = new System.Windows.Forms.TabPage();
            this.tabPeService = new System.Windows.Forms.TabPage();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.webBrowserLicenseTab = new System.Windows.Forms.WebBrowser();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.webBrowserEolTab = new System.Windows.Forms.WebBrowser();
            this.label2 = new System.Windows.Forms.Label();
            this.EOL_Textbox_Flashfile = new System.Windows.Forms.TextBox();
            this.button5 = new MetroFramework.Controls.MetroButton();
            this.label3 = new System.Windows.Forms.Label();
            this.EOL_Textbox_Snapshot = new System.Windows.Forms.TextBox();
            this.button4 = new MetroFramework.Controls.MetroButton();
            this.label4 = new System.Windows.Forms.Label();
            this.EOL_Textbox_CustLabel = new System.Windows.Forms.TextBox();
            this.button3 = new MetroFramework.Controls.MetroButton();
            this.label9 = new System.Windows.Forms.Label();
            this.EOL_Textbox_EOL_Config = new System.Windows.Forms.TextBox();
            this.button6 = new MetroFramework.Controls.MetroButton();
            this.checkBoxEolAutoMode = new System.Windows.Forms.CheckBox();
            this.button_EOL_Start = new MetroFramework.Controls.MetroButton();
            this.Label_EOL_Hints = new System.Windows.Forms.Label();
            this.pictureBox_EOL_Test_Okay = new System.Windows.Forms.PictureBox();
            this.pictureBox_EOL_Test_Fail = new System.Windows.Forms.PictureBox();
            this.metroProgressBarEolTest = new MetroFramework.Controls.MetroProgressBar();
            this.label16 = new System.Windows.Forms.Label();
            this.EOL_Test_Timer_Richtextbox = new System.Windows.Forms.RichTextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.EOL_Test_TimerLeerlauf_Richtextbox = new System.Windows.Forms.RichTextBox();
            this.listViewEolResult = new System.Windows.Forms.ListView();
            this.groupBoxErrorcodeDecoder = new System.Windows.Forms.GroupBox();
            this.groupBoxServiceTabOnlineTools = new System.Windows.Forms.GroupBox();
            this.LabelErrorcodeEnterHerePlease = new System.Windows.Forms.Label();
            this.textBox_errorcode = new System.Windows.Forms.TextBox();
            this.lableErrorcodeDecoderResult = new System.Windows.Forms.Label();
            this.richTextBox_errorcode_cleartext = new System.Windows.Forms.RichTextBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.btnDownloadAllXml = new MetroFramework.Controls.MetroButton();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.button_prepareDelivery = new MetroFramework.Controls.MetroButton();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.ButtonServiceTicket = new MetroFramework.Controls.MetroButton();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.btnSpecialJobs = new MetroFramework.Controls.MetroButton();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.btnUpdateEnableTool = new MetroFramework.Controls.MetroButton();
            this.groupBoxIxrevanTab = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.trackBarSpeedEco = new MetroFramework.Controls.MetroTrackBar();
            this.labelSpeedEco = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.trackBarSpeedCustom = new MetroFramework.Controls.MetroTrackBar();
            this.labelSpeedCustom = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.trackBarSpeedSport = new MetroFramework.Controls.MetroTrackBar();
            this.labelSpeedSport = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.trackBarSpeedWheely = new MetroFramework.Controls.MetroTrackBar();
            this.labelSpeedWheely = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.browseEncryptedFile = new MetroFramework.Controls.MetroButton();
            this.EncryptedFileLocationText = new System.Windows.Forms.TextBox();
            this.DecryptionStatusLabel = new System.Windows.Forms.Label();
            this.BrowsePFileButton = new MetroFramework.Controls.MetroButton();
            this.EncryptedPFileLocationText = new System.Windows.Forms.TextBox();
            this.EncryptionStatusLabel = new System.Windows.Forms.Label();
            this.groupBoxDse = new System.Windows.Forms.GroupBox();
            this.btnDseReloadLeft = new MetroFramework.Controls.MetroButton();
            this.btnDseReleaseRight = new MetroFramework.Controls.MetroButton();
            this.metroButtonDiff = new MetroFramework.Controls.MetroButton();
            this.checkBoxDseShowDiffOnly = new MetroFramework.Controls.MetroCheckBox();
            this.labelDseDifferentValue = new MetroFramework.Controls.MetroLabel();
            this.labelDseSameValue = new MetroFramework.Controls.MetroLabel();
            this.labelDseNewParam = new MetroFramework.Controls.MetroLabel();
            this.dataGridViewDse = new System.Windows.Forms.DataGridView();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.buttonBmsUpdateSelectFirmware = new MetroFramework.Controls.MetroButton();
            this.LabelBmsUpdateFirmware = new MetroFramework.Controls.MetroLabel();
            this.buttonBmsUpdateSelectSnapshot = new MetroFramework.Controls.MetroButton();
            this.LabelBmsUpdateSnapshot = new MetroFramework.Controls.MetroLabel();
            this.buttonBmsUpdateStart = new MetroFramework.Controls.MetroButton();
            this.LabelBmsUpdateStatus = new MetroFramework.Controls.MetroLabel();
            this.groupBoxBmsOverview1 = new System.Windows.Forms.GroupBox();
            this.labelBmsServiceSerialNumber1 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceStatus1 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceVoltage1 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceSoc1 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceCycles1 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceFcc1 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceErrorcode1 = new MetroFramework.Controls.MetroLabel();
            this.groupBoxBmsOverview2 = new System.Windows.Forms.GroupBox();
            this.labelBmsServiceSerialNumber2 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceStatus2 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceVoltage2 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceSoc2 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceCycles2 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceFcc2 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceErrorcode2 = new MetroFramework.Controls.MetroLabel();
            this.groupBoxBmsOverview3 = new System.Windows.Forms.GroupBox();
            this.labelBmsServiceSerialNumber3 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceStatus3 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceVoltage3 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceSoc3 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceCycles3 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceFcc3 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceErrorcode3 = new MetroFramework.Controls.MetroLabel();
            this.groupBoxBmsOverview4 = new System.Windows.Forms.GroupBox();
            this.labelBmsServiceSerialNumber4 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceStatus4 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceVoltage4 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceSoc4 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceCycles4 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceFcc4 = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceErrorcode4 = new MetroFramework.Controls.MetroLabel();
            this.groupBoxBmsOverview5 = new System.Windows.Forms.GroupBox();
            this.metroLabel1 = new MetroFramework.Controls.MetroLabel();
            this.metroLabel3 = new MetroFramework.Controls.MetroLabel();
            this.metroLabel4 = new MetroFramework.Controls.MetroLabel();
            this.groupBoxBmsOverviewSummary = new System.Windows.Forms.GroupBox();
            this.labelBmsServiceStatusGrid = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceVoltageGrid = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceCurrentGrid = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceEqualizingCurrentGrid = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceSocGrid = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceMaxDischargeGrid = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceMaxChargeGrid = new MetroFramework.Controls.MetroLabel();
            this.labelBmsServiceFccGrid = new MetroFramework.Controls.MetroLabel();
            this.btnResetGridError = new MetroFramework.Controls.MetroTile();
            this.btnBmsServiceSimulateGridError = new MetroFramework.Controls.MetroTile();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.buttonPeUpdateSelectFirmware = new MetroFramework.Controls.MetroButton();
            this.LabelPeUpdateFirmware = new MetroFramework.Controls.MetroLabel();
            this.buttonPeUpdateSelectSnapshot = new MetroFramework.Controls.MetroButton();
            this.LabelPeUpdateSnapshot = new MetroFramework.Controls.MetroLabel();
            this.buttonPeUpdateStart = new MetroFramework.Controls.MetroButton();
            this.LabelPeUpdateStatus = new MetroFramework.Controls.MetroLabel();
            this.tabControl1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.licenseTab.SuspendLayout();
            this.tabEolTest.SuspendLayout();
            this.serviceTab.SuspendLayout();
            this.customerIxrevanTab.SuspendLayout();
            this.pFileEncodeDecodeTab.SuspendLayout();
            this.tabDatasetEditor.SuspendLayout();
            this.tabBmsService.SuspendLayout();
            this.tabPeService.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBoxErrorcodeDecoder.SuspendLayout();
            this.groupBoxServiceTabOnlineTools.SuspendLayout();
            this.groupBoxIxrevanTab.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBoxDse.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBoxBmsOverview1.SuspendLayout();
            this.groupBoxBmsOverview2.SuspendLayout();
            this.groupBoxBmsOverview3.SuspendLayout();
            this.groupBoxBmsOverview4.SuspendLayout();
            this.groupBoxBmsOverview5.SuspendLayout();
            this.groupBoxBmsOverviewSummary.SuspendLayout();
            this.groupBox8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_EOL_Test_Okay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_EOL_Test_Fail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedEco)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedCustom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedSport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedWheely)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDse)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.licenseTab);
            this.tabControl1.Controls.Add(this.tabEolTest);
            this.tabControl1.Controls.Add(this.serviceTab);
            this.tabControl1.Controls.Add(this.customerIxrevanTab);
            this.tabControl1.Controls.Add(this.pFileEncodeDecodeTab);
            this.tabControl1.Controls.Add(this.tabDatasetEditor);
            this.tabControl1.Controls.Add(this.tabBmsService);
            this.tabControl1.Controls.Add(this.tabPeService);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.richTextBox1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(280, 698);
            this.panel1.TabIndex = 1;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_State,
            this.toolStripStatusLabel_Cycletime,
            this.toolStripStatusLabel3});
            this.statusStrip1.Location = new System.Drawing.Point(0, 698);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1200, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel_State
            // 
            this.toolStripStatusLabel_State.Name = "toolStripStatusLabel_State";
            this.toolStripStatusLabel_State.Size = new System.Drawing.Size(230, 17);
            this.toolStripStatusLabel_State.Text = "Click to see your license information";
            this.toolStripStatusLabel_State.IsLink = true;
            this.toolStripStatusLabel_State.Click += new System.EventHandler(this.EmergeLogoClick);
            // 
            // toolStripStatusLabel_Cycletime
            // 
            this.toolStripStatusLabel_Cycletime.Name = "toolStripStatusLabel_Cycletime";
            this.toolStripStatusLabel_Cycletime.Size = new System.Drawing.Size(300, 17);
            this.toolStripStatusLabel_Cycletime.Text = "";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(655, 17);
            this.toolStripStatusLabel3.Text = "";
            this.toolStripStatusLabel3.Spring = true;
            this.toolStripStatusLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // metroStyleManager1
            // 
            this.metroStyleManager1.Owner = this;
            this.metroStyleManager1.Style = MetroFramework.MetroColorStyle.Yellow;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            this.richTextBox1.ReadOnly = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.metroLabel2);
            this.panel2.Controls.Add(this.IntervalText);
            this.panel2.Controls.Add(this.labelLogFileName);
            this.panel2.Controls.Add(this.textBoxLogfileName);
            this.panel2.Controls.Add(this.buttonLoggingStart);
            this.panel2.Controls.Add(this.buttonLoggingStop);
            this.panel2.Controls.Add(this.progressBar1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(280, 132);
            this.panel2.TabIndex = 1;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.pictureBox1);
            this.panel3.Controls.Add(this.buttonSwitchVariableConfig);
            this.panel3.Controls.Add(this.btnStoreParameters);
            this.panel3.Controls.Add(this.btnResetEcu);
            this.panel3.Controls.Add(this.btnUpdateEcu);
            this.panel3.Controls.Add(this.btnCreateSnapshot);
            this.panel3.Controls.Add(this.btnWriteSnapshot);
            this.panel3.Controls.Add(this.checkBox_Write_XC_);
            this.panel3.Controls.Add(this.checkBox_Write_MEM_);
            this.panel3.Controls.Add(this.checkBox_Write_M_);
            this.panel3.Controls.Add(this.checkBox_Write_PROD_);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(280, 332);
            this.panel3.TabIndex = 2;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(10, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(260, 60);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.EmergeLogoClick);
            // 
            // buttonSwitchVariableConfig
            // 
            this.buttonSwitchVariableConfig.Location = new System.Drawing.Point(10, 72);
            this.buttonSwitchVariableConfig.Name = "buttonSwitchVariableConfig";
            this.buttonSwitchVariableConfig.Size = new System.Drawing.Size(260, 30);
            this.buttonSwitchVariableConfig.TabIndex = 1;
            this.buttonSwitchVariableConfig.Text = "Switch configuration";
            this.buttonSwitchVariableConfig.UseSelectable = true;
            this.buttonSwitchVariableConfig.Click += new System.EventHandler(this.BtnSwitchVariableConfig_Click);
            // 
            // btnStoreParameters
            // 
            this.btnStoreParameters.Location = new System.Drawing.Point(10, 108);
            this.btnStoreParameters.Name = "btnStoreParameters";
            this.btnStoreParameters.Size = new System.Drawing.Size(260, 30);
            this.btnStoreParameters.TabIndex = 2;
            this.btnStoreParameters.Text = "Store parameters";
            this.btnStoreParameters.UseSelectable = true;
            this.btnStoreParameters.Click += new System.EventHandler(this.BtnStoreParameters_Click);
            // 
            // btnResetEcu
            // 
            this.btnResetEcu.Location = new System.Drawing.Point(10, 144);
            this.btnResetEcu.Name = "btnResetEcu";
            this.btnResetEcu.Size = new System.Drawing.Size(260, 30);
            this.btnResetEcu.TabIndex = 3;
            this.btnResetEcu.Text = "Restart ECU";
            this.btnResetEcu.UseSelectable = true;
            this.btnResetEcu.Click += new System.EventHandler(this.BtnResetEcu_Click);
            // 
            // btnUpdateEcu
            // 
            this.btnUpdateEcu.Location = new System.Drawing.Point(10, 180);
            this.btnUpdateEcu.Name = "btnUpdateEcu";
            this.btnUpdateEcu.Size = new System.Drawing.Size(260, 30);
            this.btnUpdateEcu.TabIndex = 4;
            this.btnUpdateEcu.Text = "Update ECU";
            this.btnUpdateEcu.UseSelectable = true;
            this.btnUpdateEcu.Click += new System.EventHandler(this.btnUpdateEcu_Click);
            // 
            // btnCreateSnapshot
            // 
            this.btnCreateSnapshot.Location = new System.Drawing.Point(10, 216);
            this.btnCreateSnapshot.Name = "btnCreateSnapshot";
            this.btnCreateSnapshot.Size = new System.Drawing.Size(260, 30);
            this.btnCreateSnapshot.TabIndex = 5;
            this.btnCreateSnapshot.Text = "Create snapshot";
            this.btnCreateSnapshot.UseSelectable = true;
            this.btnCreateSnapshot.Click += new System.EventHandler(this.BtnCreateSnapshot_Click);
            // 
            // btnWriteSnapshot
            // 
            this.btnWriteSnapshot.Location = new System.Drawing.Point(10, 252);
            this.btnWriteSnapshot.Name = "btnWriteSnapshot";
            this.btnWriteSnapshot.Size = new System.Drawing.Size(260, 30);
            this.btnWriteSnapshot.TabIndex = 6;
            this.btnWriteSnapshot.Text = "Write snapshot";
            this.btnWriteSnapshot.UseSelectable = true;
            this.btnWriteSnapshot.Click += new System.EventHandler(this.BtnWriteSnapshot_Click);
            // 
            // checkBox_Write_XC_
            // 
            this.checkBox_Write_XC_.Location = new System.Drawing.Point(10, 288);
            this.checkBox_Write_XC_.Name = "checkBox_Write_XC_";
            this.checkBox_Write_XC_.Size = new System.Drawing.Size(125, 20);
            this.checkBox_Write_XC_.TabIndex = 7;
            this.checkBox_Write_XC_.Text = "Write _XC_";
            this.checkBox_Write_XC_.Visible = false;
            this.checkBox_Write_XC_.CheckedChanged += new System.EventHandler(this.checkBox_Write_XC__CheckedChanged);
            // 
            // checkBox_Write_MEM_
            // 
            this.checkBox_Write_MEM_.Location = new System.Drawing.Point(145, 288);
            this.checkBox_Write_MEM_.Name = "checkBox_Write_MEM_";
            this.checkBox_Write_MEM_.Size = new System.Drawing.Size(125, 20);
            this.checkBox_Write_MEM_.TabIndex = 8;
            this.checkBox_Write_MEM_.Text = "Write _MEM_";
            this.checkBox_Write_MEM_.Visible = false;
            this.checkBox_Write_MEM_.CheckedChanged += new System.EventHandler(this.checkBox_Write_MEM__CheckedChanged);
            // 
            // checkBox_Write_M_
            // 
            this.checkBox_Write_M_.Location = new System.Drawing.Point(10, 308);
            this.checkBox_Write_M_.Name = "checkBox_Write_M_";
            this.checkBox_Write_M_.Size = new System.Drawing.Size(125, 20);
            this.checkBox_Write_M_.TabIndex = 9;
            this.checkBox_Write_M_.Text = "Write _M_";
            this.checkBox_Write_M_.Visible = false;
            this.checkBox_Write_M_.CheckedChanged += new System.EventHandler(this.checkBox_Write_M__CheckedChanged);
            // 
            // checkBox_Write_PROD_
            // 
            this.checkBox_Write_PROD_.Location = new System.Drawing.Point(145, 308);
            this.checkBox_Write_PROD_.Name = "checkBox_Write_PROD_";
            this.checkBox_Write_PROD_.Size = new System.Drawing.Size(125, 20);
            this.checkBox_Write_PROD_.TabIndex = 10;
            this.checkBox_Write_PROD_.Text = "Write _PROD_";
            this.checkBox_Write_PROD_.Visible = false;
            this.checkBox_Write_PROD_.CheckedChanged += new System.EventHandler(this.CheckBoxWritePROD_CheckedChanged);
            // 
            // metroLabel2
            // 
            this.metroLabel2.Location = new System.Drawing.Point(10, 8);
            this.metroLabel2.Name = "metroLabel2";
            this.metroLabel2.Size = new System.Drawing.Size(135, 20);
            this.metroLabel2.TabIndex = 0;
            this.metroLabel2.Text = "Log interval [ms]";
            // 
            // IntervalText
            // 
            this.IntervalText.Location = new System.Drawing.Point(150, 6);
            this.IntervalText.Name = "IntervalText";
            this.IntervalText.Size = new System.Drawing.Size(120, 23);
            this.IntervalText.TabIndex = 1;
            this.IntervalText.Text = "1000";
            this.IntervalText.UseSelectable = true;
            // 
            // labelLogFileName
            // 
            this.labelLogFileName.Location = new System.Drawing.Point(10, 37);
            this.labelLogFileName.Name = "labelLogFileName";
            this.labelLogFileName.Size = new System.Drawing.Size(135, 20);
            this.labelLogFileName.TabIndex = 2;
            this.labelLogFileName.Text = "Logfile name";
            // 
            // textBoxLogfileName
            // 
            this.textBoxLogfileName.Location = new System.Drawing.Point(150, 35);
            this.textBoxLogfileName.Name = "textBoxLogfileName";
            this.textBoxLogfileName.Size = new System.Drawing.Size(120, 23);
            this.textBoxLogfileName.TabIndex = 3;
            this.textBoxLogfileName.Text = "Logfile";
            this.textBoxLogfileName.UseSelectable = true;
            // 
            // buttonLoggingStart
            // 
            this.buttonLoggingStart.Location = new System.Drawing.Point(10, 66);
            this.buttonLoggingStart.Name = "buttonLoggingStart";
            this.buttonLoggingStart.Size = new System.Drawing.Size(125, 30);
            this.buttonLoggingStart.TabIndex = 4;
            this.buttonLoggingStart.Text = "Start Logging";
            this.buttonLoggingStart.UseSelectable = true;
            this.buttonLoggingStart.Click += new System.EventHandler(this.BtnLoggingStart_Click);
            // 
            // buttonLoggingStop
            // 
            this.buttonLoggingStop.Location = new System.Drawing.Point(145, 66);
            this.buttonLoggingStop.Name = "buttonLoggingStop";
            this.buttonLoggingStop.Size = new System.Drawing.Size(125, 30);
            this.buttonLoggingStop.TabIndex = 5;
            this.buttonLoggingStop.Text = "Stop Logging";
            this.buttonLoggingStop.UseSelectable = true;
            this.buttonLoggingStop.Enabled = false;
            this.buttonLoggingStop.Click += new System.EventHandler(this.BtnLoggingStop_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(10, 104);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(260, 20);
            this.progressBar1.TabIndex = 6;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dataGridView1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(912, 672);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.AutoScroll = true;
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(912, 672);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.AutoScroll = true;
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // licenseTab
            // 
            this.licenseTab.Controls.Add(this.webBrowserLicenseTab);
            this.licenseTab.Location = new System.Drawing.Point(4, 22);
            this.licenseTab.Name = "licenseTab";
            this.licenseTab.Size = new System.Drawing.Size(912, 672);
            this.licenseTab.TabIndex = 2;
            this.licenseTab.Text = "License";
            this.licenseTab.AutoScroll = true;
            this.licenseTab.Padding = new System.Windows.Forms.Padding(3);
            this.licenseTab.UseVisualStyleBackColor = true;
            // 
            // tabEolTest
            // 
            this.tabEolTest.Controls.Add(this.groupBox4);
            this.tabEolTest.Controls.Add(this.groupBox5);
            this.tabEolTest.Controls.Add(this.groupBox1);
            this.tabEolTest.Controls.Add(this.webBrowserEolTab);
            this.tabEolTest.Location = new System.Drawing.Point(4, 22);
            this.tabEolTest.Name = "tabEolTest";
            this.tabEolTest.Size = new System.Drawing.Size(912, 672);
            this.tabEolTest.TabIndex = 3;
            this.tabEolTest.Text = "EOL Test";
            this.tabEolTest.AutoScroll = true;
            this.tabEolTest.Padding = new System.Windows.Forms.Padding(3);
            this.tabEolTest.UseVisualStyleBackColor = true;
            // 
            // serviceTab
            // 
            this.serviceTab.Controls.Add(this.groupBoxErrorcodeDecoder);
            this.serviceTab.Controls.Add(this.groupBoxServiceTabOnlineTools);
            this.serviceTab.Location = new System.Drawing.Point(4, 22);
            this.serviceTab.Name = "serviceTab";
            this.serviceTab.Size = new System.Drawing.Size(912, 672);
            this.serviceTab.TabIndex = 4;
            this.serviceTab.Text = "Service";
            this.serviceTab.AutoScroll = true;
            this.serviceTab.Padding = new System.Windows.Forms.Padding(3);
            this.serviceTab.UseVisualStyleBackColor = true;
            // 
            // customerIxrevanTab
            // 
            this.customerIxrevanTab.Controls.Add(this.groupBoxIxrevanTab);
            this.customerIxrevanTab.Location = new System.Drawing.Point(4, 22);
            this.customerIxrevanTab.Name = "customerIxrevanTab";
            this.customerIxrevanTab.Size = new System.Drawing.Size(912, 672);
            this.customerIxrevanTab.TabIndex = 5;
            this.customerIxrevanTab.Text = "IXREVAN";
            this.customerIxrevanTab.AutoScroll = true;
            this.customerIxrevanTab.Padding = new System.Windows.Forms.Padding(3);
            this.customerIxrevanTab.UseVisualStyleBackColor = true;
            // 
            // pFileEncodeDecodeTab
            // 
            this.pFileEncodeDecodeTab.Controls.Add(this.groupBox6);
            this.pFileEncodeDecodeTab.Location = new System.Drawing.Point(4, 22);
            this.pFileEncodeDecodeTab.Name = "pFileEncodeDecodeTab";
            this.pFileEncodeDecodeTab.Size = new System.Drawing.Size(912, 672);
            this.pFileEncodeDecodeTab.TabIndex = 6;
            this.pFileEncodeDecodeTab.Text = "P-File Toolbox";
            this.pFileEncodeDecodeTab.AutoScroll = true;
            this.pFileEncodeDecodeTab.Padding = new System.Windows.Forms.Padding(3);
            this.pFileEncodeDecodeTab.UseVisualStyleBackColor = true;
            // 
            // tabDatasetEditor
            // 
            this.tabDatasetEditor.Controls.Add(this.groupBoxDse);
            this.tabDatasetEditor.Location = new System.Drawing.Point(4, 22);
            this.tabDatasetEditor.Name = "tabDatasetEditor";
            this.tabDatasetEditor.Size = new System.Drawing.Size(912, 672);
            this.tabDatasetEditor.TabIndex = 7;
            this.tabDatasetEditor.Text = "Dataset Editor";
            this.tabDatasetEditor.AutoScroll = true;
            this.tabDatasetEditor.Padding = new System.Windows.Forms.Padding(3);
            this.tabDatasetEditor.UseVisualStyleBackColor = true;
            // 
            // tabBmsService
            // 
            this.tabBmsService.Controls.Add(this.groupBox7);
            this.tabBmsService.Controls.Add(this.groupBoxBmsOverview1);
            this.tabBmsService.Controls.Add(this.groupBoxBmsOverview2);
            this.tabBmsService.Controls.Add(this.groupBoxBmsOverview3);
            this.tabBmsService.Controls.Add(this.groupBoxBmsOverview4);
            this.tabBmsService.Controls.Add(this.groupBoxBmsOverview5);
            this.tabBmsService.Controls.Add(this.groupBoxBmsOverviewSummary);
            this.tabBmsService.Controls.Add(this.btnResetGridError);
            this.tabBmsService.Controls.Add(this.btnBmsServiceSimulateGridError);
            this.tabBmsService.Location = new System.Drawing.Point(4, 22);
            this.tabBmsService.Name = "tabBmsService";
            this.tabBmsService.Size = new System.Drawing.Size(912, 672);
            this.tabBmsService.TabIndex = 8;
            this.tabBmsService.Text = "BMS Service";
            this.tabBmsService.AutoScroll = true;
            this.tabBmsService.Padding = new System.Windows.Forms.Padding(3);
            this.tabBmsService.UseVisualStyleBackColor = true;
            // 
            // tabPeService
            // 
            this.tabPeService.Controls.Add(this.groupBox8);
            this.tabPeService.Location = new System.Drawing.Point(4, 22);
            this.tabPeService.Name = "tabPeService";
            this.tabPeService.Size = new System.Drawing.Size(912, 672);
            this.tabPeService.TabIndex = 9;
            this.tabPeService.Text = "MC Service";
            this.tabPeService.AutoScroll = true;
            this.tabPeService.Padding = new System.Windows.Forms.Padding(3);
            this.tabPeService.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.TabIndex = 0;
            // 
            // webBrowserLicenseTab
            // 
            this.webBrowserLicenseTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserLicenseTab.Name = "webBrowserLicenseTab";
            this.webBrowserLicenseTab.TabIndex = 0;
            this.webBrowserLicenseTab.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserLicenseTab.ScriptErrorsSuppressed = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.EOL_Textbox_Flashfile);
            this.groupBox4.Controls.Add(this.button5);
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Controls.Add(this.EOL_Textbox_Snapshot);
            this.groupBox4.Controls.Add(this.button4);
            this.groupBox4.Controls.Add(this.label4);
            this.groupBox4.Controls.Add(this.EOL_Textbox_CustLabel);
            this.groupBox4.Controls.Add(this.button3);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.EOL_Textbox_EOL_Config);
            this.groupBox4.Controls.Add(this.button6);
            this.groupBox4.Controls.Add(this.checkBoxEolAutoMode);
            this.groupBox4.Controls.Add(this.button_EOL_Start);
            this.groupBox4.Controls.Add(this.Label_EOL_Hints);
            this.groupBox4.Controls.Add(this.pictureBox_EOL_Test_Okay);
            this.groupBox4.Controls.Add(this.pictureBox_EOL_Test_Fail);
            this.groupBox4.Controls.Add(this.metroProgressBarEolTest);
            this.groupBox4.Location = new System.Drawing.Point(6, 6);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(430, 296);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.Text = "EOL Control";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label16);
            this.groupBox5.Controls.Add(this.EOL_Test_Timer_Richtextbox);
            this.groupBox5.Controls.Add(this.label17);
            this.groupBox5.Controls.Add(this.EOL_Test_TimerLeerlauf_Richtextbox);
            this.groupBox5.Location = new System.Drawing.Point(6, 308);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(430, 90);
            this.groupBox5.TabIndex = 1;
            this.groupBox5.Text = "EOL Timing";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listViewEolResult);
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Location = new System.Drawing.Point(6, 404);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(430, 260);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.Text = "EOL Result";
            // 
            // webBrowserEolTab
            // 
            this.webBrowserEolTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowserEolTab.Location = new System.Drawing.Point(442, 6);
            this.webBrowserEolTab.Name = "webBrowserEolTab";
            this.webBrowserEolTab.Size = new System.Drawing.Size(460, 658);
            this.webBrowserEolTab.TabIndex = 3;
            this.webBrowserEolTab.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserEolTab.ScriptErrorsSuppressed = true;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(10, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 20);
            this.label2.TabIndex = 0;
            this.label2.Text = "Software";
            // 
            // EOL_Textbox_Flashfile
            // 
            this.EOL_Textbox_Flashfile.Location = new System.Drawing.Point(100, 24);
            this.EOL_Textbox_Flashfile.Name = "EOL_Textbox_Flashfile";
            this.EOL_Textbox_Flashfile.Size = new System.Drawing.Size(230, 23);
            this.EOL_Textbox_Flashfile.TabIndex = 1;
            this.EOL_Textbox_Flashfile.Text = "";
            this.EOL_Textbox_Flashfile.ReadOnly = true;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(340, 23);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(80, 25);
            this.button5.TabIndex = 2;
            this.button5.Text = "öffnen";
            this.button5.UseSelectable = true;
            this.button5.Click += new System.EventHandler(this.buttonEolEefFile_Click);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(10, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 20);
            this.label3.TabIndex = 3;
            this.label3.Text = "Datenstand";
            // 
            // EOL_Textbox_Snapshot
            // 
            this.EOL_Textbox_Snapshot.Location = new System.Drawing.Point(100, 55);
            this.EOL_Textbox_Snapshot.Name = "EOL_Textbox_Snapshot";
            this.EOL_Textbox_Snapshot.Size = new System.Drawing.Size(230, 23);
            this.EOL_Textbox_Snapshot.TabIndex = 4;
            this.EOL_Textbox_Snapshot.Text = "";
            this.EOL_Textbox_Snapshot.ReadOnly = true;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(340, 54);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(80, 25);
            this.button4.TabIndex = 5;
            this.button4.Text = "öffnen";
            this.button4.UseSelectable = true;
            this.button4.Click += new System.EventHandler(this.buttonEolSnapshot_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(10, 89);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 20);
            this.label4.TabIndex = 6;
            this.label4.Text = "Label Logo";
            // 
            // EOL_Textbox_CustLabel
            // 
            this.EOL_Textbox_CustLabel.Location = new System.Drawing.Point(100, 86);
            this.EOL_Textbox_CustLabel.Name = "EOL_Textbox_CustLabel";
            this.EOL_Textbox_CustLabel.Size = new System.Drawing.Size(230, 23);
            this.EOL_Textbox_CustLabel.TabIndex = 7;
            this.EOL_Textbox_CustLabel.Text = "";
            this.EOL_Textbox_CustLabel.ReadOnly = true;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(340, 85);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(80, 25);
            this.button3.TabIndex = 8;
            this.button3.Text = "öffnen";
            this.button3.UseSelectable = true;
            this.button3.Click += new System.EventHandler(this.buttonEolLabel_Click);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(10, 120);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(90, 20);
            this.label9.TabIndex = 9;
            this.label9.Text = "Label Config";
            // 
            // EOL_Textbox_EOL_Config
            // 
            this.EOL_Textbox_EOL_Config.Location = new System.Drawing.Point(100, 117);
            this.EOL_Textbox_EOL_Config.Name = "EOL_Textbox_EOL_Config";
            this.EOL_Textbox_EOL_Config.Size = new System.Drawing.Size(230, 23);
            this.EOL_Textbox_EOL_Config.TabIndex = 10;
            this.EOL_Textbox_EOL_Config.Text = "";
            this.EOL_Textbox_EOL_Config.ReadOnly = true;
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(340, 116);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(80, 25);
            this.button6.TabIndex = 11;
            this.button6.Text = "öffnen";
            this.button6.UseSelectable = true;
            this.button6.Click += new System.EventHandler(this.buttonEolConfig_Click);
            // 
            // checkBoxEolAutoMode
            // 
            this.checkBoxEolAutoMode.Location = new System.Drawing.Point(10, 150);
            this.checkBoxEolAutoMode.Name = "checkBoxEolAutoMode";
            this.checkBoxEolAutoMode.Size = new System.Drawing.Size(150, 24);
            this.checkBoxEolAutoMode.TabIndex = 12;
            this.checkBoxEolAutoMode.Text = "Auto Mode";
            // 
            // button_EOL_Start
            // 
            this.button_EOL_Start.Location = new System.Drawing.Point(10, 180);
            this.button_EOL_Start.Name = "button_EOL_Start";
            this.button_EOL_Start.Size = new System.Drawing.Size(250, 36);
            this.button_EOL_Start.TabIndex = 13;
            this.button_EOL_Start.Text = "Start EOL Test";
            this.button_EOL_Start.UseSelectable = true;
            this.button_EOL_Start.Enabled = false;
            this.button_EOL_Start.Click += new System.EventHandler(this.button_EOL_Start_Click);
            // 
            // Label_EOL_Hints
            // 
            this.Label_EOL_Hints.Location = new System.Drawing.Point(10, 226);
            this.Label_EOL_Hints.Name = "Label_EOL_Hints";
            this.Label_EOL_Hints.Size = new System.Drawing.Size(330, 24);
            this.Label_EOL_Hints.TabIndex = 14;
            this.Label_EOL_Hints.Text = "Click to start EOL-Test";
            // 
            // pictureBox_EOL_Test_Okay
            // 
            this.pictureBox_EOL_Test_Okay.BackColor = System.Drawing.Color.LimeGreen;
            this.pictureBox_EOL_Test_Okay.Location = new System.Drawing.Point(350, 180);
            this.pictureBox_EOL_Test_Okay.Name = "pictureBox_EOL_Test_Okay";
            this.pictureBox_EOL_Test_Okay.Size = new System.Drawing.Size(70, 70);
            this.pictureBox_EOL_Test_Okay.TabIndex = 15;
            this.pictureBox_EOL_Test_Okay.TabStop = false;
            this.pictureBox_EOL_Test_Okay.Visible = false;
            // 
            // pictureBox_EOL_Test_Fail
            // 
            this.pictureBox_EOL_Test_Fail.BackColor = System.Drawing.Color.Red;
            this.pictureBox_EOL_Test_Fail.Location = new System.Drawing.Point(350, 180);
            this.pictureBox_EOL_Test_Fail.Name = "pictureBox_EOL_Test_Fail";
            this.pictureBox_EOL_Test_Fail.Size = new System.Drawing.Size(70, 70);
            this.pictureBox_EOL_Test_Fail.TabIndex = 16;
            this.pictureBox_EOL_Test_Fail.TabStop = false;
            this.pictureBox_EOL_Test_Fail.Visible = false;
            // 
            // metroProgressBarEolTest
            // 
            this.metroProgressBarEolTest.Location = new System.Drawing.Point(10, 262);
            this.metroProgressBarEolTest.Name = "metroProgressBarEolTest";
            this.metroProgressBarEolTest.Size = new System.Drawing.Size(410, 20);
            this.metroProgressBarEolTest.TabIndex = 17;
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(10, 26);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(100, 20);
            this.label16.TabIndex = 0;
            this.label16.Text = "EOL-Time";
            // 
            // EOL_Test_Timer_Richtextbox
            // 
            this.EOL_Test_Timer_Richtextbox.Location = new System.Drawing.Point(110, 22);
            this.EOL_Test_Timer_Richtextbox.Name = "EOL_Test_Timer_Richtextbox";
            this.EOL_Test_Timer_Richtextbox.Size = new System.Drawing.Size(150, 26);
            this.EOL_Test_Timer_Richtextbox.TabIndex = 1;
            this.EOL_Test_Timer_Richtextbox.Text = "0 sec";
            this.EOL_Test_Timer_Richtextbox.ReadOnly = true;
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(10, 58);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(100, 20);
            this.label17.TabIndex = 2;
            this.label17.Text = "Idle-Time";
            // 
            // EOL_Test_TimerLeerlauf_Richtextbox
            // 
            this.EOL_Test_TimerLeerlauf_Richtextbox.Location = new System.Drawing.Point(110, 54);
            this.EOL_Test_TimerLeerlauf_Richtextbox.Name = "EOL_Test_TimerLeerlauf_Richtextbox";
            this.EOL_Test_TimerLeerlauf_Richtextbox.Size = new System.Drawing.Size(150, 26);
            this.EOL_Test_TimerLeerlauf_Richtextbox.TabIndex = 3;
            this.EOL_Test_TimerLeerlauf_Richtextbox.Text = "0 sec";
            this.EOL_Test_TimerLeerlauf_Richtextbox.ReadOnly = true;
            // 
            // listViewEolResult
            // 
            this.listViewEolResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewEolResult.Name = "listViewEolResult";
            this.listViewEolResult.TabIndex = 0;
            this.listViewEolResult.FullRowSelect = true;
            this.listViewEolResult.GridLines = true;
            this.listViewEolResult.UseCompatibleStateImageBehavior = false;
            this.listViewEolResult.View = System.Windows.Forms.View.Details;
            // 
            // groupBoxErrorcodeDecoder
            // 
            this.groupBoxErrorcodeDecoder.Controls.Add(this.LabelErrorcodeEnterHerePlease);
            this.groupBoxErrorcodeDecoder.Controls.Add(this.textBox_errorcode);
            this.groupBoxErrorcodeDecoder.Controls.Add(this.lableErrorcodeDecoderResult);
            this.groupBoxErrorcodeDecoder.Controls.Add(this.richTextBox_errorcode_cleartext);
            this.groupBoxErrorcodeDecoder.Location = new System.Drawing.Point(6, 6);
            this.groupBoxErrorcodeDecoder.Name = "groupBoxErrorcodeDecoder";
            this.groupBoxErrorcodeDecoder.Size = new System.Drawing.Size(430, 320);
            this.groupBoxErrorcodeDecoder.TabIndex = 0;
            this.groupBoxErrorcodeDecoder.Text = "Errorcode decoder";
            // 
            // groupBoxServiceTabOnlineTools
            // 
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.pictureBox2);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.btnDownloadAllXml);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.pictureBox3);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.button_prepareDelivery);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.pictureBox4);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.ButtonServiceTicket);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.pictureBox5);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.btnSpecialJobs);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.pictureBox6);
            this.groupBoxServiceTabOnlineTools.Controls.Add(this.btnUpdateEnableTool);
            this.groupBoxServiceTabOnlineTools.Location = new System.Drawing.Point(446, 6);
            this.groupBoxServiceTabOnlineTools.Name = "groupBoxServiceTabOnlineTools";
            this.groupBoxServiceTabOnlineTools.Size = new System.Drawing.Size(430, 320);
            this.groupBoxServiceTabOnlineTools.TabIndex = 1;
            this.groupBoxServiceTabOnlineTools.Text = "Online services";
            // 
            // LabelErrorcodeEnterHerePlease
            // 
            this.LabelErrorcodeEnterHerePlease.Location = new System.Drawing.Point(10, 24);
            this.LabelErrorcodeEnterHerePlease.Name = "LabelErrorcodeEnterHerePlease";
            this.LabelErrorcodeEnterHerePlease.Size = new System.Drawing.Size(410, 20);
            this.LabelErrorcodeEnterHerePlease.TabIndex = 0;
            this.LabelErrorcodeEnterHerePlease.Text = "Enter the error code here";
            // 
            // textBox_errorcode
            // 
            this.textBox_errorcode.Location = new System.Drawing.Point(10, 48);
            this.textBox_errorcode.Name = "textBox_errorcode";
            this.textBox_errorcode.Size = new System.Drawing.Size(200, 23);
            this.textBox_errorcode.TabIndex = 1;
            this.textBox_errorcode.Text = "";
            this.textBox_errorcode.TextChanged += new System.EventHandler(this.TextBoxErrorcodeDecoder_TextChanged);
            // 
            // lableErrorcodeDecoderResult
            // 
            this.lableErrorcodeDecoderResult.Location = new System.Drawing.Point(10, 82);
            this.lableErrorcodeDecoderResult.Name = "lableErrorcodeDecoderResult";
            this.lableErrorcodeDecoderResult.Size = new System.Drawing.Size(410, 20);
            this.lableErrorcodeDecoderResult.TabIndex = 2;
            this.lableErrorcodeDecoderResult.Text = "Decoded errors";
            // 
            // richTextBox_errorcode_cleartext
            // 
            this.richTextBox_errorcode_cleartext.Location = new System.Drawing.Point(10, 106);
            this.richTextBox_errorcode_cleartext.Name = "richTextBox_errorcode_cleartext";
            this.richTextBox_errorcode_cleartext.Size = new System.Drawing.Size(410, 202);
            this.richTextBox_errorcode_cleartext.TabIndex = 3;
            this.richTextBox_errorcode_cleartext.Text = "";
            this.richTextBox_errorcode_cleartext.ReadOnly = true;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Location = new System.Drawing.Point(10, 26);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(40, 40);
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabStop = false;
            // 
            // btnDownloadAllXml
            // 
            this.btnDownloadAllXml.Location = new System.Drawing.Point(60, 30);
            this.btnDownloadAllXml.Name = "btnDownloadAllXml";
            this.btnDownloadAllXml.Size = new System.Drawing.Size(355, 32);
            this.btnDownloadAllXml.TabIndex = 1;
            this.btnDownloadAllXml.Text = "Download all XML";
            this.btnDownloadAllXml.UseSelectable = true;
            this.btnDownloadAllXml.Click += new System.EventHandler(this.BtnDownloadAllA2lXml_Click);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Location = new System.Drawing.Point(10, 82);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(40, 40);
            this.pictureBox3.TabIndex = 2;
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox3.TabStop = false;
            // 
            // button_prepareDelivery
            // 
            this.button_prepareDelivery.Location = new System.Drawing.Point(60, 86);
            this.button_prepareDelivery.Name = "button_prepareDelivery";
            this.button_prepareDelivery.Size = new System.Drawing.Size(355, 32);
            this.button_prepareDelivery.TabIndex = 3;
            this.button_prepareDelivery.Text = "Prepare delivery";
            this.button_prepareDelivery.UseSelectable = true;
            this.button_prepareDelivery.Click += new System.EventHandler(this.BtnPrepareDeliverytoCustomer_Click);
            // 
            // pictureBox4
            // 
            this.pictureBox4.Location = new System.Drawing.Point(10, 138);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(40, 40);
            this.pictureBox4.TabIndex = 4;
            this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox4.TabStop = false;
            // 
            // ButtonServiceTicket
            // 
            this.ButtonServiceTicket.Location = new System.Drawing.Point(60, 142);
            this.ButtonServiceTicket.Name = "ButtonServiceTicket";
            this.ButtonServiceTicket.Size = new System.Drawing.Size(355, 32);
            this.ButtonServiceTicket.TabIndex = 5;
            this.ButtonServiceTicket.Text = "Service ticket";
            this.ButtonServiceTicket.UseSelectable = true;
            this.ButtonServiceTicket.Click += new System.EventHandler(this.BtnCreateServiceTicket_Click);
            // 
            // pictureBox5
            // 
            this.pictureBox5.Location = new System.Drawing.Point(10, 194);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(40, 40);
            this.pictureBox5.TabIndex = 6;
            this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox5.TabStop = false;
            // 
            // btnSpecialJobs
            // 
            this.btnSpecialJobs.Location = new System.Drawing.Point(60, 198);
            this.btnSpecialJobs.Name = "btnSpecialJobs";
            this.btnSpecialJobs.Size = new System.Drawing.Size(355, 32);
            this.btnSpecialJobs.TabIndex = 7;
            this.btnSpecialJobs.Text = "Special jobs";
            this.btnSpecialJobs.UseSelectable = true;
            this.btnSpecialJobs.Click += new System.EventHandler(this.btnSpecialServiceJobs_Click);
            // 
            // pictureBox6
            // 
            this.pictureBox6.Location = new System.Drawing.Point(10, 250);
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Size = new System.Drawing.Size(40, 40);
            this.pictureBox6.TabIndex = 8;
            this.pictureBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox6.TabStop = false;
            // 
            // btnUpdateEnableTool
            // 
            this.btnUpdateEnableTool.Location = new System.Drawing.Point(60, 254);
            this.btnUpdateEnableTool.Name = "btnUpdateEnableTool";
            this.btnUpdateEnableTool.Size = new System.Drawing.Size(355, 32);
            this.btnUpdateEnableTool.TabIndex = 9;
            this.btnUpdateEnableTool.Text = "Tool update";
            this.btnUpdateEnableTool.UseSelectable = true;
            this.btnUpdateEnableTool.Click += new System.EventHandler(this.button_manual_update_Click);
            // 
            // groupBoxIxrevanTab
            // 
            this.groupBoxIxrevanTab.Controls.Add(this.label5);
            this.groupBoxIxrevanTab.Controls.Add(this.trackBarSpeedEco);
            this.groupBoxIxrevanTab.Controls.Add(this.labelSpeedEco);
            this.groupBoxIxrevanTab.Controls.Add(this.label6);
            this.groupBoxIxrevanTab.Controls.Add(this.trackBarSpeedCustom);
            this.groupBoxIxrevanTab.Controls.Add(this.labelSpeedCustom);
            this.groupBoxIxrevanTab.Controls.Add(this.label7);
            this.groupBoxIxrevanTab.Controls.Add(this.trackBarSpeedSport);
            this.groupBoxIxrevanTab.Controls.Add(this.labelSpeedSport);
            this.groupBoxIxrevanTab.Controls.Add(this.label8);
            this.groupBoxIxrevanTab.Controls.Add(this.trackBarSpeedWheely);
            this.groupBoxIxrevanTab.Controls.Add(this.labelSpeedWheely);
            this.groupBoxIxrevanTab.Location = new System.Drawing.Point(6, 6);
            this.groupBoxIxrevanTab.Name = "groupBoxIxrevanTab";
            this.groupBoxIxrevanTab.Size = new System.Drawing.Size(600, 250);
            this.groupBoxIxrevanTab.TabIndex = 0;
            this.groupBoxIxrevanTab.Text = "Speed limit setup";
            this.groupBoxIxrevanTab.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(12, 34);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(110, 20);
            this.label5.TabIndex = 0;
            this.label5.Text = "ECO-Mode";
            // 
            // trackBarSpeedEco
            // 
            this.trackBarSpeedEco.Location = new System.Drawing.Point(130, 28);
            this.trackBarSpeedEco.Name = "trackBarSpeedEco";
            this.trackBarSpeedEco.Size = new System.Drawing.Size(340, 45);
            this.trackBarSpeedEco.TabIndex = 1;
            this.trackBarSpeedEco.Maximum = 105;
            this.trackBarSpeedEco.TickFrequency = 5;
            this.trackBarSpeedEco.Value = 100;
            this.trackBarSpeedEco.Scroll += new System.EventHandler(this.trackBarSpeedEco_Scroll);
            // 
            // labelSpeedEco
            // 
            this.labelSpeedEco.Location = new System.Drawing.Point(480, 34);
            this.labelSpeedEco.Name = "labelSpeedEco";
            this.labelSpeedEco.Size = new System.Drawing.Size(110, 20);
            this.labelSpeedEco.TabIndex = 2;
            this.labelSpeedEco.Text = "100 %";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(12, 89);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(110, 20);
            this.label6.TabIndex = 3;
            this.label6.Text = "Custom-Mode";
            // 
            // trackBarSpeedCustom
            // 
            this.trackBarSpeedCustom.Location = new System.Drawing.Point(130, 83);
            this.trackBarSpeedCustom.Name = "trackBarSpeedCustom";
            this.trackBarSpeedCustom.Size = new System.Drawing.Size(340, 45);
            this.trackBarSpeedCustom.TabIndex = 4;
            this.trackBarSpeedCustom.Maximum = 105;
            this.trackBarSpeedCustom.TickFrequency = 5;
            this.trackBarSpeedCustom.Value = 100;
            this.trackBarSpeedCustom.Scroll += new System.EventHandler(this.trackBarSpeedCustom_Scroll);
            // 
            // labelSpeedCustom
            // 
            this.labelSpeedCustom.Location = new System.Drawing.Point(480, 89);
            this.labelSpeedCustom.Name = "labelSpeedCustom";
            this.labelSpeedCustom.Size = new System.Drawing.Size(110, 20);
            this.labelSpeedCustom.TabIndex = 5;
            this.labelSpeedCustom.Text = "100 %";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(12, 144);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(110, 20);
            this.label7.TabIndex = 6;
            this.label7.Text = "Sport-Mode";
            // 
            // trackBarSpeedSport
            // 
            this.trackBarSpeedSport.Location = new System.Drawing.Point(130, 138);
            this.trackBarSpeedSport.Name = "trackBarSpeedSport";
            this.trackBarSpeedSport.Size = new System.Drawing.Size(340, 45);
            this.trackBarSpeedSport.TabIndex = 7;
            this.trackBarSpeedSport.Maximum = 105;
            this.trackBarSpeedSport.TickFrequency = 5;
            this.trackBarSpeedSport.Value = 100;
            this.trackBarSpeedSport.Scroll += new System.EventHandler(this.trackBarSpeedSport_Scroll);
            // 
            // labelSpeedSport
            // 
            this.labelSpeedSport.Location = new System.Drawing.Point(480, 144);
            this.labelSpeedSport.Name = "labelSpeedSport";
            this.labelSpeedSport.Size = new System.Drawing.Size(110, 20);
            this.labelSpeedSport.TabIndex = 8;
            this.labelSpeedSport.Text = "100 %";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(12, 199);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(110, 20);
            this.label8.TabIndex = 9;
            this.label8.Text = "Wheely-Mode";
            // 
            // trackBarSpeedWheely
            // 
            this.trackBarSpeedWheely.Location = new System.Drawing.Point(130, 193);
            this.trackBarSpeedWheely.Name = "trackBarSpeedWheely";
            this.trackBarSpeedWheely.Size = new System.Drawing.Size(340, 45);
            this.trackBarSpeedWheely.TabIndex = 10;
            this.trackBarSpeedWheely.Maximum = 105;
            this.trackBarSpeedWheely.TickFrequency = 5;
            this.trackBarSpeedWheely.Value = 100;
            this.trackBarSpeedWheely.Scroll += new System.EventHandler(this.trackBarSpeedWheely_Scroll);
            // 
            // labelSpeedWheely
            // 
            this.labelSpeedWheely.Location = new System.Drawing.Point(480, 199);
            this.labelSpeedWheely.Name = "labelSpeedWheely";
            this.labelSpeedWheely.Size = new System.Drawing.Size(110, 20);
            this.labelSpeedWheely.TabIndex = 11;
            this.labelSpeedWheely.Text = "100 %";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.browseEncryptedFile);
            this.groupBox6.Controls.Add(this.EncryptedFileLocationText);
            this.groupBox6.Controls.Add(this.DecryptionStatusLabel);
            this.groupBox6.Controls.Add(this.BrowsePFileButton);
            this.groupBox6.Controls.Add(this.EncryptedPFileLocationText);
            this.groupBox6.Controls.Add(this.EncryptionStatusLabel);
            this.groupBox6.Location = new System.Drawing.Point(6, 6);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(880, 112);
            this.groupBox6.TabIndex = 0;
            this.groupBox6.Text = "p-File Toolbox";
            // 
            // browseEncryptedFile
            // 
            this.browseEncryptedFile.Location = new System.Drawing.Point(10, 26);
            this.browseEncryptedFile.Name = "browseEncryptedFile";
            this.browseEncryptedFile.Size = new System.Drawing.Size(100, 28);
            this.browseEncryptedFile.TabIndex = 0;
            this.browseEncryptedFile.Text = "Browse";
            this.browseEncryptedFile.UseSelectable = true;
            this.browseEncryptedFile.Click += new System.EventHandler(this.browseEncryptedFile_Click);
            // 
            // EncryptedFileLocationText
            // 
            this.EncryptedFileLocationText.Location = new System.Drawing.Point(120, 29);
            this.EncryptedFileLocationText.Name = "EncryptedFileLocationText";
            this.EncryptedFileLocationText.Size = new System.Drawing.Size(500, 23);
            this.EncryptedFileLocationText.TabIndex = 1;
            this.EncryptedFileLocationText.Text = "";
            this.EncryptedFileLocationText.ReadOnly = true;
            // 
            // DecryptionStatusLabel
            // 
            this.DecryptionStatusLabel.Location = new System.Drawing.Point(630, 32);
            this.DecryptionStatusLabel.Name = "DecryptionStatusLabel";
            this.DecryptionStatusLabel.Size = new System.Drawing.Size(240, 20);
            this.DecryptionStatusLabel.TabIndex = 2;
            this.DecryptionStatusLabel.Text = "Decryption Status";
            // 
            // BrowsePFileButton
            // 
            this.BrowsePFileButton.Location = new System.Drawing.Point(10, 66);
            this.BrowsePFileButton.Name = "BrowsePFileButton";
            this.BrowsePFileButton.Size = new System.Drawing.Size(100, 28);
            this.BrowsePFileButton.TabIndex = 3;
            this.BrowsePFileButton.Text = "Browse";
            this.BrowsePFileButton.UseSelectable = true;
            this.BrowsePFileButton.Click += new System.EventHandler(this.BrowsePFileButton_Click);
            // 
            // EncryptedPFileLocationText
            // 
            this.EncryptedPFileLocationText.Location = new System.Drawing.Point(120, 69);
            this.EncryptedPFileLocationText.Name = "EncryptedPFileLocationText";
            this.EncryptedPFileLocationText.Size = new System.Drawing.Size(500, 23);
            this.EncryptedPFileLocationText.TabIndex = 4;
            this.EncryptedPFileLocationText.Text = "";
            this.EncryptedPFileLocationText.ReadOnly = true;
            // 
            // EncryptionStatusLabel
            // 
            this.EncryptionStatusLabel.Location = new System.Drawing.Point(630, 72);
            this.EncryptionStatusLabel.Name = "EncryptionStatusLabel";
            this.EncryptionStatusLabel.Size = new System.Drawing.Size(240, 20);
            this.EncryptionStatusLabel.TabIndex = 5;
            this.EncryptionStatusLabel.Text = "Encryption Status";
            // 
            // groupBoxDse
            // 
            this.groupBoxDse.Controls.Add(this.btnDseReloadLeft);
            this.groupBoxDse.Controls.Add(this.btnDseReleaseRight);
            this.groupBoxDse.Controls.Add(this.metroButtonDiff);
            this.groupBoxDse.Controls.Add(this.checkBoxDseShowDiffOnly);
            this.groupBoxDse.Controls.Add(this.labelDseDifferentValue);
            this.groupBoxDse.Controls.Add(this.labelDseSameValue);
            this.groupBoxDse.Controls.Add(this.labelDseNewParam);
            this.groupBoxDse.Controls.Add(this.dataGridViewDse);
            this.groupBoxDse.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxDse.Location = new System.Drawing.Point(6, 6);
            this.groupBoxDse.Name = "groupBoxDse";
            this.groupBoxDse.Size = new System.Drawing.Size(896, 658);
            this.groupBoxDse.TabIndex = 0;
            this.groupBoxDse.Text = "Dataset editor";
            // 
            // btnDseReloadLeft
            // 
            this.btnDseReloadLeft.Location = new System.Drawing.Point(10, 22);
            this.btnDseReloadLeft.Name = "btnDseReloadLeft";
            this.btnDseReloadLeft.Size = new System.Drawing.Size(200, 28);
            this.btnDseReloadLeft.TabIndex = 0;
            this.btnDseReloadLeft.Text = "Reload left";
            this.btnDseReloadLeft.UseSelectable = true;
            this.btnDseReloadLeft.Click += new System.EventHandler(this.MetroButtonReloadDseLeft);
            // 
            // btnDseReleaseRight
            // 
            this.btnDseReleaseRight.Location = new System.Drawing.Point(220, 22);
            this.btnDseReleaseRight.Name = "btnDseReleaseRight";
            this.btnDseReleaseRight.Size = new System.Drawing.Size(200, 28);
            this.btnDseReleaseRight.TabIndex = 1;
            this.btnDseReleaseRight.Text = "Load right";
            this.btnDseReleaseRight.UseSelectable = true;
            this.btnDseReleaseRight.Click += new System.EventHandler(this.MetroButtonReloadDseRight);
            // 
            // metroButtonDiff
            // 
            this.metroButtonDiff.Location = new System.Drawing.Point(430, 22);
            this.metroButtonDiff.Name = "metroButtonDiff";
            this.metroButtonDiff.Size = new System.Drawing.Size(150, 28);
            this.metroButtonDiff.TabIndex = 2;
            this.metroButtonDiff.Text = "Refresh";
            this.metroButtonDiff.UseSelectable = true;
            this.metroButtonDiff.Click += new System.EventHandler(this.metroButtonDiff_Click);
            // 
            // checkBoxDseShowDiffOnly
            // 
            this.checkBoxDseShowDiffOnly.Location = new System.Drawing.Point(590, 26);
            this.checkBoxDseShowDiffOnly.Name = "checkBoxDseShowDiffOnly";
            this.checkBoxDseShowDiffOnly.Size = new System.Drawing.Size(290, 20);
            this.checkBoxDseShowDiffOnly.TabIndex = 3;
            this.checkBoxDseShowDiffOnly.Text = "Show differences only";
            this.checkBoxDseShowDiffOnly.CheckedChanged += new System.EventHandler(this.checkBoxDseShowDiffOnly_CheckedChanged);
            // 
            // labelDseDifferentValue
            // 
            this.labelDseDifferentValue.BackColor = System.Drawing.Color.Gold;
            this.labelDseDifferentValue.Location = new System.Drawing.Point(10, 58);
            this.labelDseDifferentValue.Name = "labelDseDifferentValue";
            this.labelDseDifferentValue.Size = new System.Drawing.Size(200, 20);
            this.labelDseDifferentValue.TabIndex = 4;
            this.labelDseDifferentValue.Text = "Different value";
            // 
            // labelDseSameValue
            // 
            this.labelDseSameValue.BackColor = System.Drawing.Color.LimeGreen;
            this.labelDseSameValue.Location = new System.Drawing.Point(220, 58);
            this.labelDseSameValue.Name = "labelDseSameValue";
            this.labelDseSameValue.Size = new System.Drawing.Size(200, 20);
            this.labelDseSameValue.TabIndex = 5;
            this.labelDseSameValue.Text = "Same value";
            // 
            // labelDseNewParam
            // 
            this.labelDseNewParam.BackColor = System.Drawing.Color.Turquoise;
            this.labelDseNewParam.Location = new System.Drawing.Point(430, 58);
            this.labelDseNewParam.Name = "labelDseNewParam";
            this.labelDseNewParam.Size = new System.Drawing.Size(200, 20);
            this.labelDseNewParam.TabIndex = 6;
            this.labelDseNewParam.Text = "New parameter";
            // 
            // dataGridViewDse
            // 
            this.dataGridViewDse.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewDse.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewDse.Location = new System.Drawing.Point(10, 86);
            this.dataGridViewDse.Name = "dataGridViewDse";
            this.dataGridViewDse.Size = new System.Drawing.Size(876, 562);
            this.dataGridViewDse.TabIndex = 7;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.buttonBmsUpdateSelectFirmware);
            this.groupBox7.Controls.Add(this.LabelBmsUpdateFirmware);
            this.groupBox7.Controls.Add(this.buttonBmsUpdateSelectSnapshot);
            this.groupBox7.Controls.Add(this.LabelBmsUpdateSnapshot);
            this.groupBox7.Controls.Add(this.buttonBmsUpdateStart);
            this.groupBox7.Controls.Add(this.LabelBmsUpdateStatus);
            this.groupBox7.Location = new System.Drawing.Point(6, 6);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(880, 126);
            this.groupBox7.TabIndex = 0;
            this.groupBox7.Text = "BMS Service";
            // 
            // buttonBmsUpdateSelectFirmware
            // 
            this.buttonBmsUpdateSelectFirmware.Location = new System.Drawing.Point(10, 22);
            this.buttonBmsUpdateSelectFirmware.Name = "buttonBmsUpdateSelectFirmware";
            this.buttonBmsUpdateSelectFirmware.Size = new System.Drawing.Size(200, 28);
            this.buttonBmsUpdateSelectFirmware.TabIndex = 0;
            this.buttonBmsUpdateSelectFirmware.Text = "Select Firmware";
            this.buttonBmsUpdateSelectFirmware.UseSelectable = true;
            this.buttonBmsUpdateSelectFirmware.Click += new System.EventHandler(this.buttonBmsUpdateSelectFirmware_Click);
            // 
            // LabelBmsUpdateFirmware
            // 
            this.LabelBmsUpdateFirmware.Location = new System.Drawing.Point(220, 26);
            this.LabelBmsUpdateFirmware.Name = "LabelBmsUpdateFirmware";
            this.LabelBmsUpdateFirmware.Size = new System.Drawing.Size(650, 20);
            this.LabelBmsUpdateFirmware.TabIndex = 1;
            this.LabelBmsUpdateFirmware.Text = "Select a firmware file";
            // 
            // buttonBmsUpdateSelectSnapshot
            // 
            this.buttonBmsUpdateSelectSnapshot.Location = new System.Drawing.Point(10, 56);
            this.buttonBmsUpdateSelectSnapshot.Name = "buttonBmsUpdateSelectSnapshot";
            this.buttonBmsUpdateSelectSnapshot.Size = new System.Drawing.Size(200, 28);
            this.buttonBmsUpdateSelectSnapshot.TabIndex = 2;
            this.buttonBmsUpdateSelectSnapshot.Text = "Select Snapshot";
            this.buttonBmsUpdateSelectSnapshot.UseSelectable = true;
            this.buttonBmsUpdateSelectSnapshot.Click += new System.EventHandler(this.buttonBmsUpdateSelectSnapshot_Click);
            // 
            // LabelBmsUpdateSnapshot
            // 
            this.LabelBmsUpdateSnapshot.Location = new System.Drawing.Point(220, 60);
            this.LabelBmsUpdateSnapshot.Name = "LabelBmsUpdateSnapshot";
            this.LabelBmsUpdateSnapshot.Size = new System.Drawing.Size(650, 20);
            this.LabelBmsUpdateSnapshot.TabIndex = 3;
            this.LabelBmsUpdateSnapshot.Text = "Select a snapshot file";
            // 
            // buttonBmsUpdateStart
            // 
            this.buttonBmsUpdateStart.Location = new System.Drawing.Point(10, 90);
            this.buttonBmsUpdateStart.Name = "buttonBmsUpdateStart";
            this.buttonBmsUpdateStart.Size = new System.Drawing.Size(200, 28);
            this.buttonBmsUpdateStart.TabIndex = 4;
            this.buttonBmsUpdateStart.Text = "Start Update";
            this.buttonBmsUpdateStart.UseSelectable = true;
            this.buttonBmsUpdateStart.Enabled = false;
            this.buttonBmsUpdateStart.Click += new System.EventHandler(this.buttonBmsUpdateStart_Click);
            // 
            // LabelBmsUpdateStatus
            // 
            this.LabelBmsUpdateStatus.Location = new System.Drawing.Point(220, 94);
            this.LabelBmsUpdateStatus.Name = "LabelBmsUpdateStatus";
            this.LabelBmsUpdateStatus.Size = new System.Drawing.Size(650, 20);
            this.LabelBmsUpdateStatus.TabIndex = 5;
            this.LabelBmsUpdateStatus.Text = "";
            // 
            // groupBoxBmsOverview1
            // 
            this.groupBoxBmsOverview1.Controls.Add(this.labelBmsServiceSerialNumber1);
            this.groupBoxBmsOverview1.Controls.Add(this.labelBmsServiceStatus1);
            this.groupBoxBmsOverview1.Controls.Add(this.labelBmsServiceVoltage1);
            this.groupBoxBmsOverview1.Controls.Add(this.labelBmsServiceSoc1);
            this.groupBoxBmsOverview1.Controls.Add(this.labelBmsServiceCycles1);
            this.groupBoxBmsOverview1.Controls.Add(this.labelBmsServiceFcc1);
            this.groupBoxBmsOverview1.Controls.Add(this.labelBmsServiceErrorcode1);
            this.groupBoxBmsOverview1.Location = new System.Drawing.Point(6, 138);
            this.groupBoxBmsOverview1.Name = "groupBoxBmsOverview1";
            this.groupBoxBmsOverview1.Size = new System.Drawing.Size(288, 185);
            this.groupBoxBmsOverview1.TabIndex = 1;
            this.groupBoxBmsOverview1.Text = "Battery #1";
            this.groupBoxBmsOverview1.Visible = false;
            // 
            // labelBmsServiceSerialNumber1
            // 
            this.labelBmsServiceSerialNumber1.Location = new System.Drawing.Point(8, 20);
            this.labelBmsServiceSerialNumber1.Name = "labelBmsServiceSerialNumber1";
            this.labelBmsServiceSerialNumber1.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSerialNumber1.TabIndex = 0;
            this.labelBmsServiceSerialNumber1.Text = "";
            // 
            // labelBmsServiceStatus1
            // 
            this.labelBmsServiceStatus1.Location = new System.Drawing.Point(8, 43);
            this.labelBmsServiceStatus1.Name = "labelBmsServiceStatus1";
            this.labelBmsServiceStatus1.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceStatus1.TabIndex = 1;
            this.labelBmsServiceStatus1.Text = "";
            // 
            // labelBmsServiceVoltage1
            // 
            this.labelBmsServiceVoltage1.Location = new System.Drawing.Point(8, 66);
            this.labelBmsServiceVoltage1.Name = "labelBmsServiceVoltage1";
            this.labelBmsServiceVoltage1.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceVoltage1.TabIndex = 2;
            this.labelBmsServiceVoltage1.Text = "";
            // 
            // labelBmsServiceSoc1
            // 
            this.labelBmsServiceSoc1.Location = new System.Drawing.Point(8, 89);
            this.labelBmsServiceSoc1.Name = "labelBmsServiceSoc1";
            this.labelBmsServiceSoc1.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSoc1.TabIndex = 3;
            this.labelBmsServiceSoc1.Text = "";
            // 
            // labelBmsServiceCycles1
            // 
            this.labelBmsServiceCycles1.Location = new System.Drawing.Point(8, 112);
            this.labelBmsServiceCycles1.Name = "labelBmsServiceCycles1";
            this.labelBmsServiceCycles1.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceCycles1.TabIndex = 4;
            this.labelBmsServiceCycles1.Text = "";
            // 
            // labelBmsServiceFcc1
            // 
            this.labelBmsServiceFcc1.Location = new System.Drawing.Point(8, 135);
            this.labelBmsServiceFcc1.Name = "labelBmsServiceFcc1";
            this.labelBmsServiceFcc1.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceFcc1.TabIndex = 5;
            this.labelBmsServiceFcc1.Text = "";
            // 
            // labelBmsServiceErrorcode1
            // 
            this.labelBmsServiceErrorcode1.Location = new System.Drawing.Point(8, 158);
            this.labelBmsServiceErrorcode1.Name = "labelBmsServiceErrorcode1";
            this.labelBmsServiceErrorcode1.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceErrorcode1.TabIndex = 6;
            this.labelBmsServiceErrorcode1.Text = "";
            // 
            // groupBoxBmsOverview2
            // 
            this.groupBoxBmsOverview2.Controls.Add(this.labelBmsServiceSerialNumber2);
            this.groupBoxBmsOverview2.Controls.Add(this.labelBmsServiceStatus2);
            this.groupBoxBmsOverview2.Controls.Add(this.labelBmsServiceVoltage2);
            this.groupBoxBmsOverview2.Controls.Add(this.labelBmsServiceSoc2);
            this.groupBoxBmsOverview2.Controls.Add(this.labelBmsServiceCycles2);
            this.groupBoxBmsOverview2.Controls.Add(this.labelBmsServiceFcc2);
            this.groupBoxBmsOverview2.Controls.Add(this.labelBmsServiceErrorcode2);
            this.groupBoxBmsOverview2.Location = new System.Drawing.Point(302, 138);
            this.groupBoxBmsOverview2.Name = "groupBoxBmsOverview2";
            this.groupBoxBmsOverview2.Size = new System.Drawing.Size(288, 185);
            this.groupBoxBmsOverview2.TabIndex = 2;
            this.groupBoxBmsOverview2.Text = "Battery #2";
            this.groupBoxBmsOverview2.Visible = false;
            // 
            // labelBmsServiceSerialNumber2
            // 
            this.labelBmsServiceSerialNumber2.Location = new System.Drawing.Point(8, 20);
            this.labelBmsServiceSerialNumber2.Name = "labelBmsServiceSerialNumber2";
            this.labelBmsServiceSerialNumber2.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSerialNumber2.TabIndex = 0;
            this.labelBmsServiceSerialNumber2.Text = "";
            // 
            // labelBmsServiceStatus2
            // 
            this.labelBmsServiceStatus2.Location = new System.Drawing.Point(8, 43);
            this.labelBmsServiceStatus2.Name = "labelBmsServiceStatus2";
            this.labelBmsServiceStatus2.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceStatus2.TabIndex = 1;
            this.labelBmsServiceStatus2.Text = "";
            // 
            // labelBmsServiceVoltage2
            // 
            this.labelBmsServiceVoltage2.Location = new System.Drawing.Point(8, 66);
            this.labelBmsServiceVoltage2.Name = "labelBmsServiceVoltage2";
            this.labelBmsServiceVoltage2.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceVoltage2.TabIndex = 2;
            this.labelBmsServiceVoltage2.Text = "";
            // 
            // labelBmsServiceSoc2
            // 
            this.labelBmsServiceSoc2.Location = new System.Drawing.Point(8, 89);
            this.labelBmsServiceSoc2.Name = "labelBmsServiceSoc2";
            this.labelBmsServiceSoc2.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSoc2.TabIndex = 3;
            this.labelBmsServiceSoc2.Text = "";
            // 
            // labelBmsServiceCycles2
            // 
            this.labelBmsServiceCycles2.Location = new System.Drawing.Point(8, 112);
            this.labelBmsServiceCycles2.Name = "labelBmsServiceCycles2";
            this.labelBmsServiceCycles2.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceCycles2.TabIndex = 4;
            this.labelBmsServiceCycles2.Text = "";
            // 
            // labelBmsServiceFcc2
            // 
            this.labelBmsServiceFcc2.Location = new System.Drawing.Point(8, 135);
            this.labelBmsServiceFcc2.Name = "labelBmsServiceFcc2";
            this.labelBmsServiceFcc2.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceFcc2.TabIndex = 5;
            this.labelBmsServiceFcc2.Text = "";
            // 
            // labelBmsServiceErrorcode2
            // 
            this.labelBmsServiceErrorcode2.Location = new System.Drawing.Point(8, 158);
            this.labelBmsServiceErrorcode2.Name = "labelBmsServiceErrorcode2";
            this.labelBmsServiceErrorcode2.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceErrorcode2.TabIndex = 6;
            this.labelBmsServiceErrorcode2.Text = "";
            // 
            // groupBoxBmsOverview3
            // 
            this.groupBoxBmsOverview3.Controls.Add(this.labelBmsServiceSerialNumber3);
            this.groupBoxBmsOverview3.Controls.Add(this.labelBmsServiceStatus3);
            this.groupBoxBmsOverview3.Controls.Add(this.labelBmsServiceVoltage3);
            this.groupBoxBmsOverview3.Controls.Add(this.labelBmsServiceSoc3);
            this.groupBoxBmsOverview3.Controls.Add(this.labelBmsServiceCycles3);
            this.groupBoxBmsOverview3.Controls.Add(this.labelBmsServiceFcc3);
            this.groupBoxBmsOverview3.Controls.Add(this.labelBmsServiceErrorcode3);
            this.groupBoxBmsOverview3.Location = new System.Drawing.Point(598, 138);
            this.groupBoxBmsOverview3.Name = "groupBoxBmsOverview3";
            this.groupBoxBmsOverview3.Size = new System.Drawing.Size(288, 185);
            this.groupBoxBmsOverview3.TabIndex = 3;
            this.groupBoxBmsOverview3.Text = "Battery #3";
            this.groupBoxBmsOverview3.Visible = false;
            // 
            // labelBmsServiceSerialNumber3
            // 
            this.labelBmsServiceSerialNumber3.Location = new System.Drawing.Point(8, 20);
            this.labelBmsServiceSerialNumber3.Name = "labelBmsServiceSerialNumber3";
            this.labelBmsServiceSerialNumber3.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSerialNumber3.TabIndex = 0;
            this.labelBmsServiceSerialNumber3.Text = "";
            // 
            // labelBmsServiceStatus3
            // 
            this.labelBmsServiceStatus3.Location = new System.Drawing.Point(8, 43);
            this.labelBmsServiceStatus3.Name = "labelBmsServiceStatus3";
            this.labelBmsServiceStatus3.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceStatus3.TabIndex = 1;
            this.labelBmsServiceStatus3.Text = "";
            // 
            // labelBmsServiceVoltage3
            // 
            this.labelBmsServiceVoltage3.Location = new System.Drawing.Point(8, 66);
            this.labelBmsServiceVoltage3.Name = "labelBmsServiceVoltage3";
            this.labelBmsServiceVoltage3.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceVoltage3.TabIndex = 2;
            this.labelBmsServiceVoltage3.Text = "";
            // 
            // labelBmsServiceSoc3
            // 
            this.labelBmsServiceSoc3.Location = new System.Drawing.Point(8, 89);
            this.labelBmsServiceSoc3.Name = "labelBmsServiceSoc3";
            this.labelBmsServiceSoc3.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSoc3.TabIndex = 3;
            this.labelBmsServiceSoc3.Text = "";
            // 
            // labelBmsServiceCycles3
            // 
            this.labelBmsServiceCycles3.Location = new System.Drawing.Point(8, 112);
            this.labelBmsServiceCycles3.Name = "labelBmsServiceCycles3";
            this.labelBmsServiceCycles3.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceCycles3.TabIndex = 4;
            this.labelBmsServiceCycles3.Text = "";
            // 
            // labelBmsServiceFcc3
            // 
            this.labelBmsServiceFcc3.Location = new System.Drawing.Point(8, 135);
            this.labelBmsServiceFcc3.Name = "labelBmsServiceFcc3";
            this.labelBmsServiceFcc3.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceFcc3.TabIndex = 5;
            this.labelBmsServiceFcc3.Text = "";
            // 
            // labelBmsServiceErrorcode3
            // 
            this.labelBmsServiceErrorcode3.Location = new System.Drawing.Point(8, 158);
            this.labelBmsServiceErrorcode3.Name = "labelBmsServiceErrorcode3";
            this.labelBmsServiceErrorcode3.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceErrorcode3.TabIndex = 6;
            this.labelBmsServiceErrorcode3.Text = "";
            // 
            // groupBoxBmsOverview4
            // 
            this.groupBoxBmsOverview4.Controls.Add(this.labelBmsServiceSerialNumber4);
            this.groupBoxBmsOverview4.Controls.Add(this.labelBmsServiceStatus4);
            this.groupBoxBmsOverview4.Controls.Add(this.labelBmsServiceVoltage4);
            this.groupBoxBmsOverview4.Controls.Add(this.labelBmsServiceSoc4);
            this.groupBoxBmsOverview4.Controls.Add(this.labelBmsServiceCycles4);
            this.groupBoxBmsOverview4.Controls.Add(this.labelBmsServiceFcc4);
            this.groupBoxBmsOverview4.Controls.Add(this.labelBmsServiceErrorcode4);
            this.groupBoxBmsOverview4.Location = new System.Drawing.Point(6, 329);
            this.groupBoxBmsOverview4.Name = "groupBoxBmsOverview4";
            this.groupBoxBmsOverview4.Size = new System.Drawing.Size(288, 185);
            this.groupBoxBmsOverview4.TabIndex = 4;
            this.groupBoxBmsOverview4.Text = "Battery #4";
            this.groupBoxBmsOverview4.Visible = false;
            // 
            // labelBmsServiceSerialNumber4
            // 
            this.labelBmsServiceSerialNumber4.Location = new System.Drawing.Point(8, 20);
            this.labelBmsServiceSerialNumber4.Name = "labelBmsServiceSerialNumber4";
            this.labelBmsServiceSerialNumber4.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSerialNumber4.TabIndex = 0;
            this.labelBmsServiceSerialNumber4.Text = "";
            // 
            // labelBmsServiceStatus4
            // 
            this.labelBmsServiceStatus4.Location = new System.Drawing.Point(8, 43);
            this.labelBmsServiceStatus4.Name = "labelBmsServiceStatus4";
            this.labelBmsServiceStatus4.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceStatus4.TabIndex = 1;
            this.labelBmsServiceStatus4.Text = "";
            // 
            // labelBmsServiceVoltage4
            // 
            this.labelBmsServiceVoltage4.Location = new System.Drawing.Point(8, 66);
            this.labelBmsServiceVoltage4.Name = "labelBmsServiceVoltage4";
            this.labelBmsServiceVoltage4.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceVoltage4.TabIndex = 2;
            this.labelBmsServiceVoltage4.Text = "";
            // 
            // labelBmsServiceSoc4
            // 
            this.labelBmsServiceSoc4.Location = new System.Drawing.Point(8, 89);
            this.labelBmsServiceSoc4.Name = "labelBmsServiceSoc4";
            this.labelBmsServiceSoc4.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSoc4.TabIndex = 3;
            this.labelBmsServiceSoc4.Text = "";
            // 
            // labelBmsServiceCycles4
            // 
            this.labelBmsServiceCycles4.Location = new System.Drawing.Point(8, 112);
            this.labelBmsServiceCycles4.Name = "labelBmsServiceCycles4";
            this.labelBmsServiceCycles4.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceCycles4.TabIndex = 4;
            this.labelBmsServiceCycles4.Text = "";
            // 
            // labelBmsServiceFcc4
            // 
            this.labelBmsServiceFcc4.Location = new System.Drawing.Point(8, 135);
            this.labelBmsServiceFcc4.Name = "labelBmsServiceFcc4";
            this.labelBmsServiceFcc4.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceFcc4.TabIndex = 5;
            this.labelBmsServiceFcc4.Text = "";
            // 
            // labelBmsServiceErrorcode4
            // 
            this.labelBmsServiceErrorcode4.Location = new System.Drawing.Point(8, 158);
            this.labelBmsServiceErrorcode4.Name = "labelBmsServiceErrorcode4";
            this.labelBmsServiceErrorcode4.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceErrorcode4.TabIndex = 6;
            this.labelBmsServiceErrorcode4.Text = "";
            // 
            // groupBoxBmsOverview5
            // 
            this.groupBoxBmsOverview5.Controls.Add(this.metroLabel1);
            this.groupBoxBmsOverview5.Controls.Add(this.metroLabel3);
            this.groupBoxBmsOverview5.Controls.Add(this.metroLabel4);
            this.groupBoxBmsOverview5.Location = new System.Drawing.Point(302, 329);
            this.groupBoxBmsOverview5.Name = "groupBoxBmsOverview5";
            this.groupBoxBmsOverview5.Size = new System.Drawing.Size(288, 185);
            this.groupBoxBmsOverview5.TabIndex = 5;
            this.groupBoxBmsOverview5.Text = "Further batteries";
            this.groupBoxBmsOverview5.Visible = false;
            // 
            // metroLabel1
            // 
            this.metroLabel1.Location = new System.Drawing.Point(8, 20);
            this.metroLabel1.Name = "metroLabel1";
            this.metroLabel1.Size = new System.Drawing.Size(272, 20);
            this.metroLabel1.TabIndex = 0;
            this.metroLabel1.Text = "More than four batteries detected.";
            // 
            // metroLabel3
            // 
            this.metroLabel3.Location = new System.Drawing.Point(8, 43);
            this.metroLabel3.Name = "metroLabel3";
            this.metroLabel3.Size = new System.Drawing.Size(272, 20);
            this.metroLabel3.TabIndex = 1;
            this.metroLabel3.Text = "Batteries #1 to #4 are shown here.";
            // 
            // metroLabel4
            // 
            this.metroLabel4.Location = new System.Drawing.Point(8, 66);
            this.metroLabel4.Name = "metroLabel4";
            this.metroLabel4.Size = new System.Drawing.Size(272, 20);
            this.metroLabel4.TabIndex = 2;
            this.metroLabel4.Text = "";
            // 
            // groupBoxBmsOverviewSummary
            // 
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceStatusGrid);
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceVoltageGrid);
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceCurrentGrid);
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceEqualizingCurrentGrid);
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceSocGrid);
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceMaxDischargeGrid);
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceMaxChargeGrid);
            this.groupBoxBmsOverviewSummary.Controls.Add(this.labelBmsServiceFccGrid);
            this.groupBoxBmsOverviewSummary.Location = new System.Drawing.Point(598, 329);
            this.groupBoxBmsOverviewSummary.Name = "groupBoxBmsOverviewSummary";
            this.groupBoxBmsOverviewSummary.Size = new System.Drawing.Size(288, 185);
            this.groupBoxBmsOverviewSummary.TabIndex = 6;
            this.groupBoxBmsOverviewSummary.Text = "Grid info";
            this.groupBoxBmsOverviewSummary.Visible = false;
            // 
            // labelBmsServiceStatusGrid
            // 
            this.labelBmsServiceStatusGrid.Location = new System.Drawing.Point(8, 18);
            this.labelBmsServiceStatusGrid.Name = "labelBmsServiceStatusGrid";
            this.labelBmsServiceStatusGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceStatusGrid.TabIndex = 0;
            this.labelBmsServiceStatusGrid.Text = "";
            // 
            // labelBmsServiceVoltageGrid
            // 
            this.labelBmsServiceVoltageGrid.Location = new System.Drawing.Point(8, 38);
            this.labelBmsServiceVoltageGrid.Name = "labelBmsServiceVoltageGrid";
            this.labelBmsServiceVoltageGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceVoltageGrid.TabIndex = 1;
            this.labelBmsServiceVoltageGrid.Text = "";
            // 
            // labelBmsServiceCurrentGrid
            // 
            this.labelBmsServiceCurrentGrid.Location = new System.Drawing.Point(8, 58);
            this.labelBmsServiceCurrentGrid.Name = "labelBmsServiceCurrentGrid";
            this.labelBmsServiceCurrentGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceCurrentGrid.TabIndex = 2;
            this.labelBmsServiceCurrentGrid.Text = "";
            // 
            // labelBmsServiceEqualizingCurrentGrid
            // 
            this.labelBmsServiceEqualizingCurrentGrid.Location = new System.Drawing.Point(8, 78);
            this.labelBmsServiceEqualizingCurrentGrid.Name = "labelBmsServiceEqualizingCurrentGrid";
            this.labelBmsServiceEqualizingCurrentGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceEqualizingCurrentGrid.TabIndex = 3;
            this.labelBmsServiceEqualizingCurrentGrid.Text = "";
            // 
            // labelBmsServiceSocGrid
            // 
            this.labelBmsServiceSocGrid.Location = new System.Drawing.Point(8, 98);
            this.labelBmsServiceSocGrid.Name = "labelBmsServiceSocGrid";
            this.labelBmsServiceSocGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceSocGrid.TabIndex = 4;
            this.labelBmsServiceSocGrid.Text = "";
            // 
            // labelBmsServiceMaxDischargeGrid
            // 
            this.labelBmsServiceMaxDischargeGrid.Location = new System.Drawing.Point(8, 118);
            this.labelBmsServiceMaxDischargeGrid.Name = "labelBmsServiceMaxDischargeGrid";
            this.labelBmsServiceMaxDischargeGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceMaxDischargeGrid.TabIndex = 5;
            this.labelBmsServiceMaxDischargeGrid.Text = "";
            // 
            // labelBmsServiceMaxChargeGrid
            // 
            this.labelBmsServiceMaxChargeGrid.Location = new System.Drawing.Point(8, 138);
            this.labelBmsServiceMaxChargeGrid.Name = "labelBmsServiceMaxChargeGrid";
            this.labelBmsServiceMaxChargeGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceMaxChargeGrid.TabIndex = 6;
            this.labelBmsServiceMaxChargeGrid.Text = "";
            // 
            // labelBmsServiceFccGrid
            // 
            this.labelBmsServiceFccGrid.Location = new System.Drawing.Point(8, 158);
            this.labelBmsServiceFccGrid.Name = "labelBmsServiceFccGrid";
            this.labelBmsServiceFccGrid.Size = new System.Drawing.Size(272, 20);
            this.labelBmsServiceFccGrid.TabIndex = 7;
            this.labelBmsServiceFccGrid.Text = "";
            // 
            // btnResetGridError
            // 
            this.btnResetGridError.Location = new System.Drawing.Point(6, 520);
            this.btnResetGridError.Name = "btnResetGridError";
            this.btnResetGridError.Size = new System.Drawing.Size(288, 40);
            this.btnResetGridError.TabIndex = 7;
            this.btnResetGridError.Text = "Reset grid error";
            this.btnResetGridError.Visible = false;
            this.btnResetGridError.Click += new System.EventHandler(this.btnResetGridError_Click);
            // 
            // btnBmsServiceSimulateGridError
            // 
            this.btnBmsServiceSimulateGridError.Location = new System.Drawing.Point(302, 520);
            this.btnBmsServiceSimulateGridError.Name = "btnBmsServiceSimulateGridError";
            this.btnBmsServiceSimulateGridError.Size = new System.Drawing.Size(288, 40);
            this.btnBmsServiceSimulateGridError.TabIndex = 8;
            this.btnBmsServiceSimulateGridError.Text = "Simulate grid error";
            this.btnBmsServiceSimulateGridError.Visible = false;
            this.btnBmsServiceSimulateGridError.Click += new System.EventHandler(this.btnBmsServiceSimulateGridError_Click);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.buttonPeUpdateSelectFirmware);
            this.groupBox8.Controls.Add(this.LabelPeUpdateFirmware);
            this.groupBox8.Controls.Add(this.buttonPeUpdateSelectSnapshot);
            this.groupBox8.Controls.Add(this.LabelPeUpdateSnapshot);
            this.groupBox8.Controls.Add(this.buttonPeUpdateStart);
            this.groupBox8.Controls.Add(this.LabelPeUpdateStatus);
            this.groupBox8.Location = new System.Drawing.Point(6, 6);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(880, 126);
            this.groupBox8.TabIndex = 0;
            this.groupBox8.Text = "MC Service";
            // 
            // buttonPeUpdateSelectFirmware
            // 
            this.buttonPeUpdateSelectFirmware.Location = new System.Drawing.Point(10, 22);
            this.buttonPeUpdateSelectFirmware.Name = "buttonPeUpdateSelectFirmware";
            this.buttonPeUpdateSelectFirmware.Size = new System.Drawing.Size(200, 28);
            this.buttonPeUpdateSelectFirmware.TabIndex = 0;
            this.buttonPeUpdateSelectFirmware.Text = "Select Firmware";
            this.buttonPeUpdateSelectFirmware.UseSelectable = true;
            this.buttonPeUpdateSelectFirmware.Click += new System.EventHandler(this.buttonPeUpdateSelectFirmware_Click);
            // 
            // LabelPeUpdateFirmware
            // 
            this.LabelPeUpdateFirmware.Location = new System.Drawing.Point(220, 26);
            this.LabelPeUpdateFirmware.Name = "LabelPeUpdateFirmware";
            this.LabelPeUpdateFirmware.Size = new System.Drawing.Size(650, 20);
            this.LabelPeUpdateFirmware.TabIndex = 1;
            this.LabelPeUpdateFirmware.Text = "Select a firmware file";
            // 
            // buttonPeUpdateSelectSnapshot
            // 
            this.buttonPeUpdateSelectSnapshot.Location = new System.Drawing.Point(10, 56);
            this.buttonPeUpdateSelectSnapshot.Name = "buttonPeUpdateSelectSnapshot";
            this.buttonPeUpdateSelectSnapshot.Size = new System.Drawing.Size(200, 28);
            this.buttonPeUpdateSelectSnapshot.TabIndex = 2;
            this.buttonPeUpdateSelectSnapshot.Text = "Select Snapshot";
            this.buttonPeUpdateSelectSnapshot.UseSelectable = true;
            this.buttonPeUpdateSelectSnapshot.Click += new System.EventHandler(this.buttonPeUpdateSelectSnapshot_Click);
            // 
            // LabelPeUpdateSnapshot
            // 
            this.LabelPeUpdateSnapshot.Location = new System.Drawing.Point(220, 60);
            this.LabelPeUpdateSnapshot.Name = "LabelPeUpdateSnapshot";
            this.LabelPeUpdateSnapshot.Size = new System.Drawing.Size(650, 20);
            this.LabelPeUpdateSnapshot.TabIndex = 3;
            this.LabelPeUpdateSnapshot.Text = "Select a snapshot file";
            // 
            // buttonPeUpdateStart
            // 
            this.buttonPeUpdateStart.Location = new System.Drawing.Point(10, 90);
            this.buttonPeUpdateStart.Name = "buttonPeUpdateStart";
            this.buttonPeUpdateStart.Size = new System.Drawing.Size(200, 28);
            this.buttonPeUpdateStart.TabIndex = 4;
            this.buttonPeUpdateStart.Text = "Start Update";
            this.buttonPeUpdateStart.UseSelectable = true;
            this.buttonPeUpdateStart.Enabled = false;
            this.buttonPeUpdateStart.Click += new System.EventHandler(this.buttonPeUpdateStart_Click);
            // 
            // LabelPeUpdateStatus
            // 
            this.LabelPeUpdateStatus.Location = new System.Drawing.Point(220, 94);
            this.LabelPeUpdateStatus.Name = "LabelPeUpdateStatus";
            this.LabelPeUpdateStatus.Size = new System.Drawing.Size(650, 20);
            this.LabelPeUpdateStatus.TabIndex = 5;
            this.LabelPeUpdateStatus.Text = "";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1200, 720);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.MinimumSize = new System.Drawing.Size(1000, 600);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Style = MetroFramework.MetroColorStyle.Yellow;
            this.Text = "Enable Tool Express";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedWheely)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedSport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedCustom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeedEco)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_EOL_Test_Fail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_EOL_Test_Okay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).EndInit();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBoxBmsOverviewSummary.ResumeLayout(false);
            this.groupBoxBmsOverviewSummary.PerformLayout();
            this.groupBoxBmsOverview5.ResumeLayout(false);
            this.groupBoxBmsOverview5.PerformLayout();
            this.groupBoxBmsOverview4.ResumeLayout(false);
            this.groupBoxBmsOverview4.PerformLayout();
            this.groupBoxBmsOverview3.ResumeLayout(false);
            this.groupBoxBmsOverview3.PerformLayout();
            this.groupBoxBmsOverview2.ResumeLayout(false);
            this.groupBoxBmsOverview2.PerformLayout();
            this.groupBoxBmsOverview1.ResumeLayout(false);
            this.groupBoxBmsOverview1.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBoxDse.ResumeLayout(false);
            this.groupBoxDse.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBoxIxrevanTab.ResumeLayout(false);
            this.groupBoxIxrevanTab.PerformLayout();
            this.groupBoxServiceTabOnlineTools.ResumeLayout(false);
            this.groupBoxServiceTabOnlineTools.PerformLayout();
            this.groupBoxErrorcodeDecoder.ResumeLayout(false);
            this.groupBoxErrorcodeDecoder.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabPeService.ResumeLayout(false);
            this.tabPeService.PerformLayout();
            this.tabBmsService.ResumeLayout(false);
            this.tabBmsService.PerformLayout();
            this.tabDatasetEditor.ResumeLayout(false);
            this.tabDatasetEditor.PerformLayout();
            this.pFileEncodeDecodeTab.ResumeLayout(false);
            this.pFileEncodeDecodeTab.PerformLayout();
            this.customerIxrevanTab.ResumeLayout(false);
            this.customerIxrevanTab.PerformLayout();
            this.serviceTab.ResumeLayout(false);
            this.serviceTab.PerformLayout();
            this.tabEolTest.ResumeLayout(false);
            this.tabEolTest.PerformLayout();
            this.licenseTab.ResumeLayout(false);
            this.licenseTab.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
