/*
 * Runs the motor-controller update as a state machine that advances one step per call of PeUpdate.
 * It follows the same sequence as the BMS update: wait for application mode, back up the device,
 * request the bootloader, wait for flashing, merge calibration values from the backup, wait for a
 * disconnect and reconnect, write the chosen snapshot, reconnect again, and check the result. It
 * keeps its own state in _peUpdateState, its time budget in _peServiceStopwatchgeneralTimeout and
 * _peServiceStateTimeout, and its paths in LabelPeUpdateFirmware, LabelPeUpdateSnapshot and
 * peServiceInstantSnapshotNameWithPath. It shares WriteAccessDeniedList, CryptoDb,
 * CheckIfValidSnapshot and the label and button helpers with the BMS update, and it writes back
 * only the names in peCalibrationparameterList. Unlike the BMS update, it reads the expected
 * dataset IDs from the chosen snapshot during CHECK instead of storing them at START.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;

namespace Enable_Tool_NG
{
    partial class Form1
    {
        /// <summary>
        /// State machine for updating the power electronics
        /// </summary>
        private void PeUpdate()
        {
            // Each call runs one step, so progress needs repeated calls; any exception moves the
            // state to ERROR, which ends the update on the next call.
            try
            {
                //Timout check:
                if ((_peServiceStopwatchgeneralTimeout.ElapsedMilliseconds > _peServiceStateTimeout) && (_peUpdateState != PeUpdateStates.STOP))
                {
                    //reset and stop stopwatch
                    _peServiceStopwatchgeneralTimeout.Reset();
                    _peServiceStopwatchgeneralTimeout.Stop();
                    //show user the status
                    UpdateLabelText(LabelPeUpdateStatus, "Motor-Controller update failed with timeout in state " + _peUpdateState);
                    WriteDebug.DeveloperMessage("Motor-Controller update failed with timeout in state " + _peUpdateState);
                    //stop update process
                    SetPeUpdateState(PeUpdateStates.ERROR);
                }

                // The state is read after the timeout test, so a timeout moves straight into the
                // ERROR case within this same call.
                switch (_peUpdateState)
                {
                    case PeUpdateStates.STOP:
                        // No timeout applies in STOP, because the test above excludes it; the step
                        // just waits for application mode.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Connect Motor-Controller to start update");
                            break;
                        }
                        else //All is okay, continue to next state
                        {
                            // The HWID is captured once for the connected controller, and
                            // CONNECT_AFTER_PROG and CHECK compare against it. The serial number
                            // captured next is used only in CHECK's failure message.
                            _peUpdateHwid = Variables.GetHwIdLongString();
                            peServiceMergeDatasetSerialnumber = Variables.GetStringValueFromDb("SET_C_Prod_Info_1", 0);
                            WriteDebug.DeveloperMessage("Starting Motor-Controller update for HWID " + _peUpdateHwid);
                            _peServiceStopwatchgeneralTimeout.Restart();
                            SetPeUpdateState(PeUpdateStates.START);
                            break;
                        }
                    case PeUpdateStates.START:
                        WriteDebug.UserMessage("Starting Motor-Contoller update");
                        //Create Backup Snapshot
                        UpdateLabelText(LabelPeUpdateStatus, Resources.str_Creating_backup_snapshot);

                        var myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                        var assemblyName = myAssembly.GetName();
                        // The temp layout matches the BMS backup, but with a PeBackupSnap
                        // subfolder and a PeBackup_ prefix, so the two updates never share a
                        // backup file.
                        var appSubPath = string.Format("{0}.{1}.{2}", assemblyName.Name, assemblyName.ProcessorArchitecture, assemblyName.Version);

                        //create Temp folders
                        string backupFolder = Path.Combine(Path.GetTempPath(), appSubPath, "PeBackupSnap");

                        DateTime backupTime = System.DateTime.Now;
                        string backupTimestamp = backupTime.ToString("yyMMddHHmmss");

                        // The name is built only from the four EEPROM hardware ID parts, from ID4
                        // down to ID1. The same controller therefore always maps to the same path.
                        string backupName = "PeBackup_" + Variables.GetStringValueFromDb("PROD_M_HW_ID4", Variables.MemAddress.Eeprom) + "-" + Variables.GetStringValueFromDb("PROD_M_HW_ID3", Variables.MemAddress.Eeprom) + "-" + Variables.GetStringValueFromDb("PROD_M_HW_ID2", Variables.MemAddress.Eeprom) + "-" + Variables.GetStringValueFromDb("PROD_M_HW_ID1", Variables.MemAddress.Eeprom);
                        peServiceInstantSnapshotNameWithPath = Path.Combine(backupFolder, backupName + ".p");

                        if (!Directory.Exists(backupFolder))
                        {
                            Directory.CreateDirectory(backupFolder);
                        }
                        if (File.Exists(peServiceInstantSnapshotNameWithPath))
                        {
                            // A backup that is already present is only logged, and that older file
                            // is what MERGE_DATA later reads.
                            WriteDebug.DeveloperMessage(Resources.str_WARNING_There_was_an_old_backup);
                        }
                        else
                        {
                            CreateSnapshotClass.CreateInstantSnapshot(peServiceInstantSnapshotNameWithPath, backupTimestamp, UploadLifeCycleData.ResetTypeState.BEFORE_UPDATE);
                        }

                        // The file is tested after creation, so a backup that was not written
                        // stops the update before the bootloader request.
                        if (File.Exists(peServiceInstantSnapshotNameWithPath) == false)
                        {
                            UpdateLabelText(LabelPeUpdateStatus, Resources.str_Checking_backup_snapshot_Failed);
                            WriteDebug.DeveloperMessage(Resources.str_Checking_backup_snapshot_Failed);
                            SetPeUpdateState(PeUpdateStates.ERROR);
                        }
                        else
                        {
                            SetPeUpdateState(PeUpdateStates.SEND_ECU_TO_BOOTLOADER);
                        }
                        break;
                    case PeUpdateStates.SEND_ECU_TO_BOOTLOADER:
                        UpdateLabelText(LabelPeUpdateStatus, Resources.str_Sending_ECU_to_bootloader_mode_Be);
                        //Check license session before update
                        if (LicenseCheckLocal.CheckLicensedSession() == true)
                        {
                            bool encryptedDfuFile = false;
                            string dfuFilePath;
                            // The extension is compared in any letter case, so ".EEF" is
                            // decrypted as well.
                            if (Path.GetExtension(LabelPeUpdateFirmware.Text).Equals(".eef", StringComparison.OrdinalIgnoreCase))
                            {
                                // The decrypted path is the one checked by ReadHwType and stored
                                // for flashing; encryptedDfuFile records that the path came from
                                // decryption.
                                dfuFilePath = DecryptFile.DecryptEEFFile(LabelPeUpdateFirmware.Text);
                                encryptedDfuFile = true;
                            }
                            else
                            {
                                dfuFilePath = LabelPeUpdateFirmware.Text;
                            }

                            // If application mode was lost, nothing happens and the state retries
                            // on the next call until its timeout.
                            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                            {
                                bool result = Variables.ReadHwType(dfuFilePath);

                                if (!result)
                                {
                                    // OK lets the user flash firmware whose hardware type does not
                                    // match; Cancel ends the update.
                                    var buttonResult = Messagebox.AskQuestion(Resources.str_SW_does_not_match_the_HW_Type_Current_HW + $"\n" + Resources.str_Would_you_like_to_flash_anyway, Resources.str_Confirm_Flashing, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                                    if (buttonResult.Equals(DialogResult.OK))
                                    {
                                        result = true;
                                    }
                                    else if (buttonResult.Equals(DialogResult.Cancel))
                                    {
                                        result = false;
                                        // Cancel ends the update. A dialog result other than OK or
                                        // Cancel leaves the state unchanged, so the question is
                                        // asked again on the next call.
                                        SetPeUpdateState(PeUpdateStates.ERROR);
                                    }
                                }

                                // The DFU path and the flag are stored in CryptoDb before the
                                // bootloader request; the next state waits for application mode to
                                // drop.
                                if (result)
                                {
                                    //Set background worker arguments
                                    CryptoDb.Set("DFUFilePath", dfuFilePath);
                                    CryptoDb.Set("EncryptedDFUFile", encryptedDfuFile);

                                    //Improved upload : Automatic reset knowledge,instead of asking user
                                    UploadLifeCycleData.EstimatedResetType = UploadLifeCycleData.ResetTypeState.AFTER_UPDATE;
                                    Variables.EnterBootLoaderMode();
                                    SetPeUpdateState(PeUpdateStates.DISCONNECT_BEFORE_BOOTLOADER);
                                }
                            }
                        }
                        else
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Update failed because session could not be verified");
                            WriteDebug.DeveloperMessage("Update failed because session could not be verified");
                            SetPeUpdateState(PeUpdateStates.ERROR);
                        }
                        break;
                    case PeUpdateStates.DISCONNECT_BEFORE_BOOTLOADER:
                        // Any non-application status ends this wait.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetPeUpdateState(PeUpdateStates.PROGRAMMING);
                        }
                        else
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Waiting on Motor-Controller disconnect");
                        }
                        break;
                    case PeUpdateStates.PROGRAMMING:
                        // True when the status is DFU_MODE, DFU_MODE_ERASING, DFU_MODE_LEAVE or
                        // DFU_MODE_WRITING. Other non-application statuses keep waiting until the
                        // timeout.
                        if (!((ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE) &&
                            (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_ERASING) &&
                            (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_LEAVE))
                            || ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_WRITING)
                        {
                            UpdateLabelText(LabelPeUpdateStatus, Resources.str_Programming_started);
                            SetPeUpdateState(PeUpdateStates.CONNECT_AFTER_PROG);
                        }
                        //Special case: Failed to enter bootloader mode
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            // Reached when the controller reports application mode without a DFU
                            // status having been seen; the status is read afresh, apart from the
                            // test above.
                            UpdateLabelText(LabelPeUpdateStatus, "ERROR: ECU did not enter update mode");
                            WriteDebug.DeveloperMessage("ERROR: ECU did not enter update mode");
                            SetPeUpdateState(PeUpdateStates.ERROR);
                        }
                        //If timeout: report an error
                        break;
                    case PeUpdateStates.CONNECT_AFTER_PROG:
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            // Only the controller whose HWID was captured in STOP may continue;
                            // any other one leaves this state waiting.
                            if (_peUpdateHwid.Equals(Variables.GetHwIdLongString()))
                            {
                                SetPeUpdateState(PeUpdateStates.MERGE_DATA);
                            }
                            else
                            {
                                UpdateLabelText(LabelPeUpdateStatus, "Waiting on Motor-Controller " + _peUpdateHwid);
                            }
                        }
                        break;
                    case PeUpdateStates.MERGE_DATA:
                        bool mergeIsSuccessful = true;
                        // The calibration names are taken off the shared WriteAccessDeniedList for
                        // the merge; WRITE_SNAPSHOT or ERROR restores them.
                        foreach (string parameter in peCalibrationparameterList)
                        {
                            Variables.WriteAccessDeniedList.Remove(parameter);
                        }
                        UpdateLabelText(LabelPeUpdateStatus, Resources.str_Merging_calibration_data_from_backup);
                        _peServiceSnapshot = DecryptFile.DecryptPFile(peServiceInstantSnapshotNameWithPath);

                        // An invalid backup, or a null line list, sends the update to ERROR
                        // without writing anything.
                        bool validSnapshotResult = CheckIfValidSnapshot(_peServiceSnapshot);

                        if (validSnapshotResult == true)
                        {
                            if (_peServiceSnapshot != null)
                            {
                                foreach (string valueline in _peServiceSnapshot)
                                {
                                    if (valueline.Contains(';') &&
                                        valueline.Split(';')[0] is string info)
                                    {
                                        // Same parsing as the BMS merge: the text before the first
                                        // ';' is split at its last '='. For example, "Gain=0,25;x"
                                        // gives name "Gain" and value "0,25". A part without '='
                                        // makes Substring throw, which the catch turns into ERROR.
                                        int lastEqualsSign = info.LastIndexOf("=", StringComparison.Ordinal);
                                        string parameterName = info.Substring(0, lastEqualsSign);
                                        string parameterValue = info.Substring(lastEqualsSign + 1,
                                            info.Length - 1 - lastEqualsSign);
                                        double doubleResult;
                                        // The value is only tested as a number, with "0,25" read
                                        // as 0.25; the text itself is what gets written.
                                        // Non-numeric values are logged and skipped.
                                        if (double.TryParse(parameterValue.Replace(',', '.'), NumberStyles.Float,
                                            CultureInfo.InvariantCulture, out doubleResult))
                                        {
                                            foreach (string parameterInList in peCalibrationparameterList)
                                            {
                                                if (parameterName.Equals(parameterInList))
                                                {
                                                    Variable varPeServiceParameter = Variables.GetVariableInstanceByName(parameterName, "PeUpdate");
                                                    // After the first failed write no further writes are
                                                    // tried, and a true return from SafeWriteToEcu
                                                    // counts as a failure.
                                                    if ((varPeServiceParameter != null) && mergeIsSuccessful)
                                                    {
                                                        mergeIsSuccessful = !EcuReadWrite.SafeWriteToEcu(Variables.GetVariableInstanceByName(parameterName, "PeUpdate"), parameterValue, "PeUpdate", 507);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            WriteDebug.DeveloperMessage(Resources.str_Something_is_wrong_with_the_backup);
                                        }
                                    }
                                }
                                // StoreParameters runs only after a merge with no failed write.
                                // Otherwise the state returns to CONNECT_AFTER_PROG, and the whole
                                // merge is repeated once the same controller is back.
                                if (mergeIsSuccessful)
                                {
                                    UpdateLabelText(LabelPeUpdateStatus, "Merging done");
                                    Variables.StoreParameters();
                                    SetPeUpdateState(PeUpdateStates.DISCONNECT_AFTER_MERGE);
                                }
                                else
                                {
                                    //Retry until timeout
                                    SetPeUpdateState(PeUpdateStates.CONNECT_AFTER_PROG);
                                }
                            }
                            else
                            {
                                UpdateLabelText(LabelPeUpdateStatus, Resources.str_Something_is_wrong_with_the_backup);
                                WriteDebug.DeveloperMessage(Resources.str_Something_is_wrong_with_the_backup);
                                SetPeUpdateState(PeUpdateStates.ERROR);
                            }
                        }
                        else
                        {
                            UpdateLabelText(LabelPeUpdateStatus, Resources.str_Something_is_wrong_with_the_backup);
                            WriteDebug.DeveloperMessage(Resources.str_Something_is_wrong_with_the_backup);
                            SetPeUpdateState(PeUpdateStates.ERROR);
                        }
                        break;
                    case PeUpdateStates.DISCONNECT_AFTER_MERGE:
                        // A disconnect and reconnect are required between the merge and the
                        // snapshot write, and each wait starts its own timeout window.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetPeUpdateState(PeUpdateStates.CONNECT_AFTER_MERGE);
                        }
                        else
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Waiting on Motor-Controller disconnect");
                        }
                        break;
                    case PeUpdateStates.CONNECT_AFTER_MERGE:
                        // Any controller in application mode passes here; identity is checked
                        // later, in CHECK.
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetPeUpdateState(PeUpdateStates.WRITE_SNAPSHOT);
                        }
                        else
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Waiting on Motor-Controller connection");
                        }
                        break;
                    case PeUpdateStates.WRITE_SNAPSHOT:

                        UpdateLabelText(LabelPeUpdateStatus, Resources.str_Writing_snapshot_for_new_firmware);
                        //Lock up the excluded variable again
                        foreach (string parameter in peCalibrationparameterList)
                        {
                            // The names are added without a presence check; the ERROR case adds
                            // only the missing ones.
                            Variables.WriteAccessDeniedList.Add(parameter);
                        }
                        // Writes the snapshot the user picked, after the merged calibration names
                        // are back on WriteAccessDeniedList.
                        WriteSnapshot.RewriteAllVariablesFromSnapShot(LabelPeUpdateSnapshot.Text, false);
                        SetPeUpdateState(PeUpdateStates.DISCONNECT_AFTER_SNAPSHOT);
                        break;
                    case PeUpdateStates.DISCONNECT_AFTER_SNAPSHOT:
                        // A second disconnect and reconnect follow before CHECK reads values back.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetPeUpdateState(PeUpdateStates.CONNECT_AFTER_SNAPSHOT);
                        }
                        else
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Waiting on Motor-Controller disconnect");
                        }
                        break;
                    case PeUpdateStates.CONNECT_AFTER_SNAPSHOT:
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            SetPeUpdateState(PeUpdateStates.CHECK);
                        }
                        else
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Waiting on Motor-Controller connection");
                        }
                        break;
                    case PeUpdateStates.CHECK:
                        UpdateLabelText(LabelPeUpdateStatus, "Checking Motor-Controller configuration");
                        // All seven checks must pass, and the HWID is compared with the value
                        // captured in STOP.
                        bool isHwIdCorrect = _peUpdateHwid.Equals(Variables.GetHwIdLongString());

                        // The serial number is read again from the backup, so it is the value the
                        // controller had before flashing, and not
                        // peServiceMergeDatasetSerialnumber.
                        bool isSerialNumberCorrect = WriteSnapshot.getValueStringFromSnapshot(peServiceInstantSnapshotNameWithPath, "SET_C_Prod_Info_1") == Variables.GetStringValueFromDb("SET_C_Prod_Info_1", 0);
                        // The expected dataset IDs are read from the file named in
                        // LabelPeUpdateSnapshot at this point. If that read returned null, Equals
                        // would throw and the catch would move to ERROR.
                        bool isDataSetID1Correct = WriteSnapshot.getValueStringFromSnapshot(LabelPeUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID1").Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID1", 0));
                        bool isDataSetID2Correct = WriteSnapshot.getValueStringFromSnapshot(LabelPeUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID2").Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID2", 0));
                        bool isDataSetID3Correct = WriteSnapshot.getValueStringFromSnapshot(LabelPeUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID3").Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID3", 0));
                        bool isDataSetID4Correct = WriteSnapshot.getValueStringFromSnapshot(LabelPeUpdateSnapshot.Text, "BSW_C_BSW_ET_Dataset_ID4").Equals(Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID4", 0));

                        // A substring test on the chosen path: a file named mc_3.0.eef passes when
                        // the controller reports release "3.0".
                        bool isFlashModuleIDCorrect = LabelPeUpdateFirmware.Text.Contains(Variables.GetStringValueFromDb("PROD_M_BSW_Ver_Release", 0));
                        if (isHwIdCorrect && isSerialNumberCorrect && isDataSetID1Correct && isDataSetID2Correct && isDataSetID3Correct && isDataSetID4Correct && isFlashModuleIDCorrect)
                        {
                            UpdateLabelText(LabelPeUpdateStatus, "Motor-Controller update checked/okay");
                            // The backup is removed only on success, which leaves it for START to
                            // reuse after a failed run.
                            File.Delete(peServiceInstantSnapshotNameWithPath);
                            SetPeUpdateState(PeUpdateStates.FINISH);
                        }
                        else
                        {
                            // Each failed check is logged on its own with the value the controller
                            // reports now; the serial line shows the value captured in STOP.
                            if (isHwIdCorrect == false)
                                WriteDebug.UserMessage("Hardware ID " + _peUpdateHwid + ": " + isHwIdCorrect.ToString());
                            if (isFlashModuleIDCorrect == false)
                                WriteDebug.UserMessage("SW Version " + Variables.GetStringValueFromDb("PROD_M_BSW_Ver_Release", 1000) + ": " + isFlashModuleIDCorrect.ToString());
                            if (isSerialNumberCorrect == false)
                                WriteDebug.UserMessage("SW based serial number " + peServiceMergeDatasetSerialnumber + ": " + isSerialNumberCorrect.ToString());
                            if (isDataSetID1Correct == false)
                                WriteDebug.UserMessage("Dataset ID1 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID1", 1000) + ": " + isDataSetID1Correct.ToString());
                            if (isDataSetID2Correct == false)
                                WriteDebug.UserMessage("Dataset ID2 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID2", 1000) + ": " + isDataSetID2Correct.ToString());
                            if (isDataSetID3Correct == false)
                                WriteDebug.UserMessage("Dataset ID3 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID3", 1000) + ": " + isDataSetID3Correct.ToString());
                            if (isDataSetID4Correct == false)
                                WriteDebug.UserMessage("Dataset ID4 " + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID4", 1000) + ": " + isDataSetID4Correct.ToString());
                            UpdateLabelText(LabelPeUpdateStatus, "Motor-Controller update failed in final check");
                            WriteDebug.DeveloperMessage("Motor-Controller update failed in final check");
                            SetPeUpdateState(PeUpdateStates.ERROR);
                        }
                        break;
                    case PeUpdateStates.FINISH:
                        UpdateLabelText(LabelPeUpdateStatus, Resources.str_Update_successful);
                        WriteDebug.UserMessage(Resources.str_Update_successful);
                        //Unlock update button
                        UpdateButtonState(buttonPeUpdateSelectFirmware, true);
                        UpdateButtonState(buttonPeUpdateSelectSnapshot, true);
                        UpdateButtonState(buttonPeUpdateStart, true);
                        // Clearing the flag ends the stepping, and the state itself stays FINISH.
                        peUpdateTaskAlreadyRunning = false;
                        Messagebox.AskQuestion(Resources.str_Snapshot_was_verified_okay, Resources.str_Cool, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case PeUpdateStates.ERROR:
                        UpdateLabelText(LabelPeUpdateStatus, Resources.str_An_error_occured);
                        WriteDebug.UserMessage(Resources.str_An_error_occured);
                        //Lock up the excluded variables again, as WRITE_SNAPSHOT does
                        foreach (string parameter in peCalibrationparameterList)
                        {
                            // Names are added only if missing, so reaching ERROR after
                            // WRITE_SNAPSHOT does not add them twice.
                            if (!Variables.WriteAccessDeniedList.Contains(parameter))
                            {
                                Variables.WriteAccessDeniedList.Add(parameter);
                            }
                        }
                        //Unlock update button
                        UpdateButtonState(buttonPeUpdateSelectFirmware, true);
                        UpdateButtonState(buttonPeUpdateSelectSnapshot, true);
                        UpdateButtonState(buttonPeUpdateStart, true);
                        // The backup file is kept on error, and the state stays ERROR.
                        peUpdateTaskAlreadyRunning = false;
                        Messagebox.AskQuestion(Resources.str_Snapshot_failed, Resources.str_Write_Snapshot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    default:
                        // Unhandled state values become ERROR, which is reported on the next call.
                        UpdateLabelText(LabelPeUpdateStatus, "PeUpdate: Invalid State");
                        WriteDebug.DeveloperMessage("PeUpdate: Invalid State");
                        SetPeUpdateState(PeUpdateStates.ERROR);
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching in peupdate(): " + ex.ToString());
                // The ERROR state reports the error and ends the update on the next call
                SetPeUpdateState(PeUpdateStates.ERROR);
            }
        }

    }
}
