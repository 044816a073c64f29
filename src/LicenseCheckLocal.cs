/*
 * Decides whether the locally stored session setup allows the tool to run.
 * SessionSetup.LoadSessionSetupFromFile fills CryptoDb, and CheckLicensedSession then reads it to
 * combine several checks: remaining license days, a 45-day online refresh window, ECU and tool
 * version minimums, a project code, a permission string and matching hardware IDs from hard disks
 * or USB drives. Results are kept in static fields. A successful license result is reused until
 * NewSessionSetupDownloaded is set, the clock plausibility check runs once per process, and disk
 * serials are read once. On failure it sets Program.StateOfApplication and shows one error dialog
 * that lists every failed check.
 */
using System;
using Enable_Tool_NG.xDialog;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using System.Management;

namespace Enable_Tool_NG
{
    static class LicenseCheckLocal
    {
        /// <summary>
        /// Stays true until the first getConnectedHDD_ID call, which then stores the disk serials
        /// in _availableHddList for the rest of the process.
        /// </summary>
        private static volatile bool _checkHddIdOnce = true;
        private static volatile List<string> _availableHddList = new List<string>();
        private static DateTime _lastValidcheckLicensedSession = DateTime.MinValue;
        /// <summary>
        /// Holds the outcome of the last full CheckLicensedSession run. Only a true value lets
        /// later calls skip the checks.
        /// </summary>
        private static volatile bool _lastValidcheckLicensedSessionResult;
        /// <summary>
        /// DownloadSessionSetupXmlFile sets this after storing a new setup. It forces the next
        /// CheckLicensedSession to evaluate again even after an earlier success, and that check
        /// clears it.
        /// </summary>
        internal static volatile bool NewSessionSetupDownloaded;
        /// <summary>
        /// Together with _verificationResult, this caches Verify_SystemDateAndTime so the directory
        /// scan runs at most once per process, whether it passed, failed or threw.
        /// </summary>
        private static volatile bool _verifiedSystemDateAndTimeThisSession;
        private static volatile bool _verificationResult;

        /// <summary>
        /// Returns the serialnumber of the devices. E.g.: hard disk drives as list
        /// Use for example wmic to test the serialnumbers
        /// </summary>
        /// <returns></returns>
        private static List<string> getConnectedHDD_ID()
        {
            // Serials are read only on the first call. Later calls return the same list object, so
            // disks attached afterwards are not seen.
            if (_checkHddIdOnce)
            {
                _checkHddIdOnce = false;
                _availableHddList = HddSerialNumber.getHarddrive_IDs();
            }

            WriteDebug.DeveloperMessage("getConnectedHDD_ID() " + _availableHddList);
            return _availableHddList;
        }

        private static List<string> GetAttachedDriveLetters()
        {

            List<string> ls = new List<string>();
            var allDrives = DriveInfo.GetDrives();
            foreach (var d in allDrives)
            {
                // Drives that are not ready, such as an empty card reader, are skipped because
                // their serial cannot be queried.
                if (d.IsReady == true)
                {
                    // Remove(1) keeps only the first character of the root name, so "C:\" becomes
                    // "C". That is the form handed to GetSerialNumberFromDriveLetter.
                    var signal = d.Name.Remove(1);
                    if (!String.IsNullOrWhiteSpace(signal))
                    {
                        ls.Add(signal);
                    }
                }
            }

            WriteDebug.DeveloperMessage("getAttachedDriveLetters() " + ls);
            return ls;
        }

