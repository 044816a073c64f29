/*
 * Handles the main form's user actions: buttons, checkboxes, grid edits, keyboard shortcuts, the
 * license-refresh timer tick, the status text box and disposal. Most handlers first check some of
 * three conditions before acting: the licensed session, the connection state (application or DFU
 * mode), and the current user role. The work itself goes to static helpers such as Variables,
 * WriteSnapshot, CryptoDb and ConnectionManager. Values that later steps need, such as the log
 * file path and the flashing file and its encryption flag, are stored under string keys in
 * CryptoDb.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using System.Media;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Xml.Linq;
using System.Globalization;


using Timer = System.Windows.Forms.Timer;

using System.Threading;

using MetroFramework;
using MetroFramework.Forms;
using MetroFramework.Components;

using Enable_Tool_NG.Properties;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.FTP;
using Enable_Tool_NG.xDialog;

namespace Enable_Tool_NG
{
    internal partial class Form1 : MetroForm
    {
        /// <summary>
        /// Writes the value of an edited grid row to the ECU when the user leaves the cell. Column
        /// 0 holds the variable name and column 1 the value. A write happens only in a licensed
        /// session, in application mode, and when the cell is left with Up, Down, Right or Return
        /// while Escape is not held.
        /// </summary>
        private void dataGridView1_CellLeave(object _sender, DataGridViewCellEventArgs _e)
        {
            try
            {
                if (LicenseCheckLocal.CheckLicensedSession())
                {
                    if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                    {
                        // The key states are read live when the event fires, not taken from the
                        // event arguments. This lets the handler tell a keyboard move from a mouse
                        // click or focus change, which writes nothing.
                        bool KeyEscapeState = Keyboard.IsKeyDown(Key.Escape);
                        bool KeyUpState = Keyboard.IsKeyDown(Key.Up);
                        bool KeyDownState = Keyboard.IsKeyDown(Key.Down);
                        bool KeyRightState = Keyboard.IsKeyDown(Key.Right);
                        bool KeyReturnState = Keyboard.IsKeyDown(Key.Return);
                        
                        // Escape cancels the write even if a navigation key is also held.
                        if (((KeyUpState == true) || (KeyDownState == true) || 
                            (KeyRightState == true) || (KeyReturnState == true)) &&
                            (KeyEscapeState != true))
                        {
                            if (dataGridView1.Rows[_e.RowIndex].Cells[1].Value != null)
                            {
                                // A null name in column 0 throws here, and the outer catch reports
                                // it to the user.
                                string vname = dataGridView1.Rows[_e.RowIndex].Cells[0].Value.ToString();

                                // Rows whose name has no known variable are skipped silently.
                                if (Variables.GetVariableInstanceByName(vname, "dataGridView1_CellLeave") == null) { return; }

                                string val = dataGridView1.Rows[_e.RowIndex].Cells[1].Value.ToString();

                                //write to variable/ecu

                                try
                                {
                                    double valueToWrite;
                                    // Commas become dots and the text is parsed with the invariant
                                    // culture, so "3,5" and "3.5" both give 3.5. Text that does
                                    // not parse writes nothing and shows no message.
                                    if (double.TryParse(val.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out valueToWrite))
                                    {
                                        Variables.SafeWriteToEcu(vname, valueToWrite);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteDebug.DeveloperMessage("Catching in dataGridView1_CellLeave(): " + ex.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // This runs only in a licensed session that is not in application mode.
                        WriteDebug.UserMessage(Resources.str_Not_connected);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the inner write block, such as a null name cell, ends up
                // here.
                WriteDebug.UserMessage("dataGridView1_CellLeave(): " + ex);
            }
        }

        /// <summary>
        /// Asks for a target path and saves a snapshot to it.
        /// </summary>
        private void BtnCreateSnapshot_Click(Object _sender, EventArgs _e)
        {

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Resources.str_Snaphot_files;
            saveFileDialog.FilterIndex = 2;
            saveFileDialog.RestoreDirectory = true;
            // The proposed name is the targeted ECU software version, the date as yyyy_MM_dd and a
            // resource suffix, joined with underscores.
            saveFileDialog.FileName = Variables.GetTargetedEcuSwVersion() + "_" + DateTime.Now.ToString("yyyy_MM_dd") + "_" + Resources.str_Parameters;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                CreateSnapshotClass.CreateSnapshot(saveFileDialog.FileName);
            }

        }

        /// <summary>
        /// Lets the user pick a snapshot file and write it back to the ECU, after the license,
        /// connection and role checks.
        /// </summary>
        private void BtnWriteSnapshot_Click(Object _sender, EventArgs _e)
        {
            if (LicenseCheckLocal.CheckLicensedSession())
            {
                // Outside application mode, only the two listed roles may go on. For every other
                // role the handler returns.
                if ((ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) &&
                    ((SessionSetup.getCurrentUserRole() != "123")
                    && (SessionSetup.getCurrentUserRole() != "911")))
                {
                    return;
                }

                // Reaching this check with any other role means the ECU is in application mode.
                // BMS hardware then sends those users to the service tab instead of writing.
                if ((VariableConfigXmlProvider.HWType == (int)VariableConfigXmlProvider.HwTypeXmlAttribut.HW_TYPE_BMS) &&
                    ((SessionSetup.getCurrentUserRole() != "123")
                    && (SessionSetup.getCurrentUserRole() != "911")))
                {
                    // if BMS and user not permitted to paste/write, then Service screen is only selectable
                    tabControl1.SelectTab("tabBmsService");
                    return;
                }

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.InitialDirectory = Program.UserWorkingDirectory;
                openFileDialog.Filter = Resources.str_Snaphot_files;
                openFileDialog.FilterIndex = 1;
                // One snapshot is written at a time.
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The chosen folder becomes the starting folder for later file dialogs,
                    // including the flashing dialog.
                    Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                    // The AllowWrite flags set by the checkbox handlers below live on
                    // WriteSnapshot, the same class that performs this write.
                    WriteSnapshot.RewriteAllVariablesFromSnapShot(openFileDialog.FileName, true);
                }
            }
        }

        /// <summary>
        /// Checks the interval and file name fields, then starts logging. Each failed check shows
        /// its own message, so an empty interval shows two, because TryParse also fails on empty
        /// text.
        /// </summary>
        private void BtnLoggingStart_Click(Object _sender, EventArgs _e)
        {
            bool DataError = false;

            if (IntervalText.Text.Length == 0)
            {
                DataError = true;
                Messagebox.AskQuestion(Resources.str_Log_interval_invalid, Resources.str_Logging_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            int val = 0;
            // Int32.TryParse accepts any whole number, including zero and negative values.
            if (!(Int32.TryParse(IntervalText.Text, out val)))
            {
                DataError = true;
                Messagebox.AskQuestion(Resources.str_Log_interval_invalid, Resources.str_Logging_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            if (textBoxLogfileName.Text.Length == 0)
            {
                DataError = true;
                Messagebox.AskQuestion(Resources.str_logfileNameWithPath_invalid, Resources.str_Logging_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            if (!DataError)
            {
                // Logging directory.
                bool isExists = System.IO.Directory.Exists("Log files");

                // "Log files" is a relative path, so it is resolved against the process's current
                // working directory.
                if (!isExists)
                {
                    System.IO.Directory.CreateDirectory("Log files");
                }

                DateTime currentTime = DateTime.Now;
                // The name gets a timestamp prefix, so a user name "run" becomes something like
                // yyyyMMdd_HHmmss_run.csv.
                string fileNameExt = currentTime.ToString("yyyyMMdd_HHmmss") + "_" + textBoxLogfileName.Text;

                // The log path is stored in CryptoDb under "logfileNameWithPath" rather than
                // passed to the logger directly.
                CryptoDb.Set("logfileNameWithPath", Path.Combine("Log files", fileNameExt + ".csv"));
                // Variables on the "Log" tab are marked as logged before the logger is told to
                // prepare with the interval in milliseconds as typed.
                Variables.SetIsBeingLoggedPropertyByTab(GetTargetedTabContentFromTabName("Log", "BtnLoggingStart_Click", 1179), true);
                Tabs_Operations.DataLogging.NotifyStatePrepare(
                    int.Parse(IntervalText.Text),
                    GetTargetedTabContentFromTabName("Log", "BtnLoggingStart_Click", 1181));

                // Swapping the button states stops a second start until Stop is pressed.
                buttonLoggingStart.Enabled = false;
                buttonLoggingStop.Enabled = true;
            }
        }

        /// <summary>
        /// Stops logging and makes Start available again.
        /// </summary>
        private void BtnLoggingStop_Click(Object _sender, EventArgs _e)
        {
            Tabs_Operations.DataLogging.NotifyStateStop();
            buttonLoggingStart.Enabled = true;
            buttonLoggingStop.Enabled = false;
        }

        /// <summary>
        /// Picks a firmware file and sets up a DFU update. In application mode it also checks the
        /// file against the hardware and enters the bootloader. In DFU mode it only records the
        /// file.
        /// </summary>
        private void btnUpdateEcu_Click(Object _sender, EventArgs _e)
        {
            // Block access for BMS users to this function. BMS user need to go through Service Functions.
            if ((ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) &&
                (VariableConfigXmlProvider.HWType == (int)VariableConfigXmlProvider.HwTypeXmlAttribut.HW_TYPE_BMS) &&
                (SessionSetup.getCurrentUserRole() != "123") && (SessionSetup.getCurrentUserRole() != "911"))
            {
                // if BMS then only Service screen is selectable
                tabControl1.SelectTab("tabBmsService");
                return;
            }

            // The connection state is read again after the dialog closes, so the branches below
            // follow the state at that moment.
            if ((ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE) ||
                (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE))
            {
                string realFileToFlash;
                OpenFileDialog openFileDialog_ = new OpenFileDialog();
                openFileDialog_.InitialDirectory = Program.UserWorkingDirectory;
                openFileDialog_.Filter = Resources.str_eff_files_eef_eef;
                openFileDialog_.FilterIndex = 1;
                openFileDialog_.Multiselect = false;
                if (openFileDialog_.ShowDialog() == DialogResult.OK)
                {
                    Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog_.FileName);
                    bool wasEncrypted = false;
                    // The extension is compared in any letter case. Any other extension is
                    // flashed as a plain file.
                    if (Path.GetExtension(openFileDialog_.FileName).Equals(Resources.str_eef, StringComparison.OrdinalIgnoreCase))
                    {
                        // Files with the .eef resource extension, in any letter case, are
                        // decrypted first. The decrypted file's path is what gets flashed.
                        realFileToFlash = DecryptFile.DecryptEEFFile(openFileDialog_.FileName);
                        wasEncrypted = true;
                    }
                    else
                    {
                        realFileToFlash = openFileDialog_.FileName;
                    }

                    // validate only when flashing APP 
                    if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                    {
                        // A hardware-type mismatch does not block flashing. The user may confirm
                        // it with OK.
                        bool validResult = Variables.ReadHwType(realFileToFlash);

                        // ask user confirmation if incompatible SW/HW combination has flashing has requested
                        if (!validResult)
                        {
                            // Any result other than OK leaves validResult false, and nothing is
                            // flashed.
                            DialogResult result = Messagebox.AskQuestion(Resources.str_SW_does_not_match_the_HW_Type_Current_HW
                                + $"\n{Resources.str_Would_you_like_to_flash_anyway}", Resources.str_Confirm_Flashing, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

                            if (result == DialogResult.OK)
                            {
                                validResult = true;
                            }
                            else if (result == DialogResult.Cancel)
                            {
                                validResult = false;
                            }
                        }

                        // continue flashing if ok result (or user has confirmed flashing with incompatible SW/HW)
                        if (validResult)
                        {
                            // The bootloader side reads the file path and the encryption flag from
                            // CryptoDb. Both are set before EnterBootLoaderMode starts the update.
                            CryptoDb.Set("DFUFilePath", realFileToFlash);
                            // Info to BootLoader if provided .eef file and if encrypted file need to be decrypted by PC application
                            CryptoDb.Set("EncryptedDFUFile", wasEncrypted);
                            // Start of DFU ecu update procedure
                            Variables.EnterBootLoaderMode();

                            // Records that the next ECU reset is expected to follow the update.
                            UploadLifeCycleData.EstimatedResetType = UploadLifeCycleData.ResetTypeState.AFTER_UPDATE;
                        }
                    }
                    else if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE)
                    {
                        // In DFU mode no validation runs and no bootloader entry is triggered
                        // here. Only the file and its encryption flag are recorded.
                        CryptoDb.Set("DFUFilePath", realFileToFlash);
                        // Info to BootLoader if provided .eef file and if encrypted file need to be decrypted by PC application
                        CryptoDb.Set("EncryptedDFUFile", wasEncrypted);
                    }
                    else
                    {
                        // This branch is reached only when the connection state left both modes
                        // while the file dialog was open.
                        Messagebox.AskQuestion(Resources.str_No_device_to_update_available, Resources.str_Update_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                }
            }
            else
            {
                // Shown when the ECU is in neither application nor DFU mode at click time.
                WriteDebug.UserMessage(Resources.str_Update_Error + ". " + Resources.str_Not_connected);
            }
        }

        /// <summary>
        /// Stores parameters, but only in a licensed session.
        /// </summary>
        private void BtnStoreParameters_Click(Object _sender, EventArgs _e)
        {
            if (!LicenseCheckLocal.CheckLicensedSession())
            {
                return;
            }
            
            Variables.StoreParameters();
            WriteDebug.UserMessage(Resources.str_Storing_parameters);
        }

        private void BtnResetEcu_Click(Object _sender, EventArgs _e)
        {
            Variables.Trigger_ECU_Reset();
        }

        /// <summary>
        /// Refreshes the license online, updates the status label and then looks for program
        /// updates.
        /// </summary>
        private void timerCheckLicense_Tick(Object _sender, EventArgs _e)
        {
            // The timer is stopped at once so that no tick can start while this one is running.
            // Only the invalid-license path below starts it again.
            _timerCheckLicense.Enabled = false;

            // In offline mode, and in an unlicensed session just below, the handler returns with
            // the timer stopped and no update search.
            if (Program.OfflineMode)
            {
                return;
            }

            // is the current session online activated
            WriteDebug.DeveloperMessage("timerCheckLicense_Tick");
            if (!(LicenseCheckLocal.CheckLicensedSession()))
            {
                // check of license is skipped if we are running in demo mode. 
                return;
            }

            // now we are online activated, download session setup xml to refresh license
            WriteDebug.UserMessage(Resources.str_Refreshing_license_started_This_will);
            // The local setup is checked whether or not the download worked, so a failed refresh
            // can still pass on the existing local file.
            bool downloadResult = LicenseCheckOnline.DownloadSessionSetupXmlFile();
            if (downloadResult == true)
            {
                WriteDebug.UserMessage(Resources.str_License_refresh_done);
                // The new setup is loaded from the freshly downloaded file, so the validity check
                // below sees the refreshed data.
                SessionSetup.LoadSessionSetupFromFile();
            }
            else WriteDebug.UserMessage(Resources.str_License_refresh_failed);
            
            // check if our local setup file is still valid
            if (!LicenseCheckLocal.CheckLocalSessionSetupValid())
            {
                Messagebox.AskQuestion(Resources.str_License_expired_or_invalid_Contact, Resources.str_License_error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                // change to demo mode, remember that user over does some use cases
                toolStripStatusLabel3.Text = Resources.str_Demo_Session;

                // run timer in next 60 seconds to try refresh license in this session
                _timerCheckLicense.Interval = (60 * 1000);
                // The tick repeats every 60 seconds only while the local setup stays invalid.
                _timerCheckLicense.Enabled = true;
            }
            else 
            {
                // The label shows the days of offline support left and the remaining license days.
                toolStripStatusLabel3.Text = Resources.str_Licensed_session_with + " " +
                    LicenseCheckLocal.GetRemaindaysUntilNextOnlineRefresh() + " " +
                    Resources.str_days_offline_support + " " +
                    LicenseCheckLocal.GetRemainingDays().ToString(CultureInfo.InvariantCulture)
                    + " " + Resources.str_days_left;

                // stop timer if we have a valid license
                _timerCheckLicense.Enabled = false;
            }

            // inform user if the Enable tool lifetime(program related lifetime) is close to expire
            if (Program.RemainingDaysInEnableToolLifetime.Days < 60)
            {
                // The warning shows when fewer than 60 days of the program lifetime remain.
                WriteDebug.UserMessage(Resources.str_Warning_Your_license_expires_in +
                    " " + Program.RemainingDaysInEnableToolLifetime.Days + " " + Resources.str_days);
            }

            // search for updates once license has been handled
            UpdateService.SearchForUpdates();
            return;
        }

        private void button_manual_update_Click(Object _sender, EventArgs _e)
        {
            UpdateService.ManualUpdate(false);
        }

        /// <summary>
        /// Runs the service job that matches the hardware type stored in EEPROM. The button stays
        /// disabled while the job runs on the UI thread.
        /// </summary>
        private void btnSpecialServiceJobs_Click(Object _sender, EventArgs _e)
        {
            // disable manual button while executing service job sequences
            btnSpecialJobs.Enabled = false;

            // The hardware type is compared as a string, so "1", "2" and "3" select the PE, BMS
            // and BCM jobs.
            switch (Variables.GetStringValueFromDb("PROD_M_HW_Type", Variables.MemAddress.Eeprom))
            {
                case "1":
                    // write ECU VIN etc. for PE ECUs
                    Services.RunServiceJob("PE");
                    break;

                case "2":
                    // initialize BCU for delivery
                    Services.RunServiceJob("BMS");
                    break;

                case "3":
                    // write ECU VIN etc. for BCM ECUs
                    Services.RunServiceJob("BCM");
                    break;

                // Any other value, including an empty one, only shows an info message.
                default:
                    // trash and garbage input, notify user.
                    Messagebox.AskQuestion(Resources.str_This_feature_is_currenly_not, Resources.str_Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
            }
            // enable manual button again
            btnSpecialJobs.Enabled = true;
        }

        /// <summary>
        /// Frees the ECU resources and marks the application as closing.
        /// BtnSwitchVariableConfig_Click removes this handler before closing, so that path skips
        /// both steps.
        /// </summary>
        static void Form1_FormClosing(object _sender, FormClosingEventArgs _e)
        {
            EcuReadWrite.ReleaseAllResources();
            Program.StateOfApplication = Program.ApplicationStates.APPLICATION_CLOSE;
        }

        private void BtnCreateServiceTicket_Click(Object _sender, EventArgs _e)
        {
            // disable button initially          
            ButtonServiceTicket.Enabled = false;

            // The ticket form is modal and is disposed when the using block ends.
            using (Form createServiceTicket = new ServiceTicket())
            {
                createServiceTicket.BringToFront();
                createServiceTicket.ShowDialog();
            }

            // enable button again          
            ButtonServiceTicket.Enabled = true;
        }

        /// <summary>
        /// Each of the four checkbox handlers copies its checked state into the matching AllowWrite
        /// flag on WriteSnapshot.
        /// </summary>
        private void checkBox_Write_XC__CheckedChanged(Object _sender, EventArgs _e)
        {
            WriteSnapshot.AllowWriteXc = checkBox_Write_XC_.Checked;
        }

        private void checkBox_Write_MEM__CheckedChanged(Object _sender, EventArgs _e)
        {
            WriteSnapshot.AllowWriteMem = checkBox_Write_MEM_.Checked;
        }

        private void checkBox_Write_M__CheckedChanged(Object _sender, EventArgs _e)
        {
            WriteSnapshot.AllowWriteM = checkBox_Write_M_.Checked;
        }

        private void CheckBoxWritePROD_CheckedChanged(Object _sender, EventArgs _e)
        {
            WriteSnapshot.AllowWriteProd = checkBox_Write_PROD_.Checked;
        }

        private void BtnPrepareDeliverytoCustomer_Click(Object _sender, EventArgs _e)
        {
            Services.PrepareDeliveryToCustomer();
        }

        private void BtnDownloadAllA2lXml_Click(Object _sender, EventArgs _e)
        {
            WriteDebug.UserMessage(Resources.str_Scanning_for_XML_files);
            // The download runs on a background thread so the UI stays responsive. As a background
            // thread, it does not keep the process alive after the form closes.
            Thread thDownloadA2lXml = new Thread(Download.DownloadAllA2lXml);
            thDownloadA2lXml.IsBackground = true;
            thDownloadA2lXml.Start();
        }

        /// <summary>
        /// Decodes the typed error code into plain text on every edit.
        /// </summary>
        private void TextBoxErrorcodeDecoder_TextChanged(Object _sender, EventArgs _e)
        {
            try
            {
                richTextBox_errorcode_cleartext.Text = GetDisplayValue("ERR_Errorcode", Convert.ToDouble(textBox_errorcode.Text)).Trim().Replace(',', '\n');
                richTextBox_errorcode_cleartext.Text = richTextBox_errorcode_cleartext.Text.TrimStart();
            }
            catch
            {
                richTextBox_errorcode_cleartext.Text = Resources.str_Please_enter_only_numbers;
            }
        }

        private void EmergeLogoClick(Object _sender, EventArgs _e)
        {
            Helpers.ShowLicenseInfo();
        }

        /// <summary>
        /// Closes the form so the application can prepare it again with a different variable setup.
        /// </summary>
        private void BtnSwitchVariableConfig_Click(Object _sender, EventArgs _e)
        {
            buttonSwitchVariableConfig.Enabled = false;

            // user want to select different setup in gui, notify application to reset configuration.
            WriteDebug.DeveloperMessage("BtnSwitchVariableConfig_Click(): User wants to select different setup");
            // ConnectionManager is told the GUI is going away before the state changes and the
            // form closes.
            ConnectionManager.NotifyGuiWantsToDisappear("BtnSwitchVariableConfig_Click", 1485);

            // next state
            Program.StateOfApplication = Program.ApplicationStates.PREPARE_APPLICATION;

            // Remove event hanlder and close gui
            FormClosing -= Form1_FormClosing;
            // With the closing handler removed, the state stays PREPARE_APPLICATION instead of
            // becoming APPLICATION_CLOSE, and the ECU resources are not released.
            Close();
        }

        /// <summary>
        /// Adds a timestamped message to the top of the status box, newest first. It can be called
        /// from any thread.
        /// </summary>
        internal void SetText(string _text)
        {
            try
            {
                // Calls from other threads are sent to the UI thread through Invoke, which runs
                // this method again there.
                if (this.richTextBox1.InvokeRequired)
                {
                    Form1.SetTextCallback d = new Form1.SetTextCallback(SetText);
                    this.Invoke(d, new object[] { _text });
                }
                else
                {
                    // A box with fewer than two lines gets two newlines added, so boxLines[1]
                    // always exists for the checks below.
                    string[] boxLines = this.richTextBox1.Text.Split('\n');
                    // Two newlines are added to a box with fewer than two lines so that boxLines[1]
                    // always exists for the checks below.
                    if (boxLines.Length < 2)
                    {                        
                        this.richTextBox1.Text += "\n";
                        this.richTextBox1.Text += "\n";
                        boxLines = this.richTextBox1.Text.Split('\n');
                    }
                    // A message already in the first or second line is not added again. That line
                    // is replaced instead, keeping its place with a new timestamp.
                    if ((!boxLines[0].Contains(_text)) && (!boxLines[1].Contains(_text)))
                        this.richTextBox1.Text = DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + ": " + _text + "\n" + this.richTextBox1.Text;                    
                    else
                    {
                        if(boxLines[0].Contains(_text))
                        {
                            // The first line is cut along with its newline, then put back at the
                            // top with the new time.
                            this.richTextBox1.Text = this.richTextBox1.Text.Remove(0, this.richTextBox1.Lines[0].Length + 1);
                            this.richTextBox1.Text = DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + ": " + _text + "\n" + this.richTextBox1.Text;                                                
                        }
                        if (boxLines[1].Contains(_text))
                        {
                            // The first two lines are cut. The old first line is restored and the
                            // refreshed message goes second.
                            this.richTextBox1.Text = this.richTextBox1.Text.Remove(0, this.richTextBox1.Lines[0].Length + 1 + this.richTextBox1.Lines[1].Length + 1);                            
                            this.richTextBox1.Text = boxLines[0] + "\n" + DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + ": " + _text + "\n" + this.richTextBox1.Text;                            
                        }
                                                
                    }

                    boxLines = this.richTextBox1.Text.Split('\n');
                    // Program.DebugString gets a line, with the lowercase state name, only when
                    // the top line of the box does not contain the message after the steps above.
                    if (!boxLines[0].Contains(_text))
                        Program.DebugString = DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + " in " + ConnectionManager.GetStateName().ToLower() + ": " + _text + "\n" + Program.DebugString;

                    boxLines = this.richTextBox1.Text.Split('\n');
                    // Past 200 lines the box is cut down to the newest 11 lines. For example, 201
                    // lines become 11.
                    if (boxLines.Length <= 200)
                        return;

                    // The lines are rebuilt one by one, each ending with a newline.
                    this.richTextBox1.Text = boxLines[0] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[1] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[2] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[3] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[4] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[5] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[6] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[7] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[8] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[9] + "\n";
                    this.richTextBox1.Text = this.richTextBox1.Text + boxLines[10] + "\n";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Alt+S stores parameters and Alt+R triggers an ECU reset.
        /// </summary>
        private void Form1_KeyDown(Object _sender, System.Windows.Forms.KeyEventArgs _e)
        {
            // The modifier check is an exact match, so adding Ctrl or Shift to Alt does not fire
            // either shortcut.
            if (System.Windows.Forms.Control.ModifierKeys == Keys.Alt && _e.KeyCode == Keys.S)
            {
                Variables.StoreParameters();
                WriteDebug.UserMessage(Resources.str_Storing_parameters);
                // Marking the key handled and suppressed keeps it from reaching the focused
                // control.
                _e.Handled = true;
                _e.SuppressKeyPress = true;
            }

            if (System.Windows.Forms.Control.ModifierKeys == Keys.Alt && _e.KeyCode == Keys.R)
            {
                Variables.Trigger_ECU_Reset();
                _e.Handled = true;
                _e.SuppressKeyPress = true;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only when the container exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The three timers are disposed only on an explicit dispose, not when finalizing.
                _timerSystemStateMachine.Dispose();
                _timerCheckLicense.Dispose();
                _timerNextUploadCheck.Dispose();
            }
            base.Dispose(disposing);
        }
    }

}
