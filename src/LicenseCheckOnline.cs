/*
 * Uses the online license database to decide whether this host, keyed by Program.ActiveHddId, can
 * obtain a session setup. LicenseManager first loads any local setup. In online mode it then
 * queries a request table and a setup table and, from the two answers, shows the request form,
 * shows a pending notice or downloads. A download reads the single matching Session_Setup row,
 * writes host and version details back to it, copies every column into CryptoDb, saves and reloads
 * Session_Setup.xml, and sets LicenseCheckLocal.NewSessionSetupDownloaded so the next local check
 * runs in full. True is returned only after a successful download.
 */
using System;
using Enable_Tool_NG.MYSQL_DATA;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;
using System.Windows.Forms;
using System.Data;
using System.Globalization;

namespace Enable_Tool_NG
{
    static class LicenseCheckOnline
    {
        internal static bool LicenseManager()
        {
            // The load result only chooses the debug message, and the flow continues either way.
            bool localValidationResult = SessionSetup.LoadSessionSetupFromFile();

            if (localValidationResult == true)
            {
                WriteDebug.DeveloperMessage(Resources.str_Local_setup_available);
            }
            else
            {
                WriteDebug.DeveloperMessage(Resources.str_Session_Setup_Missing);
            }

            // IDs of four characters or fewer are treated as unreadable and end in the error
            // dialog below.
            if (Program.ActiveHddId.Length > 4) // just to be save regarding runtime exceptions
            {
                if (Program.OfflineMode == false)
                {
                    WriteDebug.DeveloperMessage("Checking User Request Table");
                    bool formFilled = CheckIfLicenseFormFilled();
                    WriteDebug.DeveloperMessage("Checking License Table");
                    bool licenseAvailable = CheckIfSessionSetupAvailableInDatabase();

                    // Both queries swallow their exceptions and return false, so an unreachable
                    // database still reaches this point and is handled as case 0.
                    WriteDebug.DeveloperMessage("Database dummy access successful. Connection to database established");
                    // formFilled is bit 0 and licenseAvailable is bit 1. A sum of 0 means neither,
                    // so the request form opens. 1 means request only and 3 means both, and both
                    // show the pending notice. 2 means setup only, which is the one case that
                    // downloads.
                    switch (Convert.ToInt32(formFilled) + (2 * Convert.ToInt32(licenseAvailable)))
                    {
                        case 0:
                            WriteDebug.DeveloperMessage(Resources.str_Requesting_registration);
                            EtLicenseRequest licenseRequestForm = new EtLicenseRequest();
                            licenseRequestForm.ShowDialog();
                            WriteDebug.DeveloperMessage("EtLicenseRequest() was closed by the user");
                            return false;

                        case 1:
                        case 3:
                            WriteDebug.DeveloperMessage(Resources.str_Your_license_request_for_Emerge_is_in_progress);
                            String captionText = Resources.str_Want_to_correct_your_data;
                            String messageText = Resources.str_Feel_free_to_change_your_data_then + "\n"
                                               + Resources.str_It_might_take_up_to_hours_to_process + "\n\n"
                                               + Resources.str_You_will_receive_an_email_once_your + "\n";

                            // Confirming with OK reopens the request form so the user can change
                            // their data. False is returned either way.
                            if (Messagebox.AskQuestion(messageText, captionText, MessageBoxButtons.OK, MessageBoxIcon.Information) == DialogResult.OK)
                            {
                                EtLicenseRequest stEtLicenseRequestForm = new EtLicenseRequest();
                                stEtLicenseRequestForm.ShowDialog();
                            }
                            return false;

                        case 2:
                            WriteDebug.DeveloperMessage(Resources.str_Downloading_license);
                            bool downloadResult = DownloadSessionSetupXmlFile();

                            if (downloadResult == true)
                            {
                                WriteDebug.DeveloperMessage(Resources.str_Download_successfull);
                                return true;
                            }
                            else
                            {
                                WriteDebug.DeveloperMessage(Resources.str_Download_error);
                                return false;
                            }

                        default:
                            // this area should never be reached...
                            return false;
                    }
                }
                else  // offline mode: no connection to the license database
                {
                    // In offline mode no database query is made. Only the connectivity
                    // requirements are shown.
                    WriteDebug.DeveloperMessage("Database dummy access failed. " + Resources.str_Could_not_connect_to_server);
                    Messagebox.AskQuestion(Resources.str_Enable_Tool_requires_an_active_online + "\n" +
                                         Resources.str_Your_firewall_needs_to_allow + "\n\n" +
                                         Resources.str_FTP_TCP_IP + "\n" + Resources.str_MySQL_TCP_IP + "\n" + Resources.str_SMTP_TCP_IP_bzw_zalredex_de,
                        Resources.str_Are_we_online, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            else
            {
                // display a message that the Dongle_ID could not be read (neither HDD_ID nor USB_ID could be read)
                Messagebox.AskQuestion("DongleID#00001", Resources.str_An_error_occured, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                WriteDebug.DeveloperMessage("Invalid HDD-ID");
                return false;
            }
        }

        /// <summary>
        /// Checks if the user already requested a license 
        /// </summary>
        /// <returns></returns>
        private static bool CheckIfLicenseFormFilled()
        {
            bool result = false;
            try
            {
                string accessResult = SqlGeneralServices.GetColumnValue("ET_Licenses", "License_Request", "hostHddId", "hostHddId", Program.ActiveHddId);

                // The value read back must equal ActiveHddId exactly. Any exception is logged and
                // leaves the result false.
                if (Program.ActiveHddId.Equals(accessResult))
                {
                    result = true;
                    WriteDebug.DeveloperMessage("Form filled true");
                }
            }
            catch (Exception except)
            {
                WriteDebug.DeveloperMessage("Catching exception: " + except);
            }

            return result;
        }

        /// <summary>
        /// Connects to the webserver to confirm via the database if a valid license is registered for the user
        /// </summary>
        /// <returns></returns>
        private static bool CheckIfSessionSetupAvailableInDatabase()
        {

            try
            {
                string accessResult = SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "Dongle_ID", "Dongle_ID", Program.ActiveHddId);
                // This is a substring match, so a stored value that contains the ID among other
                // text also counts. A null result would throw here and end in the catch with
                // false.
                if (accessResult.Contains(Program.ActiveHddId))
                {
                    return true;
                }
            }
            catch (Exception except)
            {
                WriteDebug.DeveloperMessage("Catching in checkIfSessionSetupAvailableInDatabase(): " + except);
            }
            return false;
        }

        /// <summary>
        /// Reads the session setup from the license database, updates the host information there
        /// and stores the session setup locally
        /// </summary>
        /// <returns></returns>
        internal static bool DownloadSessionSetupXmlFile()
        {
            WriteDebug.DeveloperMessage("Try downloadSessionSetupXmlFile: ");
            DataTable queryResult = SqlGeneralServices.GetDataTableLikePrimKey("ET_Licenses", "Session_Setup", "Dongle_ID", Program.ActiveHddId);

            // Exactly one row is required. A null result, zero rows or several rows return false
            // before anything is written to the database.
            if ((queryResult == null) || (!(queryResult.Rows.Count > 0)))
            {
                WriteDebug.DeveloperMessage("DownloadSessionSetupXmlFile(): Did not get a database entry via MYSQL_DATA.SqlGeneralServices.GetDataTableLikePrimKey()");
                return (false);
            }
            else if (queryResult.Rows.Count > 1)
            {
                WriteDebug.DeveloperMessage("DownloadSessionSetupXmlFile(): Got multiple entries in the database via MYSQL_DATA.SqlGeneralServices.GetDataTableLikePrimKey()");
                return (false);
            }
            else
            {

                string dongleId = "";
                // The row's Dongle_ID becomes the key for every update below. It stays empty if
                // the result has no such column.
                foreach (DataRow myRow in queryResult.Rows)
                {
                    foreach (DataColumn myColumn in queryResult.Columns)
                    {
                        switch (myColumn.ColumnName)
                        {
                            case "Dongle_ID":
                                dongleId = (myRow[myColumn].ToString());
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Set/Update current loginTimeStamp (=time the user logged into the current webservice database table)
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "lastLicenseRefresh", DateTime.Now.ToString("yyyy-MM-dd"), "Dongle_ID", dongleId);

                // Set/Update current used Enable-Tool version
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "currentEnableToolVersion", Program.EtVersionString, "Dongle_ID", dongleId);
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostCpuId", Program.ActiveCpuId, "Dongle_ID", dongleId);
                // Numeric host details are sent with a period as the decimal separator.
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostCpuSpeed", Program.DebugInfoCpuSpeed.ToString(CultureInfo.InvariantCulture).Replace(',', '.'), "Dongle_ID", dongleId);
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostCpuCores", Program.DebugInfoCpuCores.ToString(CultureInfo.InvariantCulture).Replace(',', '.'), "Dongle_ID", dongleId);
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostCpuManufacturer", Program.DebugInfoCpuManufacturer, "Dongle_ID", dongleId);
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostCpuName", Program.DebugInfoCpuName, "Dongle_ID", dongleId);
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostCpuVersion", Program.DebugInfoCpuVersion, "Dongle_ID", dongleId);
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostOsVersion", Program.DebugInfoOsVersion, "Dongle_ID", dongleId);
                SqlGeneralServices.UpdateColumnValue("ET_Licenses", "Session_Setup", "hostScreenSize", Program.DebugScreenSize, "Dongle_ID", dongleId);

                // Create and save local session setup xml
                if (CreateSessionSetupFile(queryResult))
                {
                    // Setting this flag makes the next CheckLicensedSession ignore its cached
                    // success and check the new data.
                    LicenseCheckLocal.NewSessionSetupDownloaded = true;
                    return true;
                }
                else
                {
                    WriteDebug.DeveloperMessage("Error InDownloadSessionSetupXmlFile: CreateSessionSetupFile() returned false");
                    return (false);
                }
            }
        }
        
        private static bool CreateSessionSetupFile(DataTable _dataTable)
        {
            WriteDebug.DeveloperMessage("Starting CreateSessionSetupFile()");

            // The body returns after the first row, so only one row is ever stored. With zero rows
            // the loop is skipped and false is returned.
            foreach (DataRow myRow in _dataTable.Rows)
            {
                foreach (DataColumn myColumn in _dataTable.Columns)
                {
                    // Values containing ';' are split into indexed keys. A column "X" holding
                    // "A;B;C" becomes X0=A, X1=B, X2=C. A value without ';', an empty one
                    // included, is stored under the plain column name.
                    string[] listItems = myRow[myColumn].ToString().Split(';');

                    if (listItems.Length == 1)
                    {   // act like a single parameter
                        CryptoDb.Set(myColumn.ColumnName, myRow[myColumn].ToString());
                    }
                    else
                    {   // Loop through the devided parameter and store them with an index
                        for (int index = 0; index < listItems.Length; index++)
                        {
                            CryptoDb.Set(myColumn.ColumnName + index, listItems[index]);
                        }
                    }
                }
                // The file is saved and then reloaded so SessionSetup reflects the new data. The
                // reload's result is not checked, and true is returned.
                CryptoDb.SaveToFile("Session_Setup.xml");
                SessionSetup.LoadSessionSetupFromFile();
                return true;
            }

            WriteDebug.DeveloperMessage("No rows in DT can not create session setup");
            return false;
        }
    }
}