        /// <summary>
        /// Returns the distinct serial numbers of the USB devices behind the attached drive letters
        /// </summary>
        /// <returns></returns>
        private static List<string> getconnected_USB_ID()
        {
            // Every ready letter is queried, fixed disks included. Letters that return no serial
            // give an empty or whitespace result and are dropped.
            List<string> usbLetters = GetAttachedDriveLetters();
            List<string> ls = new List<string>();

            UsbSerialNumber serialNum = new UsbSerialNumber();

            foreach (string s in usbLetters)
            {
                var rs = serialNum.GetSerialNumberFromDriveLetter(s);
                if (!String.IsNullOrWhiteSpace(rs))
                {
                    ls.Add(rs);
                }
            }
            // Distinct collapses duplicates, for example when two drive letters return the same
            // device serial.
            ls = ls.Distinct().ToList();

            WriteDebug.DeveloperMessage("getconnected_USB_ID() " + ls);
            return ls;
        }

        private static bool CheckValidUsbConnected()
        {
            bool flag = false;
            List<string> usbList = getconnected_USB_ID();
            // USB serials and disk serials are both compared against the same "Dongle_ID" list, so
            // a registered ID of either kind satisfies the hardware check.
            List<string> validUsbIdList = CryptoDb.GetList("Dongle_ID");

            // The loop runs to the end even after a hit. The result is true if any registered ID
            // equals any connected serial under String.Equals, which is ordinal and
            // case-sensitive.
            foreach (string s in validUsbIdList)
            {
                foreach (string s2 in usbList)
                {
                    if (s.Equals(s2)) flag = true;
                }

            }
            WriteDebug.DeveloperMessage("checkValidUSBConnected() " + flag);
            return flag;
        }

        private static bool CheckValidHddConnected()
        {
            bool flag = false;
            List<string> hddList = getConnectedHDD_ID();
            List<string> validHddIdList = CryptoDb.GetList("Dongle_ID");

            foreach (string s in validHddIdList)
            {
                foreach (string s2 in hddList)
                {
                    WriteDebug.DeveloperMessage("Checking connected HDD: " + s2);
                    if (s2.Equals(s)) flag = true;
                }

            }
            WriteDebug.DeveloperMessage("checkValidHDDConnected() " + flag);
            return flag;
        }


        internal static double GetRemainingDays()
        {
            // Convert.ToDateTime parses with the current culture and has no catch here, so an
            // unparsable licenseValidUntil throws to the caller.
            TimeSpan validityPeriode = Convert.ToDateTime(CryptoDb.GetString("licenseValidUntil")) - DateTime.Now;
            Double iAmountOfDays = 0;
            // If the clock check fails, the result is 0 days, which makes CheckLicensedSession
            // fail on remaining days.
            if (Verify_SystemDateAndTime())
            {
                WriteDebug.DeveloperMessage("Verify_SystemDateAndTime: Okay");
                // TimeSpan.Days truncates toward zero and the +1 counts the current day. An expiry
                // 2.5 days ahead gives 2+1=3, and one 12 hours past gives 0+1=1. The license
                // therefore still counts until a full day after its stored moment, when -1+1=0.
                iAmountOfDays = validityPeriode.Days + 1;
            }
            else
            {
                WriteDebug.DeveloperMessage("Verify_SystemDateAndTime: Not Okay");
                iAmountOfDays = 0;
            }
            WriteDebug.DeveloperMessage("getRemainingDays() " + iAmountOfDays.ToString(CultureInfo.InvariantCulture));
            return iAmountOfDays;
        }

        /// <summary>
        /// Calculates how many days are left before the license needs to be refreshed online
        /// </summary>
        /// <returns></returns>
        internal static Int32 GetRemaindaysUntilNextOnlineRefresh()
        {
            Int32 iAmountOfDays = 0;

            if (Verify_SystemDateAndTime())
            {
                Int32 alreadyElapsedTimeInDays = Int32.MaxValue;

                try
                {
                    // If lastLicenseRefresh is missing or unparsable, the exception is caught and
                    // the value becomes Int32.MaxValue, which lies outside the window and yields
                    // 0.
                    alreadyElapsedTimeInDays = (DateTime.Now - Convert.ToDateTime(CryptoDb.GetString("lastLicenseRefresh"))).Days;
                }
                catch
                {
                    alreadyElapsedTimeInDays = Int32.MaxValue;
                }

                // The window is 45 days. A refresh 10 days ago gives 45-10=35. A refresh 45 or
                // more days ago gives 0, and so does one stored a full day or more in the future,
                // because its Days value is negative.
                if (alreadyElapsedTimeInDays < 45 && alreadyElapsedTimeInDays >= 0)
                {
                    iAmountOfDays = (45 - alreadyElapsedTimeInDays);
                }
            }
            else
            {
                iAmountOfDays = 0;
            }
            WriteDebug.DeveloperMessage("getRemaindaysUntilNextOnlineRefresh() " + iAmountOfDays);
            return iAmountOfDays;
        }

