/*
 * Runs database-driven service jobs on a connected unit and resets its counters before it goes to
 * a customer. RunServiceJob finds the service row for the unit's hardware ID and collects every
 * column whose name matches a known variable as a name/value pair. It also reads the command code
 * and its description. Once the user confirms, it appends to the history log, resets the command
 * to 0, and writes the pairs to the unit only if that reset reads back. PrepareDeliveryToCustomer
 * picks a warning text from the configured hardware type. After confirmation in app mode, it
 * resets the counters that match the type read back from the unit, clears error codes and stores
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Enable_Tool_NG.xDialog;

namespace Enable_Tool_NG
{
    static class Services
    {
        /// <summary>
        /// Returns false only when the hardware ID is "0-0-0-0" or the lookup gives null. Once a
        /// row set is read it returns true, even if the user cancels or the command is unknown.
        /// </summary>
        internal static bool RunServiceJob(string _ecuType)
        {
            // Name/raw-value pairs gathered from all rows; nothing reaches the unit until the user
            // confirms and the command reset has been read back.
            List<Variable> variablePairList = new List<Variable>();
            WriteDebug.DeveloperMessage("Try RunServiceJob");
            string HwId = Variables.GetHwIdLongString();
            // "0-0-0-0" counts as "no hardware ID", so no lookup is done and the method returns
            // false.
            if (!HwId.Equals("0-0-0-0"))
            {
                // The table name is built from the ECU type: for _ecuType "X" the row is read from
                // "X_Service" in ET_Snapshots, matched exactly on HW_ID.
                System.Data.DataTable serviceTable = Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.GetDataTableExactPrimKey("ET_Snapshots", _ecuType + "_Service", "HW_ID", HwId);

                if (serviceTable == null)
                {
                    return false;
                }
                    // Stays 0 when no Control_Command column exists, which leads to the default
                    // "nothing to do" branch.
                    int iCommand = 0;
                    string commandDescription = "";

                    // With several rows, pairs from every row are added, while the command and
                    // description keep the values of the last row.
                    foreach (System.Data.DataRow row in serviceTable.Rows)
                    {
                        foreach (System.Data.DataColumn col in serviceTable.Columns)
                        {
                            #region Since customer demand we need to check if variabel exists in ET_Variables table and exclude if not there
                            Variable variablePair = new Variable();
                            // A column is kept only if a variable of that name is known; any other
                            // column is dropped, apart from the two command columns read below.
                            if (Variables.GetVariableInstanceByName(col.ColumnName, "RunServiceJob") != null)
                            {
                                // A cell that can't be converted to double, such as DBNull or
                                // text, is skipped silently and the rest of the row still goes on.
                                try
                                {
                                    variablePair.Name = col.ColumnName;
                                    variablePair.RawValue = Convert.ToDouble(row[col]);

                                    variablePairList.Add(variablePair);
                                }
                                catch
                                { }
                            }
                            // This conversion is outside the try, so a Control_Command value that
                            // can't be converted ends the method with an exception.
                            if (col.ColumnName.Equals("Control_Command"))
                            {
                                iCommand = Convert.ToInt32(row[col]);
                            }
                            // Convert.ToString turns a DBNull cell into an empty string, so the
                            // description is then blank in the dialogs and the log.
                            if (col.ColumnName.Equals("Command_Description"))
                            {
                                commandDescription = Convert.ToString(row[col]);
                            }
                        }
                        #endregion                
                    }

                        // Abort is only a starting value; each command case overwrites it with the
                        // user's answer.
                        DialogResult dialogResult = DialogResult.Abort;

                        // Commands 1 and 2 both write the collected pairs and store them; 2 also
                        // writes PROD_M_Prod_Immo. Every other value, 0 included, only shows an
                        // information box.
                        switch (iCommand)
                        {
                            case 1:
                                dialogResult = Messagebox.AskQuestion(
                                    Enable_Tool_NG.Properties.Resources.str_If_you_do_not_want_to_run_this_service,
                                    Enable_Tool_NG.Properties.Resources.str_Do_you_want_to_run_the_one_time_service + " " + commandDescription,
                                System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information);


                                if (dialogResult == DialogResult.OK)
                                {
                                    // The user's surname and first name come from
                                    // ET_Licenses.Session_Setup, keyed by the uniqueUserId held in
                                    // CryptoDb; they are used only in the log text.
                                    string Userlastname = Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userSurname", "uniqueUserId", CryptoDb.GetString("uniqueUserId"));
                                    string UserFirstname = Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userName", "uniqueUserId", CryptoDb.GetString("uniqueUserId"));

                                    // Log entry: a line of asterisks, a "yy-MM-dd HH:mm:ss"
                                    // timestamp with the user's names, then the job description.
                                    // It is appended to Service_History_Log, not overwritten.
                                    string log = "***************************\n";
                                    log = log + System.DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + " by " + Userlastname + " " + UserFirstname + ":\n";
                                    log = log + "Running special job: " + commandDescription;
                                    Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.updateColumnValue_addText("ET_Snapshots", _ecuType + "_Service", "Service_History_Log", log, "HW_ID", HwId);


                                    // The command is set back to 0 before anything is written, and
                                    // the writes run only if "0" reads back. A later call then
                                    // lands in the default branch instead of running the one-time
                                    // job again.
                                    Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.UpdateColumnValue("ET_Snapshots", _ecuType + "_Service", "Control_Command", "0", "HW_ID", HwId);
                                    string newCommand = Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Snapshots", _ecuType + "_Service", "Control_Command", "HW_ID", HwId);
                                    if (newCommand.Equals("0"))
                                    {

                                        WriteDebug.DeveloperMessage("processDownloadedData with control command" + iCommand);
                                        foreach (Variable var in variablePairList)
                                        {
                                            // Each pair is written by name with its raw double
                                            // value, in column order.
                                            Variables.SafeWriteToEcu(var.Name, var.RawValue);
                                        }
                                        // Command 1 makes the written values persistent on the
                                        // unit; command 2 below does the same.
                                        Variables.StoreParameters();
                                        // AskQuestion is used with an OK button only, as a
                                        // completion notice; its result is ignored.
                                        Enable_Tool_NG.xDialog.Messagebox.AskQuestion(Enable_Tool_NG.Properties.Resources.str_Special_service_job + " " + commandDescription + " " +
                                            Enable_Tool_NG.Properties.Resources.str_Special_service_job_finished, Enable_Tool_NG.Properties.Resources.str_Done, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                                        // The same result also goes to the user log, without the
                                        // spaces used in the dialog text.
                                        WriteDebug.UserMessage(Enable_Tool_NG.Properties.Resources.str_Special_service_job + commandDescription + Enable_Tool_NG.Properties.Resources.str_okay_Storing_parameters);

                                    }


                                }
                                break;

                            case 2:
                                dialogResult = DialogResult.Abort;
                                // Same confirmation as command 1, but the text names the job in
                                // quotes as a one-time job that will be run.
                                dialogResult = Messagebox.AskQuestion(Enable_Tool_NG.Properties.Resources.str_If_you_do_not_want_to_run_this_service,
                                    Enable_Tool_NG.Properties.Resources.str_One_Time_Service_Job
                                    +
                                    " '" + commandDescription + "' " + Enable_Tool_NG.Properties.Resources.str_will_be_run,
                                System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information);

                                if (dialogResult == DialogResult.OK)
                                {
                                    // From here to the write-back check, the steps match command
                                    // 1: the user's names, the log entry, the command reset and
                                    // the read-back.
                                    string Userlastname = Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userSurname", "uniqueUserId", CryptoDb.GetString("uniqueUserId"));
                                    string UserFirstname = Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userName", "uniqueUserId", CryptoDb.GetString("uniqueUserId"));

                                    string log = "***************************\n";
                                    log = log + System.DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + " by " + Userlastname + " " + UserFirstname + ":\n";
                                    log = log + "Running special job: " + commandDescription;
                                    Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.updateColumnValue_addText("ET_Snapshots", _ecuType + "_Service", "Service_History_Log", log, "HW_ID", HwId);


                                    Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.UpdateColumnValue("ET_Snapshots", _ecuType + "_Service", "Control_Command", "0", "HW_ID", HwId);
                                    string newCommand = Enable_Tool_NG.MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Snapshots", _ecuType + "_Service", "Control_Command", "HW_ID", HwId);
                                    if (newCommand.Equals("0"))
                                    {

                                        WriteDebug.DeveloperMessage("processDownloadedData with control command" + iCommand);
                                        foreach (Variable var in variablePairList)
                                        {
                                            Variables.SafeWriteToEcu(var.Name, var.RawValue);
                                        }
                                        // Extra step only for command 2: the value that
                                        // GetDoubleFromDb returns for PROD_C_LIC_ID is written to
                                        // PROD_M_Prod_Immo before the store.
                                        Variables.SafeWriteToEcu("PROD_M_Prod_Immo", Variables.GetDoubleFromDb("PROD_C_LIC_ID", 5000));
                                        Variables.StoreParameters();
                                        Enable_Tool_NG.xDialog.Messagebox.AskQuestion(Enable_Tool_NG.Properties.Resources.str_Special_service_job + commandDescription + " " + Enable_Tool_NG.Properties.Resources.str_Special_service_job_finished, Enable_Tool_NG.Properties.Resources.str_Done, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                                        WriteDebug.UserMessage(Enable_Tool_NG.Properties.Resources.str_Special_service_job + commandDescription + Enable_Tool_NG.Properties.Resources.str_okay_Storing_parameters);

                                    }


                                }
                                break;

                            default:
                                // Reached for 0 as well, so an already reset or never set command
                                // ends here and the method still returns true.
                                WriteDebug.DeveloperMessage("processDownloadedData with unimplemented control command: " + iCommand);
                                Enable_Tool_NG.xDialog.Messagebox.AskQuestion(
                                   Enable_Tool_NG.Properties.Resources.str_There_is_no_service_job_available_for,
                                    Enable_Tool_NG.Properties.Resources.str_Nothing_to_do_here, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                break;

                        }
                        // Reached for every command value and for a cancel, so true means "a
                        // service row was found", not "a job ran".
                        return true;
                }
            return false;
        }
        #region PrepareDeliveryToCustomer
        /// <summary>
        /// Two stages with separate sources for the hardware type. The warning text uses
        /// VariableConfigXmlProvider.HWType, and the reset actions use the type read back through
        /// Variables after confirmation.
        /// </summary>
        internal static void PrepareDeliveryToCustomer()
        {
            DialogResult dialogResult = DialogResult.Abort;
            // Types 1 and 3 list the odometer/trip, energy meter and error code resets; type 2
            // lists only the error code reset. Any other type logs a message and returns without
            // asking.
            switch (VariableConfigXmlProvider.HWType)
            {
                case 1:
                    dialogResult = Messagebox.AskQuestion(Enable_Tool_NG.Properties.Resources.str_The_total_kilometers_ODO_and_trip + "\n" +
                        Enable_Tool_NG.Properties.Resources.str_The_energy_meter_will_be_reset + "\n" +
                        Enable_Tool_NG.Properties.Resources.str_The_errorcode_memory_and_errorcode + "\n" +
                        Enable_Tool_NG.Properties.Resources.str_Do_you_want_to_continue,
                            Enable_Tool_NG.Properties.Resources.str_Prepare_for_delivery_to_customer, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    break;
                case 2:
                    dialogResult = Messagebox.AskQuestion(
                        Enable_Tool_NG.Properties.Resources.str_The_errorcode_memory_and_errorcode + "\n" +
                         Enable_Tool_NG.Properties.Resources.str_Do_you_want_to_continue,
                            Enable_Tool_NG.Properties.Resources.str_Prepare_for_delivery_to_customer, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    break;
                case 3:
                    dialogResult = Messagebox.AskQuestion(Enable_Tool_NG.Properties.Resources.str_The_total_kilometers_ODO_and_trip + "\n" +
                        Enable_Tool_NG.Properties.Resources.str_The_energy_meter_will_be_reset + "\n" +
                        Enable_Tool_NG.Properties.Resources.str_The_errorcode_memory_and_errorcode + "\n" +
                         Enable_Tool_NG.Properties.Resources.str_Do_you_want_to_continue,
                            Enable_Tool_NG.Properties.Resources.str_Prepare_for_delivery_to_customer, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    break;
                default:
                    Enable_Tool_NG.WriteDebug.UserMessage(Enable_Tool_NG.Properties.Resources.str_This_feature_is_currenly_not);

                    return;

            }
            // Cancel, or closing the dialog, falls to the else branch and only logs that
            // preparation was cancelled.
            if (dialogResult == DialogResult.OK)
            {
                // Resets run only in STATE_APP_MODE; in any other connection state the user gets a
                // warning and nothing is written.
                if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                {
                    uint hwType = 0;
                    // NaN from this read maps to type 0, which lands in the default "not
                    // available" branch.
                    double dHWtype = Variables.GetDoubleFromDb("PROD_M_HW_Type", Variables.MemAddress.Eeprom);
                    if (Double.IsNaN(dHWtype))
                    {
                        hwType = 0;
                    }
                    else
                    {
                        // The value is read a second time, not reused from dHWtype.
                        // Convert.ToUInt32 rounds to the nearest integer, so 1.0 gives 1, and it
                        // throws on a negative value.
                        hwType = Convert.ToUInt32(Variables.GetDoubleFromDb("PROD_M_HW_Type", Variables.MemAddress.Eeprom));
                    }
                    switch (hwType)
                    {
                        // Type 1: total and trip meters are zeroed, and 1 is written to the trip
                        // and consumption reset variables.
                        case 1:

                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_Total_Meters", 0);
                            Variables.SafeWriteToEcu("APP_C_Reset_Trip", 1);
                            Variables.SafeWriteToEcu("APP_C_Reset_Consumption", 1);
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_Trip_Meters", 0);


                            // Error codes are cleared after the counter writes, and
                            // StoreParameters runs last, so every reset value is included when
                            // parameters are stored.
                            Enable_Tool_NG.Special_ECU_Fcn.SpecialEcuFcn.Clear_DTC();
                            Variables.StoreParameters();
                            Enable_Tool_NG.WriteDebug.UserMessage(Enable_Tool_NG.Properties.Resources.str_Your_motor_controller_is_now_prepared);
                            break;

                        case 2:
                            // Type 2 has no counters to reset: it only clears error codes and
                            // stores.
                            Enable_Tool_NG.Special_ECU_Fcn.SpecialEcuFcn.Clear_DTC();
                            Variables.StoreParameters();
                            Enable_Tool_NG.WriteDebug.UserMessage(Enable_Tool_NG.Properties.Resources.str_Your_battery_is_now_prepared_to_be);
                            break;
                        case 3:
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Num_Hall_Edge_Front", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Num_Hall_Edge_Front_Trip", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Num_Hall_Edge_Rear", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Num_Hall_Edge_Rear_Trip", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_via_V_Ref_integral", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_via_V_Ref_integral_Trip", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Power_Integral_Trip", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Power_Integral_Total", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_PowerOn_Driving", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_PowerOn_Total", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_PowerOn_Trip", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_Driving_Trip", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_Driving_Total", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Power_Integral_Mode_Eco", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Power_Integral_Mode_Custom", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Power_Integral_Mode_Sport", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Power_Integral_Mode_Wheely", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Eco", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Custom", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Sport", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Wheely", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_Driving_Mode_Eco", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_Driving_Mode_Custom", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_Driving_Mode_Sport", Convert.ToDouble("0"));
                            Variables.SafeWriteToEcu("SYS_INFO_MEM_Time_Driving_Mode_Wheely", Convert.ToDouble("0"));

                            // As for types 1 and 2, error code clearing and the store come after
                            // all the writes.
                            Enable_Tool_NG.Special_ECU_Fcn.SpecialEcuFcn.Clear_DTC();
                            Variables.StoreParameters();
                            Enable_Tool_NG.WriteDebug.UserMessage(Enable_Tool_NG.Properties.Resources.str_Your_BCM_is_now_prepared_to_be);
                            break;
                        default:
                            // A type from the unit with no reset list, including the 0 used for
                            // NaN, shows a warning and writes nothing.
                            Enable_Tool_NG.xDialog.Messagebox.AskQuestion(Enable_Tool_NG.Properties.Resources.str_This_feature_is_currenly_not, Enable_Tool_NG.Properties.Resources.str_Sorry_that_did_not_work, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

                            break;
                    }
                }
                else
                {
                    // Shown when confirmed but not in app mode; no reset is tried.
                    Enable_Tool_NG.xDialog.Messagebox.AskQuestion(Enable_Tool_NG.Properties.Resources.str_You_need_to_be_connected, Enable_Tool_NG.Properties.Resources.str_Sorry_that_did_not_work, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);

                }
            }
            else
            {
                Enable_Tool_NG.WriteDebug.UserMessage(Enable_Tool_NG.Properties.Resources.str_Prepare_for_delivery_was_cancled_by);

            }
        }
        #endregion PrepareDeliveryToCustomer
    }

}
