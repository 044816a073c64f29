/*
 * Unpacks the USB virtual COM port and DFU driver package from the program's resources into its
 * temp folder, picking the installer and kernel driver that match the operating system's bitness.
 * It then asks Windows, through SetupCopyOEMInf, to accept each of the two INF files. Every file
 * is written before the check runs, because the INF paths given to SetupCopyOEMInf point into that
 * same folder. If either INF is refused, the user is told, the extracted installer is started and
 * the application exits.
 */
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Enable_Tool_NG.DFU
{
    internal static class CheckDriverExistsClass
    {
        [DllImport("setupapi.dll")]
        private static extern bool SetupCopyOEMInf(string _sourceInfFileName, string _oemSourceMediaLocation, int _oemSourceMediaType, int _copyStyle, string _destinationInfFileName, int _destinationInfFileNameSize, int _requiredSize, string _destinationInfFileNameComponent);

        /// <summary>
        /// Returns whatever SetupCopyOEMInf reports for the INF at the given path, called with no
        /// media location, a zero copy style and no buffer for the destination name; a false result
        /// is what makes Check start the installer.
        /// </summary>
        private static bool CheckIfDriverExists(string _infFilePath)
        {
            if (SetupCopyOEMInf(_infFilePath, null, 0, 0, null, 0, 0, null))
            {
                return true;
            }

            return false;
        }

        internal static void Check()
        {
            // Set in either branch to the installer's file name, so that the same name can be
            // started from the temp folder at the end.
            string driverInstallerResource;

            if(Environment.Is64BitOperatingSystem)
            {
                EmbeddedDllClass.ExtractEmbeddedDlls("dpinst_amd64.exe", Resources.dpinst_amd64);
                driverInstallerResource = "dpinst_amd64.exe";
            }
            else
            {
                EmbeddedDllClass.ExtractEmbeddedDlls("dpinst_x86.exe", Resources.dpinst_x86);
                driverInstallerResource = "dpinst_x86.exe";
            }

            EmbeddedDllClass.ExtractEmbeddedDlls("stmcdc.cat", Resources.stmcdc);
            EmbeddedDllClass.ExtractEmbeddedDlls("stmcdc.inf", Resources.stmcdc1);
            EmbeddedDllClass.ExtractEmbeddedDlls("stmcdc.pnf", Resources.stmcdc2);
            EmbeddedDllClass.ExtractEmbeddedDlls("sttube.cat", Resources.sttube);
            EmbeddedDllClass.ExtractEmbeddedDlls("STtube.inf", Resources.STtube1);

            // The kernel driver goes into an x64 or x86 subfolder beside the INFs, which is
            // created on first use; this uses the same bitness test that chose the installer
            // above.
            if (Environment.Is64BitOperatingSystem)
            {
                string folderPath = Path.Combine(Program.GetTempFolder(), "x64");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                File.WriteAllBytes(Path.Combine(folderPath, "STTub30.sys"), Resources.STTub30);
            }
            else
            {
                string folderPath = Path.Combine(Path.GetTempPath(), Program.GetTempFolder(), "x86");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                File.WriteAllBytes(Path.Combine(folderPath, "STTub30.sys"), Resources.STTub301);
            }

            string stmcdcInfPath = Path.Combine(Path.GetTempPath(), Program.GetTempFolder(), "stmcdc.inf");
            string sttubeInfPath = Path.Combine(Path.GetTempPath(), Program.GetTempFolder(), "STtube.inf");
            // Because of the short-circuit OR, the STtube INF is tried only when the stmcdc one
            // succeeded; a failure of either one starts the installer.
            if (!CheckIfDriverExists(stmcdcInfPath) || !CheckIfDriverExists(sttubeInfPath))
            {
                // Only an OK button is offered and the answer is not read, so the box just informs
                // the user before the installer starts.
                Messagebox.AskQuestion(Resources.str_Virtual_COM_Port_drivers_are_about_to + Resources.str_Disconnect_the_controller_for_now_if_plugged + "\n" + Resources.str_Restart_the_Enable_Tool_after, Resources.str_Driver_Installation, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The installer is started without waiting for it, and the tool is closed
                // straight after, whichever window is active, so the tool has to be restarted
                // once installation ends.
                System.Diagnostics.Process.Start(Path.Combine(Path.GetTempPath(), Program.GetTempFolder(), driverInstallerResource));
                Application.Exit();
            }                       
        }
    }
}
