using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Linq;
using System.Media;
using System.IO.Ports;
using System.Diagnostics;
using System.Xml.Linq;
using System.Diagnostics.Eventing.Reader;
using System.Xml.XPath;
using System.Net.NetworkInformation;

namespace Enable_Tool_NG
{
    partial class Form1 : MetroFramework.Forms.MetroForm
    {
        private GroupBox groupBoxIxrevanTab;
        private System.Windows.Forms.TabPage customerIxrevanTab;

        
        /// <summary>
        /// Create Datamatrix Code for Labeling
        /// </summary>
        /// <param name="_printerName"> Printer Name </param>
        /// <param name="_logoFile"> Logo File </param>
        private void QRCodeLabel_2x39x19_with_Customlogo(string _printerName, string _logoFile) 
        {

            DataMatrix.DmtxImageEncoder encoder = new DataMatrix.DmtxImageEncoder();
            DataMatrix.DmtxImageEncoderOptions options = new DataMatrix.DmtxImageEncoderOptions();
            string hw_id = Variables.GetHwIdLongString();
            // Some Error checking
            // Try loading xml Configs
            try
            {
                string _currentDirectory = Directory.GetCurrentDirectory();
                string[] _fileArray = Directory.GetFiles(_currentDirectory, "EOL_Testconfig*.xml", SearchOption.TopDirectoryOnly);
                // Only the first match from the directory listing is used; with no matching file
                // the index throws and the catch below aborts the label with a user message. The
                // full path is rebuilt from the bare file name, so it resolves against the current
                // directory, the same one that was searched.
                _eolTestConfigNameWithPath = Path.GetFullPath(new FileInfo(_fileArray[0]).Name);
                // The EOL config must load before anything is printed; any exception from it also
                // lands in the catch below, so a broken config stops the label instead of printing
                // partial data.
                EolLoadTestconfigXml();
            }
            catch
            {
                // The catch swallows every exception type, so the message here is the only trace
                // of why no label was printed.
                WriteDebug.UserMessage("Error loading setup files for EOL-Test, make sure all files are there");
                return;
            }

            // Check if empty HW-part-number
            if (hw_id.Equals("0-0-0-0"))
            {
                // "0-0-0-0" is the value treated as "no hardware-ID read". The ID is split on '-'
                // later and its parts [2] and [3] are used, so it must carry at least four
                // dash-separated parts or the split indexing throws.
                xDialog.Messagebox.AskQuestion("Did not get a hardware-ID from the ECU, please retry!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Create CODE128 Barcode
            BarcodeLib.Barcode barcode = new BarcodeLib.Barcode();
            barcode.Width = 450;
            barcode.Height = 150;
            barcode.Alignment = BarcodeLib.AlignmentPositions.CENTER;
            barcode.EncodedType = BarcodeLib.TYPE.UPCA;
            barcode.IncludeLabel = true;
            barcode.RotateFlipType = RotateFlipType.RotateNoneFlipNone;
            barcode.LabelPosition = BarcodeLib.LabelPositions.BOTTOMCENTER;

            // The linear barcode content is parts [2] and [3] of the hardware ID joined without a
            // separator. For example, "A-B-1234-5678901" gives "12345678901".
            string _barcode128_hardware_serialnumber = (hw_id.Split('-')[2].Trim() + hw_id.Split('-')[3].Trim());
            // Only the last 12 characters are kept when the joined string is 12 or longer. For
            // example, a 15-character "123456789012345" becomes "456789012345". Shorter strings
            // are used unchanged.
            if (_barcode128_hardware_serialnumber.Length >= 12)
                _barcode128_hardware_serialnumber = _barcode128_hardware_serialnumber.Substring(_barcode128_hardware_serialnumber.Length - 12, 12);
            // The encode type passed here is CODE128, which overrides the UPCA type set on the
            // property above. Width and height are given again, so the property values do not
            // decide the image size.
            Image barcodeImg = barcode.Encode(BarcodeLib.TYPE.CODE128, _barcode128_hardware_serialnumber, Color.Black, Color.White, 450, 150);
            // The barcode image is copied into a fixed 450x150 bitmap so the draw call below
            // scales from a known source size.
            Bitmap barcodeLabel = new Bitmap(barcodeImg, 450, 150);

            // Create Datamatrix
            options.BackColor = Color.White;
            options.ForeColor = Color.Black;
            options.Scheme = DataMatrix.DmtxScheme.DmtxSchemeAscii;

            // The DataMatrix carries the full hardware ID, unlike the linear barcode, which only
            // carries the trimmed serial part.
            Bitmap datamatrix = encoder.EncodeImage(hw_id, options);
            // The DataMatrix is rescaled to a fixed 295x295 before it is drawn into a 35x35 page
            // rectangle.
            Bitmap targetedDatamatrix = new Bitmap(datamatrix, 295, 295);
            // The logo file is the background of the whole label. A missing or unreadable file
            // throws here; this line is outside the try block above.
            Bitmap label_2X39X19 = new Bitmap(_logoFile);

            // The production date is read again on every pass over the installed printers, but a
            // page is printed only for the printer whose name equals _printerName exactly. If no
            // installed printer matches, nothing prints and no message is shown.
            foreach (String printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                // A year outside 2012 to the current year is set to 0, and 0 means invalid. This
                // blocks printing through licenseOK below.
                double licenseYear = Variables.GetDoubleFromDb("PROD_M_Prod_Year", Variables.MemAddress.Eeprom);
                if (licenseYear < 2012 || licenseYear > DateTime.Now.Year)
                    licenseYear = 0;

                // A month outside 1 to 12 is set to 0, which marks it invalid.
                double licenseMonth = Variables.GetDoubleFromDb("PROD_M_Prod_Month", Variables.MemAddress.Eeprom);
                if (licenseMonth < 1 || licenseMonth > 12)
                    licenseMonth = 0;

                // The day only has to be within 1 to 31. It is not checked against the month, so
                // 31 with month 2 passes.
                double licenseDay = Variables.GetDoubleFromDb("PROD_M_Prod_Day", Variables.MemAddress.Eeprom);
                if (licenseDay < 1 || licenseDay > 31)
                    licenseDay = 0;

                // A label prints only if all three date parts are valid; any zero means the
                // production date was not set in EEPROM.
                bool licenseOK = (licenseYear != 0 && licenseMonth != 0 && licenseDay != 0);

                // The hardware-ID check repeats the early return above, so for this method it is
                // always true at this point.
                if (printerName.Equals(_printerName) && !hw_id.Equals("0-0-0-0") && licenseOK)
                {
                    System.Drawing.Printing.PrintDocument p = new System.Drawing.Printing.PrintDocument();
                    p.DefaultPageSettings.PrinterSettings.PrinterName = printerName;
                    p.DefaultPageSettings.Landscape = false;
                    // 300 dpi is requested on the print settings; the drawing coordinates below
                    // are in page units, not printer dots.
                    p.DefaultPageSettings.PrinterResolution.X = 300;
                    p.DefaultPageSettings.PrinterResolution.Y = 300;
                    // Zero margins let the drawing use the whole label, starting from the page
                    // origin.
                    p.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
                    // PaperSize takes hundredths of an inch, so millimetres are divided by 25.4
                    // and multiplied by 100. For 79 mm that gives 311, and for 19 mm it gives 75
                    // (74.8 rounded). That is why the background rectangle below is 311 by 74.
                    p.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Custom", (int)Math.Round(79 / 25.4 * 100), (int)Math.Round(19 / 25.4 * 100));
                    // The handler captures the bitmaps and date values computed above, and it runs
                    // during p.Print() below.
                    p.PrintPage += new System.Drawing.Printing.PrintPageEventHandler((_sender1, _ev) =>
                    {
                        Graphics gr = _ev.Graphics;
                        Rectangle rect = new Rectangle(0, 0, 311, 74);
                        // The logo is stretched over the full page area, and every later element
                        // is drawn on top of it.
                        gr.DrawImage(label_2X39X19, rect);

                        // The left half holds the linear barcode, and the texts beside it start at
                        // x=83. The right half repeats the layout from x=165.
                        Rectangle rect2 = new Rectangle(3, 39, 82, 35);
                        gr.DrawImage(barcodeLabel, rect2);

                        System.Drawing.Font fontBarcode = new System.Drawing.Font("Neogrey", 5);
                        SolidBrush brushBarcode = new SolidBrush(Color.Black);
                        // _labelEcuName is a static field. Whatever value it holds at print time
                        // goes onto the label, and this method does not set it.
                        gr.DrawString(_labelEcuName, fontBarcode, brushBarcode, 83, 40);

                        Font fontProductionData = new System.Drawing.Font("Neogrey", 4);
                        // Dates print in year/month/day order with invariant culture, so a double
                        // like 2020 renders as "2020" whatever the machine locale.
                        gr.DrawString("P: " + licenseYear.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + licenseMonth.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + licenseDay.ToString(System.Globalization.CultureInfo.InvariantCulture), fontProductionData, brushBarcode, 83, 48);
                        string[] splitResult = hw_id.Split('-');
                        // Only part [3] of the hardware ID is printed as the serial number on the
                        // left half. The right half prints parts [2] and [3].
                        gr.DrawString("SN:" + splitResult[3], fontProductionData, brushBarcode, 83, 56);
                        gr.DrawString("Made in Germany", fontProductionData, brushBarcode, 83, 64);

                        Font fontDatamatrix = new Font("Neogrey", 6);
                        SolidBrush brushDatamatrix = new SolidBrush(Color.Black);
                        Rectangle rect3 = new Rectangle(165, 39, 35, 35);
                        gr.DrawImage(targetedDatamatrix, rect3);
                        // "EE" is followed by the production year, not the current year.
                        gr.DrawString(_labelEcuName + " / EE" + licenseYear.ToString(System.Globalization.CultureInfo.InvariantCulture), fontBarcode, brushBarcode, 201, 40);
                        gr.DrawString("P: " + licenseYear.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + licenseMonth.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + licenseDay.ToString(System.Globalization.CultureInfo.InvariantCulture), fontProductionData, brushBarcode, 201, 48);
                        // "T:" is the date at printing time, in local time, taken when the page is
                        // rendered. It has no zero padding, so 5 March prints as "/3/5".
                        gr.DrawString("T: " + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.Day.ToString(), fontProductionData, brushBarcode, 247, 48);
                        gr.DrawString("SN: #" + splitResult[2] + "-" + splitResult[3], fontProductionData, brushBarcode, 201, 56);
                        gr.DrawString("Made in Germany", fontProductionData, brushBarcode, 201, 64);
                        fontBarcode.Dispose();
                        brushBarcode.Dispose();
                        fontProductionData.Dispose();
                        fontDatamatrix.Dispose();
                        brushDatamatrix.Dispose();
                    });
                    // Print() fires the PrintPage handler above. A single page is produced because
                    // HasMorePages is never set.
                    p.Print();
                    p.Dispose();
                }
            }

            barcodeImg.Dispose();
            barcodeLabel.Dispose();
            datamatrix.Dispose();
            targetedDatamatrix.Dispose();
            label_2X39X19.Dispose();
        }
        
        /// <summary>
        /// Data container for received product production data from service tab UI.
        /// </summary>
        private ProductionData _enteredProductionData = new ProductionData();


        /// <summary>
        /// Flag to mark that peUpdateAsync task is already running.
        /// </summary>
        private volatile bool peUpdateTaskAlreadyRunning = false;

        /// <summary>
        /// Collection of the parameters of a PE snapshot to be overwritten by HW- and/or production data
        /// </summary>
        private List<string> peCalibrationparameterList = new List<string>()
        {
            "BCF_C_Current_Calibration_Complete", "BCF_C_Current_Calibration_Teached_Factor", "BCF_C_Current_TeachIn_Physical_Curr",
            "BCF_C_Voltage_Calibration_Complete", "BCF_C_Voltage_Calibration_Teached_Factor",
            "PROD_C_HW_Prod_Info_1", "PROD_C_HW_Prod_Info_2", "PROD_C_HW_Prod_Info_3", "PROD_C_HW_Prod_Info_4", "PROD_C_HW_Prod_Info_5","PROD_C_HW_Prod_Info_6",
            "PROD_C_Prod_Info_1", "PROD_C_Prod_Info_2", "PROD_C_Prod_Info_3", "PROD_C_Prod_Info_4", "PROD_C_Prod_Info_5", "PROD_C_Prod_Info_6",
            "SET_C_HW_Prod_Date_Day", "SET_C_HW_Prod_Date_Month", "SET_C_HW_Prod_Date_Year",
            "SET_C_HW_Prod_Info_1", "SET_C_HW_Prod_Info_2", "SET_C_HW_Prod_Info_3", "SET_C_HW_Prod_Info_4", "SET_C_HW_Prod_Info_5", "SET_C_HW_Prod_Info_6",
            "SET_C_Prod_Date_Day", "SET_C_Prod_Date_Month", "SET_C_Prod_Date_Year",
            "SET_C_Prod_Info_1", "SET_C_Prod_Info_2", "SET_C_Prod_Info_3", "SET_C_Prod_Info_4", "SET_C_Prod_Info_5", "SET_C_Prod_Info_6"
        };

        /// <summary>
        /// extracted HWID part without xxxx.xxx.xxx!
        /// </summary>
        private volatile string _peUpdateHwid = "";

        /// <summary>
        /// Stopwatch used for general timeout purposes.
        /// </summary>
        private Stopwatch _peServiceStopwatchgeneralTimeout = new Stopwatch();

        /// <summary>
        /// Time until stateTimeout is set
        /// </summary>
        private volatile int _peServiceStateTimeout = 60000;

        /// <summary>
        /// Path to the PE service instant-snapshot.
        /// </summary>
        public volatile string peServiceInstantSnapshotNameWithPath = "";

        /// <summary>
        /// Extracted hardware part number of merge-dataset filename
        /// </summary>
        private volatile string peServiceMergeDatasetSerialnumber = "";

        /// <summary>
        /// Flag to mark that bmsUpdateAsync task is already running.
        /// </summary>
        private volatile bool bmsUpdateTaskAlreadyRunning = false;

        /// <summary>
        /// Collection of the parameters of a BMS snapshot to be overwritten by HW- and/or production data
        /// </summary>
        private List<string> bmsCalibrationparameterList = new List<string>()
        {
            "BCF_C_Current_Calibration_Complete", "BCF_C_Current_Calibration_Teached_Factor", "BCF_C_Current_TeachIn_Physical_Curr",
            "BCF_C_Voltage_Calibration_Complete", "BCF_C_Voltage_Calibration_Teached_Factor",
            "PROD_C_HW_Prod_Info_1", "PROD_C_HW_Prod_Info_2", "PROD_C_HW_Prod_Info_3", "PROD_C_HW_Prod_Info_4", "PROD_C_HW_Prod_Info_5","PROD_C_HW_Prod_Info_6",
            "PROD_C_Prod_Info_1", "PROD_C_Prod_Info_2", "PROD_C_Prod_Info_3", "PROD_C_Prod_Info_4", "PROD_C_Prod_Info_5", "PROD_C_Prod_Info_6",
            "SET_C_HW_Prod_Date_Day", "SET_C_HW_Prod_Date_Month", "SET_C_HW_Prod_Date_Year",
            "SET_C_HW_Prod_Info_1", "SET_C_HW_Prod_Info_2", "SET_C_HW_Prod_Info_3", "SET_C_HW_Prod_Info_4", "SET_C_HW_Prod_Info_5", "SET_C_HW_Prod_Info_6",
            "SET_C_Prod_Date_Day", "SET_C_Prod_Date_Month", "SET_C_Prod_Date_Year",
            "SET_C_Prod_Info_1", "SET_C_Prod_Info_2", "SET_C_Prod_Info_3", "SET_C_Prod_Info_4", "SET_C_Prod_Info_5", "SET_C_Prod_Info_6"
        };

        /// <summary>
        /// extracted HWID part without xxxx.xxx.xxx!
        /// </summary>
        private volatile string _bmsUpdateHwid = "";

        /// <summary>
        /// Stopwatch used for general timeout purposes.
        /// </summary>
        private Stopwatch _stopwatchgeneralTimeout = new Stopwatch();

        /// <summary>
        /// Time until stateTimeout is set
        /// </summary>
        private volatile int _stateTimeout = 60000;

        /// <summary>
        /// Path to the BMS service instant-snapshot.
        /// </summary>
        public volatile string instantSnapshotNameWithPath = "";

        /// <summary>
        /// Datasetid 1 of merge-dataset.
        /// </summary>
        private volatile string mergeDatasetId1 = "";

        /// <summary>
        /// Datasetid 2 of merge-dataset.
        /// </summary>
        private volatile string mergeDatasetId2 = "";

        /// <summary>
        /// Datasetid 3 of merge-dataset.
        /// </summary>
        private volatile string mergeDatasetId3 = "";

        /// <summary>
        /// Datasetid 4 of merge-dataset.
        /// </summary>
        private volatile string mergeDatasetId4 = "";

        /// <summary>
        /// Extracted hardware part number of merge-dataset filename
        /// </summary>
        private volatile string mergeDatasetSerialnumber = "";

        /// <summary>
        /// Timer for clock-cycle-timing of system state machine.
        /// </summary>
        private System.Windows.Forms.Timer _timerSystemStateMachine = new System.Windows.Forms.Timer();

        /// <summary>
        /// Timer used for checking the license.
        /// </summary>
        private System.Windows.Forms.Timer _timerCheckLicense = new System.Windows.Forms.Timer();

        /// <summary>
        /// Timer used for checking last upload.
        /// </summary>
        private System.Windows.Forms.Timer _timerNextUploadCheck = new System.Windows.Forms.Timer();

        /// <summary>
        /// This is the designer-managed container. It stays null unless the designer code assigns
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal Form1()
        {
            // Controls must exist before any of the assignments below, and those assignments
            // override designer texts.
            InitializeComponent();
            // Set start-up value for application state.
            Program.StateOfApplication = Program.ApplicationStates.PREPARE_APPLICATION;
            // The window title carries the version so support can tell which build is running from
            // a screenshot.
            this.Text = "Enable Tool Express V" + Program.EtVersionString;
            // Set language of UI-elements retrieved from resource-manager elements
            // Configuration
            btnStoreParameters.Text = Properties.Resources.gui_btn_Store_Parameters;
            btnResetEcu.Text = Properties.Resources.gui_btn_Restart_ECU;

            // Logging
            btnUpdateEcu.Text = Properties.Resources.gui_btn_Update_ECU;

            // Snapshot
            btnWriteSnapshot.Text = Properties.Resources.gui_btn_Write_Snapshot;
            btnCreateSnapshot.Text = Properties.Resources.gui_btn_Create_Snapshot;

            // License tab
            licenseTab.Text = "License";

            // IXREVAN tab
            customerIxrevanTab.Text = "IXREVAN";
            groupBoxIxrevanTab.Text = Properties.Resources.gui_grp_box_Speed_Limit_Setup;
            labelSpeedWheely.Text = "100 %";
            labelSpeedSport.Text = "100 %";
            labelSpeedCustom.Text = "100 %";
            label8.Text = "Wheely-Mode";
            label7.Text = "Sport-Mode";
            label6.Text = "Custom-Mode";
            labelSpeedEco.Text = "100 %";
            label5.Text = "ECO-Mode";

            // Encode-decode Gui Elements
            pFileEncodeDecodeTab.Text = "P-File Toolbox";
            groupBox6.Text = "p-File Toolbox";
            BrowsePFileButton.Text = "Browse";
            EncryptionStatusLabel.Text = "Encryption Status";
            DecryptionStatusLabel.Text = "Decryption Status";
            browseEncryptedFile.Text = "Browse";
            
            // EOL test tab
            tabEolTest.Text = "EOL Test";
            groupBox5.Text = "EOL Timing";
            label17.Text = "Idle-Time";
            label16.Text = "EOL-Time";
            EOL_Test_TimerLeerlauf_Richtextbox.Text = "0 sec";
            EOL_Test_Timer_Richtextbox.Text = "0 sec";
            groupBox4.Text = "EOL Control";
            checkBoxEolAutoMode.Text = "Auto Mode";
            label9.Text = "Label Config";
            Label_EOL_Hints.Text = "Click to start EOL-Test";
            button6.Text = "öffnen";
            button_EOL_Start.Text = "Start EOL Test";
            button3.Text = "öffnen";
            label4.Text = "Label Logo";
            label2.Text = "Software";
            button5.Text = "öffnen";
            button4.Text = "öffnen";
            label3.Text = "Datenstand";

            // Service tab
            serviceTab.Text = "Service";
            groupBoxErrorcodeDecoder.Text = Properties.Resources.gui_grp_box_Errorcode_Decoder;
            lableErrorcodeDecoderResult.Text = Properties.Resources.gui_label_Errorcode_Decoder_Result;
            richTextBox_errorcode_cleartext.Text = "";
            LabelErrorcodeEnterHerePlease.Text = Properties.Resources.gui_label_Errorcode_Decoder_Result_Enter_Here;
            groupBoxServiceTabOnlineTools.Text = Properties.Resources.gui_grp_box_ServiceTabOnlineServices;
            btnDownloadAllXml.Text = Properties.Resources.gui_btn_Download_all_XML;
            button_prepareDelivery.Text = Properties.Resources.gui_btn_Prepare_Delivery;
            ButtonServiceTicket.Text = Properties.Resources.gui_btn_Service_Ticket;
            btnSpecialJobs.Text = Properties.Resources.gui_btn_Special_Jobs;
            btnUpdateEnableTool.Text = Properties.Resources.gui_btn_Enable_Tool_Update;

            // Dataset Editor
            tabDatasetEditor.Text = Properties.Resources.gui_tab_Dataset_Editor;
            groupBoxDse.Text = Properties.Resources.gui_grp_box_Dataset_Editor;
            labelDseDifferentValue.Text = Properties.Resources.gui_label_Dataset_Editor_Different_Value;
            labelDseSameValue.Text = Properties.Resources.gui_label_Dataset_Editor_Same_Value;
            labelDseNewParam.Text = Properties.Resources.gui_label_Dataset_Editor_New_Param;
            checkBoxDseShowDiffOnly.Text = Properties.Resources.gui_chk_Box_Show_Differences_Only;
            metroButtonDiff.Text = Properties.Resources.gui_btn_Dataset_Editor_Refresh;
            btnDseReleaseRight.Text = Properties.Resources.gui_btn_DSE_Reload_Right;
            btnDseReloadLeft.Text = Properties.Resources.gui_btn_DSE_Reload_Left;


            //Service
            tabBmsService.Text = "BMS Service";
            tabPeService.Text = "MC Service";
            groupBox7.Text = "BMS Service ";
            groupBox8.Text = "MC Service ";
            buttonBmsUpdateStart.Text = "Start Update";
            LabelBmsUpdateSnapshot.Text = Properties.Resources.gui_label_BMS_update_select_snapshot;
            LabelBmsUpdateFirmware.Text = Properties.Resources.gui_label_BMS_update_select_Firmware;
            buttonBmsUpdateSelectSnapshot.Text = "Select Snapshot";
            // The literal text on the line above is overwritten at once by the resource string;
            // only the resource text is shown.
            buttonBmsUpdateSelectSnapshot.Text = Properties.Resources.gui_btn_BMS_update_select_snapshot;
            buttonBmsUpdateSelectFirmware.Text = "Select Firmware";
            buttonBmsUpdateSelectFirmware.Text = Properties.Resources.gui_btn_BMS_update_select_Firmware;

            buttonPeUpdateStart.Text = "Start Update";
            // The MC service tab reuses the BMS resource strings for its labels and buttons.
            LabelPeUpdateSnapshot.Text = Properties.Resources.gui_label_BMS_update_select_snapshot;
            LabelPeUpdateFirmware.Text = Properties.Resources.gui_label_BMS_update_select_Firmware;
            buttonPeUpdateSelectSnapshot.Text = "Select Snapshot";
            buttonPeUpdateSelectSnapshot.Text = Properties.Resources.gui_btn_BMS_update_select_snapshot;
            buttonPeUpdateSelectFirmware.Text = "Select Firmware";
            buttonPeUpdateSelectFirmware.Text = Properties.Resources.gui_btn_BMS_update_select_Firmware;


            // Logging
            IntervalText.Text = "1000";
            textBoxLogfileName.Text = "Logfile";
            metroLabel2.Text = "Log interval [ms]";
            labelLogFileName.Text = Properties.Resources.gui_label_Logfile_Name;
            buttonLoggingStop.Text = "Stop Logging";
            buttonLoggingStart.Text = "Start Logging";
            // Status bar
            statusStrip1.Text = "statusStrip1";
            toolStripStatusLabel_State.Text = "Click to see your license information";
            richTextBox1.Text = "";

            // overwrite as well if write option allowed
            #region Write vehiletype language
            checkBox_Write_MEM_.Text = Properties.Resources.gui_label_WriteSnapShot_MEM;
            checkBox_Write_M_.Text = Properties.Resources.gui_label_WriteSnapShot_M;
            checkBox_Write_PROD_.Text = Properties.Resources.gui_label_WriteSnapShot_PROD;
            checkBox_Write_XC_.Text = Properties.Resources.gui_label_WriteSnapShot_XC;
            #endregion

            // Button for Vehicle type selection
            buttonSwitchVariableConfig.Text = Properties.Resources.gui_btn_switch_Config;
            buttonSwitchVariableConfig.Enabled = true;

            // Register some events for gui
            FormClosing += Form1_FormClosing;

            //Extraction of all drivers needed for the DFU Class
            //for this we have to add the Driver Files as an embedded recource
            //order is imported. First we have to extract and define all dlls
            EmbeddedDllClass.ExtractEmbeddedDlls("STTubeDevice30.dll", Properties.Resources.STTubeDevice30);
            EmbeddedDllClass.LoadDll("STTubeDevice30.dll");

            EmbeddedDllClass.ExtractEmbeddedDlls("kernel32.dll", Properties.Resources.kernel32);
            EmbeddedDllClass.LoadDll("kernel32.dll");

            EmbeddedDllClass.ExtractEmbeddedDlls("STDFUFiles.dll", Properties.Resources.STDFUFiles);
            EmbeddedDllClass.LoadDll("STDFUFiles.dll");

            EmbeddedDllClass.ExtractEmbeddedDlls("STDFU.dll", Properties.Resources.STDFU);
            EmbeddedDllClass.LoadDll("STDFU.dll");

            EmbeddedDllClass.ExtractEmbeddedDlls("STDFUPRT.dll", Properties.Resources.STDFUPRT);
            EmbeddedDllClass.LoadDll("STDFUPRT.dll");

            // This runs in the constructor, so the driver check happens once at startup, before
            // the form is shown.
            Enable_Tool_NG.DFU.CheckDriverExistsClass.Check();
            
            // Add event handler on tab selection changed
            tabControl1.Selected += tabControl1_Tab_Selected;
            
            // Enable tabs on multiple lines for small screens
            tabControl1.Multiline = true;
            tabControl1.SizeMode = TabSizeMode.FillToRight;

            // Add all controls to right tab
            tabControl1.SelectedTab.Controls.Add(dataGridView1);
            
            // Start with invisible list of tabs until the license activation procedure is not done.
            tabControl1.Visible = false;
            
            // Set same font as the tab label over all sub control
            richTextBox1.Font = new Font("Segoe UI", 9, FontStyle.Regular);
            richTextBox_errorcode_cleartext.Font = new Font("Segoe UI", 9, FontStyle.Regular);
            dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 9, FontStyle.Regular);
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.AllowUserToAddRows = false;

            // Assign event handler for mouse down event handling on data grid view.
            dataGridView1.MouseDown += dataGridView1_MouseDown;

            // Register an event for dataGridView1 cell change in Parameter tab - for watchdog timer timing
            dataGridView1.CellEndEdit += dataGridView1_CellLeave;

            // Register event for internal reference of content of (DataGridView) cell that currently is active before edit is finished.
            dataGridView1.CellEnter += dataGridView1_CellEnter;

            //Register event for Watchdog-Timer-Text-Field to check update of watchdog timer
            dataGridView1.EditingControlShowing += dataGridView1_EditingControlShowing;

            // Register Key listener for inhale ECU-file (via file system)
            this.KeyDown += Form1_KeyDown;
            // KeyPreview lets the form see key presses before the focused child control does, so
            // Form1_KeyDown fires whatever control has focus.
            this.KeyPreview = true;
            
            // Add event handler for browser windows
            webBrowserLicenseTab.DocumentCompleted += LicenseTabWebsiteLoadCompleted_Event;
            webBrowserEolTab.DocumentCompleted += EolTabWebsiteLoadCompleted_Event;
            
            // DSE Datagridview
            dataGridViewDse.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 9, FontStyle.Regular);
            dataGridViewDse.AllowUserToAddRows = false;
            dataGridViewDse.Rows.Clear();
            // The columns are set up by index first, and then looked up by the same resource
            // names. The three resource strings must be distinct, or the name lookups will hit the
            // wrong column.
            dataGridViewDse.ColumnCount = 3;
            dataGridViewDse.Columns[0].Name = Properties.Resources.str_Parameter_Name;
            dataGridViewDse.Columns[1].Name = Properties.Resources.str_Value_Left_Side;
            dataGridViewDse.Columns[2].Name = Properties.Resources.str_Value_Right_Side;
            dataGridViewDse.Columns[Properties.Resources.str_Parameter_Name].ReadOnly = true;
            dataGridViewDse.Columns[Properties.Resources.str_Value_Left_Side].ReadOnly = false;
            dataGridViewDse.Columns[Properties.Resources.str_Value_Right_Side].ReadOnly = false;
            dataGridViewDse.ShowCellToolTips = false;
            dataGridViewDse.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewDse.RowHeadersVisible = false;
            dataGridViewDse.AllowUserToResizeRows = false;

            // Register event for internal reference of content of (DataGridView) cell that currently is active before edit is finished.
            dataGridViewDse.CellEndEdit += DataGridDseCellLeave;

            // Assign event handler for mouse down event handling on data grid view.
            dataGridViewDse.MouseDown += DataGridDseMouseDown;

            

            // Initialize the timer event handler for clock-cycle-timing
            _timerSystemStateMachine.Interval = 333;
            _timerSystemStateMachine.Enabled = true;
            _timerSystemStateMachine.Tick += TimerSystemStateMachine_Tick;

            // Initialize the timer event handler for check license
            _timerCheckLicense.Interval = 1000;
            // The license check timer starts disabled, and something outside this constructor has
            // to enable it.
            _timerCheckLicense.Enabled = false;
            _timerCheckLicense.Tick += timerCheckLicense_Tick;

            // Initialize the timer event handler for checking next upload
            _timerNextUploadCheck.Interval = 10000;
            _timerNextUploadCheck.Enabled = true;
            _timerNextUploadCheck.Tick += timerNextUploadCheck_Tick;

            Activated += mainGuiOnFocus_Event;
        }

        /// <summary>
        /// Event for setting this form to the front-window if this main-gui gets focus.
        /// </summary>
        /// <param name="sender"> Event Sender </param>
        /// <param name="e"> Event messages </param>
        private void mainGuiOnFocus_Event(object sender, EventArgs e)
        {
            // Show() is called on every activation, so the form becomes visible again whenever it
            // gains focus.
            Show();
        }

 

    }
}
