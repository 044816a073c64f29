/*
 * Sets up and runs the EOL tab and the ride-mode speed tab of the main form. The config path is
 * found in the working folder or picked by the user, and must be set before EolLoadTestconfigXml
 * decrypts the config, fills _eolConfigVariables and builds a "Pending" row for each recognised
 * check. UploadEolTestResult writes the finished run to the database row for the current HW_ID.
 * The licensing part drives an embedded browser: page loads click buttons automatically, mouse
 * clicks capture production data into _enteredProductionData, and both paths write that data and
 * the license value to the controller. Four trackbars convert percentages to speed limits written
 * to the ECU, and SynchIxrevanTrackBars reverses that mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.MYSQL_DATA;
using Enable_Tool_NG.xDialog;
using MetroFramework.Forms;
using System.Xml;
using MetroFramework.Controls;
using System.Globalization;
//Network Security
using System.Net;
using System.Runtime.CompilerServices;

namespace Enable_Tool_NG
{
    internal partial class Form1 : MetroForm
    {
        /// <summary>
        /// Searches the set one entry at a time for an exact, case-sensitive name match and returns
        /// that entry's LongIdentifier. If nothing matches, or an exception is thrown (a null set,
        /// or an entry with a null Name), it returns the text "LONG IDENTIFIER NOT FOUND" instead,
        /// so callers must compare against that text rather than check for null.
        /// </summary>
        private static string EolGetTestConfigLongIdentifier(string _variableName, HashSet<Variable> _customVariableHashset)
        {
            try {
                foreach (var element in _customVariableHashset) {
                    if (element.Name.Equals(_variableName)) {
                        return element.LongIdentifier;
                    }
                }
            }
            catch (Exception exception) {
                // A failure only goes to the developer log and the search stops there, so later
                // entries are never checked.
                WriteDebug.DeveloperMessage("Catching in EolGetTestConfigLongIdentifier(): " + exception);
            }
            return "LONG IDENTIFIER NOT FOUND";
        }

        /// <summary>
        /// Returns false either when decryption yields no document, which also sets the state to
        /// EXCEPTION, or when any later step throws, which leaves the state unchanged. On true,
        /// _eolConfigVariables holds one entry per child node of the root, the result list holds
        /// one pending row per recognised check, and _labelEcuName may have been updated.
        /// </summary>
        private bool EolLoadTestconfigXml()
        {
            try {
                var updatedDocument = new XmlDocument();
                updatedDocument = DecryptFile.DecryptXmlFile(_eolTestConfigNameWithPath);
                if (updatedDocument == null)
                {
                    WriteDebug.UserMessage("Error in EOL_Testconfig");
                    _eolTestStatus = EolTestStates.EXCEPTION;
                    return false;
                }
                // Every child node of the root becomes one variable, so a comment node in the file
                // also becomes an entry, named "#comment".
                var root = updatedDocument.DocumentElement;
                // Cleared first so that loading again, or loading a different file, replaces the
                // previous set instead of adding to it.
                _eolConfigVariables.Clear();
                foreach (XmlNode node in root)
                {
                    Variable variableToAdd = new Variable();
                    variableToAdd.Name = node.Name;
                    variableToAdd.LongIdentifier = node.InnerText;
                    try {
                        // Uses the invariant culture, so "12.5" parses as 12.5 whatever the
                        // Windows locale is. Text that is empty or not a number, such as a name
                        // stored in LongIdentifier, throws and is kept as NaN, so RawValue is only
                        // meaningful for numeric entries.
                        variableToAdd.Scaling = 1;
                        variableToAdd.RawValue = Convert.ToDouble(node.InnerText, CultureInfo.InvariantCulture);
                    }
                    catch {
                        variableToAdd.RawValue = double.NaN;
                    }
                    _eolConfigVariables.Add(variableToAdd);
                }
                // initial creation of listview results
                listViewEolResult.Clear();
                // ListView.Clear above removes both the items and the columns, so the four columns
                // are rebuilt here on every load without duplicating.
                listViewEolResult.Font = new Font("Segoe UI", 9F, FontStyle.Regular);
                listViewEolResult.View = View.Details;
                listViewEolResult.GridLines = true;
                listViewEolResult.FullRowSelect = true;
                listViewEolResult.Columns.Add("Name", 300);
                listViewEolResult.Columns.Add("Type", 50);
                listViewEolResult.Columns.Add("Current", 81);
                listViewEolResult.Columns.Add("Result", 81);
                // The widths just given are replaced by fractions of the current list width. For a
                // 600-pixel list this gives 300, 60, 120 and 120, which is 50, 10, 20 and 20
                // percent.
                listViewEolResult.Columns[0].Width = Convert.ToInt32(0.5 * listViewEolResult.Width);
                listViewEolResult.Columns[1].Width = Convert.ToInt32(0.10 * listViewEolResult.Width);
                listViewEolResult.Columns[2].Width = Convert.ToInt32(0.20 * listViewEolResult.Width);
                listViewEolResult.Columns[3].Width = Convert.ToInt32(0.20 * listViewEolResult.Width);

                // Each name containing one of the eight prefixes adds a row with the prefix
                // removed, laid out as Name, Type, Current "0" and Result "Pending". For example,
                // "EOL_STATIC_CheckRangeKeepPositiveResult_Voltage" becomes {"Voltage",
                // "CheckRangeKeepPositiveResult", "0", "Pending"}. Names without any of the
                // prefixes add no row.
                foreach (var element in _eolConfigVariables)
                {
                    /* ------------- check for all possible commands for result listview ------------ */
                    if (element.Name.Contains("EOL_STATIC_CompareKeepNegativeResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CompareKeepNegativeResult_", "");
                        string[] eolTestCompareKeepNegativeResult = { variableName, "CompareKeepNegativeResult", "0", "Pending" };
                        var listViewItemEolTestCompareKeepNegativeResult = new ListViewItem(eolTestCompareKeepNegativeResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCompareKeepNegativeResult);
                    }
                    if (element.Name.Contains("EOL_STATIC_CompareKeepPositiveResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CompareKeepPositiveResult_", "");
                        string[] eolTestCompareKeepPositiveResult = { variableName, "CompareKeepPositiveResult", "0", "Pending" };
                        var listViewItemEolTestCompareKeepPositiveResult = new ListViewItem(eolTestCompareKeepPositiveResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCompareKeepPositiveResult);
                    }
                    if (element.Name.Contains("EOL_STATIC_CheckAboveKeepNegativeResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CheckAboveKeepNegativeResult_", "");
                        string[] eolTestCheckAboveKeepNegativeResult = { variableName, "CheckAboveKeepNegativeResult", "0", "Pending" };
                        var listViewItemEolTestCheckAboveKeepNegativeResult = new ListViewItem(eolTestCheckAboveKeepNegativeResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCheckAboveKeepNegativeResult);
                    }
                    if (element.Name.Contains("EOL_STATIC_CheckAboveKeepPositiveResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CheckAboveKeepPositiveResult_", "");
                        string[] eolTestCheckAboveKeepPositiveResult = { variableName, "CheckAboveKeepPositiveResult", "0", "Pending" };
                        var listViewItemEolTestCheckAboveKeepPositiveResult = new ListViewItem(eolTestCheckAboveKeepPositiveResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCheckAboveKeepPositiveResult);
                    }
                    if (element.Name.Contains("EOL_STATIC_CheckBelowKeepNegativeResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CheckBelowKeepNegativeResult_", "");
                        string[] eolTestCheckBelowKeepNegativeResult = { variableName, "CheckBelowKeepNegativeResult", "0", "Pending" };
                        var listViewItemEolTestCheckBelowKeepNegativeResult = new ListViewItem(eolTestCheckBelowKeepNegativeResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCheckBelowKeepNegativeResult);
                    }
                    if (element.Name.Contains("EOL_STATIC_CheckBelowKeepPositiveResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CheckBelowKeepPositiveResult_", "");
                        string[] eolTestCheckBelowKeepPositiveResult = { variableName, "CheckBelowKeepPositiveResult", "0", "Pending" };
                        var listViewItemEolTestCheckBelowKeepPositiveResult = new ListViewItem(eolTestCheckBelowKeepPositiveResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCheckBelowKeepPositiveResult);
                    }
                    if (element.Name.Contains("EOL_STATIC_CheckRangeKeepNegativeResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CheckRangeKeepNegativeResult_", "");
                        string[] eolTestCheckRangeKeepNegativeResult = { variableName, "CheckRangeKeepNegativeResult", "0", "Pending" };
                        var listViewItemEolTestCheckRangeKeepNegativeResult = new ListViewItem(eolTestCheckRangeKeepNegativeResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCheckRangeKeepNegativeResult);
                    }
                    if (element.Name.Contains("EOL_STATIC_CheckRangeKeepPositiveResult_"))
                    {
                        var variableName = element.Name.Replace("EOL_STATIC_CheckRangeKeepPositiveResult_", "");
                        string[] eolTestCheckRangeKeepPositiveResult = { variableName, "CheckRangeKeepPositiveResult", "0", "Pending" };
                        var listViewItemEolTestCheckRangeKeepPositiveResult = new ListViewItem(eolTestCheckRangeKeepPositiveResult);
                        listViewEolResult.Items.Add(listViewItemEolTestCheckRangeKeepPositiveResult);
                    }
                    // Matched with Contains, so any name that includes this text qualifies, and
                    // the last match in the set wins. The raw inner text is stored, not a parsed
                    // number.
                    if (element.Name.Contains("LabelEcuName"))
                    {
                        _labelEcuName = element.LongIdentifier;
                    }
                }
                return true;
            }
            catch (Exception exception) {
                WriteDebug.DeveloperMessage("Catching in EolLoadTestconfigXml(): " + exception);
            }
            return false;
        }

        /// <summary>
        /// Updates the ET_Snapshots row whose HW_ID matches the connected hardware, setting the
        /// user, the timestamp, the elapsed test time and the log text. The whole group of four
        /// calls is tried at most five times. Any exception ends the upload with only a developer
        /// log entry, so the caller gets no result back.
        /// </summary>
        private static void UploadEolTestResult()
        {
            try {
                var hwIdChar = Variables.GetHwIdLongString();
                var timerUserMessageStart = System.DateTime.Now;
                WriteDebug.UserMessage("Starting upload to database");
                // The timestamp is taken once, before the loop, so every retry writes the same
                // 12-digit value: two digits each for year, month, day, hour, minute and second.
                var formattedDateTime = DateTime.Now.ToString("yyMMddHHmmss");
                for (int i = 0; i < 5; i++) {
                    // successUpload is overwritten by each call, so only the result of the log
                    // update decides whether the loop stops early.
                    bool successUpload = true;
                    successUpload = SqlGeneralServices.UpdateColumnValue("ET_Snapshots", "PE_Service", "EOL_Test_User", CryptoDb.GetString("uniqueUserId"), "HW_ID", hwIdChar);
                    successUpload = SqlGeneralServices.UpdateColumnValue("ET_Snapshots", "PE_Service", "EOL_Test_DateTime", formattedDateTime, "HW_ID", hwIdChar);
                    // Uploads the stopwatch value at the moment of upload; button_EOL_Start_Click
                    // resets it, so the value covers the current run.
                    successUpload = SqlGeneralServices.UpdateColumnValue("ET_Snapshots", "PE_Service", "EOL_Test_Zeitmessung", _stopwatchEolTestTimer.ElapsedMilliseconds.ToString(), "HW_ID", hwIdChar);
                    successUpload = SqlGeneralServices.updateColumnValue_addText("ET_Snapshots", "PE_Service", "EOL_Test_Log", _eolTestResultString, "HW_ID", hwIdChar);
                    if (successUpload == true) {
                        break;
                    }
                }
                // The reported time includes every attempt, not just the last one.
                var timerUserMessageElapsedTime = System.DateTime.Now - timerUserMessageStart;
                WriteDebug.UserMessage("Upload finished in " + timerUserMessageElapsedTime.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " seconds");
            }
            catch (Exception exception) {
                WriteDebug.DeveloperMessage("Catching in UploadEOLTestResult(): " + exception);
            }
        }

        /// <summary>
        /// Returns true straight away once _securityCheckdone is set; nothing in this method sets
        /// it. Otherwise it sends a HEAD request to the licensing home page, without following
        /// redirects and with a 10-second timeout. There is no catch here, so an unreachable server
        /// or an error status surfaces as a WebException to the caller, and the browser only opens
        /// the page if the request succeeded.
        /// </summary>
        private bool EolLicenseBrowerSecurityCheck() {
            if (_securityCheckdone) return true;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://" + CryptoDb.GetString("webServerLicensing") + "/home.php");
            request.AllowAutoRedirect = false;
            request.Method = "HEAD";
            request.Timeout = 10000;

            // Get response  
            WebResponse response = request.GetResponse();

            String websiteHtmlPath = "https://" + CryptoDb.GetString("webServerLicensing") + "/home.php";
            webBrowserEolTab.Navigate(websiteHtmlPath);
            return true;
        }

        /// <summary>
        /// Opens the licensing home page only if the connection is in app mode, the hardware ID
        /// string is not "0-0-0-0", and the HEAD probe succeeds. A WebException is turned into a
        /// user message and false. Any other exception from the probe is not caught here.
        /// </summary>
        private bool StartEolAutomaticLicensing()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://" + CryptoDb.GetString("webServerLicensing") + "/home.php");
            request.AllowAutoRedirect = false;
            request.Method = "HEAD";

            request.Timeout = 10000;

            try {
                var currentConnectionStatus = ConnectionManager.GetConnectionStatus();
                if (currentConnectionStatus == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) {
                    var hwId = Variables.GetHwIdLongString();
                    // Returns false before any network traffic is sent.
                    if (hwId.Equals("0-0-0-0")) return false;
                    // Get response  
                    WebResponse response = request.GetResponse();

                    String websiteHtmlPath = "https://" + CryptoDb.GetString("webServerLicensing") + "/home.php";
                    webBrowserEolTab.Navigate(websiteHtmlPath);
                    return true;
                }
            }
            catch (WebException) {
                WriteDebug.UserMessage("Licensing Manager: " + Properties.Resources.str_Could_not_connect_to_server);
            }
            return false;
        }


        /// <summary>
        /// Runs after each page load in the embedded browser, but only in app mode and only while
        /// the test state is WRITE_LICENSE or CHECK_LICENSE. It dispatches on the URL path, so only
        /// these four pages trigger any action.
        /// </summary>
        private void EolTabWebsiteLoadCompleted_Event(object _sender, WebBrowserDocumentCompletedEventArgs _e) {

            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) {
                if (_eolTestStatus == EolTestStates.WRITE_LICENSE || _eolTestStatus == EolTestStates.CHECK_LICENSE) {
                    // Each navigation produces a new document body, so the click hook has to be
                    // attached again after every load to keep EolTab_MouseDown working on the new
                    // page.
                    webBrowserEolTab.Document.Body.MouseDown += EolTab_MouseDown;
                    switch (_e.Url.AbsolutePath) {
                        case "/home.php":
                            LoadLicensingData.LoadHomePage(webBrowserEolTab);
                            break;
                        case "/UserPage.php":
                            // Click Statement for UserPage
                            foreach (HtmlElement element in webBrowserEolTab.Document.GetElementsByTagName("input")) {
                                // Matches any input whose value contains this text. The flag is
                                // cleared before the click, so reloading this page does not click
                                // again until the flag is set true once more.
                                if (element.GetAttribute("value").Contains("Lizenz anfordern") && _clickAllowedOnUserPage) {
                                    _clickAllowedOnUserPage = false;
                                    element.InvokeMember("click");
                                }
                            }

                            LoadLicensingData.LoadUserPage(webBrowserEolTab);
                            break;
                            
                        case "/ReviewEnteredValues.php":

                            // Click Statement for ReviewEnteredValues
                            foreach (HtmlElement element in webBrowserEolTab.Document.GetElementsByTagName("input")) {
                                // Here the button value must match exactly, and the same one-shot
                                // flag pattern applies as on the user page.
                                if (element.GetAttribute("value").Equals("Anfrage senden") && _clickAllowedOnReviewEnteredValues) {
                                    _clickAllowedOnReviewEnteredValues = false;
                                    element.InvokeMember("click");
                                }
                            }

                            // The follow-up steps run only when the page contains an element with
                            // the id GeneratedLicense. Without it, the handler does nothing more
                            // for this page.
                            HtmlElement idGeneratedLicense = webBrowserEolTab.Document.GetElementById("GeneratedLicense");

                            if (idGeneratedLicense != null) {
                                var licenceAsString = idGeneratedLicense.InnerText;

                                // Writing generated License to Calibration-Device
                                LoadLicensingData.WriteProductionDataToController(_enteredProductionData);

                                // The production data is written even if the license text is not
                                // numeric. In that case only the license write is skipped, and
                                // navigation to the comparison page still happens. A text such as
                                // "123456" is written as 123456.0, parsed with the current
                                // culture.
                                if (Double.TryParse(licenceAsString, out var result)) {
                                    Variables.SafeWriteToEcu("PROD_M_Prod_Immo", Convert.ToDouble(licenceAsString));
                                }

                                webBrowserEolTab.Navigate("https://" + CryptoDb.GetString("webServerLicensing") + "/CompareValues.php");

                            }
                            break;
                        case "/CompareValues.php":
                            // Expects the page to contain an element with the id LicenseNumber,
                            // because its text is read without a null check. It reuses the
                            // idGeneratedLicense variable declared in the previous case, which C#
                            // allows because all switch sections share one scope.
                            _enteredProductionData = LoadLicensingData.GetProductionDataFromComparisonTable(webBrowserEolTab);
                            idGeneratedLicense = webBrowserEolTab.Document.GetElementById("LicenseNumber");
                            var licenceAsString2 = idGeneratedLicense.InnerText;
                            LoadLicensingData.WriteProductionDataToController(_enteredProductionData);
                            if (Double.TryParse(licenceAsString2, out var result2)) {
                                // result2 is already a double, so this conversion returns it
                                // unchanged.
                                Variables.SafeWriteToEcu("PROD_M_Prod_Immo", Convert.ToDouble(result2));
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to the left button. It looks up the element under the pointer and dispatches
        /// on its type and id, both compared without regard to case. Because this runs on mouse
        /// down, before a submit button's form is sent, the production data is read from the page
        /// that is still showing.
        /// </summary>
        private void EolTab_MouseDown(object _sender, HtmlElementEventArgs _e)
        {
            var buttonpressedId = _e.MouseButtonsPressed;

            if (buttonpressedId == MouseButtons.Left) {
                var hitElement = webBrowserEolTab.Document.GetElementFromPoint(_e.ClientMousePosition);

                if (hitElement != null && "submit".Equals(hitElement.GetAttribute("type"), StringComparison.OrdinalIgnoreCase) && ("StoreData".Equals(hitElement.GetAttribute("id"), StringComparison.OrdinalIgnoreCase))) {
                    // StoreData reads the values from the input form, while RewriteData below
                    // reads them from the comparison table. Either way, the result becomes the
                    // data that the page-load handler later writes to the controller.
                    _enteredProductionData = LoadLicensingData.GetProductionData(webBrowserEolTab);
                } else if (hitElement != null && "submit".Equals(hitElement.GetAttribute("type"), StringComparison.OrdinalIgnoreCase) && ("RewriteData".Equals(hitElement.GetAttribute("id"), StringComparison.OrdinalIgnoreCase))) {
                    _enteredProductionData = LoadLicensingData.GetProductionDataFromComparisonTable(webBrowserEolTab);               
                } else if (hitElement != null && "submit".Equals(hitElement.GetAttribute("type"), StringComparison.OrdinalIgnoreCase) && ("RefreshPage".Equals(hitElement.GetAttribute("id"), StringComparison.OrdinalIgnoreCase))) {
                    webBrowserEolTab.Navigate("https://" + CryptoDb.GetString("webServerLicensing") + "/CompareValues.php");
                } else if (hitElement != null && "button".Equals(hitElement.GetAttribute("type"), StringComparison.OrdinalIgnoreCase) && ("PrintLabel".Equals(hitElement.GetAttribute("id"), StringComparison.OrdinalIgnoreCase))) {
                    // PrintLabel is the only id matched with the type "button" rather than
                    // "submit". It does not navigate, and it opens the logo picker for printing.
                    SelectCustomlogoandPrint();
                }
            }
        }

        /// <summary>
        /// Searches the process's current directory, and for each file type takes the first file
        /// that Directory.GetFiles returns, in the order eef, snapshot, Lab*.bmp and
        /// EOL_Testconfig*.xml.
        /// </summary>
        private void EolFindSetupFiles()
        {
            try {
                var filePath = Directory.GetCurrentDirectory();
                var eefFiles = Directory.GetFiles(filePath, "*.eef");
                var snapshotFiles = Directory.GetFiles(filePath, "*.p");
                var pictureFiles = Directory.GetFiles(filePath, "Lab*.bmp");
                /* search for special eol testconfig files */
                var eolTestconfigFiles = Directory.GetFiles(filePath, "EOL_Testconfig*.xml");
                // If any of the lists is empty, indexing it throws, and the single message in the
                // catch covers every case. Text boxes filled before the failing lookup keep their
                // new values, and _eolTestConfigNameWithPath is only updated if all four files are
                // found.
                EOL_Textbox_Flashfile.Text = new FileInfo(eefFiles[0]).Name;
                EOL_Textbox_Snapshot.Text = new FileInfo(snapshotFiles[0]).Name;
                EOL_Textbox_CustLabel.Text = new FileInfo(pictureFiles[0]).Name;
                EOL_Textbox_EOL_Config.Text = new FileInfo(eolTestconfigFiles[0]).Name;
                // GetFullPath resolves the bare file name against the current directory, which is
                // the directory that was just searched, so this yields the found file's full path.
                // Note that the text boxes here show only file names, while the browse buttons
                // store full paths.
                _eolTestConfigNameWithPath = Path.GetFullPath(new FileInfo(eolTestconfigFiles[0]).Name);
            }
            catch {
                WriteDebug.UserMessage("Missing files for EOL-Test in this folder");
            }
        }

        /// <summary>
        /// Each browse handler stores the chosen folder as the new working directory before
        /// checking the extension. So a rejected file still moves the next dialog's starting
        /// folder. The extension check is case-sensitive, which means a file ending in ".EEF" is
        /// ignored.
        /// </summary>
        private void buttonEolEefFile_Click(object _sender, EventArgs _e)
        {
            var eefFile = new OpenFileDialog {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = "eef files (*.eef)|*.eef",
                FilterIndex = 1,
                Multiselect = false
            };
            if (eefFile.ShowDialog() != DialogResult.OK) return;
            Program.UserWorkingDirectory = Path.GetDirectoryName(eefFile.FileName);
            if (!Path.GetExtension(eefFile.FileName).Equals(".eef")) return;
            EOL_Textbox_Flashfile.Text = eefFile.FileName;
        }

        private void buttonEolSnapshot_Click(object _sender, EventArgs _e)
        {
            var snapshotFile = new OpenFileDialog {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = "Snapshot files (*.p)|*.p;",
                FilterIndex = 1,
                Multiselect = false
            };
            if (snapshotFile.ShowDialog() != DialogResult.OK) return;
            Program.UserWorkingDirectory = Path.GetDirectoryName(snapshotFile.FileName);
            if (!Path.GetExtension(snapshotFile.FileName).Equals(".p")) return;
            EOL_Textbox_Snapshot.Text = snapshotFile.FileName;
        }

        /// <summary>
        /// Unlike the other pickers, this one starts in the application's base directory, yet it
        /// still overwrites the shared working directory.
        /// </summary>
        private void buttonEolLabel_Click(object _sender, EventArgs _e)
        {
            var logoFile = new OpenFileDialog {
                InitialDirectory = AppDomain.CurrentDomain.BaseDirectory,
                Filter = "Logo files (*.bmp)|*.bmp;",
                FilterIndex = 1,
                Multiselect = false
            };
            if (logoFile.ShowDialog() != DialogResult.OK) return;
            Program.UserWorkingDirectory = Path.GetDirectoryName(logoFile.FileName);
            if (!Path.GetExtension(logoFile.FileName).Equals(".bmp")) return;
            EOL_Textbox_CustLabel.Text = logoFile.FileName;
        }

        /// <summary>
        /// The only browse handler that also sets _eolTestConfigNameWithPath, which is the path
        /// EolLoadTestconfigXml decrypts. The other three only change their text box.
        /// </summary>
        private void buttonEolConfig_Click(object _sender, EventArgs _e)
        {
            var eolConfig = new OpenFileDialog {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = "EOL-Config files (*.xml)|*.xml;",
                FilterIndex = 1,
                Multiselect = false
            };
            if (eolConfig.ShowDialog() != DialogResult.OK) return;
            Program.UserWorkingDirectory = Path.GetDirectoryName(eolConfig.FileName);
            if (!Path.GetExtension(eolConfig.FileName).Equals(".xml")) return;
            EOL_Textbox_EOL_Config.Text = eolConfig.FileName;
            _eolTestConfigNameWithPath = eolConfig.FileName;
        }

        /// <summary>
        /// When a caller omits the optional arguments, the CallerMemberName and CallerLineNumber
        /// attributes fill them with the calling member's name and source position, so the message
        /// shows where the state problem was raised.
        /// </summary>
        private static void EolNotifyStateException(string _message, [CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0 )
        {
            WriteDebug.UserMessage("EOL-Test EolNotifyStateException(): " + _message + " from " + _callerId + " " + _callerLine);
        }

        /// <summary>
        /// Only arms a run: it sets the start flag and the INIT state. Resetting the stopwatch
        /// stops it and sets it to zero, so the time uploaded later covers only this run.
        /// </summary>
        private void button_EOL_Start_Click(object _sender, EventArgs _e)
        {
            _startEolTest = true;
            _eolTestStatus = EolTestStates.INIT;
            _stopwatchEolTestTimer.Reset();
        }

        /// <summary>
        /// Converts the slider percentage into a speed: percent × project max ÷ 100. For project
        /// "1-2-1", the max is 11, so 50% gives 5.5 and is written. 4% gives 0.44, which is not
        /// written, although the label still shows "4 %". Only values strictly between 0.5 and 12.5
        /// reach the ECU, so 105% of 11, which is 11.55, still passes.
        /// </summary>
        private void trackBarSpeedEco_Scroll(object _sender, EventArgs _e)
        {
            var speedValue = (trackBarSpeedEco.Value*GetVehiclesMaxAllowedSpeedFromProjectCode(SessionSetup.getCurrentUserOemId() +
                    "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()))/100.0;
            labelSpeedEco.Text = trackBarSpeedEco.Value + " %";
            if (!(speedValue > 0.5 && speedValue < 12.5)) return;
            Variables.SafeWriteToEcu("APP_C_Ride_Mode_0_Speed_Limit", speedValue);
        }

        /// <summary>
        /// Same conversion and limits as the Eco slider, but it writes ride mode 1.
        /// </summary>
        private void trackBarSpeedCustom_Scroll(object _sender, EventArgs _e)
        {
            var speedValue = (trackBarSpeedCustom.Value * GetVehiclesMaxAllowedSpeedFromProjectCode(SessionSetup.getCurrentUserOemId() +
                    "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()))/100.0;
            labelSpeedCustom.Text = trackBarSpeedCustom.Value + " %";
            if (!(speedValue > 0.5 && speedValue < 12.5)) return;
            Variables.SafeWriteToEcu("APP_C_Ride_Mode_1_Speed_Limit", speedValue);
        }

        /// <summary>
        /// Same conversion and limits, for ride mode 2.
        /// </summary>
        private void trackBarSpeedSport_Scroll(object _sender, EventArgs _e)
        {
            var speedValue = (trackBarSpeedSport.Value * GetVehiclesMaxAllowedSpeedFromProjectCode(SessionSetup.getCurrentUserOemId() +
                   "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()))/100.0;

            labelSpeedSport.Text = trackBarSpeedSport.Value + " %";
            if (!(speedValue > 0.5 && speedValue < 12.5)) return;
            Variables.SafeWriteToEcu("APP_C_Ride_Mode_2_Speed_Limit", speedValue);
        }

        /// <summary>
        /// Same conversion and limits, for ride mode 3.
        /// </summary>
        private void trackBarSpeedWheely_Scroll(object _sender, EventArgs _e)
        {
            var speedValue = (trackBarSpeedWheely.Value * GetVehiclesMaxAllowedSpeedFromProjectCode(SessionSetup.getCurrentUserOemId() +
                   "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()))/100.0;

            labelSpeedWheely.Text = trackBarSpeedWheely.Value + " %";
            if (!(speedValue > 0.5 && speedValue < 12.5)) return;
            Variables.SafeWriteToEcu("APP_C_Ride_Mode_3_Speed_Limit", speedValue);
        }


        /// <summary>
        /// The key has the form OEM-client-project, built from the session IDs, for example
        /// "1-2-3". Any key not listed, including an empty one, falls back to 10.39, the same value
        /// as "1-2-2" and "1-2-4".
        /// </summary>
        private static double GetVehiclesMaxAllowedSpeedFromProjectCode(string _vehicleProject)
        {
            switch (_vehicleProject) {
                case "1-2-1":
                case "1-2-3":
                    return 11;
                case "1-2-2":
                case "1-2-4":
                    return 10.39;
                case "1-2-5":
                case "1-2-6":
                    return 9.89;
                default:
                    return 10.39;
            }
        }




        /// <summary>
        /// Reverses the slider mapping: percent = 100 × stored speed ÷ project max, rounded by
        /// Convert.ToInt32. For example, 5.5 with a max of 11 gives 50. Setting TrackBar.Value from
        /// code does not raise Scroll, so this sync does not write the values back to the ECU.
        /// </summary>
        private void SynchIxrevanTrackBars()
        {
            try {
                if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE ||
                    ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR) {
                    var speedLimitValueRaw =
                        Convert.ToInt32(100*Variables.GetDoubleFromDb("APP_C_Ride_Mode_0_Speed_Limit",2500)/GetVehiclesMaxAllowedSpeedFromProjectCode(
                            SessionSetup.getCurrentUserOemId() + "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()));
                    // Only the upper bound is clamped. A stored 12 with a max of 11 gives 109,
                    // which is cut to 105. A result outside the trackbar's range would throw when
                    // assigned, and the catch then marks all four labels as not connected,
                    // including ones already filled.
                    if (speedLimitValueRaw > 105) {
                        speedLimitValueRaw = 105;
                    }
                    trackBarSpeedEco.Value = speedLimitValueRaw;
                    labelSpeedEco.Text = trackBarSpeedEco.Value + " %";
                    speedLimitValueRaw =
                        Convert.ToInt32(100*Variables.GetDoubleFromDb("APP_C_Ride_Mode_1_Speed_Limit",2500)/GetVehiclesMaxAllowedSpeedFromProjectCode(
                            SessionSetup.getCurrentUserOemId() + "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()));
                    if (speedLimitValueRaw > 105) {
                        speedLimitValueRaw = 105;
                    }
                    trackBarSpeedCustom.Value = speedLimitValueRaw;
                    labelSpeedCustom.Text = trackBarSpeedCustom.Value + " %";
                    speedLimitValueRaw =
                        Convert.ToInt32(100*Variables.GetDoubleFromDb("APP_C_Ride_Mode_2_Speed_Limit",2500)/GetVehiclesMaxAllowedSpeedFromProjectCode(
                            SessionSetup.getCurrentUserOemId() + "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()));
                    if (speedLimitValueRaw > 105) {
                        speedLimitValueRaw = 105;
                    }
                    trackBarSpeedSport.Value = speedLimitValueRaw;
                    labelSpeedSport.Text = trackBarSpeedSport.Value + " %";
                    speedLimitValueRaw =
                        Convert.ToInt32(100*Variables.GetDoubleFromDb("APP_C_Ride_Mode_3_Speed_Limit",2500)/GetVehiclesMaxAllowedSpeedFromProjectCode(
                            SessionSetup.getCurrentUserOemId() + "-" + SessionSetup.getCurrentUserClientId() + "-" + SessionSetup.getcurrentUserProjectId()));
                    if (speedLimitValueRaw > 105) {
                        speedLimitValueRaw = 105;
                    }
                    trackBarSpeedWheely.Value = speedLimitValueRaw;
                    labelSpeedWheely.Text = trackBarSpeedWheely.Value + " %";
                } else {

                    // Outside app mode and the prepare-GUI state, the sliders keep their last
                    // positions and only the labels show that there is no connection.
                    labelSpeedEco.Text = Properties.Resources.str_Not_connected;
                    labelSpeedCustom.Text = Properties.Resources.str_Not_connected;
                    labelSpeedSport.Text = Properties.Resources.str_Not_connected;
                    labelSpeedWheely.Text = Properties.Resources.str_Not_connected;
                }
            }
            catch (Exception exception) {
                // Overwrites the labels of all four sliders, even those that were already updated
                // before the failure.
                WriteDebug.DeveloperMessage("Catching in SynchIxrevanTrackBars(): " + exception);
                labelSpeedEco.Text = Properties.Resources.str_Not_connected;
                labelSpeedCustom.Text = Properties.Resources.str_Not_connected;
                labelSpeedSport.Text = Properties.Resources.str_Not_connected;
                labelSpeedWheely.Text = Properties.Resources.str_Not_connected;
            }
        }



        /// <summary>
        /// Enter fires whenever focus moves into the group box, so this warning is shown each time
        /// the user tabs or clicks into it. It offers only an OK button, and the answer is not
        /// used.
        /// </summary>
        private void groupBox1_Enter(object _sender, EventArgs _e)
        {
            Messagebox.AskQuestion(Properties.Resources.str_This_function_is_supposed_to_adapt_the + "\n" +
                                        Properties.Resources.str_Check_the_vehicle_speed_before + "\n" +
                                        Properties.Resources.str_You_are_responsible_for_the_road_legal + "\n" +
                                        Properties.Resources.str_Do_not_move_the_sliders_if_you_do_not,
                                        Properties.Resources.str_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Called from the PrintLabel button on the licensing page. If the user cancels, or picks a
        /// file whose extension is not ".bmp", nothing is printed. Once a file is accepted with OK,
        /// the working directory is updated either way.
        /// </summary>
        private void SelectCustomlogoandPrint()
        {
            var logoFile = new OpenFileDialog {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = "Logo files (*.bmp)|*.bmp;",
                FilterIndex = 1,
                Multiselect = false
            };

            if (logoFile.ShowDialog() != DialogResult.OK) return;
            Program.UserWorkingDirectory = Path.GetDirectoryName(logoFile.FileName);
            if (!Path.GetExtension(logoFile.FileName).Equals(".bmp")) return;

            string customLogofilename = logoFile.FileName;
            // The label text is fixed here, and only the logo file varies from one print to the
            // next.
            QRCodeLabel_2x39x19_with_Customlogo("CAB EOS1/300", customLogofilename);
        }
    }
}
