/*
 * Decides whether the session setup can be loaded, and whether a chosen variables configuration or
 * a connected ECU may be used with it. LoadSessionSetupFromFile fills CryptoDb from
 * Session_Setup.xml and records why it failed in Program.StateOfApplication. The permission checks
 * read their lists from CryptoDb and the user's role and IDs from static fields of
 * VariableConfigXmlProvider. CheckConnectedEcuAgainstSelectedVariablesConfig runs both ID checks
 * on values read from the ECU, so it relies on the session setup having been loaded into CryptoDb
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Enable_Tool_NG {
    class SessionSetup {
        internal static bool LoadSessionSetupFromFile() {

            try {
                // The relative file name is resolved against the process's current directory, the
                // same folder Program.Main deletes Session_Setup.xml from when a leftover updater
                // is found.
                if (!File.Exists("Session_Setup.xml")) {
                    Program.StateOfApplication = Program.ApplicationStates.MISSING_SESSION_SETUP;
                    return false;
                }

                // A file that exists but fails to load gets its own state, so callers can tell an
                // invalid setup from a missing one.
                if (CryptoDb.LoadFromFile("Session_Setup.xml")) {
                    return true;
                }
                else {
                    Program.StateOfApplication = Program.ApplicationStates.APPLICATION_SESSION_SETUP_AVAILABLE_BUT_NOT_VALID;
                    return false;
                }

            }
            catch (Exception e) {
                // An exception leaves StateOfApplication unchanged and falls through to return
                // false.
                WriteDebug.DeveloperMessage("Catching in LoadSessionSetupFromFile()" + e);
            }
            return false;
        }

        /// <summary>
        /// These accessors read and write VariableConfigXmlProvider's static fields directly, so
        /// setCurrentUserRole changes the role that checkChoiceOfVariablesConfig switches on.
        /// </summary>
        internal static string getCurrentUserRole() {
            return VariableConfigXmlProvider.User_Role;
        }

        internal static void setCurrentUserRole(string userRole) {
            VariableConfigXmlProvider.User_Role = userRole;
        }

        internal static string getCurrentUserOemId() {
            return VariableConfigXmlProvider.OEM_Client_ID;
        }

        internal static string getCurrentUserClientId() {
            return VariableConfigXmlProvider.Sub_Client_ID;
        }

        internal static string getcurrentUserProjectId() {
            return VariableConfigXmlProvider.Project_ID;
        }

        /// <summary>
        /// Checks if the user role and the selected variable configuration matches the required permission set
        /// </summary>
        internal static bool checkVariableConfigAgainstDatabasePermission(string userRole, string oemID, string clientID, string projectId, string callerId) {
            try {
                bool permission = false;

                // Each entry is expected to be "role-oem-client-project". Entries are scanned in
                // order and the first one that passes all four tests grants access.
                List<string> allPermissions = CryptoDb.GetList("projectPermission");
                foreach (string singlePermission in allPermissions) {
                    // Entries without exactly four fields are skipped, including any whose IDs
                    // themselves contain a dash.
                    if (singlePermission.Split('-').ToList().Count != 4) {
                        WriteDebug.DeveloperMessage("Invalid entry in checkVariableConfigAgainstDatabasePermission(): " + singlePermission);
                        continue;
                    }

                    List<string> splittedPermission = singlePermission.Split('-').ToList();

                    // Both roles are compared as integers. A non-numeric value throws, which is
                    // caught below and makes the whole check return false, even if a later entry
                    // would have matched.
                    bool check1_if_user_role_if_greater_or_equal = (Convert.ToInt32(splittedPermission[0]) >= Convert.ToInt32(userRole));
                    // A field passes if the entry holds "*" or the same ID, or if the caller's ID
                    // is "0". For example, entry "100-*-7-0" with input 1, 5, 7, 3 gives 100 >= 1,
                    // "*", 7 = 7, but "0" matches neither "3" nor "*", so that entry is denied.
                    bool check2_if_oem_id_is_ok = ((splittedPermission[1].Equals("*")) || (splittedPermission[1].Equals(oemID))) || (oemID.Equals("0"));
                    bool check3_if_sub_client_is_ok = ((splittedPermission[2].Equals("*")) || (splittedPermission[2].Equals(clientID))) || (clientID.Equals("0"));
                    bool check4_if_project_id_is_ok = ((splittedPermission[3].Equals("*")) || (splittedPermission[3].Equals(projectId))) || (projectId.Equals("0"));

                    if (check1_if_user_role_if_greater_or_equal && check2_if_oem_id_is_ok && check3_if_sub_client_is_ok && check4_if_project_id_is_ok) {
                        WriteDebug.DeveloperMessage("checkVariableConfigAgainstDatabasePermission access granted: " + callerId + " with input: " + userRole + "-" + oemID + "-" + clientID + "-" + projectId + " and permission: " + splittedPermission[0] + "-" + splittedPermission[1] + "-" + splittedPermission[2] + "-" + splittedPermission[3]);
                        permission = true;
                        break;
                    }
                    else {
                        WriteDebug.DeveloperMessage("checkVariableConfigAgainstDatabasePermission access denied: " + callerId + " with input: " + userRole + "-" + oemID + "-" + clientID + "-" + projectId + " and permission: " + splittedPermission[0] + "-" + splittedPermission[1] + "-" + splittedPermission[2] + "-" + splittedPermission[3]);
                    }
                }

                // Reached with false when the list is empty or no entry matched.
                if (permission)
                    return true;
                else
                    return false;

            }
            catch (Exception e) {
                WriteDebug.DeveloperMessage("Catching in checkVariableConfigAgainstDatabasePermission(): " + e);
            }
            return false;
        }

        /// <summary>
        /// Checks the currently selected VARIABLES config file against the current session setup of the user - can he select the VARIABLES config
        /// </summary>
        internal static bool checkChoiceOfVariablesConfig(string userRole, string oemID, string clientID, string projectId, string callerId) {
            try {
                bool permission = false;

                // The switch uses the stored role from VariableConfigXmlProvider; the userRole
                // argument only appears in the log lines.
                switch (getCurrentUserRole()) {
                    // Role "911" is granted without any ID comparison.
                    case "911":
                        return true;
                    // For roles "123", "100" and "1", the IDs must match the stored ones at
                    // increasing depth: OEM only, then OEM and client, then all three. In every
                    // one of these roles, an all-"0" ID triple is accepted.
                    case "123":
                        // default
                        permission = ((getCurrentUserOemId().Equals(oemID)) || ((oemID.Equals("0") && clientID.Equals("0") && projectId.Equals("0"))));
                        break;
                    case "100":
                        permission = ((getCurrentUserOemId().Equals(oemID) && getCurrentUserClientId().Equals(clientID)) || ((oemID.Equals("0") && clientID.Equals("0") && projectId.Equals("0"))));
                        break;
                    case "1":
                        permission = ((getCurrentUserOemId().Equals(oemID) && getCurrentUserClientId().Equals(clientID) && getcurrentUserProjectId().Equals(projectId)) || ((oemID.Equals("0") && clientID.Equals("0") && projectId.Equals("0"))));
                        break;
                    // Any other stored role, including an empty one, is refused.
                    default:
                        permission = false;
                        break;
                }

                if (permission) {
                    WriteDebug.DeveloperMessage("checkChoiceOfVariablesConfig access granted: " + callerId + " with input: " + userRole + "-" + oemID + "-" + clientID + "-" + projectId + " and from VARIABLES_CONFIG: " + getCurrentUserRole() + "-" + VariableConfigXmlProvider.OEM_Client_ID + "-" + VariableConfigXmlProvider.Sub_Client_ID + "-" + VariableConfigXmlProvider.Project_ID);
                    return true;
                }
                else {
                    WriteDebug.DeveloperMessage("checkChoiceOfVariablesConfig access denied: " + callerId + " with input: " + userRole + "-" + oemID + "-" + clientID + "-" + projectId + " and from VARIABLES_CONFIG: " + getCurrentUserRole() + "-" + VariableConfigXmlProvider.OEM_Client_ID + "-" + VariableConfigXmlProvider.Sub_Client_ID + "-" + VariableConfigXmlProvider.Project_ID);
                }

            }

            catch (Exception e) {
                WriteDebug.DeveloperMessage("Catching in checkChoiceOfVariablesConfig(): " + e);
            }
            // Denials are logged above and then reach this return.
            return false;
        }

        /// <summary>
        /// Check after connecting to the ECU if the variables in the database match the SESSION SETUP we have from the webserver.
        /// The important part is to set the proper OEM-ID, Client-ID or Project-ID in the workshop, car manufacturer or supplier PROD_A and PROD_B sections!
        /// Hence we need to check:
        /// 		current session setup PROD_C data set in the current variable config xml <-> ECU data
        /// 		After that, we will crosscheck the PROD_C data set from ECU <-> data in the session setup (statement of work settings)
        /// </summary>
        /// <returns>True if IDs are okay, false otherwise</returns>
        internal static bool CheckConnectedEcuAgainstSelectedVariablesConfig() {
            // These IDs come from the connected ECU, not from the selected configuration, and are
            // checked against the user's stored role.
            string OEM_ID = Variables.GetStringValueFromDb("PROD_C_Client_OEM_ID", 5000);
            string Client_ID = Variables.GetStringValueFromDb("PROD_C_Client_Sub_ID", 5000);
            string Project_ID = Variables.GetStringValueFromDb("PROD_C_Client_Project_ID", 5000);

            // The && short-circuits, so checkChoiceOfVariablesConfig only runs if the database
            // permission passes. Either refusal is shown to the user with the ECU's IDs.
            if (checkVariableConfigAgainstDatabasePermission(getCurrentUserRole(), OEM_ID, Client_ID, Project_ID, "CheckConnectedEcuAgainstSelectedVariablesConfig()") && checkChoiceOfVariablesConfig(getCurrentUserRole(), OEM_ID, Client_ID, Project_ID, "CheckConnectedEcuAgainstSelectedVariablesConfig()")) {
                WriteDebug.DeveloperMessage("CheckConnectedEcuAgainstSelectedVariablesConfig() access granted to ECU (OEM ID: " + OEM_ID + ", Client-ID: " + Client_ID + ", Project-ID: " + Project_ID + ")");
                return true;
            }
            else {
                WriteDebug.UserMessage(Properties.Resources.str_Error_Connection_refused_with_device + "(OEM-ID: " + OEM_ID + ", Client-ID: " + Client_ID + ", Project-ID: " + Project_ID + ")");
                return false;
            }
        }

        internal static bool verifyHWIDbasedAccess() {
            bool dbValid = false;

            // The full hardware ID string must equal an entry exactly, using ordinal,
            // case-sensitive string equality.
            string hwIdString = Variables.GetHwIdLongString();
            List<string> hwIdAccessList = CryptoDb.GetList("hwidAccess");
            if (hwIdAccessList.Count > 0) {
                foreach (string hwId in hwIdAccessList) {
                    if (hwId.Equals(hwIdString)) {
                        dbValid = true;
                    }
                }
            }
            else {
                // An empty hwidAccess list places no restriction, so access is granted.
                dbValid = true;
            }
            return dbValid;
        }
    }
}