        internal static bool CheckLicensedSession()
        {
            // After a success, later calls return true with no checks and no dialog until a new
            // download sets the flag. A failure is not cached, so every call after one reruns all
            // checks and shows the dialog again.
            if (_lastValidcheckLicensedSessionResult == true && NewSessionSetupDownloaded == false)
            {
                return _lastValidcheckLicensedSessionResult;
            }

            if (NewSessionSetupDownloaded == true)
            {
                NewSessionSetupDownloaded = false;
            }

            // All checks are evaluated before any is combined. The only short-circuit is on the
            // hardware line, where USB drives are scanned only if no registered disk serial
            // matched.
            bool checkRemainingDays = GetRemainingDays() > 0;
            bool checklicenseRefreshTimeStamp = GetRemaindaysUntilNextOnlineRefresh() > 0;
            bool checkSessionSetupVersionNumber = VerifyEcuRequiredSessionSetupVersion();
            bool checkIdState = CheckValidHddConnected() || CheckValidUsbConnected();
            // The setup's own sessionSetupVersion must be at least the fixed 50.4, compared as a
            // double.
            bool checkMinSessionSetupVersion = CryptoDb.GetDouble("sessionSetupVersion") >= 50.4;
            bool checkMinEnableToolVersion = Program.EtVersionDouble >= CryptoDb.GetDouble("minimumRequiredEnableToolVersion");

            // Only ETEX as project code is accepted:
            bool checkValidProjectCode = false;
            // Only project codes starting with "ETEX" can pass overall. Such codes also bypass the
            // refresh window and the hardware ID match.
            if (CryptoDb.GetString("projectCode").StartsWith("ETEX"))
            {
                checkValidProjectCode = true;
                WriteDebug.UserMessage("Overriding HostId License Check for Enable-Tool Express");

                checklicenseRefreshTimeStamp = true;
                checkIdState = true;
            }

            // The permission string must contain "100-1-22" as a substring.
            bool checkValidEetUserRole = CryptoDb.GetString("projectPermission").Contains("100-1-22") || CryptoDb.GetString("projectPermission").Contains("100-1-22");

            // All eight conditions must hold for a licensed session.
            if (checkValidProjectCode && checkValidEetUserRole && checkRemainingDays && checklicenseRefreshTimeStamp && checkSessionSetupVersionNumber && checkIdState && checkMinSessionSetupVersion && checkMinEnableToolVersion)
            {
                _lastValidcheckLicensedSession = DateTime.Now;
                _lastValidcheckLicensedSessionResult = true;
                WriteDebug.DeveloperMessage("checkLicensedSession(): true");
            }
            else
            {
                #region create errormsg
                // Each failed check appends a line and overwrites StateOfApplication, so when
                // several fail the last failing block wins. For example, an expired license plus a
                // wrong project code ends as APPLICATION_MISSING_VARIABLE_CONFIG.
                string errormsg = "";
                _lastValidcheckLicensedSession = DateTime.Now;
                WriteDebug.DeveloperMessage("checkLicensedSession failed because: ");
                if (!checkRemainingDays)
                {
                    WriteDebug.DeveloperMessage("No remaining days left on license");
                    errormsg = errormsg + "\nNo remaining days left on license";
                    Program.StateOfApplication = Program.ApplicationStates.APPLICATION_SESSION_SETUP_AVAILABLE_BUT_NOT_VALID;
                }
                if (checklicenseRefreshTimeStamp != true)
                {
                    WriteDebug.DeveloperMessage("No remaining days left until online refresh required");
                    errormsg = errormsg + "\nNo remaining days left until online refresh required";
                    Program.StateOfApplication = Program.ApplicationStates.SESSION_SETUP_NEEDS_REFRESH;
                }
                if (checkSessionSetupVersionNumber != true)
                {
                    WriteDebug.DeveloperMessage("Session setup version not okay");
                    errormsg = errormsg + "\nSession setup version not okay";
                    Program.StateOfApplication = Program.ApplicationStates.MISSING_SESSION_SETUP;
                }
                if (!checkIdState)
                {
                    WriteDebug.DeveloperMessage("HW-IDs do no match registered HW-IDs of session setup");
                    errormsg = errormsg + "\nHW-IDs do no match registered HW-IDs of session setup";
                    Program.StateOfApplication = Program.ApplicationStates.MISSING_SESSION_SETUP;
                }
                if (!checkMinSessionSetupVersion)
                {
                    WriteDebug.DeveloperMessage("sessionSetupVersion > MIN_REQUIRED_SESSION_SETUP_VERSION " +
                                                CryptoDb.GetString("sessionSetupVersion") + " vs. " +
                                                50.4);
                    errormsg = errormsg + "\nsessionSetupVersion > MIN_REQUIRED_SESSION_SETUP_VERSION " +
                               CryptoDb.GetString("sessionSetupVersion") + " vs. " + 50.4;
                    Program.StateOfApplication = Program.ApplicationStates.MISSING_SESSION_SETUP;
                }
                if (!checkMinEnableToolVersion)
                {
                    WriteDebug.DeveloperMessage("minimumRequiredEnableToolVersion > Et_Version_Double " +
                                                CryptoDb.GetString("minimumRequiredEnableToolVersion") + " vs. " + Program.EtVersionString);
                    errormsg = errormsg + "\nminimumRequiredEnableToolVersion > Et_Version_Double " +
                               CryptoDb.GetString("minimumRequiredEnableToolVersion") + " vs. " + Program.EtVersionString;
                    Program.StateOfApplication = Program.ApplicationStates.APPLICATION_MISSING_VARIABLE_CONFIG;
                }
                if (!checkValidEetUserRole)
                {
                    WriteDebug.DeveloperMessage("Wrong user role, expected 100-1-22");
                    errormsg = errormsg + "\nWrong user role, expected 100-1-22";
                    Program.StateOfApplication = Program.ApplicationStates.APPLICATION_MISSING_VARIABLE_CONFIG;
                }
                if (!checkValidProjectCode)
                {
                    WriteDebug.DeveloperMessage("Wrong project code, expected project code for Enable-Tool Express");
                    errormsg = errormsg + "\nWrong project code, expected project code for Enable-Tool Express";
                    Program.StateOfApplication = Program.ApplicationStates.APPLICATION_MISSING_VARIABLE_CONFIG;
                }
                #endregion

                // The dialog's answer is ignored, and the method returns false once it has been
                // shown.
                Messagebox.AskQuestion(errormsg, Properties.Resources.str_Unable_to_start, MessageBoxButtons.OK, MessageBoxIcon.Error);
                _lastValidcheckLicensedSessionResult = false;
            }

            return _lastValidcheckLicensedSessionResult;
        }


