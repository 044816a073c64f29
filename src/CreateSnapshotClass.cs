/*
 * Builds a plain-text snapshot of ECU variables and hands it to EncryptFile.EncryptPFileFromString
 * to write an encrypted file at the given path. CreateSnapshot only works while ConnectionManager
 * reports STATE_APP_MODE: it writes the header from GenerateSnapshotSignatureHeader, one pass over
 * the "_C_" variables, the footer from GenerateSnapshotSignatureFooter, and then a pass over the
 * remaining variables. CreateInstantSnapshot writes the same two passes under its own header, with
 * no state check, no footer and no user interaction. Both read Variables.AvailableVariables and
 * skip names in Variables.ExcludeFromSnapshotList. The header and footer content depends on the
 * current user role and on the CryptoDb flag "allowFileDecryption".
 */
namespace Enable_Tool_NG
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    using Enable_Tool_NG.Crypto;
    using Enable_Tool_NG.Tabs_Operations;

    using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

    /// <summary>Create snapshot class is holding functions that does the work.</summary>
    internal static class CreateSnapshotClass
    {
        /// <summary>
        ///   Create a snapshot
        /// </summary>
        /// <returns>True if file was created, false otherwise.</returns>
        internal static bool CreateSnapshot(string _filePath)
        {
            // Set to true only after encryption succeeds. Every exception is caught and logged
            // below, so a failure reaches the caller only as false.
            bool _result = false;
            try
            {
                // The whole snapshot is built in memory first and only reaches disk through one
                // encryption call, so a run that is abandoned part-way leaves no partial
                // plain-text file behind.
                StringBuilder stringBuilder = new StringBuilder();

                // Once the state leaves app mode during either pass, this flag is set and no
                // further values are read. Each later variable sets it again, and the file is not
                // written.
                bool _ecuGotDisconnected = false;

                // Outside app mode nothing is read from the ECU. The else branch logs the attempt
                // and deletes any file already at _filePath.
                if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                {
                    // The header is generated before any variable is read. For some roles it opens
                    // a modal dialog, so the reads below wait until that dialog closes.
                    stringBuilder.AppendLine(GenerateSnapshotSignatureHeader());

                    // The same set is iterated twice, and the two passes split it by name. For
                    // example, "A_C_B" goes only into the first pass, while "A_C_M_B", "A_MEM_B"
                    // and "PROD_M_HW_Type" go only into the second. This keeps calibration-style
                    // names between the header and the footer.
                    HashSet<Variable> tmpSet = Variables.AvailableVariables;

                    foreach (Variable variable in tmpSet)
                    {
                        if (!variable.Name.Contains("_C_") || variable.Name.Contains("_M_")
                            || variable.Name.Contains("_MEM_"))
                        {
                            continue;
                        }
                        // The exclusion list is checked in both passes, so an excluded name never
                        // appears in either section.
                        if (Variables.ExcludeFromSnapshotList.Contains(variable.Name))
                        {
                            continue;
                        }
                        // The status is checked again for every variable, because the connection
                        // can drop while values are being read. NotifyConnectionLost moves the
                        // state out of STATE_APP_MODE.
                        if (ConnectionManager.GetConnectionStatus()
                            == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            // Each line has the form Name=value;% [unit];LongIdentifier;min;max,
                            // with min and max formatted using Program.CultureInfo. Here each read
                            // is given 2500, while the other reads in this file use 5000.
                            stringBuilder.AppendLine
                                (variable.Name + "=" + Variables.GetStringValueFromDb(variable.Name, 2500) + ";% ["
                                 + variable.Unit + "];" + variable.LongIdentifier + ";" + variable.Min.ToString
                                     (Program.CultureInfo) + ";" + variable.Max.ToString(Program.CultureInfo));
                        }
                        else
                        {
                            _ecuGotDisconnected = true;
                        }
                    }

                    // The footer sits between the two passes. When GenerateSnapshotSignatureFooter
                    // returns an empty string, AppendLine still writes a blank line here.
                    stringBuilder.AppendLine(GenerateSnapshotSignatureFooter());

                    foreach (Variable variable in tmpSet)
                    {
                        if (variable.Name.Contains("_C_") && !variable.Name.Contains("_M_")
                            && !variable.Name.Contains("_MEM_"))
                        {
                            continue;
                        }
                        if (Variables.ExcludeFromSnapshotList.Contains(variable.Name))
                        {
                            continue;
                        }
                        if (ConnectionManager.GetConnectionStatus()
                            == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            stringBuilder.AppendLine
                                (variable.Name + "=" + Variables.GetStringValueFromDb(variable.Name, 2500) + ";% ["
                                 + variable.Unit + "];" + variable.LongIdentifier + ";" + variable.Min.ToString
                                     (Program.CultureInfo) + ";" + variable.Max.ToString(Program.CultureInfo));
                        }
                        else
                        {
                            _ecuGotDisconnected = true;
                        }
                    }

                    // Encryption happens only if every variable in both passes was read while the
                    // ECU was in app mode.
                    if (!_ecuGotDisconnected)
                    {
                        // Convert.ToString on the StringBuilder yields its accumulated text. If
                        // encryption throws, the catch below deletes the target file, and the
                        // method returns false.
                        EncryptFile.EncryptPFileFromString(Convert.ToString(stringBuilder), _filePath);
                        WriteDebug.UserMessage(Properties.Resources.str_Snapshot_succesfully_created);

                        // For batch runnings -> Stop it!!!
                        if (DataLogging.GetDataLoggingState() == DataLogging.DataLoggingState.STOP)
                        {
                            // The confirmation dialog is shown only when data logging is in the
                            // STOP state. Otherwise only the log message above is written.
                            xDialog.Messagebox.AskQuestion(
                                Properties.Resources.str_Your_snapshot_was_stored,
                                Properties.Resources.str_Done,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }

                        // This is reached only after encryption returned without throwing, and
                        // only for a snapshot with no disconnect.
                        _result = true;
                    }
                    else
                    {
                        // In this branch nothing is written, and any existing file at _filePath is
                        // left in place, unlike the not-in-app-mode branch.
                        WriteDebug.UserMessage(Properties.Resources.str_Snapshot_NOT_created_ECU_was);
                        WriteDebug.DeveloperMessage(Properties.Resources.str_Snapshot_NOT_created_ECU_was);

                        xDialog.Messagebox.AskQuestion(
                            Properties.Resources.str_The_ECU_was_disconnected_during,
                            Properties.Resources.str_Ooops,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                else
                {
                    WriteDebug.UserMessage(Properties.Resources.str_Snapshot_NOT_created);
                    WriteDebug.DeveloperMessage("User tried to create snapshot while not in App-mode");
                    // Removing the file here means a caller that gets false does not find an older
                    // snapshot at the same path.
                    if (File.Exists(_filePath))
                    {
                        File.Delete(_filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteDebug.UserMessage(Properties.Resources.str_Snapshot_NOT_created);
                WriteDebug.DeveloperMessage("Catching in CreatSnapshot(): " + ex);
                // The delete is wrapped in its own try, so a failure to remove the file is only
                // logged. The method still returns false instead of throwing.
                try
                {
                    if (File.Exists(_filePath))
                    {
                        File.Delete(_filePath);
                    }
                }
                catch (Exception debugMessageEx)
                {
                    WriteDebug.DeveloperMessage("Catching in CreatSnapshot(): on File.Delete " + debugMessageEx.ToString());
                }
            }

            return _result;
        }

        /// <summary>
        ///   Create an instant Snapshot stored locally, no user interaction.
        /// </summary>
        internal static void CreateInstantSnapshot(
            string _filePath,
            string _dateTimeString,
            UploadLifeCycleData.ResetTypeState _uploadManagerState)
        {
            // There is no connection-state check and no try/catch here. Any exception from a read
            // or from encryption propagates to the caller, and there is no return value to signal
            // failure.
            StringBuilder stringBuilder = new StringBuilder();
            string _instantSnapshotHeaderString = string.Empty;
            // The header records the reset type as its numeric enum value. For example, a member
            // whose underlying value is 2 produces "InstantSnapshotType=2;".
            _instantSnapshotHeaderString = "InstantSnapshotType="
                                           + Convert.ToUInt32(_uploadManagerState)
                                               .ToString(Program.CultureInfo) + ";\n";
            _instantSnapshotHeaderString += "InstantSnapshotDateTime=" + _dateTimeString + ";\n";
            // Unlike the other reads, the hardware type is read with Variables.MemAddress.Eeprom
            // instead of a numeric argument.
            _instantSnapshotHeaderString += "InstantSnapshot_HW_Type=" + Variables.GetStringValueFromDb("PROD_M_HW_Type", Variables.MemAddress.Eeprom)
                                            + ";\n";
            _instantSnapshotHeaderString += "BSW_C_BSW_ET_Dataset_ID1="
                                            + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID1", 5000) + ";\n";
            _instantSnapshotHeaderString += "BSW_C_BSW_ET_Dataset_ID2="
                                            + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID2", 5000) + ";\n";
            _instantSnapshotHeaderString += "BSW_C_BSW_ET_Dataset_ID3="
                                            + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID3", 5000) + ";\n";
            _instantSnapshotHeaderString += "BSW_C_BSW_ET_Dataset_ID4="
                                            + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID4", 5000) + ";\n";

            // Every header line already ends in "\n", and AppendLine adds one more newline, so a
            // blank line separates the header from the variables.
            stringBuilder.AppendLine(_instantSnapshotHeaderString);

            HashSet<Variable> tmpSet = Variables.AvailableVariables;

            // This uses the same name split and exclusion list as CreateSnapshot, but with no
            // status check per variable and no footer between the passes.
            foreach (Variable variable in tmpSet)
            {
                if (!variable.Name.Contains("_C_") || variable.Name.Contains("_M_") || variable.Name.Contains("_MEM_"))
                {
                    continue;
                }
                if (Variables.ExcludeFromSnapshotList.Contains(variable.Name))
                {
                    continue;
                }
                stringBuilder.AppendLine
                    (variable.Name + "=" + Variables.GetStringValueFromDb(variable.Name, 5000) + ";% ["
                     + variable.Unit + "];" + variable.LongIdentifier + ";" + variable.Min.ToString
                         (Program.CultureInfo) + ";" + variable.Max.ToString(Program.CultureInfo));
            }

            foreach (Variable variable in tmpSet)
            {
                if (variable.Name.Contains("_C_") && !variable.Name.Contains("_M_") && !variable.Name.Contains("_MEM_"))
                {
                    continue;
                }
                if (Variables.ExcludeFromSnapshotList.Contains(variable.Name))
                {
                    continue;
                }
                stringBuilder.AppendLine
                    (variable.Name + "=" + Variables.GetStringValueFromDb(variable.Name, 5000) + ";% ["
                     + variable.Unit + "];" + variable.LongIdentifier + ";" + variable.Min.ToString
                         (Program.CultureInfo) + ";" + variable.Max.ToString(Program.CultureInfo));
            }

            // The file is written unconditionally once both passes finish. Only a developer
            // message is logged, with no dialog.
            EncryptFile.EncryptPFileFromString(Convert.ToString(stringBuilder), _filePath);
            WriteDebug.DeveloperMessage("Instant Snapshot succesfully created");
        }

        /// <summary>
        /// Generates the snapshot signature header with identification data.
        /// </summary>
        /// <returns>The snapshot signature header.</returns>
        internal static string GenerateSnapshotSignatureHeader()
        {
            // There are three outcomes, decided by role. Roles "911" or "123" with the
            // "allowFileDecryption" flag get a dialog or ECU values. Role "100" gets a dialog or
            // an empty header. Every other role gets a marked header with dataset IDs only.
            string _theSignatureHeaderString = string.Empty;

            // Shall the user be able to change values in the signature. Only for developers!
            if ((SessionSetup.getCurrentUserRole().Equals("911") || SessionSetup.getCurrentUserRole().Equals("123"))
                && CryptoDb.GetBool("allowFileDecryption"))
            {
                // The CreateSignature dialog supplies client, project and dataset IDs that replace
                // the values read from the ECU.
                CreateSignature form = new CreateSignature();
                form.BringToFront();

                // If the dialog is not confirmed with OK, the same header fields are filled from
                // the ECU's PROD_C_ client IDs and the BSW dataset IDs instead.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Every header that carries authentication IDs starts with
                    // Snapshot_Control_Write set to 10. The footer later sets the same variable to
                    // 100.
                    _theSignatureHeaderString = "BSW_C_BSW_ET_Snapshot_Control_Write=10;\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_OEM_ID=" + form.getOEM_Client_ID() + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_Sub_ID=" + form.getSub_Client_ID() + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_Project_ID=" + form.getProject_ID() + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID1=" + form.getDataset_ID1() + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID2=" + form.getDataset_ID2() + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID3=" + form.getDataset_ID3() + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID4=" + form.getDataset_ID4() + ";\n";
                }
                else
                {
                    _theSignatureHeaderString = "BSW_C_BSW_ET_Snapshot_Control_Write=10;\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_OEM_ID="
                                                 + Variables.GetStringValueFromDb("PROD_C_Client_OEM_ID", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_Sub_ID="
                                                 + Variables.GetStringValueFromDb("PROD_C_Client_Sub_ID", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_Project_ID="
                                                 + Variables.GetStringValueFromDb("PROD_C_Client_Project_ID", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID1="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID1", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID2="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID2", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID3="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID3", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID4="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID4", 5000) + ";\n";
                }
            }
            else
            {
                if (SessionSetup.getCurrentUserRole().Equals("100"))
                {
                    CreateSignature form = new CreateSignature();
                    form.BringToFront();

                    // For role "100" there is no fallback: if the dialog is cancelled, the header
                    // stays empty. However, GenerateSnapshotSignatureFooter still emits its line
                    // for this role.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        _theSignatureHeaderString = "BSW_C_BSW_ET_Snapshot_Control_Write=10;\n";
                        _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_OEM_ID=" + form.getOEM_Client_ID()
                                                     + ";\n";
                        _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_Sub_ID=" + form.getSub_Client_ID()
                                                     + ";\n";
                        _theSignatureHeaderString += "BSW_C_BSW_ET_Auth_Client_Project_ID=" + form.getProject_ID()
                                                     + ";\n";
                        _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID1=" + form.getDataset_ID1() + ";\n";
                        _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID2=" + form.getDataset_ID2() + ";\n";
                        _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID3=" + form.getDataset_ID3() + ";\n";
                        _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID4=" + form.getDataset_ID4() + ";\n";
                    }
                }
                else
                {
                    // Other roles get no Snapshot_Control_Write line and no client IDs. They get
                    // only this "Dummy" marker line and the four dataset IDs read from the ECU.
                    _theSignatureHeaderString += "Dummy=1;%This file was created by service-user and can not be distributed!\n";

                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID1="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID1", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID2="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID2", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID3="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID3", 5000) + ";\n";
                    _theSignatureHeaderString += "BSW_C_BSW_ET_Dataset_ID4="
                                                 + Variables.GetStringValueFromDb("BSW_C_BSW_ET_Dataset_ID4", 5000) + ";\n";
                }
            }

            return _theSignatureHeaderString;
        }

        /// <summary>
        /// Generates the snapshot signature footer.
        /// </summary>
        /// <returns>The snapshot signature footer.</returns>
        internal static string GenerateSnapshotSignatureFooter()
        {
            // The footer line is returned when the "allowFileDecryption" flag is set or the role
            // is "100", "123" or "911". Otherwise the result is empty.
            string _theSignatureFooterString = string.Empty;

            // Shall the user be able to change values in the signature. Only for developers!
            if (CryptoDb.GetBool("allowFileDecryption") || SessionSetup.getCurrentUserRole().Equals("100")
                || SessionSetup.getCurrentUserRole().Equals("123") || SessionSetup.getCurrentUserRole().Equals("911"))
            {
                // This line follows the first pass of variables in CreateSnapshot, paired with the
                // value 10 written at the start of the authenticated headers.
                _theSignatureFooterString = "BSW_C_BSW_ET_Snapshot_Control_Write=100;\n";
            }

            return _theSignatureFooterString;
        }
    }
}
