/*
 * Fills the BMS service tab of the main form with battery readings taken from the Variables store,
 * but only while the connection manager reports application mode. In every other state the
 * overview boxes are hidden and nothing is read. Battery #1 is filled from per-device grid entries
 * when the Dev_000 device-count variable instance exists, and from single-BMS variables when it
 * does not. Further batteries, the summary box, the grid-error reset tile and the simulate tile
 * are then shown or hidden from the detected device count, a permanent-shutdown flag and the
 * current user role.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;
using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using MetroFramework.Forms;

namespace Enable_Tool_NG
{
    internal partial class Form1 : MetroForm
    {
        private bool _reWriteSubmitted;
        private string[] _decryptedPfileText;
        private string[] _decryptedMfileText;
        private string _decryptedMfileName;
        private string[] _peServiceSnapshot;
        private string[] _snapshot;
        /// <summary>
        /// Static and volatile, so one flag is shared by every Form1 instance and each read sees
        /// the latest write from any thread; the security-check flag and the config path below are
        /// declared the same way.
        /// </summary>
        private static volatile bool _startEolTest;
        private static double _delayNextState;
        private static volatile bool _securityCheckdone;
        private static volatile string _eolTestConfigNameWithPath;
        /// <summary>
        /// An instance field, unlike the static flags above, but still volatile, so a write from
        /// one thread is visible to a reader on another without locking.
        /// </summary>
        private volatile bool _abortTabControlEventDuringLoading;
        /// <summary>
        /// Designer-made controls follow; of these, UpdateBmsServiceTab writes only the
        /// groupBoxBmsOverview boxes, the labelBmsService labels and the two tiles
        /// btnResetGridError and btnBmsServiceSimulateGridError.
        /// </summary>
        private TabPage tabPage1;
        private TabPage tabPage2;
        private DataGridView dataGridView1;
        private Panel panel1;
        private Panel panel2;
        private StatusStrip statusStrip1;
        private PictureBox pictureBox1;
        private ToolStripStatusLabel toolStripStatusLabel_State;
        private ToolStripStatusLabel toolStripStatusLabel_Cycletime;
        private FolderBrowserDialog folderBrowserDialog1;
        private ToolStripStatusLabel toolStripStatusLabel3;
        private RichTextBox richTextBox1;
        private Label Label_EOL_Hints;
        private PictureBox pictureBox_EOL_Test_Fail;
        private PictureBox pictureBox_EOL_Test_Okay;
        internal WebBrowser webBrowserLicenseTab;
        private Label label4;
        private TextBox EOL_Textbox_CustLabel;
        private Label label3;
        private TextBox EOL_Textbox_Snapshot;
        private Label label2;
        private TextBox EOL_Textbox_Flashfile;
        internal WebBrowser webBrowserEolTab;
        private RichTextBox EOL_Test_Timer_Richtextbox;
        private System.Windows.Forms.Timer timer1;
        private MetroTrackBar trackBarSpeedEco;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label labelSpeedEco;
        private Label labelSpeedWheely;
        private Label labelSpeedSport;
        private Label labelSpeedCustom;
        private MetroTrackBar trackBarSpeedWheely;
        private MetroTrackBar trackBarSpeedSport;
        private MetroTrackBar trackBarSpeedCustom;
        private Label label9;
        private TextBox EOL_Textbox_EOL_Config;
        private ToolTip toolTip_Form1;
        private GroupBox groupBoxErrorcodeDecoder;
        private Label lableErrorcodeDecoderResult;
        private RichTextBox richTextBox_errorcode_cleartext;
        private TextBox textBox_errorcode;
        private Label LabelErrorcodeEnterHerePlease;
        private GroupBox groupBoxServiceTabOnlineTools;
        private PictureBox pictureBox6;
        private PictureBox pictureBox5;
        private PictureBox pictureBox4;
        private PictureBox pictureBox3;
        private PictureBox pictureBox2;
        private CheckBox checkBoxEolAutoMode;
        private RichTextBox EOL_Test_TimerLeerlauf_Richtextbox;
        private Label label17;
        private Label label16;
        private GroupBox groupBox5;
        private MetroCheckBox checkBox_Write_MEM_;
        private MetroCheckBox checkBox_Write_M_;
        private MetroCheckBox checkBox_Write_PROD_;
        private MetroCheckBox checkBox_Write_XC_;
        private MetroButton btnWriteSnapshot;
        private MetroButton btnCreateSnapshot;
        private MetroButton buttonLoggingStop;
        private MetroButton buttonLoggingStart;
        private MetroButton btnUpdateEcu;
        private MetroButton btnResetEcu;
        private MetroButton btnStoreParameters;
        private MetroButton button_EOL_Start;
        private MetroButton button5;
        private MetroButton button4;
        private MetroButton button3;
        private MetroButton button6;
        private MetroButton btnDownloadAllXml;
        private MetroButton button_prepareDelivery;
        private MetroButton ButtonServiceTicket;
        private MetroButton btnSpecialJobs;
        private MetroButton btnUpdateEnableTool;
        private MetroProgressBar progressBar1;
        private MetroLabel metroLabel2;
        private MetroLabel labelLogFileName;
        private MetroTextBox IntervalText;
        private MetroTextBox textBoxLogfileName;
        private MetroStyleManager metroStyleManager1;
        private Panel panel3;
        private GroupBox groupBox4;
        private TabPage licenseTab;
        private TabPage pFileEncodeDecodeTab;
        private TabPage tabEolTest;
        private TabPage serviceTab;
        private TabPage tabDatasetEditor;
        private GroupBox groupBoxDse;
        private MetroButton btnDseReleaseRight;
        private MetroButton btnDseReloadLeft;
        private DataGridView dataGridViewDse;
        private MetroButton metroButtonDiff;
        private MetroCheckBox checkBoxDseShowDiffOnly;
        private MetroLabel labelDseDifferentValue;
        private MetroLabel labelDseSameValue;
        private MetroLabel labelDseNewParam;
        private MetroTabControl tabControl1;
        private GroupBox groupBox6;
        private MetroButton BrowsePFileButton;
        private TextBox EncryptedFileLocationText;
        private Label EncryptionStatusLabel;
        private Label DecryptionStatusLabel;
        private TextBox EncryptedPFileLocationText;
        private MetroButton browseEncryptedFile;
        private TabPage tabBmsService;
        private TabPage tabPeService;
        private GroupBox groupBox7;
        private GroupBox groupBox8;
        private MetroButton buttonBmsUpdateSelectSnapshot;
        private MetroButton buttonBmsUpdateSelectFirmware;
        private MetroButton buttonBmsUpdateStart;
        private MetroLabel LabelBmsUpdateSnapshot;
        private MetroLabel LabelBmsUpdateFirmware;
        private MetroButton buttonSwitchVariableConfig;
        private GroupBox groupBox1;
        private ListView listViewEolResult;
        private MetroProgressBar metroProgressBarEolTest;
        /// <summary>
        /// Overview boxes 1 to 4 each hold the same seven labels: serial and HWID, error code, FCC,
        /// charge cycles, SOC, state and voltage. Each label keeps its text until the refresh
        /// writes it again.
        /// </summary>
        private GroupBox groupBoxBmsOverview1;
        private MetroLabel labelBmsServiceSerialNumber1;
        private MetroLabel labelBmsServiceErrorcode1;
        private MetroLabel labelBmsServiceFcc1;
        private MetroLabel labelBmsServiceCycles1;
        private MetroLabel labelBmsServiceSoc1;
        private MetroLabel labelBmsServiceStatus1;
        private MetroLabel labelBmsServiceVoltage1;
        private GroupBox groupBoxBmsOverview2;
        private MetroLabel labelBmsServiceVoltage2;
        private MetroLabel labelBmsServiceErrorcode2;
        private MetroLabel labelBmsServiceFcc2;
        private MetroLabel labelBmsServiceCycles2;
        private MetroLabel labelBmsServiceSoc2;
        private MetroLabel labelBmsServiceStatus2;
        private MetroLabel labelBmsServiceSerialNumber2;
        private GroupBox groupBoxBmsOverview3;
        private MetroLabel labelBmsServiceVoltage3;
        private MetroLabel labelBmsServiceErrorcode3;
        private MetroLabel labelBmsServiceFcc3;
        private MetroLabel labelBmsServiceCycles3;
        private MetroLabel labelBmsServiceSoc3;
        private MetroLabel labelBmsServiceStatus3;
        private MetroLabel labelBmsServiceSerialNumber3;
        private GroupBox groupBoxBmsOverview4;
        private MetroLabel labelBmsServiceVoltage4;
        private MetroLabel labelBmsServiceErrorcode4;
        private MetroLabel labelBmsServiceFcc4;
        private MetroLabel labelBmsServiceCycles4;
        private MetroLabel labelBmsServiceSoc4;
        private MetroLabel labelBmsServiceStatus4;
        private MetroLabel labelBmsServiceSerialNumber4;
        /// <summary>
        /// The fifth overview box holds three generic labels that the refresh never writes; only
        /// the box's visibility is switched.
        /// </summary>
        private GroupBox groupBoxBmsOverview5;
        private MetroLabel metroLabel4;
        private MetroLabel metroLabel3;
        private MetroLabel metroLabel1;
        /// <summary>
        /// The summary box shows grid totals when more than one device is detected, and other
        /// single-battery figures otherwise. The two tiles declared inside it are shown or hidden
        /// by the refresh.
        /// </summary>
        private GroupBox groupBoxBmsOverviewSummary;
        private MetroLabel labelBmsServiceFccGrid;
        private MetroLabel labelBmsServiceVoltageGrid;
        private MetroLabel labelBmsServiceMaxChargeGrid;
        private MetroLabel labelBmsServiceMaxDischargeGrid;
        private MetroLabel labelBmsServiceSocGrid;
        private MetroLabel labelBmsServiceCurrentGrid;
        private MetroLabel labelBmsServiceStatusGrid;
        private MetroTile btnResetGridError;
        private MetroLabel labelBmsServiceEqualizingCurrentGrid;
        private MetroTile btnBmsServiceSimulateGridError;
        private MetroLabel LabelBmsUpdateStatus;
        private MetroButton buttonPeUpdateSelectSnapshot;
        private MetroButton buttonPeUpdateSelectFirmware;
        private MetroButton buttonPeUpdateStart;
        private MetroLabel LabelPeUpdateSnapshot;
        private MetroLabel LabelPeUpdateFirmware;
        private MetroLabel LabelPeUpdateStatus;

        /// <summary>
        /// Meant to be called again and again: each call overwrites label texts and visibilities
        /// from the current Variables values. Labels in a box that is hidden are not cleared, so a
        /// box that appears again shows fresh values only after it has been refilled.
        /// </summary>
        private void UpdateBmsServiceTab()
        {
            // Only STATE_APP_MODE leaves the switch through break and goes on to the refresh.
            // Every listed state, and any value not listed, reaches default, which hides the boxes
            // and returns before any Variables read.
            switch (ConnectionManager.GetConnectionStatus())
            {
                case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE:
                    break;
                case ConnectionManager.ConnectionManagerStates.FIRST_RUN:
                case ConnectionManager.ConnectionManagerStates.STATE_NOT_CONNECTED:
                case ConnectionManager.ConnectionManagerStates.STATE_CONNECTED:
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE:
                case ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE:
                case ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
                case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE_DENIED:
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_ERASING:
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_WRITING:
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_LEAVE:
                case ConnectionManager.ConnectionManagerStates.ERROR_STATE:
                case ConnectionManager.ConnectionManagerStates.STATE_GUI_WANTS_TO_DISAPPEAR:
                case ConnectionManager.ConnectionManagerStates.STATE_NO_ACTIVE_GUI_FOUND:
                case ConnectionManager.ConnectionManagerStates.NEW_FIRST_RUN:
                // The listed states share this branch with default, so adding a new state to the
                // enum hides the tab unless it is given its own case next to STATE_APP_MODE.
                default:
                    
                    // Only the five numbered boxes and the summary box are hidden here. The two
                    // tiles keep whatever visibility they had.
                    groupBoxBmsOverview1.Visible = false;
                    groupBoxBmsOverview2.Visible = false;
                    groupBoxBmsOverview3.Visible = false;
                    groupBoxBmsOverview4.Visible = false;
                    groupBoxBmsOverview5.Visible = false;
                    groupBoxBmsOverviewSummary.Visible = false;
                    return;
                    
            }

            // The layout is chosen by whether this variable instance exists at all, not by its
            // value. Its value is read later, as the device count, to decide which further boxes
            // to show.
            if (Variables.GetVariableInstanceByName("GRID_Info_Detected_Devices_Dev_000", "UpdateBmsServiceTab") != null) // GRID connected
            {
                //battery #0
                groupBoxBmsOverview1.Visible = true;
                // The grid layout tags battery #1 as master. The single-BMS branch below uses a
                // plain title.
                groupBoxBmsOverview1.Text = Resources.str_Battery + " #1 - Grid Master";
                // The SN part always comes from SET_C_Prod_Info_1, the same in every box, so only
                // the HWID part differs from box to box. Example: if PROD_M_HW_ID1 reads 42 and
                // this row's HWID reads 142, the text ends in " #HWID: 142". It does not end with
                // " #HWID: 42", so the leading space and tag stop a partial match.
                labelBmsServiceSerialNumber1.Text = "#SN: " + Variables.GetStringValueFromDb("SET_C_Prod_Info_1", 100) +" #HWID: " + Variables.GetStringValueFromDb("GRID_Info_HWID_Dev_000", 100);
                // A battery is tagged "@USB" when the HWID of its row is the PROD_M_HW_ID1 value.
                // That makes it the only one whose cycle count is read from the local
                // SOC_MEM_Num_Charge_Loops variable; the others show a blank cycle count.
                if (labelBmsServiceSerialNumber1.Text.EndsWith(" #HWID: " + Variables.GetStringValueFromDb("PROD_M_HW_ID1", 100)))// if master item
                {
                    groupBoxBmsOverview1.Text += " @USB";
                    labelBmsServiceCycles1.Text = Resources.str_Charge_Cycles + ": " + Variables.GetStringValueFromDb("SOC_MEM_Num_Charge_Loops", 100);
                }
                else
                {
                    // Cleared explicitly because the label keeps its text between refreshes.
                    // Otherwise a count from an earlier @USB match would remain.
                    labelBmsServiceCycles1.Text = ""; 
                }    
                labelBmsServiceStatus1.Text = Resources.str_State + ": " + Variables.GetStringValueFromDb("GRID_Info_State_Dev_000", 100);
                // The format "0.#" keeps at most one decimal: 48.27 shows as 48.3 and 48.0 shows
                // as 48. Replace turns a comma decimal separator from the current culture into a
                // dot, so every culture shows 48.3V.
                labelBmsServiceVoltage1.Text = Resources.str_Voltage + ": " + Variables.GetDoubleFromDb("GRID_Info_Pack_Voltage_Dev_000", 100).ToString("0.#").Replace(',', '.') + @"V";
                // SOC is read as a string and printed unformatted, unlike voltage, which is read
                // as a double and rounded.
                labelBmsServiceSoc1.Text = Resources.str_SOC + ": " + Variables.GetStringValueFromDb("GRID_Info_SOC_Dev_000", 100) + "%";
                
                labelBmsServiceFcc1.Text = Resources.str_FCC + ": " + Variables.GetStringValueFromDb("GRID_Info_Fullcharge_Capacity_Dev_000", 100) + "mAh";
                // The error code is read as a double and passed to GetDisplayValue together with
                // its variable name. The string that GetDisplayValue returns is what appears after
                // the label.
                labelBmsServiceErrorcode1.Text = Resources.str_Error + ": " + GetDisplayValue("GRID_Info_Errorcode_Dev_000", Variables.GetDoubleFromDb("GRID_Info_Errorcode_Dev_000", 100));
            }
            else // single BMS application scenario
            {
                //battery #0
                groupBoxBmsOverview1.Visible = true;
                groupBoxBmsOverview1.Text = Resources.str_Battery + " #1";
                // Here the HWID is read directly from PROD_M_HW_ID1. The @USB comparison would
                // therefore always match, so it is skipped and the cycle count is always shown.
                labelBmsServiceSerialNumber1.Text = "#SN: " + Variables.GetStringValueFromDb("SET_C_Prod_Info_1",100) +" #HWID: " + Variables.GetStringValueFromDb("PROD_M_HW_ID1", 100);
                // The single-BMS branch reads SM_State, CM_PackVoltage, SOC_SOC_Raw, SOC_FCC_mAh
                // and ERR_Errorcode instead of the GRID_Info per-device names.
                labelBmsServiceStatus1.Text = Resources.str_State + ": " + Variables.GetStringValueFromDb("SM_State", 100);
                labelBmsServiceVoltage1.Text = Resources.str_Voltage + ": " + Variables.GetDoubleFromDb("CM_PackVoltage", 100).ToString("0.#").Replace(',', '.') + @"V";
                labelBmsServiceSoc1.Text = Resources.str_SOC + ": " + Variables.GetStringValueFromDb("SOC_SOC_Raw", 100) + "%";
                labelBmsServiceCycles1.Text = Resources.str_Charge_Cycles + ": " + Variables.GetStringValueFromDb("SOC_MEM_Num_Charge_Loops", 100);
                labelBmsServiceFcc1.Text = Resources.str_FCC + ": " + Variables.GetStringValueFromDb("SOC_FCC_mAh", 100) + "mAh";
                labelBmsServiceErrorcode1.Text = Resources.str_Error + ": " + GetDisplayValue("ERR_Errorcode",  Variables.GetDoubleFromDb("ERR_Errorcode", 100));
            }

            // battery #2
            if (Variables.GetDoubleFromDb("GRID_Info_Detected_Devices_Dev_000", 500) > 1)
            {
                // Boxes #2 to #5 are chosen by the device count, whichever branch filled box #1.
                // With a count of 3, boxes #2 and #3 show, and boxes #4 and #5 are hidden.
                groupBoxBmsOverview2.Visible = true;
                groupBoxBmsOverview2.Text = Resources.str_Battery + " #2";
                // Box n reads the device entries with suffix Dev_00(n-1), so box #2 uses Dev_001,
                // box #3 uses Dev_002 and box #4 uses Dev_003.
                labelBmsServiceSerialNumber2.Text = "#SN: " + Variables.GetStringValueFromDb("SET_C_Prod_Info_1", 100) +" #HWID: " + Variables.GetStringValueFromDb("GRID_Info_HWID_Dev_001", 100);
                // This is the same HWID tail comparison as for battery #1. Any box whose HWID
                // equals PROD_M_HW_ID1 gets the @USB tag and the local cycle count.
                if (labelBmsServiceSerialNumber2.Text.EndsWith(" #HWID: " + Variables.GetStringValueFromDb("PROD_M_HW_ID1",100)))
                {
                    groupBoxBmsOverview2.Text += " @USB";
                    labelBmsServiceCycles2.Text = Resources.str_Charge_Cycles + ": " + Variables.GetStringValueFromDb("SOC_MEM_Num_Charge_Loops", 100);
                }
                else
                {
                    // Cleared so that a cycle count left from an earlier match does not remain
                    // beside a non-matching HWID.
                    labelBmsServiceCycles2.Text = "";
                }
                 
                labelBmsServiceStatus2.Text = Resources.str_State + ": " + Variables.GetStringValueFromDb("GRID_Info_State_Dev_001", 100);
                labelBmsServiceVoltage2.Text = Resources.str_Voltage + ": " + Variables.GetDoubleFromDb("GRID_Info_Pack_Voltage_Dev_001", 100).ToString("0.#").Replace(',', '.') + @"V";
                labelBmsServiceSoc2.Text = Resources.str_SOC + ": " + Variables.GetStringValueFromDb("GRID_Info_SOC_Dev_001", 100) + "%";
                labelBmsServiceFcc2.Text = Resources.str_FCC + ": " + Variables.GetStringValueFromDb("GRID_Info_Fullcharge_Capacity_Dev_001", 100) + "mAh";
                labelBmsServiceErrorcode2.Text = Resources.str_Error + ": " + GetDisplayValue("GRID_Info_Errorcode_Dev_001", Variables.GetDoubleFromDb("GRID_Info_Errorcode_Dev_001", 100));
            }
            else
            {
                // Only hidden. The labels keep their last values until the box is shown and filled
                // again.
                groupBoxBmsOverview2.Visible = false;
            }

            // battery #3
            if (Variables.GetDoubleFromDb("GRID_Info_Detected_Devices_Dev_000", 500) > 2)
            {
                // Filled exactly like box #2, with Dev_002 entries, whenever more than two devices
                // are detected.
                groupBoxBmsOverview3.Visible = true;
                groupBoxBmsOverview3.Text = Resources.str_Battery + " #3";
                labelBmsServiceSerialNumber3.Text = "#SN: " + Variables.GetStringValueFromDb("SET_C_Prod_Info_1",100) +" #HWID: " + Variables.GetStringValueFromDb("GRID_Info_HWID_Dev_002",100);
                if (labelBmsServiceSerialNumber3.Text.EndsWith(" #HWID: " + Variables.GetStringValueFromDb("PROD_M_HW_ID1", 100)))
                {
                    groupBoxBmsOverview3.Text += " @USB";
                    labelBmsServiceCycles3.Text = Resources.str_Charge_Cycles + ": " + Variables.GetStringValueFromDb("SOC_MEM_Num_Charge_Loops", 100);
                }
                else
                {
                    labelBmsServiceCycles3.Text = "";
                }
               
                labelBmsServiceStatus3.Text = Resources.str_State + ": " + Variables.GetStringValueFromDb("GRID_Info_State_Dev_002", 100);
                labelBmsServiceVoltage3.Text = Resources.str_Voltage + ": " + Variables.GetDoubleFromDb("GRID_Info_Pack_Voltage_Dev_002", 100).ToString("0.#").Replace(',', '.') + @"V";
                labelBmsServiceSoc3.Text = Resources.str_SOC + ": " + Variables.GetStringValueFromDb("GRID_Info_SOC_Dev_002", 100) + "%";
                labelBmsServiceFcc3.Text = Resources.str_FCC + ": " + Variables.GetStringValueFromDb("GRID_Info_Fullcharge_Capacity_Dev_002", 100) + "mAh";
                labelBmsServiceErrorcode3.Text = Resources.str_Error + ": " + GetDisplayValue("GRID_Info_Errorcode_Dev_002", Variables.GetDoubleFromDb("GRID_Info_Errorcode_Dev_002", 100));

            }
            else
            {
                // Hidden when the count is 2 or less. Its labels are not reset.
                groupBoxBmsOverview3.Visible = false;
            }

            // battery #4
            if (Variables.GetDoubleFromDb("GRID_Info_Detected_Devices_Dev_000", 500) > 3)
            {
                // Filled exactly like box #2, with Dev_003 entries, whenever more than three
                // devices are detected.
                groupBoxBmsOverview4.Visible = true;
                groupBoxBmsOverview4.Text = Resources.str_Battery + " #4";
                labelBmsServiceSerialNumber4.Text = "#SN: " + Variables.GetStringValueFromDb("SET_C_Prod_Info_1",100) +" #HWID: " + Variables.GetStringValueFromDb("GRID_Info_HWID_Dev_003",100);
                if (labelBmsServiceSerialNumber4.Text.EndsWith(" #HWID: " + Variables.GetStringValueFromDb("PROD_M_HW_ID1", 100)))
                {
                    groupBoxBmsOverview4.Text += " @USB";
                    labelBmsServiceCycles4.Text = Resources.str_Charge_Cycles + ": " + Variables.GetStringValueFromDb("SOC_MEM_Num_Charge_Loops", 100);
                }
                else
                {
                    labelBmsServiceCycles4.Text = "";
                }
                labelBmsServiceStatus4.Text = Resources.str_State + ": " + Variables.GetStringValueFromDb("GRID_Info_State_Dev_003", 100);
                labelBmsServiceVoltage4.Text = Resources.str_Voltage + ": " + Variables.GetDoubleFromDb("GRID_Info_Pack_Voltage_Dev_003", 100).ToString("0.#").Replace(',', '.') + @"V";
                labelBmsServiceSoc4.Text = Resources.str_SOC + ": " + Variables.GetStringValueFromDb("GRID_Info_SOC_Dev_003", 100) + "%";
                labelBmsServiceFcc4.Text = Resources.str_FCC + ": " + Variables.GetStringValueFromDb("GRID_Info_Fullcharge_Capacity_Dev_003", 100) + "mAh";
                labelBmsServiceErrorcode4.Text = Resources.str_Error + ": " + GetDisplayValue("GRID_Info_Errorcode_Dev_003",Variables.GetDoubleFromDb("GRID_Info_Errorcode_Dev_003", 100));
            }
            else
            {
                groupBoxBmsOverview4.Visible = false;
            }

            // battery #5
            if (Variables.GetDoubleFromDb("GRID_Info_Detected_Devices_Dev_000", 500) > 4)
            {
                // Box #5 is only made visible. None of its labels get values here.
                groupBoxBmsOverview5.Visible = true;
            }
            else
            {
                groupBoxBmsOverview5.Visible = false;
            }

            // system info
            if (Variables.GetDoubleFromDb("GRID_Info_Detected_Devices_Dev_000", 500) > 1)
            {
                // This uses the same "> 1" threshold as box #2, so grid totals appear exactly when
                // a second battery box is shown.
                groupBoxBmsOverviewSummary.Visible = true;
                groupBoxBmsOverviewSummary.Text = Resources.str_Grid_Info;
                // The text reads active over detected. For example, if GRID_Info_State_Active
                // reads 2 and the device count reads 3, the label ends in "2 / 3".
                labelBmsServiceStatusGrid.Text = Resources.str_Grid_Participants + ": " + Variables.GetStringValueFromDb("GRID_Info_State_Active", 100) + " / " + Variables.GetStringValueFromDb("GRID_Info_Detected_Devices_Dev_000", 500);
                labelBmsServiceVoltageGrid.Text = Resources.str_Voltage + ": " + Variables.GetDoubleFromDb("GRID_Info_Voltage", 100).ToString("0.#").Replace(',', '.') + @"V";
                // Currents use the same one-decimal, dot-separated formatting as voltages, with an
                // A suffix.
                labelBmsServiceCurrentGrid.Text = Resources.str_Grid_Total_Current + ": " + Variables.GetDoubleFromDb("GRID_Info_Current", 100).ToString("0.#").Replace(',', '.') + @"A";
                labelBmsServiceEqualizingCurrentGrid.Text = Resources.str_Equalizing_Current + ": " + Variables.GetDoubleFromDb("GRID_Info_Unequal_Current", 100).ToString("0.#").Replace(',', '.') + @"A";
                            labelBmsServiceSocGrid.Text = Resources.str_SOC + ": " + Variables.GetStringValueFromDb("GRID_Info_SOC", 100) + "%";
                labelBmsServiceMaxDischargeGrid.Text = Resources.str_Max_Discharge_Current + ": " + Variables.GetDoubleFromDb("GRID_Info_Max_Discharge_Current", 100).ToString("0.#").Replace(',', '.') + @"A";
                labelBmsServiceMaxChargeGrid.Text = Resources.str_Max_Charge_Current + ": " + Variables.GetDoubleFromDb("GRID_Info_Max_Charge_Current", 100).ToString("0.#").Replace(',', '.') + @"A";
                // The grid capacity value is printed as read, with an Ah suffix, while the
                // per-battery FCC labels append mAh. No unit conversion takes place here.
                labelBmsServiceFccGrid.Text = Resources.str_FCC + ": " + Variables.GetStringValueFromDb("GRID_Info_Fullcharge_Capacity", 100) + "Ah";

            }
            else
            {
                // The summary box is visible in both branches. Only its title and contents change.
                groupBoxBmsOverviewSummary.Visible = true;
                groupBoxBmsOverviewSummary.Text = Resources.str_Further_Battery_Infos;
                // Labels that have no single-battery counterpart are blanked, so grid text from an
                // earlier refresh does not remain.
                labelBmsServiceStatusGrid.Text = "";
                // Single-battery voltage and current come from the BCF_Output_Voltage and
                // BCF_DC_Current variables, and the maximum currents come from the INFO_
                // variables.
                labelBmsServiceVoltageGrid.Text = Resources.str_Voltage + ": " + Variables.GetDoubleFromDb("BCF_Output_Voltage", 100).ToString("0.#").Replace(',', '.') + @"V";
                labelBmsServiceCurrentGrid.Text = Resources.str_Current + ": " +Variables.GetDoubleFromDb("BCF_DC_Current", 100).ToString("0.#").Replace(',', '.') + @"A";
                labelBmsServiceEqualizingCurrentGrid.Text = "";
                labelBmsServiceSocGrid.Text = "";
                labelBmsServiceMaxDischargeGrid.Text = Resources.str_Max_Discharge_Current + ": " + Variables.GetDoubleFromDb("INFO_Max_Discharge_Current", 100).ToString("0.#").Replace(',', '.') + @"A";
                labelBmsServiceMaxChargeGrid.Text = Resources.str_Max_Charge_Current + ": " + Variables.GetDoubleFromDb("INFO_Max_Charge_Current", 100).ToString("0.#").Replace(',', '.') + @"A";
                labelBmsServiceFccGrid.Text = "";
            }


            // The dialog is raised only when the flag reads 1 while the tile is still hidden.
            // Showing the tile first makes later refreshes skip this branch, so the warning is not
            // repeated while the flag stays 1.
            if (Variables.GetDoubleFromDb("ERR_E_Permanent_Shutdown", 100) == 1 && 
                btnResetGridError.Visible == false)
            {
                btnResetGridError.Visible = true;
                // Only an OK button is offered, and the result is ignored. The message joins the
                // SN with the ERR_MEM_E_Grid_Shutdown value; the connecting " with HW_ID1 " text
                // is a fixed literal and is not taken from the resources.
                Messagebox.AskQuestion(Resources.str_Permanent_Grid_Shutdown_Detected +"\n\n"+
                                       Resources.str_Grid_Shutdown_Triggered_By + "\n" +
                                        "SN# " 
                                        + Variables.GetStringValueFromDb("SET_C_Prod_Info_1",100)
                                        + " with HW_ID1 " 
                                        + Variables.GetStringValueFromDb("ERR_MEM_E_Grid_Shutdown",100),
                                        Resources.str_Warning_Grid_Error, 
                                        MessageBoxButtons.OK, 
                                        MessageBoxIcon.Warning);
                
                
            }
            else
            {
                // The tile is hidden only when the flag reads exactly 0. Any other value leaves
                // the tile as it is, which also rearms the dialog for the next time the flag reads
                // 1.
                if (Variables.GetDoubleFromDb("ERR_E_Permanent_Shutdown", 100) == 0)
                {
                    btnResetGridError.Visible = false;
                }
            }


            // The role string is compared with two fixed values; either one reveals the simulate
            // tile.
            if (SessionSetup.getCurrentUserRole().Equals("911") ||
                SessionSetup.getCurrentUserRole().Equals("123"))
            {
                // This method never sets the tile back to false, so once a matching role has shown
                // it, the tile stays visible for the rest of the form's life.
                btnBmsServiceSimulateGridError.Visible = true;
            }

        }
    }
}
