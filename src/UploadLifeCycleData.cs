/*
 * Keeps a queue of instant-snapshot .p files in a temp subfolder.
 * HandleResetAndCreateInstantSnapshot adds one file per call, tagged with EstimatedResetType, and
 * then puts that field back to BEFORE_UPDATE. UploadInstantSnapshotToDatabase later reads each
 * file back into name/value pairs through DecryptPFile, sends them to one of three database
 * uploads chosen by the hardware-type entry, and then hands the file to the FTP upload. Files that
 * fail in any step are remembered in CorruptFilesList and skipped afterwards. The _uploadAllowed
 * flag is only stored and returned; the upload method does not read it.
 */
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

        /// <summary>
        /// Volatile, so a write from one thread is seen by reads on another without a lock.
        /// </summary>
        private static volatile bool _uploadAllowed = false;

        /// <summary>
        /// Folder of the instant snapshots waiting for their upload
        /// </summary>
        private static string GetInstantSnapshotFolder()
        {
            // Created on demand, so every caller can rely on the folder existing; without this,
            // Directory.GetFiles in the upload loop would throw DirectoryNotFoundException before
            // the first snapshot is written.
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
            // Nothing in this class checks the flag before uploading; it only takes effect where
            // callers read it through GetUploadLifeCycleDataEnabled.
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
            // Any failure is only logged, so the caller sees no exception, and the reset type
            // below is cleared either way.
            try
            {
                // Twelve digits, from the two-digit year down to seconds; the same string names
                // the file and is also handed to CreateInstantSnapshot.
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
            // The file list is taken once, so a snapshot written while the loop runs waits for the
            // next call. Each file goes to the database first and to FTP second. A failure in
            // either step, or an exception, adds its path to CorruptFilesList, and the check below
            // then skips it on every later call, since nothing in this class removes entries.
            foreach (string filePath in Directory.GetFiles(GetInstantSnapshotFolder(), "*.p"))
            {
                if (CorruptFilesList.Contains(filePath))
                {
                    continue;
                }

                try
                {
                    Dictionary<string, string> values = ReadInstantSnapshot(filePath);
                    // A null result means decryption failed, while false from UploadToDatabase
                    // covers an unknown HW type as well as a rejected upload. Either way the FTP
                    // step is skipped for this file.
                    if (values == null || !UploadToDatabase(values))
                    {
                        WriteDebug.DeveloperMessage("Upload of instant snapshot failed: " + filePath);
                        CorruptFilesList.Add(filePath);
                        continue;
                    }

                    // Reached only after the database accepted the values; if FTP then fails,
                    // listing the path keeps later calls from sending the same values to the
                    // database a second time.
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
                // Only the text before the first ';' counts, and the last '=' in it splits name
                // from value: "SOC_SOC_Raw=87;x" gives "SOC_SOC_Raw" and "87", "a=b=c;" gives
                // "a=b" and "c", and "X=;" gives an empty value. Lines with no ';', no '=' or an
                // '=' at index 0 are skipped, and a repeated name keeps the value from its last
                // line.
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
            // Names missing from the snapshot become "" instead of throwing KeyNotFoundException,
            // so an incomplete snapshot still uploads with empty columns.
            Func<string, string> valueOf = _name => _values.ContainsKey(_name) ? _values[_name] : "";

            // Joined in reverse order, ID4 first: ID4 "12", ID3 "34", ID2 "56" and ID1 "78" give
            // "12-34-56-78"; with none present the result is "---".
            string hwId = valueOf("PROD_M_HW_ID4") + "-" + valueOf("PROD_M_HW_ID3") + "-" + valueOf("PROD_M_HW_ID2") + "-" + valueOf("PROD_M_HW_ID1");
            // User, date and time describe the upload, not the snapshot: the user comes from
            // CryptoDb and the clock is read now, while the snapshot's own time travels as
            // InstantSnapshotDateTime.
            string uploadUser = CryptoDb.GetString("uniqueUserId");
            string uploadDate = DateTime.Now.ToString("yyyy-MM-dd");
            string uploadTime = DateTime.Now.ToString("HH:mm:ss");
            // Joined like hwId, in OEM, Sub, Project order, so OEM "3", Sub "1" and Project "7"
            // give "3-1-7".
            string oemClientProjectId = valueOf("PROD_C_Client_OEM_ID") + "-" + valueOf("PROD_C_Client_Sub_ID") + "-" + valueOf("PROD_C_Client_Project_ID");

            // The numbers match HardwareReleaseDataType (1 MotorController, 2 BMS, 3
            // RegenControl). The match is on the raw string, so "01" or " 1" goes to default.
            switch (valueOf("InstantSnapshot_HW_Type"))
            {
                case "1":
                    // All three calls share the same first seventeen arguments, from the table
                    // name to the dataset date. Every argument is a string, so a swapped pair
                    // would still compile; the order has to be kept in line with the called
                    // method's parameters.
                    return SqlGeneralServices.UploadPEInstantSnap("ET_Snapshots", hwId, uploadUser, uploadDate, uploadTime,
                        valueOf("InstantSnapshot_HW_Type"), valueOf("InstantSnapshotDateTime"), valueOf("InstantSnapshotType"), Program.EtVersionString, oemClientProjectId,
                        valueOf("PROD_M_BSW_Ver_Release"), valueOf("BSW_C_BSW_ET_Dataset_ID1"), valueOf("BSW_C_BSW_ET_Dataset_ID2"), valueOf("BSW_C_BSW_ET_Dataset_ID3"), valueOf("BSW_C_BSW_ET_Dataset_ID4"),
                        valueOf("BSW_C_BSW_ET_Dataset_User"), valueOf("BSW_C_BSW_ET_Dataset_Date"), valueOf("APP_Disp_Total_Distance"),
                        valueOf("ERR_MEM_Trace1_a"), valueOf("ERR_MEM_Trace1_b"), valueOf("ERR_MEM_Trace1_c"),
                        valueOf("SYS_INFO_Ah_Pos"), valueOf("SYS_INFO_Ah_Neg"), valueOf("SYS_INFO_Consumption_Ave_Total"),
                        valueOf("SYS_INFO_M_Meas_Consumption_Mode_Eco"), valueOf("SYS_INFO_M_Meas_Consumption_Mode_Custom"), valueOf("SYS_INFO_M_Meas_Consumption_Mode_Sport"),
                        valueOf("SYS_INFO_M_Meas_Consumption_Mode_Wheely"), valueOf("SYS_INFO_MEM_Time_PowerOn_Total"), valueOf("SYS_INFO_MEM_Time_Driving_Total"),
                        valueOf("SYS_INFO_MEM_Time_Driving_Mode_Eco"), valueOf("SYS_INFO_MEM_Time_Driving_Mode_Custom"), valueOf("SYS_INFO_MEM_Time_Driving_Mode_Sport"),
                        valueOf("SYS_INFO_MEM_Time_Driving_Mode_Wheely"), valueOf("SYS_INFO_MEM_Num_Rotor_Incr_Total"), valueOf("SDC_MEM_Num_EEEPROM_Write_Cylces"),
                        valueOf("SDC_MEM_EEEPROM_Active_Page"), valueOf("SDC_MEM_DC_Voltage_Max"), valueOf("SDC_MEM_DC_Current_Max"), valueOf("SDC_MEM_AC_Current_Max"),
                        valueOf("SDC_MEM_Time_Derating_Temp_FET"), valueOf("SDC_MEM_Num_FET_Temp_Cycles_60_100"));
                case "2":
                    // No APP_Disp_Total_Distance here; the BMS values follow the dataset date
                    // directly, starting with the charge cycles.
                    return SqlGeneralServices.UploadBMSInstantSnap("ET_Snapshots", hwId, uploadUser, uploadDate, uploadTime,
                        valueOf("InstantSnapshot_HW_Type"), valueOf("InstantSnapshotDateTime"), valueOf("InstantSnapshotType"), Program.EtVersionString, oemClientProjectId,
                        valueOf("PROD_M_BSW_Ver_Release"), valueOf("BSW_C_BSW_ET_Dataset_ID1"), valueOf("BSW_C_BSW_ET_Dataset_ID2"), valueOf("BSW_C_BSW_ET_Dataset_ID3"), valueOf("BSW_C_BSW_ET_Dataset_ID4"),
                        valueOf("BSW_C_BSW_ET_Dataset_User"), valueOf("BSW_C_BSW_ET_Dataset_Date"),
                        valueOf("SOC_Num_Charge_Cycles"), valueOf("SOC_SOC_Raw"), valueOf("SOC_State_Of_Health"), valueOf("SOC_FCC_mAh"),
                        valueOf("BCF_C_Current_Calibration_Teached_Factor"), valueOf("BCF_C_Voltage_Calibration_Teached_Factor"),
                        valueOf("ERR_MEM_Trace1_a"), valueOf("ERR_MEM_Trace1_b"), valueOf("ERR_MEM_Trace1_c"),
                        valueOf("CM_M_Lowest_Cell_Voltage"), valueOf("CM_M_Highest_Cell_Voltage"), valueOf("CM_PackVoltage"), valueOf("CM_M_Level_Of_Inbalance_V"),
                        valueOf("SDC_MEM_Number_Of_EEPROM_Writes"), valueOf("SDC_MEM_Temp_FET_Max_Ever"), valueOf("SDC_MEM_Temp_FET_Min_Ever"), valueOf("SDC_MEM_Time_PowerOn_Total"), valueOf("SDC_MEM_Time_State_Active"),
                        valueOf("SDC_MEM_Time_State_Charging"), valueOf("SDC_MEM_Curr_Level_Cntr_1"),
                        valueOf("SDC_MEM_Curr_Level_Cntr_2"), valueOf("SDC_MEM_Curr_Level_Cntr_3"), valueOf("SDC_MEM_Curr_Level_Cntr_4"), valueOf("SDC_MEM_Curr_Level_Cntr_5"),
                        valueOf("SDC_MEM_Curr_Level_Cntr_6"), valueOf("SDC_MEM_Curr_Level_Cntr_7"), valueOf("SDC_MEM_Curr_Level_Cntr_8"), valueOf("SDC_MEM_Curr_Level_Cntr_9"), valueOf("SDC_MEM_Curr_Level_Cntr_10"),
                        valueOf("SDC_MEM_Curr_Level_Cntr_11"));
                case "3":
                    // Same leading arguments as case "1", including the total distance, then a
                    // subset of its counters without the Ah, rotor, AC current and FET fields. DC
                    // current is passed before DC voltage, the reverse of case "1".
                    return SqlGeneralServices.UploadBCMInstantSnap("ET_Snapshots", hwId, uploadUser, uploadDate, uploadTime,
                        valueOf("InstantSnapshot_HW_Type"), valueOf("InstantSnapshotDateTime"), valueOf("InstantSnapshotType"), Program.EtVersionString, oemClientProjectId,
                        valueOf("PROD_M_BSW_Ver_Release"), valueOf("BSW_C_BSW_ET_Dataset_ID1"), valueOf("BSW_C_BSW_ET_Dataset_ID2"), valueOf("BSW_C_BSW_ET_Dataset_ID3"), valueOf("BSW_C_BSW_ET_Dataset_ID4"),
                        valueOf("BSW_C_BSW_ET_Dataset_User"), valueOf("BSW_C_BSW_ET_Dataset_Date"), valueOf("APP_Disp_Total_Distance"),
                        valueOf("ERR_MEM_Trace1_a"), valueOf("ERR_MEM_Trace1_b"), valueOf("ERR_MEM_Trace1_c"),
                        valueOf("SYS_INFO_Consumption_Ave_Total"), valueOf("SYS_INFO_M_Meas_Consumption_Mode_Eco"), valueOf("SYS_INFO_M_Meas_Consumption_Mode_Custom"),
                        valueOf("SYS_INFO_M_Meas_Consumption_Mode_Sport"), valueOf("SYS_INFO_M_Meas_Consumption_Mode_Wheely"), valueOf("SYS_INFO_MEM_Time_PowerOn_Total"), valueOf("SYS_INFO_MEM_Time_Driving_Total"),
                        valueOf("SYS_INFO_MEM_Time_Driving_Mode_Eco"), valueOf("SYS_INFO_MEM_Time_Driving_Mode_Custom"), valueOf("SYS_INFO_MEM_Time_Driving_Mode_Sport"),
                        valueOf("SYS_INFO_MEM_Time_Driving_Mode_Wheely"), valueOf("SDC_MEM_Num_EEEPROM_Write_Cylces"),
                        valueOf("SDC_MEM_EEEPROM_Active_Page"), valueOf("SDC_MEM_DC_Current_Max"), valueOf("SDC_MEM_DC_Voltage_Max"));
                default:
                    // A missing type arrives here as "". Returning false makes the caller add the
                    // file to CorruptFilesList, so it is not tried again.
                    WriteDebug.DeveloperMessage("Instant snapshot with unknown HW type " + valueOf("InstantSnapshot_HW_Type"));
                    return false;
            }
        }
    }
}