        /// <summary>
        /// Verifies whether the web service version number is greater or lower 
        /// than the ECU FW minimum required version number
        /// </summary>
        /// <returns></returns>
        private static bool VerifyEcuRequiredSessionSetupVersion()
        {
            // ECU requirements are compared only in STATE_APP_MODE. In every other connection
            // state this check passes.
            if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) return (true);

            double ecuMinRequitedEnableToolVersion_Double = Variables.GetDoubleFromDb("BSW_C_BSW_ET_Ver_Req_Min", 5000);

            // A value outside the open range 0 to 999999999 is treated as unavailable firmware
            // data, and the check passes.
            if (!(ecuMinRequitedEnableToolVersion_Double > 0) || !(ecuMinRequitedEnableToolVersion_Double < 999999999))
            {
                // Variable not readable / not yet available in FW --> ignore verification
                WriteDebug.DeveloperMessage("VerifyEcuRequiredSessionSetupVersion(): Variable not readable / not yet available in FW --> ignore");
                return (true);
            }

            // Don't ever compare doubles for equality directly:
            double ecuMinEtVersion = Math.Round(ecuMinRequitedEnableToolVersion_Double, 2, MidpointRounding.AwayFromZero);
            // Both values are rounded to two decimals first, so a stored 1.2999999 and a tool
            // version 1.30 both become 1.3 and 1.3 >= 1.3 passes.
            double EtCurVerDouble = Math.Round(Program.EtVersionDouble, 2, MidpointRounding.AwayFromZero);

