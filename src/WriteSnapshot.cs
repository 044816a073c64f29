/*
 * Writes a decrypted snapshot of name=value pairs back into the connected ECU, then checks on a
 * background thread that the ECU reset and now reports the snapshot's dataset IDs.
 * RewriteAllVariablesFromSnapShot is the entry point. It requires app mode and decrypts the file.
 * It checks the snapshot's OEM, client and project IDs against the ECU and the user's permissions,
 * and asks for confirmation of a change of project code. It then filters names by group and Allow
 * flags and writes each value. The scraped project IDs and the four dataset-ID fields are filled
 * during that pass and are read later by the branding writes and by WriteSnapshotMonitoring.
 * ResetLocalParameters clears them at the start of each run. The static showSuccesFailDialog flag
 * decides for every method whether dialogs are shown.
 */
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Special_ECU_Fcn;
using Enable_Tool_NG.xDialog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    static class WriteSnapshot
    {
        /// <summary>
        /// Holds dataset IDs copied from the snapshot during the write loop, which
        /// WriteSnapshotMonitoring compares with the ECU's values. An ID absent from the snapshot
        /// stays 0, and 0 is then the value the monitor expects to read back.
        /// </summary>
        private static volatile uint _snapshotBswCBswEtDatasetId1 = 0;
        private static volatile uint _snapshotBswCBswEtDatasetId2 = 0;
        private static volatile uint _snapshotBswCBswEtDatasetId3 = 0;
        private static volatile uint _snapshotBswCBswEtDatasetId4 = 0;
        /// <summary>
        /// Times both 15-second waits in WriteSnapshotMonitoring. It is created at the start of
        /// each monitoring run and restarted between the phases.
        /// </summary>
        private static Stopwatch _stopwatchSnapshotMonitoring;

        /// <summary>
        /// Called at the start of every RewriteAllVariablesFromSnapShot, so dataset IDs and project
        /// IDs from an earlier snapshot do not carry into this run's checks, branding writes or
        /// verification.
        /// </summary>
        private static void ResetLocalParameters()
        {  
            _snapshotBswCBswEtDatasetId1 = 0;
            _snapshotBswCBswEtDatasetId2 = 0;
            _snapshotBswCBswEtDatasetId3 = 0;
            _snapshotBswCBswEtDatasetId4 = 0;
            _oemIdSnapshot = "";
            _clientIdSnapshot = "";
            _projectIdSnapshot = "";
        }
        /// <summary>
        /// The four Allow flags are not changed inside this class and default to false. While they
        /// stay false, only plain "_C_" variables are written.
        /// </summary>
        internal static volatile bool AllowWriteXc = false;
        internal static volatile bool AllowWriteMem = false;
        internal static volatile bool AllowWriteM = false;
        internal static volatile bool AllowWriteProd = false;
        private static volatile string _oemIdSnapshot = "";
        private static volatile string _clientIdSnapshot = "";
        private static volatile string _projectIdSnapshot = "";

        // This method reads all variable value pairs in the snapshot and write it to the ECU
        private static volatile bool showSuccesFailDialog = true;
        /// <summary>
        /// The dialog flag is kept in a static field because the monitor thread reads it after this
        /// method has returned. Log messages do not depend on it. The order is fixed: update flags
        /// are cleared, then the snapshot's IDs are checked, then a change of project code is
        /// confirmed, and only then are values written. Every early return happens before the first
        /// SafeWriteToEcu.
        /// </summary>
        internal static void RewriteAllVariablesFromSnapShot(string _filePath, bool showSuccesFailDialogSelector)
        {
            showSuccesFailDialog = showSuccesFailDialogSelector;
            ResetLocalParameters();

            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
            {
                StringBuilder writeErrors = new StringBuilder();
                // DecryptPFile can return null. The combined test below handles that case, after
                // SetAllVariablesUpdateRequired has already run.
                String[] variableValuePairs = DecryptFile.DecryptPFile(_filePath);

                if (!Variables.SetAllVariablesUpdateRequired(false))
                {
                    WriteDebug.DeveloperMessage("Error in RewriteAllVariablesFromSnapShot(): SetAllVariablesUpdateRequired() returned false");
                    if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Snapshot_failed, Properties.Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The null test comes first so the ID check never receives a null array. A refused
                // check shows only the log message here, because the checking method raises its
                // own dialogs.
                if (variableValuePairs != null && CheckSnapshotAgainstVariablesConfigAndEcu(variableValuePairs))
                {
                    bool checkOk = CheckChangeInProjectCodeDesired();
                    if (!checkOk)
                    {
                        return;
                    }

                    foreach (string variableValuePair in variableValuePairs) // Iterate for all values in the stream
                    {
                        if (!variableValuePair.Contains(';'))
                        {
                            continue;
                        }

                        // Only the text before the first ';' is used, and the name runs up to the
                        // last '=' in it. For example, "ABC_C_Gain=1,5;x" gives name "ABC_C_Gain"
                        // and value "1,5", and "A=B=3;" gives name "A=B" and value "3".
                        string[] stringArray = variableValuePair.Split(';');
                        string splitString = stringArray[0];

                        if (splitString == null)
                        {
                            continue;
                        }

                        // delimiterIndex cannot be -1 here. The same parse in
                        // CheckSnapshotAgainstVariablesConfigAndEcu would have thrown on such a
                        // segment, and its catch refuses the snapshot before this loop runs.
                        int delimiterIndex = splitString.LastIndexOf("=", StringComparison.Ordinal);

                        string variableName = splitString.Substring(0, delimiterIndex);
                        if (CheckifVariableIsLookUpTableOrMap(variableName))
                        {
                            continue;
                        }
                        // Plain "_C_" variables are always written. The XC, MEM, M and PROD groups
                        // are written only when their Allow flag is set; the PROD flag opens the
                        // "PROD_" names that the default branch blocks.
                        if ((variableName.Contains("_C_") && !variableName.Contains("_XC_") && !variableName.Contains("_M_") && !variableName.Contains("_MEM_") && !variableName.Contains("PROD_")) ||
                            (AllowWriteXc && variableName.Contains("_XC_")) ||
                            (AllowWriteMem && variableName.Contains("_MEM_")) ||
                            (AllowWriteM && variableName.Contains("_M_")) ||
                            (AllowWriteProd && variableName.Contains("PROD_")))
                        {
                            // (Length - 1) - delimiterIndex is the number of characters after the
                            // '=', so the value is the rest of the segment and may be empty.
                            string variableValue = splitString.Substring((delimiterIndex + 1), (splitString.Length - 1) - delimiterIndex);

                            Variable variable = Variables.GetVariableInstanceByName(variableName, "RewriteAllVariablesFromSnapShot");
                            // Names unknown to Variables or on the write-denied list are skipped
                            // without being recorded, so they never lead to the error branch or
                            // its ECU reset.
                            if (variable == null) { continue; }
                            if (Variables.WriteAccessDeniedList.Contains(variableName)) { continue; }
                            double floatValue = Double.NaN;
                            // A comma is accepted as the decimal sign, so "1,5" parses as 1.5. A
                            // value that does not parse is recorded as an error and not written.
                            if (!Double.TryParse(variableValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
                            {
                                writeErrors.AppendLine(Properties.Resources.str_invalid_value_entered + variableName);
                                continue;
                            }

                            // Safe BSW dataset IDs for later process monitoring
                            if (variable.Name.Equals("BSW_C_BSW_ET_Dataset_ID1"))
                            {
                                // Convert.ToUInt32 rounds to the nearest integer, with ties going
                                // to the even number, so 2.5 is stored as 2 and 3.5 as 4.
                                _snapshotBswCBswEtDatasetId1 = Convert.ToUInt32(floatValue);
                            }
                            if (variable.Name.Equals("BSW_C_BSW_ET_Dataset_ID2"))
                            {
                                _snapshotBswCBswEtDatasetId2 = Convert.ToUInt32(floatValue);
                            }
                            if (variable.Name.Equals("BSW_C_BSW_ET_Dataset_ID3"))
                            {
                                _snapshotBswCBswEtDatasetId3 = Convert.ToUInt32(floatValue);
                            }
                            if (variable.Name.Equals("BSW_C_BSW_ET_Dataset_ID4"))
                            {
                                _snapshotBswCBswEtDatasetId4 = Convert.ToUInt32(floatValue);
                            }

                            // Catch special case: "Clear DTC"
                            if (variable.Name.Equals("BSW_C_BSW_ET_Snapshot_Control_Write"))
                            {
                                // The test uses the rounded value, so 99.6 also counts as 100.
                                // Clear_DTC runs before the variable itself is written.
                                if (Convert.ToUInt32(floatValue) == 100)
                                {
                                    SpecialEcuFcn.Clear_DTC();
                                }
                            }

                            // A failed write is recorded and the loop continues, so all remaining
                            // values are still attempted before the outcome is decided.
                            if(!Variables.SafeWriteToEcu(variableName, floatValue))
                            {
                                writeErrors.AppendLine(Properties.Resources.str_Did_not_write + variableName); // this found all variables that could not be written
                            }
                        }
                    }

                    // Success means no parse error and no write error was recorded. Skipped,
                    // excluded and denied names do not count.
                    if (writeErrors.ToString().Length == 0)
                    {
                        // The monitor runs as a background thread so this method can return while
                        // the ECU resets, and the thread does not keep the process alive at exit.
                        Thread thread = new Thread(WriteSnapshotMonitoring) { IsBackground = true };
                        thread.Start();

                        UploadLifeCycleData.EstimatedResetType = UploadLifeCycleData.ResetTypeState.AFTER_SNAPSHOT;

                        // The branding writes below use the IDs scraped from the snapshot's
                        // BSW_C_BSW_ET_Auth_* entries, which were already checked to be non-empty.
                        // They run after the monitor thread has started. The last write copies the
                        // database value of PROD_C_LIC_ID into PROD_M_Prod_Immo.
                        WriteDebug.UserMessage(Properties.Resources.str_All_parameters_were_updated);

                        // Update branding information in ECU
                        Variables.SafeWriteToEcu("PROD_C_Client_OEM_ID", Convert.ToDouble(_oemIdSnapshot));
                        Variables.SafeWriteToEcu("PROD_C_Client_Sub_ID", Convert.ToDouble(_clientIdSnapshot));
                        Variables.SafeWriteToEcu("PROD_C_Client_Project_ID", Convert.ToDouble(_projectIdSnapshot));
                        Variables.SafeWriteToEcu("PROD_M_Prod_Immo", Variables.GetDoubleFromDb("PROD_C_LIC_ID", 5000)); // Update license ID in ECU		
                    }
                    else
                    {
                        // failed to write variables
                        Variables.Trigger_ECU_Reset();
                        // snapshot failed
                        WriteDebug.DeveloperMessage("Fehler beim Snapshot: " + writeErrors);
                        // After any recorded error an ECU reset is triggered and no monitor thread
                        // is started, so no verification follows.
                        if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Your_snapshot_could_not_be_store_You, Properties.Resources.str_Ooops, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        WriteDebug.UserMessage(Properties.Resources.str_ERROR_Writing_snapshot_failed_ECU);
                    }

                    // update the Log-Page and the current page after writing the snapshot
                    Variables.SetIsBeingLoggedPropertyByTab(
                        Form1.GetTargetedTabContentFromTabName("Log", "RewriteAllVariablesFromSnapShot", 183), true);
                    // Both tab updates run after success and failure alike, so the Log tab and the
                    // tab in view re-read values the write may have changed.
                    Variables.SetUpdateRequiredPropertyByTab(
                        Form1.GetTargetedTabContentFromTabName(Form1.CurrentlySelectedTabName, "RewriteAllVariablesFromSnapShot", 184), true, "RewriteAllVariablesFromSnapShot", 184);
                }
                else
                {
                    WriteDebug.UserMessage(Properties.Resources.str_Snapshot_failed);
                }
            }
            else
            {
                // Outside app mode nothing is decrypted and no value is written.
                SystemSounds.Beep.Play();
                if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Snapshot_failed, Properties.Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                WriteDebug.UserMessage(Properties.Resources.str_Can_not_write_snapshot_to_ECU_Not_Connected);
            }
        }

        // list of variable names that cannot be reuploaded now as the names do not match the names that were earlier used for the snapshot.
        private static bool CheckifVariableIsLookUpTableOrMap(string _variableName)
        {
            // Matches exactly and case-sensitively against a fixed list of fifteen names. The list
            // is rebuilt on every call, and the write loop calls this once per pair.
            List<string> excludedSnapshotNames = new List<string>();
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_0_Iq_Max_axis");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_1_Iq_Max_axis");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_2_Iq_Max_axis");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_3_Iq_Max_axis");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_0_Iq_Max_table");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_1_Iq_Max_table");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_2_Iq_Max_table");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IqMode1_Ridemode_3_Iq_Max_table");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IdMode1_map");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IdMode1_axis_1");
            excludedSnapshotNames.Add("TRQ_STR_C_FW_IdMode1_axis_2");
            excludedSnapshotNames.Add("TRQ_DES_SRC1_C_Throttle_Lut_axis");
            excludedSnapshotNames.Add("TRQ_DES_SRC1_C_Throttle_Lut_table");
            excludedSnapshotNames.Add("SOC_C_Cellvoltage_to_SOC_Lut_axis");
            excludedSnapshotNames.Add("SOC_C_Cellvoltage_to_SOC_Lut_table");

            foreach (string variableName in excludedSnapshotNames)
            {
                if (variableName.Equals(_variableName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works in two phases, each limited to 15 seconds. First it waits for the connection to
        /// report STATE_NOT_CONNECTED as the sign of the reset. Then it waits for app mode and
        /// compares the four dataset IDs read from the ECU with those taken from the snapshot. Each
        /// outcome ends in a user message, and any exception is logged and shows the failure
        /// dialog.
        /// </summary>
        private static void WriteSnapshotMonitoring()
        {
            WriteDebug.UserMessage(Properties.Resources.str_Waiting_to_verify_the_snapshot_after);
            try
            {
                bool resetDetected = false;
                bool snapshotWrittenOkay = false;
                _stopwatchSnapshotMonitoring = new Stopwatch();

                // Find ECU reset triggered by writing the snapshot that should be detected by a quick-polling disconnect
                _stopwatchSnapshotMonitoring.Restart();
                // resetDetected stays false if STATE_NOT_CONNECTED is not seen within 15000 ms,
                // which leads to the final else and its "did not" message.
                while (_stopwatchSnapshotMonitoring.ElapsedMilliseconds < 15000)
                {
                    if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_NOT_CONNECTED) continue;
                    resetDetected = true;
                    break;
                }

                // Check if this was a valid reset? I.e. came back from STATE_NOT_CONNECTED back to appmode without entering bootmode (STATE_NOT_CONNECTED is allowed as timing can be very shitty)
                if (resetDetected)
                {
                    _stopwatchSnapshotMonitoring.Restart();
                    while (_stopwatchSnapshotMonitoring.ElapsedMilliseconds < 15000)
                    {
                        // reset timer if bootloader is entered.
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE)
                        {
                            _stopwatchSnapshotMonitoring.Restart();
                        }

                        // Entering STATE_BEFORE_APP_MODE restarts the timer, so time spent there
                        // is not counted. The first poll that sees app mode decides the result:
                        // matching IDs break with success, and a mismatch breaks at once without
                        // waiting for later polls. ECU values go through the same Convert.ToUInt32
                        // rounding as the snapshot values, so 7.0 and 7 compare equal.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) continue;

                        // Check if DataSet IDs have changed to indicated that the snapshot was written successfully to the ECU
                        if (_snapshotBswCBswEtDatasetId1.Equals(Convert.ToUInt32(Variables.GetDoubleFromDb("BSW_C_BSW_ET_Dataset_ID1", 5000))) &&
                            _snapshotBswCBswEtDatasetId2.Equals(Convert.ToUInt32(Variables.GetDoubleFromDb("BSW_C_BSW_ET_Dataset_ID2", 5000))) &&
                            _snapshotBswCBswEtDatasetId3.Equals(Convert.ToUInt32(Variables.GetDoubleFromDb("BSW_C_BSW_ET_Dataset_ID3", 5000))) &&
                            _snapshotBswCBswEtDatasetId4.Equals(Convert.ToUInt32(Variables.GetDoubleFromDb("BSW_C_BSW_ET_Dataset_ID4", 5000))))
                        {
                            // Role "911" gets the success log message but no dialog.
                            if (!SessionSetup.getCurrentUserRole().Equals("911"))
                            {
                                if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Snapshot_was_verified_okay, Properties.Resources.str_Cool, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            WriteDebug.UserMessage(Properties.Resources.str_Snapshot_was_verified_okay);
                            snapshotWrittenOkay = true;
                            break;
                        }
                        else
                        {
                            SystemSounds.Beep.Play();
                            if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Snapshot_failed, Properties.Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            WriteDebug.UserMessage(Properties.Resources.str_Could_not_verify_snapshot_Dataset);
                            break;
                        }
                    }

                    // Only a verified match returns here. A timeout in this phase and an ID
                    // mismatch both fall through to the failure messages below.
                    if (snapshotWrittenOkay)
                    {
                        return;
                    }

                    SystemSounds.Beep.Play();
                    if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Snapshot_failed, Properties.Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    WriteDebug.UserMessage(Properties.Resources.str_Could_not_verify_snapshot_Dataset);
                }
                else
                {
                    SystemSounds.Beep.Play();
                    if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Snapshot_failed, Properties.Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    WriteDebug.UserMessage(Properties.Resources.str_Could_not_verify_snapshot_ECU_did_not);
                    WriteDebug.DeveloperMessage("resetdetected was not set after snapshot");
                }
            }
            catch
            {
                SystemSounds.Beep.Play();
                if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_Snapshot_failed, Properties.Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                WriteDebug.DeveloperMessage("Catching exception in snapshot write process monitoring");
            }
        }

        // This function checks if the OEM/Client/Project-ID given by the Snapshot is compatible with the user and OEM/Client/Project-ID of the ECU
        private static bool CheckSnapshotAgainstVariablesConfigAndEcu(string[] _snapshot)
        {
            // Scrapes the snapshot's three Auth IDs into the static fields. The write is then
            // allowed only when the user passes the database permission check for the ECU's
            // current IDs and the choice check for both the ECU's IDs and the snapshot's IDs.
            // Roles "100", "123" and "911" that fail get the project-code question instead. Any
            // exception, including one from a segment with ';' but no '=', is logged and refuses
            // the snapshot.
            try
            {
                // Scrape OEM/Client/Project-id from snapshot
                _oemIdSnapshot = "";
                _clientIdSnapshot = "";
                _projectIdSnapshot = "";
                string variableName = new String(' ', 1000);
 
                foreach (string variNameStringValPair in _snapshot)
                {
                    if (!variNameStringValPair.Contains(';'))
                    {
                        continue;
                    }

                    string[] stringArray = variNameStringValPair.Split(';');

                    string splitString = stringArray[0];
                    if (splitString == null) { continue; }

                    int delimiterIndex = splitString.LastIndexOf("=", StringComparison.Ordinal);
                    variableName = splitString.Substring(0, delimiterIndex);
                    string variableValue = splitString.Substring((delimiterIndex + 1), (splitString.Length - 1) - delimiterIndex);

                    // If a name occurs more than once, the last occurrence wins. Values are
                    // trimmed but are not checked to be numeric here.
                    if (variableName.Equals("BSW_C_BSW_ET_Auth_Client_OEM_ID")) { _oemIdSnapshot = variableValue.Trim(); }
                    if (variableName.Equals("BSW_C_BSW_ET_Auth_Client_Sub_ID")) { _clientIdSnapshot = variableValue.Trim(); }
                    if (variableName.Equals("BSW_C_BSW_ET_Auth_Client_Project_ID")) { _projectIdSnapshot = variableValue.Trim(); }
                }

                // Check sanity of parameters before calling checkStringAgainstDatabasePermission
                if (_oemIdSnapshot.Equals("") || _clientIdSnapshot.Equals("") || _projectIdSnapshot.Equals(""))
                {
                    // The OKCancel result is ignored, so either button refuses the snapshot.
                    if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_This_was_not_valid_snapshot, Properties.Resources.str_This_snapshot_was_not_signed_properly, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    return false;
                }

                // If '_oemIdSnapshot', '_clientIdSnapshot' or '_projectIdSnapshot' differ from the allowed linked to the selected variables config, it is not allowed to write the snapshot to the ECU
                string oemIdEcu = Variables.GetStringValueFromDb("PROD_C_Client_OEM_ID", 5000);
                string clientIdEcu = Variables.GetStringValueFromDb("PROD_C_Client_Sub_ID", 5000);
                string projectIdEcu = Variables.GetStringValueFromDb("PROD_C_Client_Project_ID", 5000);

                // Abort snapshot write if permisson is not ok
                if (SessionSetup.checkVariableConfigAgainstDatabasePermission(SessionSetup.getCurrentUserRole(),
                                            oemIdEcu, clientIdEcu, projectIdEcu, "CheckSnapshotAgainstVariablesConfigAndECU()") &&
                    SessionSetup.checkChoiceOfVariablesConfig(SessionSetup.getCurrentUserRole(),
                                        oemIdEcu, clientIdEcu, projectIdEcu, "CheckSnapshotAgainstVariablesConfigAndECU()") &&
                    SessionSetup.checkChoiceOfVariablesConfig(SessionSetup.getCurrentUserRole(),
                                        _oemIdSnapshot, _clientIdSnapshot, _projectIdSnapshot, "CheckSnapshotAgainstVariablesConfigAndECU()"))
                {
                    // && stops at the first failing check, so the snapshot's own IDs are checked
                    // only after both ECU checks pass.
                    WriteDebug.DeveloperMessage("CheckConnectedEcuAgainstSelectedVariablesConfig() access granted to ECU (OEM ID: " + _oemIdSnapshot + ", Client-ID: " + _clientIdSnapshot + ", Project-ID: " + _projectIdSnapshot + ")");
                    return true;
                }
                else
                {
                    if (SessionSetup.getCurrentUserRole().Equals("100") ||
                        SessionSetup.getCurrentUserRole().Equals("123") ||
                        SessionSetup.getCurrentUserRole().Equals("911"))
                    {
                        // These roles are always allowed to reconfigure project-code after a double-check from the user
                        return CheckChangeInProjectCodeDesired();
                    }
                    else
                    {
                        // The message shows the ECU's IDs rather than the snapshot's, and the
                        // OKCancel result is ignored.
                        if (showSuccesFailDialog) xDialog.Messagebox.AskQuestion(Properties.Resources.str_This_was_not_valid_snapshot, Properties.Resources.str_This_snapshot_does_not_match_your + "(OEM-ID: " + oemIdEcu + ", Client-ID: " + clientIdEcu + ", Project-ID: " + projectIdEcu + ")", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                        WriteDebug.UserMessage(Properties.Resources.str_This_snapshot_does_not_match_your + "(OEM-ID: " + oemIdEcu + ", Client-ID: " + clientIdEcu + ", Project-ID: " + projectIdEcu + ")");
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in CheckSnapshotAgainstVariablesConfigAndECU(): " + e.ToString());
                return false;
            }
        }

        // Ask double-checking yes/no-question how to proceed with brandmark snapshot
        private static bool CheckChangeInProjectCodeDesired()
        {
            // Check project-variables of current ECU
            string oemId = Variables.GetStringValueFromDb("PROD_C_Client_OEM_ID", 5000);
            string clientId = Variables.GetStringValueFromDb("PROD_C_Client_Sub_ID", 5000);
            string projectId = Variables.GetStringValueFromDb("PROD_C_Client_Project_ID", 5000);

            // Compares the ECU's IDs with those scraped from the snapshot, so
            // CheckSnapshotAgainstVariablesConfigAndEcu must have filled the static fields first.
            // An ECU whose three IDs are all exactly "0" counts as unbranded: role "911" passes
            // without a question and other roles must press OK. A branded ECU passes without a
            // question when all three IDs match, and otherwise needs OK. The comparison is ordinal
            // text, so "07" and "7" differ.
            if (oemId == "0" && clientId == "0" && projectId == "0")
            {
                // Ask double-check question for ECU in fresh state
                DialogResult questionBeforeBrandMarking =  DialogResult.Abort;

                // Engineer can brand ECU with no further questions
                if (SessionSetup.getCurrentUserRole().Equals("911"))
                {
                    questionBeforeBrandMarking =  DialogResult.OK;
                }
                else // show popup
                {
                    questionBeforeBrandMarking = Messagebox.AskQuestion(Properties.Resources.str_warning_branding_this_new_ecu + "\n"
                                                                        + Properties.Resources.str_warning_branding_can_not_be_undone + "\n"
                                                                        + Properties.Resources.str_current_project_code + "(OEM ID: " + oemId + ", Client-ID: " + clientId + ", Project-ID: " + projectId + ")\n"
                                                                        + Properties.Resources.str_new_project_code + "(OEM ID: " + _oemIdSnapshot + ", Client-ID: " + _clientIdSnapshot + ", Project-ID: " + _projectIdSnapshot + ")",
                                                                        Properties.Resources.str_Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                }

                if (questionBeforeBrandMarking == DialogResult.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                switch(SessionSetup.getcurrentUserProjectId())
                {
                    case "1":
                        break;
                    case "911":
                        break;
                    case "123":
                        break;
                    case "100":
                        break;
                }

                if (!oemId.Equals(_oemIdSnapshot) ||
                    !clientId.Equals(_clientIdSnapshot) ||
                    !projectId.Equals(_projectIdSnapshot))
                {
                    // Ask double-check question for ECU with an expisting configuration
                    DialogResult questionBeforeBrandMarking = DialogResult.Abort;
                    questionBeforeBrandMarking = Messagebox.AskQuestion(Properties.Resources.str_Do_you_want_to_update_project_id + "\n" 
                                                                        + Properties.Resources.str_current_project_code + "(OEM ID: " + oemId + ", Client-ID: " + clientId + ", Project-ID: " + projectId + ")\n"
                                                                        + Properties.Resources.str_new_project_code + "(OEM ID: " + _oemIdSnapshot + ", Client-ID: " + _clientIdSnapshot + ", Project-ID: " + _projectIdSnapshot + ")",
                                                                        Properties.Resources.str_Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

                    if (questionBeforeBrandMarking == DialogResult.OK)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }

                // Reached when the IDs differ and the answer was not OK.
                return false;
            }
        }

        // Return the value for the specified variable. Mainly used for local database updates without writing to ECU.
        internal static string getValueStringFromSnapshot(string _filePath, string TargetedVariableName)
        {
            // Returns the raw text after the last '=' for the first pair whose name matches
            // exactly. It returns "" when decryption yields null or no name matches. No permission
            // or ID check runs here, and a segment with ';' but no '=' throws out of this method.
            String[] variableValuePairs = DecryptFile.DecryptPFile(_filePath);
            if (variableValuePairs != null)
            {
                foreach (string variableValuePair in variableValuePairs) // Iterate for all values in the stream
                {
                    if (!variableValuePair.Contains(';'))
                    {
                        continue;
                    }
                    string[] stringArray = variableValuePair.Split(';');
                    string splitString = stringArray[0];
                    if (splitString == null) { continue; }
                    int delimiterIndex = splitString.LastIndexOf("=", StringComparison.Ordinal);

                    string variableName = splitString.Substring(0, delimiterIndex);
                    string variableValue = splitString.Substring((delimiterIndex + 1), (splitString.Length - 1) - delimiterIndex);

                    if (variableName.Equals(TargetedVariableName))
                    {
                        return variableValue;
                    }
                }
            }
            return "";
        }
    }
}
