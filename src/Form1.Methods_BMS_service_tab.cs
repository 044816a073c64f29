/*
 * Drives the BMS firmware update from the Service tab. Two file pickers choose a firmware image
 * and a snapshot, a start button arms the update, and a state machine carries it out one step at a
 * time. While bmsUpdateTaskAlreadyRunning is set, BMS_Service_Tab_Handler calls BmsUpdate once per
 * call; otherwise it refreshes the tab and enables Start only when both chosen files exist. Each
 * step reads the connection status, may move to a new state through SetBmsUpdateState, and
 * returns, so waiting for the device to drop out or come back is done by calling again.
 * SetBmsUpdateState restarts _stopwatchgeneralTimeout and sets _stateTimeout, which gives every
 * state its own time budget that BmsUpdate checks on entry. The update backs up the device to a
 * temporary snapshot, flashes the firmware, writes calibration values from the backup back, writes
 * the chosen snapshot, and checks identity and dataset IDs before deleting the backup.
 */
using System;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;

namespace Enable_Tool_NG
{
    partial class Form1
    {
        /// <summary>
        /// Function that handles user controls on tab "Service" when "BMS tab" is selected
        /// </summary>
        private void BMS_Service_Tab_Handler()
        {
            // While an update is armed, this runs one update step per call. The two picker buttons
            // stay disabled so the paths in the firmware and snapshot labels cannot be replaced
            // through the dialogs mid-update.
            if (bmsUpdateTaskAlreadyRunning)
            {
                buttonBmsUpdateSelectFirmware.Enabled = false;
                buttonBmsUpdateSelectSnapshot.Enabled = false;
                BmsUpdate();
            }
            else
            {
                // UpdateBmsServiceTab runs only while no update is armed, before the picker
                // buttons are enabled again.
                UpdateBmsServiceTab();
                buttonBmsUpdateSelectFirmware.Enabled = true;
                buttonBmsUpdateSelectSnapshot.Enabled = true;
                // Start is enabled only when both labels hold paths of existing files, so a label
                // naming a file that has since been deleted keeps it disabled.
                if (File.Exists(LabelBmsUpdateFirmware.Text) && File.Exists(LabelBmsUpdateSnapshot.Text))
                {
                    buttonBmsUpdateStart.Enabled = true;
                }
                else
                {
                    buttonBmsUpdateStart.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Event that shows EEF files as default
        /// </summary>
        private void buttonBmsUpdateSelectFirmware_Click(object _sender, EventArgs _e)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = Resources.str_eff_files_eef_eef,
                FilterIndex = 1,
                Multiselect = false
            };

            // On OK, the chosen file's directory becomes Program.UserWorkingDirectory, so both
            // pickers open there next time. Cancelling leaves the label and the working directory
            // unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Program.UserWorkingDirectory = Path.GetDirectoryName(dialog.FileName);
                LabelBmsUpdateFirmware.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Event that shows PNP files as default
        /// </summary>
        private void buttonBmsUpdateSelectSnapshot_Click(object _sender, EventArgs _e)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = Resources.str_Snaphot_files,
                FilterIndex = 1,
                Multiselect = false
            };

            // Same pattern as the firmware picker. This label's text is later read as the snapshot
            // path by the START, WRITE_SNAPSHOT and CHECK steps.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Program.UserWorkingDirectory = Path.GetDirectoryName(dialog.FileName);
                LabelBmsUpdateSnapshot.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Function to handle BMS snapshot menu - when button clicked
        /// </summary>
        private void buttonBmsUpdateStart_Click(object _sender, EventArgs _e)
        {
            // The click only arms the update by resetting the state machine and setting the
            // running flag; the steps themselves run later from BMS_Service_Tab_Handler.
            if (bmsUpdateTaskAlreadyRunning == false)
            {
                DialogResult result = DialogResult.Abort;
                // Users whose role string equals "911" skip the warning dialog; every other role
                // must confirm with OK.
                if (SessionSetup.getCurrentUserRole().Equals("911"))
                {
                    result = DialogResult.OK;
                }
                else
                {
                    result = Messagebox.AskQuestion(
                        Resources.str_Warning_Your_are_going_to_update_the,
                        Resources.str_Warning,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning);
                }
                // Any result other than OK, including a closed dialog, leaves the update unarmed.
                if (result == DialogResult.OK)
                {
                    // Starting from STOP makes the first step wait for the device in application
                    // mode before anything is read or written. The HWID and dataset IDs cleared
                    // below are filled in again by the STOP and START steps.
                    SetBmsUpdateState(BmsUpdateStates.STOP);
                    _bmsUpdateHwid = "";
                    mergeDatasetId1 = "";
                    mergeDatasetId2 = "";
                    mergeDatasetId3 = "";
                    mergeDatasetId4 = "";
                    mergeDatasetSerialnumber = "";
                    UpdateButtonState(buttonBmsUpdateSelectFirmware, false);
                    UpdateButtonState(buttonBmsUpdateSelectSnapshot, false);
                    UpdateButtonState(buttonBmsUpdateStart, false);
                    // From here on BMS_Service_Tab_Handler keeps calling BmsUpdate until the
                    // FINISH or ERROR case clears this flag again.
                    bmsUpdateTaskAlreadyRunning = true;
                }
                else
                {
                    // The flag is already false on this path, so the handler keeps the tab idle.
                    bmsUpdateTaskAlreadyRunning = false;
                }
            }
            else
            {
                //Shouldn't be possible to start the update while another update is active. But just in case...
                WriteDebug.UserMessage("BMS update already running in state: " + _bmsUpdateState.ToString());
            }
        }

        /// <summary>
        /// Set BMS update state
        /// </summary>
        /// <param name="_newState">New state</param>
        private void SetBmsUpdateState(BmsUpdateStates _newState)
        {
            // Every transition restarts the stopwatch. Each timeout below is therefore measured in
            // milliseconds from entry into the new state, not from the start of the whole update.
            _bmsUpdateState = _newState;
            _stopwatchgeneralTimeout.Restart();

            switch (_newState)
            {
                case BmsUpdateStates.STOP:
                    // STOP gets a short value, but BmsUpdate skips the timeout test while in STOP,
                    // so waiting for a device there never times out.
                    _stateTimeout = 1000;
                    break;
                case BmsUpdateStates.START:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.SEND_ECU_TO_BOOTLOADER:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.PROGRAMMING:
                    // Flashing and the reconnect after it get 60000 ms each; every other state
                    // except STOP gets 10000 ms.
                    _stateTimeout = 60000;
                    break;
                case BmsUpdateStates.DISCONNECT_BEFORE_BOOTLOADER:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CONNECT_AFTER_PROG:
                    _stateTimeout = 60000;
                    break;
                case BmsUpdateStates.MERGE_DATA:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.WRITE_SNAPSHOT:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CHECK:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.FINISH:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.ERROR:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.DISCONNECT_AFTER_MERGE:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CONNECT_AFTER_MERGE:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.DISCONNECT_AFTER_SNAPSHOT:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CONNECT_AFTER_SNAPSHOT:
                    _stateTimeout = 10000;
                    break;
                default:
                    // An enum value without a case throws here after _bmsUpdateState has already
                    // been assigned. Inside BmsUpdate the catch then moves to ERROR, which has a
                    // case.
                    throw new ArgumentOutOfRangeException(nameof(_newState), _newState, null);
            }
        }

        /// <summary>
        /// State machine for updating the battery management system
        /// </summary>
        private void BmsUpdate()
        {
            // Each call runs one step, so progress needs repeated calls; any exception moves the
            // state to ERROR, which ends the update on the next call.
            try
            {
                //Timout check:
                if ((_stopwatchgeneralTimeout.ElapsedMilliseconds > _stateTimeout) && (_bmsUpdateState != BmsUpdateStates.STOP))
                {
                    //reset and stop stopwatch
                    _stopwatchgeneralTimeout.Reset();
                    // Reset already stops the stopwatch and zeroes it, so the timeout check stays
                    // false until SetBmsUpdateState restarts it.
                    _stopwatchgeneralTimeout.Stop();
                    //show user the status
                    UpdateLabelText(LabelBmsUpdateStatus, "BMS update failed with timeout in state " + _bmsUpdateState);
                    WriteDebug.DeveloperMessage("BMS update failed with timeout in state " + _bmsUpdateState);
                    //stop update process
                    SetBmsUpdateState(BmsUpdateStates.ERROR);
                }

                // The state is read only after the timeout test, so a timeout that just set ERROR
                // is handled by the ERROR case within this same call.
                switch (_bmsUpdateState)
                {
                    case BmsUpdateStates.STOP:
                        // Any status other than application mode counts as not ready. The step
                        // ends and waits for another call, with no timeout because the state is
                        // still STOP.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, "Connect BMS to start update");
                            break;
                        }
                        else //All is okay, continue to next state
                        {
                            // The HWID of the connected device is captured once here.
                            // CONNECT_AFTER_PROG and CHECK compare against _bmsUpdateHwid, so only
                            // the same device is accepted after flashing.
                            _bmsUpdateHwid = Variables.GetHwIdLongString();
                            // mergeDatasetSerialnumber only appears in the CHECK failure message;
                            // CHECK itself compares the serial number stored in the backup file.
                            mergeDatasetSerialnumber = Variables.GetStringValueFromDb("SET_C_Prod_Info_1", 0);
                            WriteDebug.DeveloperMessage("Starting BMS update for HWID " + _bmsUpdateHwid);
                            _stopwatchgeneralTimeout.Restart();
                            SetBmsUpdateState(BmsUpdateStates.START);
                            break;
                        }
                    case BmsUpdateStates.START:
                        WriteDebug.UserMessage("Starting BMS update");
                        // Dataset IDs of the merge dataset, they are checked after the update
                        mergeDatasetId1 = WriteSnapshot.getValueStringFromSnapshot(LabelBmsUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID1");
                        // The path is the label text chosen before Start, which the disabled
                        // picker buttons keep fixed while the update runs.
                        mergeDatasetId2 = WriteSnapshot.getValueStringFromSnapshot(LabelBmsUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID2");
                        mergeDatasetId3 = WriteSnapshot.getValueStringFromSnapshot(LabelBmsUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID3");
                        mergeDatasetId4 = WriteSnapshot.getValueStringFromSnapshot(LabelBmsUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID4");
                        //Create Backup Snapshot
                        UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Creating_backup_snapshot);

                        var myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                        var assemblyName = myAssembly.GetName();
                        // The temp subfolder follows the pattern
                        // Name.ProcessorArchitecture.Version of the running assembly, so different
                        // builds and architectures keep separate backups.
                        var appSubPath = string.Format("{0}.{1}.{2}", assemblyName.Name, assemblyName.ProcessorArchitecture, assemblyName.Version);

                        //create Temp folders
                        string backupFolder = Path.Combine(Path.GetTempPath(), appSubPath, "BmsBackupSnap");

                        DateTime backupTime = System.DateTime.Now;
                        // The timestamp is a two-digit year followed by month, day, 24-hour hour,
                        // minute and second. It is passed to the snapshot writer and is not part
                        // of the file name.
                        string backupTimestamp = backupTime.ToString("yyMMddHHmmss");

                        // The file name depends only on the four EEPROM hardware ID parts, joined
                        // from ID4 down to ID1, so a device always maps to the same backup path.
                        // For example, parts ID4..ID1 of A, B, C, D give BmsBackup_A-B-C-D.p.
                        string backupName = "BmsBackup_" + Variables.GetStringValueFromDb("PROD_M_HW_ID4", Variables.MemAddress.Eeprom) + "-" + Variables.GetStringValueFromDb("PROD_M_HW_ID3", Variables.MemAddress.Eeprom) + "-" + Variables.GetStringValueFromDb("PROD_M_HW_ID2", Variables.MemAddress.Eeprom) + "-" + Variables.GetStringValueFromDb("PROD_M_HW_ID1", Variables.MemAddress.Eeprom);
                        instantSnapshotNameWithPath = Path.Combine(backupFolder, backupName + ".p");

                        if (!Directory.Exists(backupFolder))
                        {
                            Directory.CreateDirectory(backupFolder);
                        }
                        // An existing backup for this device is kept, not overwritten. CHECK
                        // deletes the backup only after a successful update, so after a failed run
                        // the earlier backup is reused and its values are the ones merged later.
                        if (File.Exists(instantSnapshotNameWithPath))
                        {
                            WriteDebug.DeveloperMessage(Resources.str_WARNING_There_was_an_old_backup);
                        }
                        else
                        {
                            // The instant snapshot is tagged BEFORE_UPDATE; SEND_ECU_TO_BOOTLOADER
                            // later sets EstimatedResetType to AFTER_UPDATE.
                            CreateSnapshotClass.CreateInstantSnapshot(instantSnapshotNameWithPath, backupTimestamp, UploadLifeCycleData.ResetTypeState.BEFORE_UPDATE);
                        }

                        // The file is tested again after creation, so a creation call that
                        // produced no file ends the update before anything is flashed.
                        if (File.Exists(instantSnapshotNameWithPath) == false)
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Checking_backup_snapshot_Failed);
                            WriteDebug.DeveloperMessage(Resources.str_Checking_backup_snapshot_Failed);
                            SetBmsUpdateState(BmsUpdateStates.ERROR);
                        }
                        else
                        {
                            SetBmsUpdateState(BmsUpdateStates.SEND_ECU_TO_BOOTLOADER);
                        }
                        break;
                    case BmsUpdateStates.SEND_ECU_TO_BOOTLOADER:
                        UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Sending_ECU_to_bootloader_mode_Be);
                        //Check license session before update
                        if (LicenseCheckLocal.CheckLicensedSession() == true)
                        {
                            bool encryptedDfuFile = false;
                            string dfuFilePath;
                            // The extension is compared in any letter case, so ".EEF" is
                            // decrypted as well.
                            if (Path.GetExtension(LabelBmsUpdateFirmware.Text).Equals(".eef", StringComparison.OrdinalIgnoreCase))
                            {
                                // An encrypted image is decrypted first, and the resulting path is
                                // the one checked by ReadHwType and stored for flashing.
                                // encryptedDfuFile records that the path came from decryption.
                                dfuFilePath = DecryptFile.DecryptEEFFile(LabelBmsUpdateFirmware.Text);
                                encryptedDfuFile = true;
                            }
                            else
                            {
                                dfuFilePath = LabelBmsUpdateFirmware.Text;
                            }

                            // If the device is no longer in application mode, the step does
                            // nothing and stays in this state. It is retried on the next call,
                            // decrypting again, until the 10000 ms timeout.
                            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                            {
                                // ReadHwType judges the DFU file against the connected hardware; a
                                // false result leads to the confirmation dialog below.
                                bool result = Variables.ReadHwType(dfuFilePath);

                                if (!result)
                                {
                                    // OK lets the user flash firmware whose hardware type does not
                                    // match; Cancel ends the update.
                                    var buttonResult = Messagebox.AskQuestion(Resources.str_SW_does_not_match_the_HW_Type_Current_HW + $"\n" + Resources.str_Would_you_like_to_flash_anyway, Resources.str_Confirm_Flashing, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                                    // OK overrides the mismatch. Any result other than OK or
                                    // Cancel leaves result false with no state change, so this
                                    // state repeats on the next call.
                                    if (buttonResult.Equals(DialogResult.OK))
                                    {
                                        result = true;
                                    }
                                    else if (buttonResult.Equals(DialogResult.Cancel))
                                    {
                                        result = false;
                                        SetBmsUpdateState(BmsUpdateStates.ERROR);
                                    }
                                }

                                // Only reached with result true. The DFU path and the encryption
                                // flag are stored in CryptoDb under fixed keys before
                                // EnterBootLoaderMode is called.
                                if (result)
                                {
                                    //Set background worker arguments
                                    CryptoDb.Set("DFUFilePath", dfuFilePath);
                                    CryptoDb.Set("EncryptedDFUFile", encryptedDfuFile);

                                    //Improved upload : Automatic reset knowledge,instead of asking user
                                    UploadLifeCycleData.EstimatedResetType = UploadLifeCycleData.ResetTypeState.AFTER_UPDATE;
                                    Variables.EnterBootLoaderMode();
                                    // The next state waits for application mode to drop, which is
                                    // the first sign that the bootloader request took effect.
                                    SetBmsUpdateState(BmsUpdateStates.DISCONNECT_BEFORE_BOOTLOADER);
                                }
                            }
                        }
                        else
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, "Update failed because session could not be verified");
                            WriteDebug.DeveloperMessage("Update failed because session could not be verified");
                            SetBmsUpdateState(BmsUpdateStates.ERROR);
                        }
                        break;
                    case BmsUpdateStates.DISCONNECT_BEFORE_BOOTLOADER:
                        // Any status other than application mode ends this wait; PROGRAMMING then
                        // tells bootloader statuses apart from a plain disconnect.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetBmsUpdateState(BmsUpdateStates.PROGRAMMING);
                        }
                        else
                        {
                            // While the device is still in application mode only the label
                            // changes; the 10000 ms timeout ends the update if it never drops out.
                            UpdateLabelText(LabelBmsUpdateStatus, "Waiting on BMS disconnect");
                        }
                        break;
                    case BmsUpdateStates.PROGRAMMING:
                        // The negated AND is an OR: a status of DFU_MODE, DFU_MODE_ERASING,
                        // DFU_MODE_LEAVE or DFU_MODE_WRITING counts as programming under way. Any
                        // other non-application status just waits, up to 60000 ms.
                        if (!((ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE) &&
                            (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_ERASING) &&
                            (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_LEAVE))
                            || ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_WRITING)
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Programming_started);
                            SetBmsUpdateState(BmsUpdateStates.CONNECT_AFTER_PROG);
                        }
                        //Special case: Failed to enter bootloader mode
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            // Application mode here means the device came back without a DFU
                            // status being seen. The status is read afresh for this test, apart
                            // from the test above.
                            UpdateLabelText(LabelBmsUpdateStatus, "ERROR: ECU did not enter update mode");
                            WriteDebug.DeveloperMessage("ERROR: ECU did not enter update mode");
                            SetBmsUpdateState(BmsUpdateStates.ERROR);
                        }
                        //If timeout: report an error
                        break;
                    case BmsUpdateStates.CONNECT_AFTER_PROG:
                        // Only application mode with the HWID captured in STOP moves on. Another
                        // device connected meanwhile is ignored, and the state keeps waiting up to
                        // 60000 ms.
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            if (_bmsUpdateHwid.Equals(Variables.GetHwIdLongString()))
                            {
                                SetBmsUpdateState(BmsUpdateStates.MERGE_DATA);
                            }
                            else
                            {
                                // The label names the HWID being waited for.
                                UpdateLabelText(LabelBmsUpdateStatus, "Waiting on BMS " + _bmsUpdateHwid);
                            }
                        }
                        break;
                    case BmsUpdateStates.MERGE_DATA:
                        // Starts true and turns false at the first failed write. After that no
                        // more writes are attempted, but the loop still runs to its end.
                        bool mergeIsSuccessful = true;
                        foreach (string parameter in bmsCalibrationparameterList)
                        {
                            // The calibration names are taken off WriteAccessDeniedList for the
                            // merge; WRITE_SNAPSHOT or ERROR puts them back.
                            Variables.WriteAccessDeniedList.Remove(parameter);
                        }
                        UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Merging_calibration_data_from_backup);
                        // The backup made in START is decrypted into lines and held in _snapshot
                        // for the loop below.
                        _snapshot = DecryptFile.DecryptPFile(instantSnapshotNameWithPath);

                        bool validSnapshotResult = CheckIfValidSnapshot(_snapshot);

                        if (validSnapshotResult == true)
                        {
                            // The list is tested for null even after validation; a null list is
                            // reported the same way as an invalid backup.
                            if (_snapshot != null)
                            {
                                foreach (string valueline in _snapshot)
                                {
                                    // Only the text before the first ';' matters, and it is split
                                    // at its last '='. For example, "Cell_Offset=1,5;x" gives name
                                    // "Cell_Offset" and value "1,5". A part with no '=' makes
                                    // LastIndexOf return -1, Substring then throws, and the catch
                                    // moves to ERROR.
                                    if (valueline.Contains(';') &&
                                        valueline.Split(';')[0] is string info)
                                    {
                                        int lastEqualsSign = info.LastIndexOf("=", StringComparison.Ordinal);
                                        string parameterName = info.Substring(0, lastEqualsSign);
                                        string parameterValue = info.Substring(lastEqualsSign + 1,
                                            info.Length - 1 - lastEqualsSign);
                                        double doubleResult;
                                        // The value must parse as a number once a decimal comma
                                        // becomes a point: "1,5" is read as 1.5 under the
                                        // invariant culture. The original text, not the parsed
                                        // number, is what gets written.
                                        if (double.TryParse(parameterValue.Replace(',', '.'), NumberStyles.Float,
                                            CultureInfo.InvariantCulture, out doubleResult))
                                        {
                                            // Only names in bmsCalibrationparameterList are
                                            // written back; every other value in the backup is
                                            // ignored here.
                                            foreach (string parameterInList in bmsCalibrationparameterList)
                                            {
                                                if (parameterName.Equals(parameterInList))
                                                {
                                                    Variable varBmsServiceParameter = Variables.GetVariableInstanceByName(parameterName, "BmsUpdate");
                                                    if ((varBmsServiceParameter != null) && mergeIsSuccessful)
                                                    {
                                                        // A true return from SafeWriteToEcu is treated as a
                                                        // failed write, so it is negated. A name without a
                                                        // Variable instance is skipped without failing the
                                                        // merge.
                                                        mergeIsSuccessful = !EcuReadWrite.SafeWriteToEcu(Variables.GetVariableInstanceByName(parameterName, "BmsUpdate"), parameterValue, "BmsUpdate", 507);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A non-numeric value is logged but does not fail the
                                            // merge.
                                            WriteDebug.DeveloperMessage(Resources.str_Something_is_wrong_with_the_backup);
                                        }
                                    }
                                }
                                // StoreParameters runs only when no write failed. On failure the
                                // state returns to CONNECT_AFTER_PROG, which comes back here once
                                // the same device is in application mode, and the whole backup is
                                // read and written again.
                                if (mergeIsSuccessful)
                                {
                                    UpdateLabelText(LabelBmsUpdateStatus, "Merging done");
                                    Variables.StoreParameters();
                                    SetBmsUpdateState(BmsUpdateStates.DISCONNECT_AFTER_MERGE);
                                }
                                else
                                {
                                    //Retry until timeout
                                    SetBmsUpdateState(BmsUpdateStates.CONNECT_AFTER_PROG);
                                }
                            }
                            else
                            {
                                UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Something_is_wrong_with_the_backup);
                                WriteDebug.DeveloperMessage(Resources.str_Something_is_wrong_with_the_backup);
                                SetBmsUpdateState(BmsUpdateStates.ERROR);
                            }
                        }
                        else
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Something_is_wrong_with_the_backup);
                            WriteDebug.DeveloperMessage(Resources.str_Something_is_wrong_with_the_backup);
                            SetBmsUpdateState(BmsUpdateStates.ERROR);
                        }
                        break;
                    case BmsUpdateStates.DISCONNECT_AFTER_MERGE:
                        // The device must drop out and come back (DISCONNECT_AFTER_MERGE, then
                        // CONNECT_AFTER_MERGE) before the snapshot is written, and each of these
                        // waits gets 10000 ms.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetBmsUpdateState(BmsUpdateStates.CONNECT_AFTER_MERGE);
                        }
                        else
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, "Waiting on BMS disconnect");
                        }
                        break;
                    case BmsUpdateStates.CONNECT_AFTER_MERGE:
                        // Unlike CONNECT_AFTER_PROG, this wait accepts any device in application
                        // mode; the HWID is compared only in CHECK.
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetBmsUpdateState(BmsUpdateStates.WRITE_SNAPSHOT);
                        }
                        else
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, "Waiting on BMS connection");
                        }
                        break;
                    case BmsUpdateStates.WRITE_SNAPSHOT:

                        UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Writing_snapshot_for_new_firmware);
                        //Lock up the excluded variable again
                        foreach (string parameter in bmsCalibrationparameterList)
                        {
                            // The names are added without a presence check; the ERROR case adds
                            // only the ones that are missing.
                            Variables.WriteAccessDeniedList.Add(parameter);
                        }
                        // The snapshot written here is the one the user picked, not the backup,
                        // and it is written after the merged calibration names are back on
                        // WriteAccessDeniedList.
                        WriteSnapshot.RewriteAllVariablesFromSnapShot(LabelBmsUpdateSnapshot.Text, false);
                        SetBmsUpdateState(BmsUpdateStates.DISCONNECT_AFTER_SNAPSHOT);
                        break;
                    case BmsUpdateStates.DISCONNECT_AFTER_SNAPSHOT:
                        // A second disconnect and reconnect follow before CHECK reads values back
                        // from the device.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetBmsUpdateState(BmsUpdateStates.CONNECT_AFTER_SNAPSHOT);
                        }
                        else
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, "Waiting on BMS disconnect");
                        }
                        break;
                    case BmsUpdateStates.CONNECT_AFTER_SNAPSHOT:
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetBmsUpdateState(BmsUpdateStates.CHECK);
                        }
                        else
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, "Waiting on BMS connection");
                        }
                        break;
                    case BmsUpdateStates.CHECK:
                        UpdateLabelText(LabelBmsUpdateStatus, "Checking BMS configuration");
                        // All seven checks must pass. The HWID and the four dataset IDs captured
                        // in START are compared with what the device reports now.
                        bool isHwIdCorrect = _bmsUpdateHwid.Equals(Variables.GetHwIdLongString());

                        // The serial number is read again from the backup file, so it is the value
                        // the device had before flashing, and it must equal what the device
                        // reports now.
                        bool isSerialNumberCorrect = WriteSnapshot.getValueStringFromSnapshot(instantSnapshotNameWithPath, "SET_C_Prod_Info_1") == Variables.GetStringValueFromDb("SET_C_Prod_Info_1", 0);
                        bool isDataSetID1Correct = mergeDatasetId1.Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID1", 0));
                        bool isDataSetID2Correct = mergeDatasetId2.Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID2", 0));
                        bool isDataSetID3Correct = mergeDatasetId3.Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID3", 0));
                        bool isDataSetID4Correct = mergeDatasetId4.Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID4", 0));

                        // The firmware check is a substring test on the chosen path: a file named
                        // bms_2.1.eef passes when the device reports release "2.1".
                        bool isFlashModuleIDCorrect = LabelBmsUpdateFirmware.Text.Contains(Variables.GetStringValueFromDb("PROD_M_BSW_Ver_Release", 0));
                        if (isHwIdCorrect && isSerialNumberCorrect && isDataSetID1Correct && isDataSetID2Correct && isDataSetID3Correct && isDataSetID4Correct && isFlashModuleIDCorrect)
                        {
                            UpdateLabelText(LabelBmsUpdateStatus, "BMS update checked/okay");
                            // The backup is deleted only on success, so a failed run leaves it in
                            // place for START to reuse next time.
                            File.Delete(instantSnapshotNameWithPath);
                            SetBmsUpdateState(BmsUpdateStates.FINISH);
                        }
                        else
                        {
                            // Each failed check is logged on its own with the value the device
                            // reports now. The serial line shows the value captured in STOP, and
                            // every printed check result reads False.
                            if (isHwIdCorrect == false)
                                WriteDebug.UserMessage("Hardware ID " + _bmsUpdateHwid + ": " + isHwIdCorrect.ToString());
                            if (isFlashModuleIDCorrect == false)
                                WriteDebug.UserMessage("SW Version " + Variables.GetStringValueFromDb("PROD_M_BSW_Ver_Release", 1000) + ": " + isFlashModuleIDCorrect.ToString());
                            if (isSerialNumberCorrect == false)
                                WriteDebug.UserMessage("SW based serial number " + mergeDatasetSerialnumber + ": " + isSerialNumberCorrect.ToString());
                            if (isDataSetID1Correct == false)
                                WriteDebug.UserMessage("Dataset ID1 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID1", 1000) + ": " + isDataSetID1Correct.ToString());
                            if (isDataSetID2Correct == false)
                                WriteDebug.UserMessage("Dataset ID2 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID2", 1000) + ": " + isDataSetID2Correct.ToString());
                            if (isDataSetID3Correct == false)
                                WriteDebug.UserMessage("Dataset ID3 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID3", 1000) + ": " + isDataSetID3Correct.ToString());
                            if (isDataSetID4Correct == false)
                                WriteDebug.UserMessage("Dataset ID4 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID4", 1000) + ": " + isDataSetID4Correct.ToString());
                            UpdateLabelText(LabelBmsUpdateStatus, "BMS update failed in final check");
                            WriteDebug.DeveloperMessage("BMS update failed in final check");
                            SetBmsUpdateState(BmsUpdateStates.ERROR);
                        }
                        break;
                    case BmsUpdateStates.FINISH:
                        UpdateLabelText(LabelBmsUpdateStatus, Resources.str_Update_successful);
                        // FINISH does not touch WriteAccessDeniedList, because WRITE_SNAPSHOT
                        // already added the calibration names back.
                        WriteDebug.UserMessage(Resources.str_Update_successful);
                        //Unlock update button
                        UpdateButtonState(buttonBmsUpdateSelectFirmware, true);
                        UpdateButtonState(buttonBmsUpdateSelectSnapshot, true);
                        UpdateButtonState(buttonBmsUpdateStart, true);
                        // Clearing the flag stops BMS_Service_Tab_Handler from calling BmsUpdate.
                        // The state itself stays FINISH until the next Start resets it to STOP.
                        bmsUpdateTaskAlreadyRunning = false;
                        Messagebox.AskQuestion(Resources.str_Snapshot_was_verified_okay, Resources.str_Cool, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case BmsUpdateStates.ERROR:
                        UpdateLabelText(LabelBmsUpdateStatus, Resources.str_An_error_occured);
                        WriteDebug.UserMessage(Resources.str_An_error_occured);
                        //Lock up the excluded variables again, as WRITE_SNAPSHOT does
                        foreach (string parameter in bmsCalibrationparameterList)
                        {
                            // The presence test avoids duplicate entries when ERROR follows
                            // WRITE_SNAPSHOT, and it still restores the names when the failure
                            // came during or after MERGE_DATA.
                            if (!Variables.WriteAccessDeniedList.Contains(parameter))
                            {
                                Variables.WriteAccessDeniedList.Add(parameter);
                            }
                        }
                        //Unlock update button
                        UpdateButtonState(buttonBmsUpdateSelectFirmware, true);
                        UpdateButtonState(buttonBmsUpdateSelectSnapshot, true);
                        UpdateButtonState(buttonBmsUpdateStart, true);
                        // As in FINISH, clearing the flag ends the stepping. The backup file is
                        // kept, so a later run reuses it.
                        bmsUpdateTaskAlreadyRunning = false;
                        Messagebox.AskQuestion(Resources.str_Snapshot_failed, Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    default:
                        // A state value without a case is handled as an error; the ERROR case then
                        // runs on the next call.
                        UpdateLabelText(LabelBmsUpdateStatus, "BmsUpdate: Invalid State");
                        WriteDebug.DeveloperMessage("BmsUpdate: Invalid State");
                        SetBmsUpdateState(BmsUpdateStates.ERROR);
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching in bmsupdate(): " + ex.ToString());
                // The ERROR state reports the error and ends the update on the next call
                SetBmsUpdateState(BmsUpdateStates.ERROR);
            }
        }
    }
}