            // Is Enable-Tool version okay?
            if (EtCurVerDouble >= ecuMinEtVersion)
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }


        internal static bool Verify_SystemDateAndTime()
        {
            // Already verfied this session and result is cached
            if (_verifiedSystemDateAndTimeThisSession)
            {
                return _verificationResult;
            }

            // Any exception, such as denied access to the drive, is caught below and cached as
            // false. That makes every license check in this process fail.
            try
            {
                DateTime maximumFileTimeStamp = DateTime.MinValue;
                DirectoryInfo di = new DirectoryInfo(@"c:\");
                int investigatedFileCount = 0;

                // The newest LastWriteTime, in local time, among the files listed in the c:\ root
                // becomes the reference timestamp.
                foreach (var dir in di.GetDirectories())
                {
                    FileInfo[] fi = di.GetFiles();
                    foreach (var fileInformation in fi)
                    {
                        investigatedFileCount++;
                        if (fileInformation.LastWriteTime > maximumFileTimeStamp)
                        {
                            maximumFileTimeStamp = fileInformation.LastWriteTime;
                        }
                    }
                }
                WriteDebug.DeveloperMessage(investigatedFileCount + " files scanned in c:\\ -> Most recent file found: " + maximumFileTimeStamp.ToString(CultureInfo.InvariantCulture));

                // The difference is positive only when a file is dated after the current clock. If
                // the clock was set back so the newest file appears 30 hours ahead, 30 >= 24
                // fails. A file 2 hours ahead, any older file, or no file at all (MinValue minus
                // now) passes.
                TimeSpan difference = maximumFileTimeStamp - DateTime.Now;
                WriteDebug.DeveloperMessage("Timespan between DateTime.Now and most recent file: " + difference.TotalHours.ToString(CultureInfo.InvariantCulture) + " hours");

                if (difference.TotalHours < 24)
                {
                    _verifiedSystemDateAndTimeThisSession = true;
                    _verificationResult = true;
                    return _verificationResult;
                }
                else
                {
                    _verifiedSystemDateAndTimeThisSession = true;
                    _verificationResult = false;
                    return _verificationResult;
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching Verify_SystemDateAndTime!" + e);
                _verifiedSystemDateAndTimeThisSession = true;
                _verificationResult = false;
                return (false);
            }
        }
        /// <summary>
        /// The setup file is loaded first so CryptoDb holds its contents. If loading fails, the
        /// result is false with no dialog and no license check.
        /// </summary>
        internal static bool CheckLocalSessionSetupValid()
        {
            bool result = false;

            if (SessionSetup.LoadSessionSetupFromFile() == true)
            {
                // Cryptodb data is updated, do the license-check:
                WriteDebug.DeveloperMessage("checkLocalSessionSetupValid()");
                result = CheckLicensedSession();
            }
            return result;
        }
    }
}
