/*
 * Turns license data held in CryptoDb into readable text and shows it. Role codes and hardware
 * type numbers are mapped to display strings, and permission entries read as a list are split and
 * reformatted. ShowLicenseInfo joins user, license, permission, disk, CPU and timing data into one
 * message and shows it on a background thread. A static flag keeps a second call from opening
 * another dialog while one is open.
 */
using Enable_Tool_NG;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.Tabs_Operations;
using Enable_Tool_NG.xDialog;


using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    static class Helpers
    {
        private static bool _showingLicenseInfo = false;

        #region Methods

        /// <summary>
        /// Maps the role codes "1", "100", "123" and "911" to their resource strings; any other
        /// text falls back to the demo role string.
        /// </summary>
        private static string GetUserRoleString(string _userRole)
        {
            switch (_userRole)
            {
                case "1":
                    return Resources.str_User_Role_Service;
                case "100":
                    return Resources.str_User_Role_Professional;
                case "123":
                    return Resources.str_User_Role_Contracted_Partner;
                case "911":
                    return Resources.str_User_Role_Developer;
                default:
                    return Resources.str_User_Role_Demo;
            }
        }

        /// <summary>
        /// Each permission must split on '-' into exactly four parts: "100-a-b-c" becomes the
        /// professional role string followed by ": a-b-c". Any other part count, e.g. "100-a-b",
        /// adds an "Invalid permission: " line instead of being dropped.
        /// </summary>
        internal static List<string> GetPermissionString()
        {
            List<string> permissionStrings = new List<string>();

            List<string> foundPermissions = CryptoDb.GetList("projectPermission");
            foreach (string foundPermission in foundPermissions)
            {
                if (foundPermission.Split('-').ToList().Count != 4)
                {
                    WriteDebug.DeveloperMessage("Invalid entry in checkVariableConfigAgainstDatabasePermission(): " + foundPermission);
                    permissionStrings.Add("Invalid permission: " + foundPermission);
                }
                else
                {
                    List<string> splitted = foundPermission.Split('-').ToList();
                    permissionStrings.Add(GetUserRoleString(splitted[0]) + ": " + splitted[1] + "-" + splitted[2] + "-" + splitted[3]);
                }
            }
            return permissionStrings;
        }

        /// <summary>
        /// Convert.ToUInt32 rounds to the nearest whole number, ties to even: 2.4 gives 2 and
        /// "BMS", 2.5 also gives 2. A negative value throws OverflowException, which is not caught
        /// here.
        /// </summary>
        internal static string GetHwTypeString(double _hwType)
        {
            switch (Convert.ToUInt32(_hwType))
            {
                case 1:
                    return "PE";
                case 2:
                    return "BMS";
                case 3:
                    return "BCM";
                default:
                    return "UnknownHWType";
            }
        }

        /// <summary>
        /// Shows the license and system information in a MessageBox
        /// </summary>
        internal static void ShowLicenseInfo()
        {
            //Singleton
            if (_showingLicenseInfo) return;
            // Set before the dialog opens and cleared only after it closes, so calls made in
            // between return at once.
            _showingLicenseInfo = true;

            string licenseInfo = "";
            // A missing entry shows up as the text NOT_FOUND, the text GetString returns in that
            // case.
            licenseInfo += Resources.str_User_ID + " " + CryptoDb.GetString("uniqueUserId") + "\n";
            licenseInfo += Resources.str_Valid_until + " " + CryptoDb.GetString("licenseValidUntil") + "\n";
            licenseInfo += Resources.str_PermissionList + "\n";
            foreach (string permission in GetPermissionString())
            {
                licenseInfo += "\t" + permission + "\n";
            }
            licenseInfo += "\n";
            licenseInfo += Resources.str_harddrive_ID + " " + Program.ActiveHddId + "\n";
            licenseInfo += Resources.str_CPU_System + " " + Program.DebugInfoCpuManufacturer + " " + Program.DebugInfoCpuSpeed.ToString(CultureInfo.InvariantCulture) + Resources.str_MHz + Program.DebugInfoCpuCores.ToString(CultureInfo.InvariantCulture) + " " + Resources.str_Cores + "\n";
            licenseInfo += Resources.str_Variable_readout_performance_Min_Max + " " + Program.DebugInfoReadingAllVariablesTimingMin.ToString(CultureInfo.InvariantCulture) + "ms/" + Program.DebugInfoReadingAllVariablesTimingMax.ToString(CultureInfo.InvariantCulture) + "ms/" + Program.DebugInfoReadingAllVariablesTimingAverage.ToString(CultureInfo.InvariantCulture) + "ms\n";
            // A slowest full variable readout above 5000 ms adds a warning line.
            if (Program.DebugInfoReadingAllVariablesTimingMax > 5000)
            {
                licenseInfo += Resources.str_WARNING_Your_computer_appears_to_be + "\n";
            }

            Thread threadShowLicenseInfo = new Thread(() =>
            {
                //do in separate thread to fix cursor issue in metrodialog window
                Messagebox.AskQuestion(licenseInfo, Resources.str_License_and_System_Information, MessageBoxButtons.OK, MessageBoxIcon.None);
                // Runs after AskQuestion returns, when the user has closed the dialog.
                _showingLicenseInfo = false;
            });
            // A background thread does not keep the process alive if the application exits while
            // the dialog is open.
            threadShowLicenseInfo.IsBackground = true;
            threadShowLicenseInfo.Start();
        }
        #endregion Methods

    }
}
