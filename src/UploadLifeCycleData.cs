using System;
using System.Collections.Generic;
using System.IO;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.FTP;
using Enable_Tool_NG.MYSQL_DATA;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Keeps the life-cycle data of the connected ECU: an instant snapshot is stored locally after
    /// each reset and uploaded later to the snapshot database and the FTP server.
    /// </summary>
    internal static class UploadLifeCycleData
    {
        /// <summary>
        /// Reason of a reset, stored as "InstantSnapshotType" in the instant snapshot
        /// </summary>
        internal enum ResetTypeState
        {
            BEFORE_UPDATE,
            AFTER_UPDATE,
            AFTER_SNAPSHOT
        }

        /// <summary>
        /// Reason of the next reset of the ECU. The tool sets it before it triggers a reset; without
        /// such a reset the ECU is in the state before any update.
        /// </summary>
        internal static volatile ResetTypeState EstimatedResetType = ResetTypeState.BEFORE_UPDATE;

        /// <summary>
        /// Instant snapshots that could not be uploaded or deleted; they are not tried again.
        /// </summary>
        internal static volatile List<string> CorruptFilesList = new List<string>();

        private static volatile bool _uploadAllowed = false;

        /// <summary>
        /// Folder of the instant snapshots waiting for their upload
        /// </summary>
        private static string GetInstantSnapshotFolder()
        {
            string folderPath = Path.Combine(Program.GetTempFolder(), "InstantSnapshots");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return folderPath;
        }

        /// <summary>
        /// The upload runs only while the selected tab allows it, i.e. no job on the ECU is running.
        /// </summary>
        internal static void AllowLifeCycleDataUpload(bool allowUpload)
        {
            _uploadAllowed = allowUpload;
        }

        internal static bool GetUploadLifeCycleDataEnabled()
        {
            return _uploadAllowed;
        }

        /// <summary>
        /// Stores an instant snapshot of the ECU that was just (re)connected, tagged with the
        /// estimated reason of the reset.
        /// </summary>
        internal static void HandleResetAndCreateInstantSnapshot()
        {
            try
            {
                string dateTimeString = DateTime.Now.ToString("yyMMddHHmmss");
                string filePath = Path.Combine(GetInstantSnapshotFolder(), "InstantSnapshot_" + Variables.GetHwIdLongString() + "_" + dateTimeString + ".p");
                CreateSnapshotClass.CreateInstantSnapshot(filePath, dateTimeString, EstimatedResetType);
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in HandleResetAndCreateInstantSnapshot(): " + e);
            }

            // The reason of the next reset is unknown until the tool triggers one again
            EstimatedResetType = ResetTypeState.BEFORE_UPDATE;
        }

        /// <summary>
        /// Uploads every stored instant snapshot to the life-cycle table of its hardware type, then
        /// hands the file to the FTP upload, which removes it locally.
        /// </summary>
        internal static void UploadInstantSnapshotToDatabase()
        {
            foreach (string filePath in Directory.GetFiles(GetInstantSnapshotFolder(), "*.p"))
            {
                if (CorruptFilesList.Contains(filePath))
                {
                    continue;
                }

                try
                {
                    Dictionary<string, string> values = ReadInstantSnapshot(filePath);
                    if (values == null || !UploadToDatabase(values))
                    {
                        WriteDebug.DeveloperMessage("Upload of instant snapshot failed: " + filePath);
                        CorruptFilesList.Add(filePath);
                        continue;
                    }

                    if (!Upload.UploadSnapshopFtp(filePath))
                    {
                        CorruptFilesList.Add(filePath);
                    }
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in UploadInstantSnapshotToDatabase(): " + e);
                    CorruptFilesList.Add(filePath);
                }
            }
        }

        /// <summary>
        /// Name and value of each "name=value;..." line of the instant snapshot, null if it cannot
        /// be decrypted
        /// </summary>
        private static Dictionary<string, string> ReadInstantSnapshot(string _filePath)
        {
            string[] lines = DecryptFile.DecryptPFile(_filePath);
            if (lines == null)
            {
                return null;
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                string nameAndValue = line.Split(';')[0];
                int lastEqualsSign = nameAndValue.LastIndexOf("=", StringComparison.Ordinal);
                if (line.Contains(";") && lastEqualsSign > 0)
                {
                    values[nameAndValue.Substring(0, lastEqualsSign)] = nameAndValue.Substring(lastEqualsSign + 1);
                }
            }
            return values;
        }

        private static bool UploadToDatabase(Dictionary<string, string> _values)
        {
            Func<string, string> v = _name => _values.ContainsKey(_name) ? _values[_name] : "";

            string hwId = v("PROD_M_HW_ID4") + "-" + v("PROD_M_HW_ID3") + "-" + v("PROD_M_HW_ID2") + "-" + v("PROD_M_HW_ID1");
            string uploadUser = CryptoDb.GetString("uniqueUserId");
            string uploadDate = DateTime.Now.ToString("yyyy-MM-dd");
            string uploadTime = DateTime.Now.ToString("HH:mm:ss");
            string oemClientProjectId = v("PROD_C_Client_OEM_ID") + "-" + v("PROD_C_Client_Sub_ID") + "-" + v("PROD_C_Client_Project_ID");

            switch (v("InstantSnapshot_HW_Type"))
            {
                case "1":
                    return SqlGeneralServices.UploadPEinstantSnap("ET_Snapshots", hwId, uploadUser, uploadDate, uploadTime,
                        v("InstantSnapshot_HW_Type"), v("InstantSnapshotDateTime"), v("InstantSnapshotType"), Program.EtVersionString, oemClientProjectId,
                        v("PROD_M_BSW_Ver_Release"), v("BSW_C_BSW_ET_Dataset_ID1"), v("BSW_C_BSW_ET_Dataset_ID2"), v("BSW_C_BSW_ET_Dataset_ID3"), v("BSW_C_BSW_ET_Dataset_ID4"),
                        v("BSW_C_BSW_ET_Dataset_User"), v("BSW_C_BSW_ET_Dataset_Date"), v("APP_Disp_Total_Distance"),
                        v("ERR_MEM_Trace1_a"), v("ERR_MEM_Trace1_b"), v("ERR_MEM_Trace1_c"),
                        v("SYS_INFO_Ah_Pos"), v("SYS_INFO_Ah_Neg"), v("SYS_INFO_Consumption_Ave_Total"),
                        v("SYS_INFO_M_Meas_Consumption_Mode_Eco"), v("SYS_INFO_M_Meas_Consumption_Mode_Custom"), v("SYS_INFO_M_Meas_Consumption_Mode_Sport"),
                        v("SYS_INFO_M_Meas_Consumption_Mode_Wheely"), v("SYS_INFO_MEM_Time_PowerOn_Total"), v("SYS_INFO_MEM_Time_Driving_Total"),
                        v("SYS_INFO_MEM_Time_Driving_Mode_Eco"), v("SYS_INFO_MEM_Time_Driving_Mode_Custom"), v("SYS_INFO_MEM_Time_Driving_Mode_Sport"),
                        v("SYS_INFO_MEM_Time_Driving_Mode_Wheely"), v("SYS_INFO_MEM_Num_Rotor_Incr_Total"), v("SDC_MEM_Num_EEEPROM_Write_Cylces"),
                        v("SDC_MEM_EEEPROM_Active_Page"), v("SDC_MEM_DC_Voltage_Max"), v("SDC_MEM_DC_Current_Max"), v("SDC_MEM_AC_Current_Max"),
                        v("SDC_MEM_Time_Derating_Temp_FET"), v("SDC_MEM_Num_FET_Temp_Cycles_60_100"));
                case "2":
                    return SqlGeneralServices.UploadBmSinstantSnap("ET_Snapshots", hwId, uploadUser, uploadDate, uploadTime,
                        v("InstantSnapshot_HW_Type"), v("InstantSnapshotDateTime"), v("InstantSnapshotType"), Program.EtVersionString, oemClientProjectId,
                        v("PROD_M_BSW_Ver_Release"), v("BSW_C_BSW_ET_Dataset_ID1"), v("BSW_C_BSW_ET_Dataset_ID2"), v("BSW_C_BSW_ET_Dataset_ID3"), v("BSW_C_BSW_ET_Dataset_ID4"),
                        v("BSW_C_BSW_ET_Dataset_User"), v("BSW_C_BSW_ET_Dataset_Date"),
                        v("SOC_Num_Charge_Cycles"), v("SOC_SOC_Raw"), v("SOC_State_Of_Health"), v("SOC_FCC_mAh"),
                        v("BCF_C_Current_Calibration_Teached_Factor"), v("BCF_C_Voltage_Calibration_Teached_Factor"),
                        v("ERR_MEM_Trace1_a"), v("ERR_MEM_Trace1_b"), v("ERR_MEM_Trace1_c"),
                        v("CM_M_Lowest_Cell_Voltage"), v("CM_M_Highest_Cell_Voltage"), v("CM_PackVoltage"), v("CM_M_Level_Of_Inbalance_V"),
                        v("SDC_MEM_Number_Of_EEPROM_Writes"), v("SDC_MEM_Temp_FET_Max_Ever"), v("SDC_MEM_Temp_FET_Min_Ever"), v("SDC_MEM_Time_PowerOn_Total"), v("SDC_MEM_Time_State_Active"),
                        v("SDC_MEM_Time_State_Charging"), v("SDC_MEM_Curr_Level_Cntr_1"),
                        v("SDC_MEM_Curr_Level_Cntr_2"), v("SDC_MEM_Curr_Level_Cntr_3"), v("SDC_MEM_Curr_Level_Cntr_4"), v("SDC_MEM_Curr_Level_Cntr_5"),
                        v("SDC_MEM_Curr_Level_Cntr_6"), v("SDC_MEM_Curr_Level_Cntr_7"), v("SDC_MEM_Curr_Level_Cntr_8"), v("SDC_MEM_Curr_Level_Cntr_9"), v("SDC_MEM_Curr_Level_Cntr_10"),
                        v("SDC_MEM_Curr_Level_Cntr_11"));
                case "3":
                    return SqlGeneralServices.UploadBcMinstantSnap("ET_Snapshots", hwId, uploadUser, uploadDate, uploadTime,
                        v("InstantSnapshot_HW_Type"), v("InstantSnapshotDateTime"), v("InstantSnapshotType"), Program.EtVersionString, oemClientProjectId,
                        v("PROD_M_BSW_Ver_Release"), v("BSW_C_BSW_ET_Dataset_ID1"), v("BSW_C_BSW_ET_Dataset_ID2"), v("BSW_C_BSW_ET_Dataset_ID3"), v("BSW_C_BSW_ET_Dataset_ID4"),
                        v("BSW_C_BSW_ET_Dataset_User"), v("BSW_C_BSW_ET_Dataset_Date"), v("APP_Disp_Total_Distance"),
                        v("ERR_MEM_Trace1_a"), v("ERR_MEM_Trace1_b"), v("ERR_MEM_Trace1_c"),
                        v("SYS_INFO_Consumption_Ave_Total"), v("SYS_INFO_M_Meas_Consumption_Mode_Eco"), v("SYS_INFO_M_Meas_Consumption_Mode_Custom"),
                        v("SYS_INFO_M_Meas_Consumption_Mode_Sport"), v("SYS_INFO_M_Meas_Consumption_Mode_Wheely"), v("SYS_INFO_MEM_Time_PowerOn_Total"), v("SYS_INFO_MEM_Time_Driving_Total"),
                        v("SYS_INFO_MEM_Time_Driving_Mode_Eco"), v("SYS_INFO_MEM_Time_Driving_Mode_Custom"), v("SYS_INFO_MEM_Time_Driving_Mode_Sport"),
                        v("SYS_INFO_MEM_Time_Driving_Mode_Wheely"), v("SDC_MEM_Num_EEEPROM_Write_Cylces"),
                        v("SDC_MEM_EEEPROM_Active_Page"), v("SDC_MEM_DC_Current_Max"), v("SDC_MEM_DC_Voltage_Max"));
                default:
                    WriteDebug.DeveloperMessage("Instant snapshot with unknown HW type " + v("InstantSnapshot_HW_Type"));
                    return false;
            }
        }
    }
}
