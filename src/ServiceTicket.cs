/*
 * Shows a fixed-size form where a user picks a device serial number, checks that the signed-in
 * user may work on it, then shows that device's service history and lifecycle statistics and lets
 * the user append a service request. The selected serial is kept in _serviceRequestHwId, which the
 * constructor fills in app mode and the serial button replaces after an access check. The history,
 * the statistics and the submitted entry all key on it. The hardware type from the configuration
 * picks the snapshot tables: 1 uses the PE tables, 2 the BMS tables and 3 the BCM tables.
 * Submitting writes the entry, sends two mails and reloads both panels.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Enable_Tool_NG.MYSQL_DATA;
using System.Drawing;


namespace Enable_Tool_NG
{
    /// <summary>
    /// Holds no state beyond its controls and the selected serial. The request box stays read-only
    /// and the submit button disabled until buttonChangeSerialNumber_Click grants access.
    /// </summary>
    class ServiceTicket : MetroFramework.Forms.MetroForm
    {
        private RichTextBox richTextBoxServiceHistory;
        private RichTextBox richTextBoxServiceRequest;
        private RichTextBox richTextBoxStatisticalData;
        private MetroFramework.Components.MetroStyleManager metroStyleManager1;
        private MetroFramework.Controls.MetroLabel metroLabel4;
        private MetroFramework.Controls.MetroLabel metroLabel3;
        private MetroFramework.Controls.MetroButton button_ServiceRequestSubmit;
        private MetroFramework.Controls.MetroLabel metroLabel2;
        private MetroFramework.Controls.MetroButton buttonChangeSerialNumber;
        private MetroFramework.Controls.MetroTextBox textBoxSerialNumber;
        private MetroFramework.Controls.MetroLabel metroLabel1;
       
        /// <summary>
        /// Serial that the panels and the submitted entry refer to. It starts empty, so outside app
        /// mode nothing is loaded until the serial button succeeds. It is replaced only when the
        /// access check passes, so a rejected serial leaves the previous one in place.
        /// </summary>
        private volatile string _serviceRequestHwId = "";

        System.ComponentModel.IContainer components = null;

        internal ServiceTicket()
        {
            // Designer setup runs first so the controls exist before their texts and fonts are
            // set. The localized resource strings then replace the designer's default English
            // labels.
            InitializeComponent();
         
            richTextBoxServiceHistory.Text = "";
            richTextBoxServiceRequest.Text = "";
            richTextBoxStatisticalData.Text = "";
     
            metroLabel1.Text = Properties.Resources.gui_label_Service_Ticket_Serial_Number;
            buttonChangeSerialNumber.Text = Properties.Resources.gui_label_Service_Ticket_Use_This_Serial;
            metroLabel2.Text = Properties.Resources.gui_label_Service_Ticket_Help_us; 
            button_ServiceRequestSubmit.Text = Properties.Resources.gui_label_Service_Ticket_Submit;
            metroLabel3.Text = Properties.Resources.gui_label_Service_Ticket_History;
            metroLabel4.Text = Properties.Resources.gui_label_Service_Ticket_Statistics;
            Text = Properties.Resources.gui_form_header_Service_Ticket;

       
            richTextBoxServiceHistory.Font = new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Regular);
            richTextBoxServiceRequest.Font = new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Regular);
            richTextBoxStatisticalData.Font = new System.Drawing.Font("Segoe UI", 9, System.Drawing.FontStyle.Regular);
 

            richTextBoxServiceRequest.Text = "";
            richTextBoxServiceHistory.Text = "";
            richTextBoxStatisticalData.Text = "";

            // Only in app mode is the device's own serial read and put in the box. The submit
            // button still stays disabled until the user confirms that serial with the serial
            // button, which runs the access check.
            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
            {
                _serviceRequestHwId = Variables.GetHwIdLongString();
                textBoxSerialNumber.Text = _serviceRequestHwId;
            }
        }

        /// <summary>
        /// Fills the statistics box from the lifecycle table of the current hardware type, with one
        /// lookup per line keyed on _serviceRequestHwId. The first assignment replaces the old text
        /// and each later line appends, so type 1 yields seven label-and-value lines and type 2
        /// yields one. Type 3 shows the not-available text, and any other type leaves the box as it
        /// was.
        /// </summary>
        private void LoadStatisticalData()
        {
            switch (VariableConfigXmlProvider.HWType)
            {
                case 1:
                    richTextBoxStatisticalData.Text = Properties.Resources.str_ODO + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "APP_Disp_Total_Distance", "HW_ID", _serviceRequestHwId) + "\n";
                    richTextBoxStatisticalData.Text += Properties.Resources.str_Time_power_on1 + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "SYS_INFO_MEM_Time_PowerOn_Total", "HW_ID", _serviceRequestHwId) + "\n";
                    richTextBoxStatisticalData.Text += Properties.Resources.str_Time_driving + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "SYS_INFO_MEM_Time_Driving_Total", "HW_ID", _serviceRequestHwId) + "\n";
                    richTextBoxStatisticalData.Text += Properties.Resources.str_Key_cycles + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "SDC_MEM_Num_EEEPROM_Write_Cylces", "HW_ID", _serviceRequestHwId) + "\n";
                    richTextBoxStatisticalData.Text += Properties.Resources.str_Max_voltage_DC + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "SDC_MEM_DC_Voltage_Max", "HW_ID", _serviceRequestHwId) + "\n";
                    richTextBoxStatisticalData.Text += Properties.Resources.str_Max_current_DC + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "SDC_MEM_DC_Current_Max", "HW_ID", _serviceRequestHwId) + "\n";
                    richTextBoxStatisticalData.Text += Properties.Resources.str_Max_current_AC + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "SDC_MEM_AC_Current_Max", "HW_ID", _serviceRequestHwId) + "\n";
                    break;
                case 2://bms
                    richTextBoxStatisticalData.Text = Properties.Resources.str_stats_charge_cycles + " " + SqlGeneralServices.GetColumnValue("ET_Snapshots", "BMS_LifeCycleData", "SOC_Num_Charge_Cycles", "HW_ID", _serviceRequestHwId) + "\n"; 
                    break;
                case 3://bcm
                    richTextBoxStatisticalData.Text = Properties.Resources.str_This_feature_is_currenly_not;
                    break;       
            }
        }

        /// <summary>
        /// Shows the stored service log for the selected serial. The OEM project ID is first read
        /// for the serial typed in the box, and the log is loaded only when that ID is non-empty;
        /// otherwise the history box keeps its previous text. The log itself is read by
        /// _serviceRequestHwId, which matches the box right after the serial button because that
        /// handler assigns it before calling here.
        /// </summary>
        private void LoadServiceHistory()
        {
               string oem = "";

               switch (VariableConfigXmlProvider.HWType)
               {
                   case 1:
                       oem = SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "OEM_Client_Project_ID", "HW_ID", textBoxSerialNumber.Text.Trim());
                       if(!oem.Equals(""))
                       {
 
                        richTextBoxServiceHistory.Text = SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_Service", "Service_History_Log", "HW_ID", _serviceRequestHwId) + "\n"; 
                       }
                       break;

                   case 2://BMS
                       oem = SqlGeneralServices.GetColumnValue("ET_Snapshots", "BMS_LifeCycleData", "OEM_Client_Project_ID", "HW_ID", textBoxSerialNumber.Text.Trim());
                       if (!oem.Equals(""))
                       {
                        richTextBoxServiceHistory.Text = SqlGeneralServices.GetColumnValue("ET_Snapshots", "BMS_Service", "Service_History_Log", "HW_ID", _serviceRequestHwId) + "\n"; 
                       }
                       break;

                   case 3://BCM
                       oem = SqlGeneralServices.GetColumnValue("ET_Snapshots", "BCM_LifeCycleData", "OEM_Client_Project_ID", "HW_ID", textBoxSerialNumber.Text.Trim());
                       if (!oem.Equals(""))
                       {
                           richTextBoxServiceHistory.Text = SqlGeneralServices.GetColumnValue("ET_Snapshots", "BCM_Service", "Service_History_Log", "HW_ID", _serviceRequestHwId) + "\n";
                       }
                       break;
                   default:
                       WriteDebug.UserMessage(Properties.Resources.str_This_feature_is_currenly_not);
                       break;
               }
         }

        /// <summary>
        /// Builds one log entry from the signed-in user's name and the request text, stores it for
        /// the selected serial, mails a copy to the user and a notice to the fixed address, then
        /// clears the request box. Both panels are then reloaded so the new entry shows in the
        /// history. The three user columns are each looked up by the unique user ID read from
        /// CryptoDb.
        /// </summary>
        private void button_ServiceRequestSubmit_Click(object _sender, EventArgs _e)
        {
             string userSurname = SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userSurname", "uniqueUserId", CryptoDb.GetString("uniqueUserId"));
             string userName = SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userName", "uniqueUserId", CryptoDb.GetString("uniqueUserId"));
             string userMail = SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userEmail", "uniqueUserId", CryptoDb.GetString("uniqueUserId"));


            // The entry starts with a row of asterisks, then a timestamp as two-digit year, month
            // and day with 24-hour time, followed by "by", the surname and the name. The request
            // text comes after a blank line and a Message heading.
            String newComment = "***************************\n";
            newComment += DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + " by " + userSurname + " " + userName + ":\n";
            newComment += "\nMessage:\n";
            newComment += richTextBoxServiceRequest.Text;


            // The table written to follows the hardware type, as in LoadServiceHistory. For
            // another type only a message is shown, and the mails and the success dialog below
            // still follow.
            switch (VariableConfigXmlProvider.HWType)
            {
                case 1:
                    SqlGeneralServices.updateColumnValue_addText("ET_Snapshots", "PE_Service", "Service_History_Log", newComment, "HW_ID", _serviceRequestHwId);
                    break;
                case 2://BMS
                    SqlGeneralServices.updateColumnValue_addText("ET_Snapshots", "BMS_Service", "Service_History_Log", newComment, "HW_ID", _serviceRequestHwId);
                    break;
                case 3://BCM
                    SqlGeneralServices.updateColumnValue_addText("ET_Snapshots", "BCM_Service", "Service_History_Log", newComment, "HW_ID", _serviceRequestHwId);
                    break;

                default:
                    WriteDebug.UserMessage(Properties.Resources.str_This_feature_is_currenly_not);
                    break;
            }


            // The user's mail gets a title, a greeting, a body with the entry appended, and a
            // closing. The second mail carries the serial and the same entry.
            String str_title = Properties.Resources.str_Your_service_ticket;
            String str_message_0 = Properties.Resources.str_Dear_Enable_Tool_user;
            String str_message_1 = Properties.Resources.str_thank_you_for_filing_service_ticket + "\n";
            str_message_1 += Properties.Resources.str_Please_give_us_up_to_to_process_your + "\n";
            str_message_1 += Properties.Resources.str_please_find_attached_copy_of_your_service_request + "\n\n";
            str_message_1 += newComment;

            String str_message_2 = Properties.Resources.str_best_regards_NorlaRex;

            Mail.SendMail(userMail, str_title, str_message_0, str_message_1, str_message_2);

            Mail.SendMail("donotreply@vendor.example", Properties.Resources.str_service_ticket_new, Properties.Resources.str_service_ticket_was_created_for, _serviceRequestHwId, newComment);

            // Clearing before the reload leaves the box empty for a next request, while the reload
            // pulls the updated log back from the database.
            richTextBoxServiceRequest.Text = "";


            LoadServiceHistory();
            LoadStatisticalData();

            xDialog.Messagebox.AskQuestion(Properties.Resources.str_Your_ticket_was_successfully_created, Properties.Resources.str_Cool, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

    


        /// <summary>
        /// Returns true when the OEM project ID stored for the typed serial begins with the
        /// signed-in user's OEM and client IDs. The lookup table again follows the hardware type.
        /// An unknown type keeps the ID empty and shows the not-available message. An empty ID
        /// shows the invalid-serial message and then falls through to the prefix test, which it
        /// cannot pass.
        /// </summary>
        private bool CheckUserAllowedSerialNumber()
        {
            string str = "";

            //user check

            switch (VariableConfigXmlProvider.HWType)
            {
                case 1:
                    str = SqlGeneralServices.GetColumnValue("ET_Snapshots", "PE_LifeCycleData", "OEM_Client_Project_ID", "HW_ID", textBoxSerialNumber.Text.Trim());
                    break;
                case 2:
                    str = SqlGeneralServices.GetColumnValue("ET_Snapshots", "BMS_LifeCycleData", "OEM_Client_Project_ID", "HW_ID", textBoxSerialNumber.Text.Trim());
                       break;
                case 3:
                    str = SqlGeneralServices.GetColumnValue("ET_Snapshots", "BCM_LifeCycleData", "OEM_Client_Project_ID", "HW_ID", textBoxSerialNumber.Text.Trim());
                    break;
                default:
                    WriteDebug.UserMessage(Properties.Resources.str_This_feature_is_currenly_not);
                    break;
            }

            if (str == "")
            {
                WriteDebug.UserMessage(Properties.Resources.str_invalid_ecu_serial);
            }

            string strMatch = SessionSetup.getCurrentUserOemId() + "-" + SessionSetup.getCurrentUserClientId();

            // The match text is "<OEM id>-<client id>-". For example, OEM 12 and client 7 give
            // "12-7-", which is accepted only where the stored project ID starts with that text,
            // so "12-7-3" matches and "112-7-3" or "5-12-7-3" do not. An empty project ID never
            // matches.
            if (str.StartsWith(strMatch + "-"))
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// Applies the typed serial only when the access check passes or the user's role is the
        /// admin value. The check runs first, so its messages appear even for the admin. On success
        /// the request box is cleared and made editable, the serial is stored, both panels reload
        /// and submit is enabled. On failure the box shows the denial text and submit is disabled,
        /// while the stored serial and the panels stay as they were.
        /// </summary>
        private void buttonChangeSerialNumber_Click(object _sender, EventArgs _e)
        {
            if (CheckUserAllowedSerialNumber() || SessionSetup.getCurrentUserRole().Equals("911"))  //use "911" as Admin
            {
                richTextBoxServiceRequest.Text = "";
                richTextBoxServiceRequest.ReadOnly = false;
                richTextBoxServiceRequest.BackColor = Color.White;
                _serviceRequestHwId = textBoxSerialNumber.Text.Trim();


                LoadServiceHistory();
                LoadStatisticalData();

                button_ServiceRequestSubmit.Enabled = true;
            }
            else
            {
                richTextBoxServiceRequest.ReadOnly = true;
                button_ServiceRequestSubmit.Enabled = false;
                richTextBoxServiceRequest.Text = Properties.Resources.str_Access_denied;
            }
        }

        /// <summary>
        /// Releases the container that owns components such as the style manager, then lets the
        /// base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the fixed 829 by 658 form with the request area on the left and the statistics
        /// and history boxes on the right. It starts the request box read-only and the submit
        /// button disabled, and makes the form topmost and non-resizable. The label texts set here
        /// are later replaced by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceTicket));
            this.richTextBoxServiceHistory = new System.Windows.Forms.RichTextBox();
            this.richTextBoxServiceRequest = new System.Windows.Forms.RichTextBox();
            this.richTextBoxStatisticalData = new System.Windows.Forms.RichTextBox();
            this.metroStyleManager1 = new MetroFramework.Components.MetroStyleManager(this.components);
            this.metroLabel1 = new MetroFramework.Controls.MetroLabel();
            this.textBoxSerialNumber = new MetroFramework.Controls.MetroTextBox();
            this.buttonChangeSerialNumber = new MetroFramework.Controls.MetroButton();
            this.metroLabel2 = new MetroFramework.Controls.MetroLabel();
            this.button_ServiceRequestSubmit = new MetroFramework.Controls.MetroButton();
            this.metroLabel3 = new MetroFramework.Controls.MetroLabel();
            this.metroLabel4 = new MetroFramework.Controls.MetroLabel();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // richTextBoxServiceHistory
            // 
            this.richTextBoxServiceHistory.Location = new System.Drawing.Point(439, 478);
            this.richTextBoxServiceHistory.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.richTextBoxServiceHistory.Name = "richTextBoxServiceHistory";
            this.richTextBoxServiceHistory.ReadOnly = true;
            this.richTextBoxServiceHistory.Size = new System.Drawing.Size(364, 152);
            this.richTextBoxServiceHistory.TabIndex = 3;
            this.richTextBoxServiceHistory.Text = "";
            // 
            // richTextBoxServiceRequest
            // 
            this.richTextBoxServiceRequest.Location = new System.Drawing.Point(24, 223);
            this.richTextBoxServiceRequest.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.richTextBoxServiceRequest.Name = "richTextBoxServiceRequest";
            this.richTextBoxServiceRequest.ReadOnly = true;
            this.richTextBoxServiceRequest.Size = new System.Drawing.Size(377, 372);
            this.richTextBoxServiceRequest.TabIndex = 6;
            this.richTextBoxServiceRequest.Text = "";
            // 
            // richTextBoxStatisticalData
            // 
            this.richTextBoxStatisticalData.Location = new System.Drawing.Point(439, 223);
            this.richTextBoxStatisticalData.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.richTextBoxStatisticalData.Name = "richTextBoxStatisticalData";
            this.richTextBoxStatisticalData.ReadOnly = true;
            this.richTextBoxStatisticalData.Size = new System.Drawing.Size(364, 194);
            this.richTextBoxStatisticalData.TabIndex = 17;
            this.richTextBoxStatisticalData.Text = "";
            // 
            // metroStyleManager1
            // 
            this.metroStyleManager1.Owner = this;
            this.metroStyleManager1.Style = MetroFramework.MetroColorStyle.Yellow;
            // 
            // metroLabel1
            // 
            this.metroLabel1.Location = new System.Drawing.Point(24, 85);
            this.metroLabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.metroLabel1.Name = "metroLabel1";
            this.metroLabel1.Size = new System.Drawing.Size(593, 23);
            this.metroLabel1.TabIndex = 19;
            this.metroLabel1.Text = "Serial number of the device";
            // 
            // textBoxSerialNumber
            // 
            this.textBoxSerialNumber.CustomButton.Image = null;
            this.textBoxSerialNumber.CustomButton.Location = new System.Drawing.Point(353, 2);
            this.textBoxSerialNumber.CustomButton.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxSerialNumber.CustomButton.Name = "";
            this.textBoxSerialNumber.CustomButton.Size = new System.Drawing.Size(23, 23);
            this.textBoxSerialNumber.CustomButton.Style = MetroFramework.MetroColorStyle.Yellow;
            this.textBoxSerialNumber.CustomButton.TabIndex = 1;
            this.textBoxSerialNumber.CustomButton.Theme = MetroFramework.MetroThemeStyle.Light;
            this.textBoxSerialNumber.CustomButton.UseSelectable = true;
            this.textBoxSerialNumber.CustomButton.Visible = false;
            this.textBoxSerialNumber.Lines = new string[0];
            this.textBoxSerialNumber.Location = new System.Drawing.Point(24, 112);
            this.textBoxSerialNumber.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxSerialNumber.MaxLength = 32767;
            this.textBoxSerialNumber.Name = "textBoxSerialNumber";
            this.textBoxSerialNumber.PasswordChar = '\0';
            this.textBoxSerialNumber.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.textBoxSerialNumber.SelectedText = "";
            this.textBoxSerialNumber.SelectionLength = 0;
            this.textBoxSerialNumber.SelectionStart = 0;
            this.textBoxSerialNumber.ShortcutsEnabled = true;
            this.textBoxSerialNumber.Size = new System.Drawing.Size(379, 28);
            this.textBoxSerialNumber.TabIndex = 20;
            this.textBoxSerialNumber.UseSelectable = true;
            this.textBoxSerialNumber.WaterMarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
            this.textBoxSerialNumber.WaterMarkFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            // 
            // buttonChangeSerialNumber
            // 
            this.buttonChangeSerialNumber.Location = new System.Drawing.Point(24, 148);
            this.buttonChangeSerialNumber.Margin = new System.Windows.Forms.Padding(4);
            this.buttonChangeSerialNumber.Name = "buttonChangeSerialNumber";
            this.buttonChangeSerialNumber.Size = new System.Drawing.Size(379, 28);
            this.buttonChangeSerialNumber.TabIndex = 21;
            this.buttonChangeSerialNumber.Text = Enable_Tool_NG.Properties.Resources.gui_label_Service_Ticket_Use_This_Serial;
            this.buttonChangeSerialNumber.UseSelectable = true;
            this.buttonChangeSerialNumber.Click += new System.EventHandler(this.buttonChangeSerialNumber_Click);
            // 
            // metroLabel2
            // 
            this.metroLabel2.Location = new System.Drawing.Point(24, 197);
            this.metroLabel2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.metroLabel2.Name = "metroLabel2";
            this.metroLabel2.Size = new System.Drawing.Size(377, 20);
            this.metroLabel2.TabIndex = 22;
            this.metroLabel2.Text = "Help us to understand your service request";
            // 
            // button_ServiceRequestSubmit
            // 
            this.button_ServiceRequestSubmit.Enabled = false;
            this.button_ServiceRequestSubmit.Location = new System.Drawing.Point(24, 602);
            this.button_ServiceRequestSubmit.Margin = new System.Windows.Forms.Padding(4);
            this.button_ServiceRequestSubmit.Name = "button_ServiceRequestSubmit";
            this.button_ServiceRequestSubmit.Size = new System.Drawing.Size(379, 28);
            this.button_ServiceRequestSubmit.TabIndex = 23;
            this.button_ServiceRequestSubmit.Text = Enable_Tool_NG.Properties.Resources.gui_label_Service_Ticket_Submit;
            this.button_ServiceRequestSubmit.UseSelectable = true;
            this.button_ServiceRequestSubmit.Click += new System.EventHandler(this.button_ServiceRequestSubmit_Click);
            // 
            // metroLabel3
            // 
            this.metroLabel3.Location = new System.Drawing.Point(439, 452);
            this.metroLabel3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.metroLabel3.Name = "metroLabel3";
            this.metroLabel3.Size = new System.Drawing.Size(364, 20);
            this.metroLabel3.TabIndex = 24;
            this.metroLabel3.Text = "Service history";
            // 
            // metroLabel4
            // 
            this.metroLabel4.Location = new System.Drawing.Point(439, 197);
            this.metroLabel4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.metroLabel4.Name = "metroLabel4";
            this.metroLabel4.Size = new System.Drawing.Size(364, 20);
            this.metroLabel4.TabIndex = 25;
            this.metroLabel4.Text = "Statistical data";
            // 
            // ServiceTicket
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(829, 658);
            this.Controls.Add(this.metroLabel4);
            this.Controls.Add(this.metroLabel3);
            this.Controls.Add(this.button_ServiceRequestSubmit);
            this.Controls.Add(this.metroLabel2);
            this.Controls.Add(this.buttonChangeSerialNumber);
            this.Controls.Add(this.textBoxSerialNumber);
            this.Controls.Add(this.metroLabel1);
            this.Controls.Add(this.richTextBoxStatisticalData);
            this.Controls.Add(this.richTextBoxServiceRequest);
            this.Controls.Add(this.richTextBoxServiceHistory);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServiceTicket";
            this.Padding = new System.Windows.Forms.Padding(20, 74, 20, 20);
            this.Resizable = false;
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.DropShadow;
            this.Style = MetroFramework.MetroColorStyle.Yellow;
            this.Text = "Create a service ticket";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
