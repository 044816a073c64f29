/*
 * Supports the dataset editor, the file encryption toolbox, the license web tab and the start of a
 * PE update on the main form. Snapshots are decrypted into lines of the form NAME=VALUE;rest and
 * checked for that line format, for hardware type and for user-role permission. They are then
 * written into column 2 of dataGridViewDse, where metroButtonDiff_Click colours each row by
 * comparing column 1 with column 2. On the license tab, submit-button mouse-downs capture form
 * data into _enteredProductionData and _reWriteSubmitted, and the next page load uses them. Start
 * arms the PE update state machine, and PE_Service_Tab_Handler then drives PeUpdate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;
using MetroFramework;
using MetroFramework.Forms;
using System.Text.RegularExpressions;
using System.Data;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Security.Principal;
using System.IO.Compression;
using System.Drawing;

namespace Enable_Tool_NG
{
    /// <summary>
    ///     Main form of Enable Tool
    /// </summary>
    partial class Form1 : MetroForm
    {
        /// <summary>
        /// Lets the user pick a snapshot, decrypts it and fills column 2 of dataGridViewDse with
        /// its values, matched to rows by the name in column 0. Both the line-format check and the
        /// hardware/role check must pass before the grid is touched, and each failure shows its own
        /// message. The diff colouring runs at the end on every path, including a cancelled dialog.
        /// </summary>
        void MetroButtonReloadDseRight(object _sender, EventArgs _e)
        {
            // Multiselect is on, but only FileName, the first selected file, is read below.
            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = Resources.str_Snaphot_files,
                FilterIndex = 1,
                Multiselect = true
            };

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The chosen folder becomes the start folder for later file dialogs.
                Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog1.FileName);
              
                EncryptedFileLocationText.Text = openFileDialog1.FileName;
                // Decryption yields one string per line; a null result fails both checks below,
                // since each returns false on null.
                string[] loadedFile = DecryptFile.DecryptPFile(openFileDialog1.FileName);
                bool sigValid = CheckIfValidSnapshot(loadedFile);

                if (!sigValid)
                {
                    //signature not valid
                    Messagebox.AskQuestion(Resources.str_This_snapshot_was_not_signed_properly, Resources.str_Nope, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // This check runs even when the format check already failed, so one bad file can
                // show both messages.
                bool snapshotValid = DseCheckSnapshotOemClientProjectId(loadedFile);
                if (!snapshotValid)
                {
                    // The snapshot's hardware type or OEM/Sub/Project ids did not pass
                    // DseCheckSnapshotOemClientProjectId for the current role.
                    Messagebox.AskQuestion(Resources.str_This_snapshot_does_not_match_your, Resources.str_Nope, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                if ((sigValid) && (snapshotValid))
                {
                    // The column's Name takes the snapshot's file name, identifying which file
                    // filled it.
                    dataGridViewDse.Columns[2].Name = Path.GetFileName(openFileDialog1.FileName);

                    if (loadedFile != null)
                    {
                        foreach (string s in loadedFile)
                        {
                            // Lines without ';' are skipped; only the text before the first ';'
                            // holds NAME=VALUE, and the rest of the line is ignored.
                            if (!s.Contains(";")) continue;
                            string s1 = s.Split(';')[0];
                            if (s1 == null) continue;
                            // Splitting at the last '=' means 'A=B=3' gives name 'A=B' and value
                            // '3'; for 'Gain=1,5' the length is 8 and loc is 4, so the value is
                            // the 3 characters '1,5'.
                            int loc = s1.LastIndexOf("=", StringComparison.Ordinal);
                            string loadedVariableName = s1.Substring(0, loc);
                            string loadedVariableValue = s1.Substring(loc + 1, s1.Length - 1 - loc);

                            double loadedVddValue;
                            // Comma decimals are normalised before an invariant-culture parse, so
                            // '1,5' reads as 1.5; the grid cell still receives the raw text.
                            double.TryParse(loadedVariableValue.Replace(',', '.'),
                                            NumberStyles.Float,
                                            CultureInfo.InvariantCulture,
                                            out loadedVddValue);


                            // Every row whose name cell equals the loaded name gets the value, so
                            // duplicate names in the grid all receive it; names with no matching
                            // row are dropped.
                            foreach (DataGridViewRow t in dataGridViewDse.Rows)
                            {
                                if (t.Cells[0].Value.Equals(loadedVariableName))
                                {
                                    t.Cells[2].Value = loadedVariableValue;
                                }
                            }
                        }
                    }
                    else
                    {
                        Messagebox.AskQuestion(Resources.str_This_was_not_valid_snapshot, Resources.str_Ooops, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // Called with null arguments because the diff handler does not use them; it recolours
            // rows and, with show-diff-only on, removes rows whose two values match.
            metroButtonDiff_Click(null, null);
            dataGridViewDse.ClearSelection();
        }

        /// <summary>
        /// Compares the OEM, Sub, ClientID, VConfig Parameters of a Snapshot against the User Role.
        /// Used for Snapshot Display in ProdInfo Tab. 
        /// </summary>
        /// <param name="_snapshot">Snapshot for check</param>
        /// <returns>bool True=Match; False=Mismatch</returns>
        /// 
        static bool DseCheckSnapshotOemClientProjectId(string[] _snapshot)
        {
            // All four values start empty and are only set by matching lines, so a snapshot
            // without PROD_M_HW_Type reaches the hardware comparison with an empty value.
            string snapOEM     = "";
            string snapSub     = "";
            string snapClient  = "";
            string snapHWType  = "";

            if (_snapshot == null)
                return false;

            foreach (string snapLine in _snapshot)
            {
                // Same parsing as the loader: text before the first ';', split at the last '='.
                // Lines without '=' are skipped here.
                if (!snapLine.Contains(';'))
                    continue;
                string splitLine1 = snapLine.Split(';')[0];
                if (splitLine1 == null)
                    continue;

                int loc = splitLine1.LastIndexOf("=", StringComparison.Ordinal);
                if (loc < 0)
                    continue;
                string loadedVariableName = splitLine1.Substring(0, loc);
                string loadedVariableValue = splitLine1.Substring(loc + 1, splitLine1.Length - 1 - loc);

                // If a name appears more than once, the last occurrence wins because each match
                // overwrites the field.
                if (loadedVariableName.Equals("BSW_C_BSW_ET_Auth_Client_OEM_ID"))
                {
                    snapOEM = loadedVariableValue.Trim();
                }
                if (loadedVariableName.Equals("BSW_C_BSW_ET_Auth_Client_Sub_ID"))
                {
                    snapSub = loadedVariableValue.Trim();
                }
                if (loadedVariableName.Equals("BSW_C_BSW_ET_Auth_Client_Project_ID"))
                {
                    snapClient = loadedVariableValue.Trim();
                }
                if (loadedVariableName.Equals("PROD_M_HW_Type"))
                {
                    snapHWType = loadedVariableValue.Trim();
                }
            }

            //check snapshot is for expected HW Type
            if (!snapHWType.Equals(VariableConfigXmlProvider.HWType.ToString()))
            {
                // The hardware type is compared as text against the configured HWType's
                // ToString(). The logged message names the configured type through
                // Helpers.GetHwTypeString.
                WriteDebug.DeveloperMessage("Selected snapshot was taken from " + Helpers.GetHwTypeString(VariableConfigXmlProvider.HWType));
                // A hardware mismatch returns false before the role permission is consulted.
                return false;
            }

            //check if oem, client, project listed in snapshot is allowed in VariableConfig.xml for given user role
            else if (SessionSetup.checkVariableConfigAgainstDatabasePermission(SessionSetup.getCurrentUserRole(), snapOEM, snapSub, snapClient, "CheckSnapshotOemClientProjectId()"))
                return true;
            else
                return false;
            
        }

        /// <summary>
        /// Colours every row. Cells holding an empty string in column 1 or 2 turn dark grey. The
        /// name cell turns turquoise when either side is empty, lime green when both are equal and
        /// gold when they differ. Equality uses Equals on the cell values, so '1.5' and '1.50'
        /// count as different. With checkBoxDseShowDiffOnly checked, matching rows are then
        /// removed. Any exception is logged and ends the pass, leaving later rows as they were.
        /// </summary>
        void metroButtonDiff_Click(object _sender, EventArgs _e)
        {
            try
            {
            foreach (DataGridViewRow t in dataGridViewDse.Rows)
            {
                    if (t.Cells[1].Value.Equals(""))
                    {
                        t.Cells[1].Style.BackColor = Color.DarkGray;
                    }

                    if (t.Cells[2].Value.Equals(""))
                    {
                        t.Cells[2].Style.BackColor = Color.DarkGray;
                    }

                // An empty side takes precedence, so a row with both sides empty is turquoise
                // rather than green.
                if ((t.Cells[1].Value.Equals("")) || (t.Cells[2].Value.Equals("")))
                {
                   t.Cells[0].Style.BackColor = Color.Turquoise;
                }
                else if (t.Cells[1].Value.Equals(t.Cells[2].Value))
                {
                   t.Cells[0].Style.BackColor = Color.LimeGreen;
                }
                else
                {
                    t.Cells[0].Style.BackColor = Color.Gold;
                }
            }

            for (int i = 0; i < (dataGridViewDse.Rows.Count); i++)
            {
                // Iterating a ToList copy lets rows be removed from the grid while the loop runs.
                foreach (DataGridViewRow t in dataGridViewDse.Rows.Cast<DataGridViewRow>().ToList())
                {
                    if (t.Cells[1].Value.Equals(t.Cells[2].Value))
                    {
                        if (checkBoxDseShowDiffOnly.Checked)
                        {
                            // Only equal rows are removed, and only while show-diff-only is
                            // checked; this handler never adds them back.
                            dataGridViewDse.Rows.Remove(t);
                        }
                    }
                }
            }
            dataGridViewDse.ClearSelection();
        }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching in metroButtonDiff_Click: " + ex);
            }
        }

        /// <summary>
        /// Checking the box reruns the diff so matching rows are removed; unchecking only clears
        /// the selection and does not restore removed rows.
        /// </summary>
        void checkBoxDseShowDiffOnly_CheckedChanged(object _sender, EventArgs _e)
        {
            if (checkBoxDseShowDiffOnly.Checked)
            {
                metroButtonDiff_Click(null, null);
            }
            dataGridViewDse.ClearSelection();
        }

        /// <summary>
        /// Writes an edited cell to the controller when focus leaves it. Nothing is written unless
        /// the session is licensed and the connection is in app mode; otherwise the edit stays only
        /// in the grid. The selection is cleared in every case that does not throw.
        /// </summary>
        void DataGridDseCellLeave(object _sender, DataGridViewCellEventArgs _e)
        {
            try
            {
                if (LicenseCheckLocal.CheckLicensedSession())
                {
                    if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                    {
                        // Holding Escape while leaving counts as cancelling: the cell is
                        // overwritten with the invalid-value text instead of being written.
                        bool pressedKey = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape);
                        if ((dataGridViewDse.Rows[_e.RowIndex].Cells[_e.ColumnIndex].Value != null) && (!pressedKey))
                        {
                            // The variable name always comes from column 0 of the same row,
                            // whichever column was edited.
                            string name = dataGridViewDse.Rows[_e.RowIndex].Cells[0].Value.ToString();
                            string datatext = dataGridViewDse.Rows[_e.RowIndex].Cells[_e.ColumnIndex].Value.ToString();
                            try
                            {
                                double data = double.NaN;
                                // '0,25' becomes '0.25' and is written as 0.25; text that does not
                                // parse replaces the cell with the invalid-value message and
                                // nothing is sent.
                                if (double.TryParse(datatext.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out data))
                                {
                                    Variables.SafeWriteToEcu(name, data);
                                }
                                else
                                {
                                    dataGridViewDse.Rows[_e.RowIndex].Cells[_e.ColumnIndex].Value = Resources.str_invalid_value_entered;
                                }

                            }
                            catch
                            {
                                // An exception from parsing or writing also marks the cell invalid
                                // instead of reaching the outer handler.
                                dataGridViewDse.Rows[_e.RowIndex].Cells[_e.ColumnIndex].Value = Resources.str_invalid_value_entered;
                            }
                        }
                        else
                        {
                            // An empty cell or a held Escape key both end here.
                            dataGridViewDse.Rows[_e.RowIndex].Cells[_e.ColumnIndex].Value = Resources.str_invalid_value_entered;
                        }
                    }
                }

                dataGridViewDse.ClearSelection();
            }
            catch (Exception ex)
            {
                // Other failures are reported to the user with the row's variable name and the
                // exception message.
                WriteDebug.UserMessage(Resources.str_Couldn_write_value_to_variable +
                                        dataGridViewDse.Rows[_e.RowIndex].Cells[0].Value + Resources.str_reason + ex.Message);
            }
        }

        /// <summary>
        /// Handles mouse-downs in the grid by hit-testing the pointer position. A right-click in
        /// app mode copies column 2 into column 1 and writes that value to the controller. A
        /// left-click opens the clicked cell for editing. Both end with a diff pass and a cleared
        /// selection, and exceptions are only logged for developers.
        /// </summary>
        void DataGridDseMouseDown(object _sender, MouseEventArgs _e)
        {
                try
                {
                    var hitTest = dataGridViewDse.HitTest(_e.X, _e.Y);

                    // Header and empty-area hits report a negative row or column index, so they do
                    // nothing.
                    if ((hitTest.RowIndex < 0) || (hitTest.ColumnIndex < 0))
                        return;

                    DataGridViewCell variableNameCell = dataGridViewDse.Rows[hitTest.RowIndex].Cells[0];
                    string VariableName = variableNameCell.Value.ToString();
                    
                    

                    if (_e.Button == MouseButtons.Right)
                    {
                      if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            // Show-diff-only is turned off first; otherwise the row, which now has
                            // equal values, would be removed by the diff pass at the end.
                            checkBoxDseShowDiffOnly.Checked = false;
                            // The grid copy happens before the write, so column 1 shows the new
                            // value even when the controller write fails.
                            dataGridViewDse.Rows[hitTest.RowIndex].Cells[1].Value = dataGridViewDse.Rows[hitTest.RowIndex].Cells[2].Value;
                            string name = dataGridViewDse.Rows[hitTest.RowIndex].Cells[0].Value.ToString();
                            string datatext = dataGridViewDse.Rows[hitTest.RowIndex].Cells[2].Value.ToString();
                            try
                            {
                                double data = double.NaN;
                                // Same comma-to-dot invariant parse as a manual edit; on success
                                // the user is told the value was copied right to left.
                                if (double.TryParse(datatext.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out data))
                                {
                                    Variables.SafeWriteToEcu(name, data);
                                    WriteDebug.UserMessage(Resources.str_Copy_value_right_to_left);
                                }
                                else
                                {
                                    WriteDebug.UserMessage(Resources.str_Copy_value_right_to_left_didn_work);
                                }
                            }
                            catch
                            {
                                WriteDebug.UserMessage(Resources.str_Copy_value_right_to_left_didn_work);
                            }
                        }
                    }

                    // A right-click falls through to here too, but only the left button starts
                    // editing.
                    if (_e.Button == MouseButtons.Left)
                    {
                        DataGridViewCell cellToEdit = dataGridViewDse.Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex];
                        // Making the cell current before BeginEdit(true) puts it in edit mode with
                        // its whole text selected.
                        dataGridViewDse.CurrentCell = cellToEdit;
                        dataGridViewDse.BeginEdit(true);
                    }

                    // Runs for every button, so colours reflect the copied value at once.
                    metroButtonDiff_Click(null, null);
                    dataGridViewDse.ClearSelection();
                    }
                    catch(Exception ex)
                    {
                        WriteDebug.DeveloperMessage("Catching in dataGridDseMouseDown: " + ex);
                    }
        }

        /// <summary>
        /// Collects the NAME text of every variable in the master XML, reading the root's children
        /// as groups and each group's children as variables. Names come back in document order and
        /// duplicates are kept. A null document is logged and yields null rather than an empty
        /// list, so callers must test for null.
        /// </summary>
        internal static List<string> GetAllVariablesNamesFromMasterXml(XmlDocument _masterXmlFile)
        {
            List<string> allVariablesNames = new List<string>();
            if (_masterXmlFile == null)
            {
                WriteDebug.DeveloperMessage("Error in GetAllVariablesNamesFromMasterXml _masterXmlFile == null)");
                return null;
            }
            XmlNode root = _masterXmlFile.DocumentElement;
            XmlNodeList variableGroups = root.ChildNodes;
            foreach (XmlNode variableGroup in variableGroups)
            {
                foreach (XmlNode variable in variableGroup.ChildNodes)
                {
                    // A variable node without a NAME child makes the indexer return null, and
                    // reading InnerText then throws.
                    allVariablesNames.Add(variable["NAME"].InnerText);
                }
            }
            return allVariablesNames;
        }

        /// <summary>
        /// Reacts to each finished page load in the license tab according to the page's path. Home
        /// and user pages are filled by LoadLicensingData. The review page, and the comparison page
        /// after a rewrite, write the production data captured on the preceding mouse-down to the
        /// controller, together with the license number shown on the page.
        /// </summary>
        void LicenseTabWebsiteLoadCompleted_Event(object _sender, WebBrowserDocumentCompletedEventArgs _e)
        {
            // Attached on every completed load so that the handler sits on the current document's
            // body.
            webBrowserLicenseTab.Document.Body.MouseDown += new HtmlElementEventHandler(LicenseTab_MouseDown);
               
            // Paths are matched with Contains, so any path containing the page name selects that
            // branch.
            if (_e.Url.AbsolutePath.Contains("home.php"))
            {
                LoadLicensingData.LoadHomePage(webBrowserLicenseTab);

            }
            else if (_e.Url.AbsolutePath.Contains("UserPage.php"))
            {
                LoadLicensingData.LoadUserPage(webBrowserLicenseTab);
            }
            else if (_e.Url.AbsolutePath.Contains("ReviewEnteredValues.php"))
            {
                HtmlElement generatedLicenseNumberBox;
                generatedLicenseNumberBox = webBrowserLicenseTab.Document.GetElementById("GeneratedLicense");

                // Without a GeneratedLicense element nothing is written and no navigation happens.
                if (generatedLicenseNumberBox != (HtmlElement)null)
                {
                    string generatedLicenseNumber = generatedLicenseNumberBox.InnerText;

                   
                    // _enteredProductionData was captured when the StoreData submit button was
                    // pressed, before this page loaded.
                    LoadLicensingData.WriteProductionDataToController(_enteredProductionData);
                     
                        double _licenseNumber;
                        bool _isDouble = double.TryParse(generatedLicenseNumber, out _licenseNumber);
                        if (_isDouble)
                        {
                            // The license number is stored in PROD_M_Prod_Immo; the result only
                            // decides which message the user sees.
                            bool success = Variables.SafeWriteToEcu("PROD_M_Prod_Immo", Convert.ToDouble(generatedLicenseNumber));
                            if (success)
                            {
                                WriteDebug.UserMessage("Prod-Data updated");
                            }
                            else
                            {
                                WriteDebug.UserMessage("Prod-Data update failed");
                            }
                        }
                        
                        // The browser then moves on to the comparison page, whose load is handled
                        // by the next branch.
                        webBrowserLicenseTab.Navigate("https://" + CryptoDb.GetString("webServerLicensing") + "/CompareValues.php");
                        
                    
                }

            }
            else if (_e.Url.AbsolutePath.Contains("CompareValues.php"))
            {
                // _reWriteSubmitted is set by a RewriteData click. Only then does this load write
                // data, and the flag is cleared afterwards so later loads of the page only refill
                // the comparison.
                if (_reWriteSubmitted)
                {
                    HtmlElement generatedLicenseNumberBox;
                    generatedLicenseNumberBox = webBrowserLicenseTab.Document.GetElementById("LicenseNumber");

                    // Here the number comes from the LicenseNumber element instead of
                    // GeneratedLicense.
                    string generatedLicenseNumber = generatedLicenseNumberBox.InnerText;
                    
                    LoadLicensingData.WriteProductionDataToController(_enteredProductionData);

                    double _licenseNumber;
                    bool _isDouble = double.TryParse(generatedLicenseNumber, out _licenseNumber);
                    if (_isDouble)
                    {
                        bool success = Variables.SafeWriteToEcu("PROD_M_Prod_Immo", Convert.ToDouble(generatedLicenseNumber));
                        if (success)
                        {
                            WriteDebug.UserMessage(Resources.str_Prod_Data_updated);
                        }
                        else
                        {
                            WriteDebug.UserMessage(Resources.str_Prod_Data_update_failed);
                        }
                    }
                    _reWriteSubmitted = false;
                }
                // The comparison values are refilled on every load of this page, with or without a
                // rewrite.
                LoadLicensingData.FillComparisonValues(webBrowserLicenseTab);
            }
        }

        /// <summary>
        /// Inspects left-clicks in the license page to capture form data before a submit navigates
        /// away. The StoreData and RewriteData submit buttons store the page's values in
        /// _enteredProductionData, and RewriteData also sets _reWriteSubmitted for the
        /// comparison-page branch. RefreshPage reloads the comparison page, and a PrintLabel button
        /// starts label printing. Any other button value, including combinations, reaches the
        /// default case and throws ArgumentOutOfRangeException.
        /// </summary>
        void LicenseTab_MouseDown(object _sender, HtmlElementEventArgs _e)
        {
            switch (_e.MouseButtonsPressed)
            {
                case MouseButtons.Left:
                    HtmlElement element = webBrowserLicenseTab.Document.GetElementFromPoint(_e.ClientMousePosition);

                    // Elements are matched on both type and id, each ignoring case.
                    if ((element != (HtmlElement)null) && ("submit".Equals(element.GetAttribute("type"), StringComparison.OrdinalIgnoreCase)) &&
                                                        ("StoreData".Equals(element.GetAttribute("id"), StringComparison.OrdinalIgnoreCase)))
                    {
                        
                        // The review page is read from the form now, because the submit replaces
                        // this document.
                        _enteredProductionData = LoadLicensingData.GetProductionData(webBrowserLicenseTab);
                
                    }
                    else if ((element != (HtmlElement)null) && ("submit".Equals(element.GetAttribute("type"), StringComparison.OrdinalIgnoreCase)) &&
                                                        ("RewriteData".Equals(element.GetAttribute("id"), StringComparison.OrdinalIgnoreCase)))
                    {
                        // A rewrite takes its values from the comparison table instead of the
                        // entry form.
                        _enteredProductionData = LoadLicensingData.GetProductionDataFromComparisonTable(webBrowserLicenseTab);
                        _reWriteSubmitted = true;
                    }
                    else if ((element != (HtmlElement)null) && ("submit".Equals(element.GetAttribute("type"), StringComparison.OrdinalIgnoreCase)) &&
                                                        ("RefreshPage".Equals(element.GetAttribute("id"), StringComparison.OrdinalIgnoreCase)))
                    {
                            webBrowserLicenseTab.Navigate("https://" + CryptoDb.GetString("webServerLicensing") + "/CompareValues.php");
                    }
                    else if ((element != (HtmlElement)null) && ("button".Equals(element.GetAttribute("type"), StringComparison.OrdinalIgnoreCase)) &&
                                                        ("PrintLabel".Equals(element.GetAttribute("id"), StringComparison.OrdinalIgnoreCase)))
                    {
                        // PrintLabel is matched as type 'button', not 'submit', so it triggers no
                        // navigation of its own.
                        SelectCustomlogoandPrint();
                    }
                    break;                 
                case MouseButtons.Right:
                case MouseButtons.Middle:
                case MouseButtons.XButton1:
                case MouseButtons.XButton2:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        #region E-File -> M-File MANUALLY PARSING
        /// <summary>
        /// Builds an encryptable snapshot from plain lines: a signature header, then every line
        /// that contains none of '_M_', '_MEM_', 'BSW_C_BSW_ET' or 'PROD_', then a signature
        /// footer. The match is a case-sensitive substring test anywhere in the line, so
        /// 'PROD_M_HW_Type=3;' is removed and so is 'X=1;see _M_ note'.
        /// </summary>
        static string[] prepare_pFile(string[] _snapshotLines)
        {
            List<string> rawlinelist = new List<string>(_snapshotLines);
            List<string> preparedlinelist = new List<string>();
            List<string> blacklistedWords = new List<string>();
            blacklistedWords.Add("_M_");
            blacklistedWords.Add("_MEM_");
            blacklistedWords.Add("BSW_C_BSW_ET");
            blacklistedWords.Add("PROD_");


            // Header and footer come from CreateSnapshotClass, so an empty input still yields two
            // lines.
            preparedlinelist.Add(CreateSnapshotClass.GenerateSnapshotSignatureHeader());
            foreach (string line in rawlinelist)
            {
                bool isContaining = false;
                foreach (string blackedWord in blacklistedWords)
                {
                    if (line.Contains(blackedWord))
                    {
                        isContaining = true;
                    }
                }
                // A line is kept only if no listed substring matched; one match is enough to drop
                // it.
                if (!isContaining)
                {
                    preparedlinelist.Add(line);
                }
            }
            preparedlinelist.Add(CreateSnapshotClass.GenerateSnapshotSignatureFooter());

            return preparedlinelist.ToArray();
        }

        /// <summary>
        /// Strips the snapshot-control and client auth lines from a decrypted snapshot before it is
        /// kept or saved. For role "911" the list stays empty and every line is copied unchanged.
        /// Matching is by substring, so any line that mentions one of these names is removed.
        /// </summary>
        static string[] RemoveHiddenInfofromPfile(string[] _snapshotLines)
        {
            List<string> rawlinelist = new List<string>(_snapshotLines);
            List<string> preparedlinelist = new List<string>();
            List<string> blacklistedWords = new List<string>();
            if (!SessionSetup.getCurrentUserRole().Equals("911"))
            {
                // normal users should not see this info in DSE of PC-Tool
                blacklistedWords.Add("BSW_C_BSW_ET_Snapshot_Control_Write");
                blacklistedWords.Add("BSW_C_BSW_ET_Auth_Client_OEM_ID");
                blacklistedWords.Add("BSW_C_BSW_ET_Auth_Client_Sub_ID");
                blacklistedWords.Add("BSW_C_BSW_ET_Auth_Client_Project_ID");
            }
            
            foreach (string line in rawlinelist)
            {
                bool isContaining = false;
                foreach (string blackedWord in blacklistedWords)
                {
                    if (line.Contains(blackedWord))
                    {
                        isContaining = true;
                    }
                }
                if (!isContaining)
                {
                    preparedlinelist.Add(line);
                }
            }
            
            return preparedlinelist.ToArray();
        }
        #endregion





        #region Browse File Buttons
        /// <summary>
        /// Decrypts a chosen .p snapshot or, for role "911", an encrypted XML file, then offers to
        /// save the plain result. Extensions are matched case-sensitively, so other spellings such
        /// as '.P' fall to the default case and nothing happens. Any exception is logged for
        /// developers only.
        /// </summary>
        void browseEncryptedFile_Click(object _sender, EventArgs _e)
        {
            try
            {
                OpenFileDialog openFileDialog2 = new OpenFileDialog
                {
                    InitialDirectory = Program.UserWorkingDirectory,
                    Filter = @"Emerge crypted (*.p, *.xml) | *.p;*.xml",
                    FilterIndex = 1,
                    Multiselect = false
                };

                if (openFileDialog2.ShowDialog() == DialogResult.OK)
                {
                    string fileExtension = Path.GetExtension(openFileDialog2.FileName);
                    switch (fileExtension)
                    {
                        case ".p":
                        {
                            Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog2.FileName);
                            EncryptedFileLocationText.Text = openFileDialog2.FileName;
                            string[] decryptedString;
                            decryptedString = DecryptFile.DecryptPFile(openFileDialog2.FileName);
                            // Only the line-format check gates the save; a failure clears
                            // _decryptedPfileText and shows the unsuccessful status.
                            bool sigSuccess = CheckIfValidSnapshot(decryptedString);

                            if (sigSuccess)
                            {
                                DecryptionStatusLabel.Text = Resources.str_Decryption_Status_Successful;
                                // Hidden auth lines are removed before the text is stored in the
                                // field and saved.
                                _decryptedPfileText = RemoveHiddenInfofromPfile(decryptedString);

                                SaveFileDialog saveFileDialog1 = new SaveFileDialog
                                {
                                    Filter = Resources.str_unencrypted_m_files,
                                    FilterIndex = 2,
                                    RestoreDirectory = true,
                                    FileName = Path.GetFileNameWithoutExtension(openFileDialog2.FileName)
                                };

                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    // Lines are joined with '\n' alone, with no trailing newline.
                                    File.WriteAllText(saveFileDialog1.FileName, string.Join("\n", _decryptedPfileText));
                                }
                            }
                            else
                            {
                                DecryptionStatusLabel.Text = Resources.str_Decryption_Status_Unsuccessful;
                                _decryptedPfileText = null;
                            }
                            break;
                        }
                        case ".xml":
                        {
                            // Other roles get a message and no file is read.
                            if (SessionSetup.getCurrentUserRole().Equals("911"))
                            {
                                Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog2.FileName);
                                EncryptedFileLocationText.Text = openFileDialog2.FileName;
                                // The status is set to successful right after this call, without
                                // any further check of the result.
                                XmlDocument decryptedFile = DecryptFile.DecryptEncryptedXmlFilesManually(
                                    openFileDialog2.FileName);
                                DecryptionStatusLabel.Text = Resources.str_Decryption_Status_Successful;
                                SaveFileDialog saveFileDialog1 = new SaveFileDialog
                                {
                                    Filter = "uncrpyted xml (*.xml) | *.xml",
                                    FilterIndex = 2,
                                    RestoreDirectory = true,
                                    FileName = Path.GetFileNameWithoutExtension(openFileDialog2.FileName) +
                                               "_decrypted"
                                };
                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    decryptedFile.Save(saveFileDialog1.FileName);
                                }
                            }
                            else
                            {
                                WriteDebug.UserMessage("Your current user role does not allow decryption");
                            }
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching in browseEncryptedFile_Click()" + ex.ToString());
            }
        }

        void BrowsePFileButton_Click(object _sender, EventArgs _e)
        {
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog
                {
                    InitialDirectory = Program.UserWorkingDirectory,
                    Filter = @"Emerge decrypted (*.m, *.xml) | *.m;*.xml",
                    FilterIndex = 1,
                    Multiselect = false
                };

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    
                    string fileExtension = Path.GetExtension(openFileDialog1.FileName);
                    switch (fileExtension)
                    {
                        // '.p' is accepted here too, although the dialog filter offers only .m and
                        // .xml.
                        case ".m":
                        case ".p":
                        {
                            Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog1.FileName);
                            EncryptedPFileLocationText.Text = openFileDialog1.FileName;
                            string[] encryptedString = File.ReadAllLines(openFileDialog1.FileName);
                            // The status reads successful before the save dialog opens, so it also
                            // shows success when the user cancels.
                            EncryptionStatusLabel.Text = Resources.str_Encryption_Status_Successful;
                            // _decryptedMfileText and _decryptedMfileName are fields and keep the
                            // prepared text and base name after the handler returns.
                            _decryptedMfileText = prepare_pFile(encryptedString);
                            _decryptedMfileName = Path.GetFileNameWithoutExtension(openFileDialog1.FileName);

                            // The save dialog starts with the source file's base name.
                            SaveFileDialog sf = new SaveFileDialog { Filter = Resources.str_Snaphot_files, FilterIndex = 2, RestoreDirectory = true, FileName = _decryptedMfileName };

                            if (sf.ShowDialog() == DialogResult.OK)
                            {
                                if (_decryptedMfileText != null)
                                {
                                    // The filtered lines, wrapped in the signature header and
                                    // footer, are encrypted as one '\n'-joined string.
                                    EncryptFile.EncryptPFileFromString(string.Join("\n", _decryptedMfileText), sf.FileName);
                                }
                            }
                            break;
                        }
                        case ".xml":
                        {
                            // XML encryption is limited to role "911"; other roles get a message.
                            if (SessionSetup.getCurrentUserRole().Equals("911"))
                            {
                                Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog1.FileName);
                                EncryptedPFileLocationText.Text = openFileDialog1.FileName;
                                SaveFileDialog sf = new SaveFileDialog
                                {
                                    Filter = "encrpyted xml (*.xml) | *.xml",
                                    FilterIndex = 2,
                                    RestoreDirectory = true,
                                    FileName = Path.GetFileNameWithoutExtension(openFileDialog1.FileName) + "_encrypted"
                                };
                                if (sf.ShowDialog() == DialogResult.OK)
                                {
                                   // The XML text is encrypted unfiltered; ReadAllLines drops the
                                   // original line endings and the lines are rejoined with '\n'.
                                   List <string> xmlLines = new List<string>(File.ReadAllLines(openFileDialog1.FileName));

                                    EncryptFile.EncryptPFileFromString(string.Join("\n", xmlLines), sf.FileName);
                                    EncryptionStatusLabel.Text = Resources.str_Encryption_Status_Successful;
                                }
                            }
                            else
                            {
                                WriteDebug.UserMessage("Your current user role does not allow encryption");
                            }
                            break;
                        }
                    }
                }             
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching in BrowsePFileButton_Click()" + ex.ToString());
            }
        }
        #endregion


        /// <summary>
        /// Checks only the line format, not any cryptographic signature. Every line must contain
        /// ';', and the text before the first ';' must contain '='. For example ['A=1;', 'B=2;x']
        /// passes, while a line 'A=1' or ';x' fails. A null array fails, and an empty array passes
        /// because no line can clear the flag.
        /// </summary>
        static bool CheckIfValidSnapshot(string[] _snapshot)
        {
            bool valid = true;
            if (_snapshot == null)
            {
                return false;
            }

            foreach (string t in _snapshot)
            {
                // Checking continues after a failure, but the result stays false.
                if (!t.Contains(';'))
                {
                    valid = false;
                    continue;
                }

                string s1 = t.Split(';')[0];
                if (s1 == null)
                    continue;
                int loc = s1.LastIndexOf("=", StringComparison.Ordinal);
                if (loc < 0)
                {
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Refreshes the PE service tab. While an update runs, it locks both file-selection buttons
        /// and advances the update through PeUpdate. Otherwise it unlocks them and enables Start
        /// only when both labels name files that exist.
        /// </summary>
        void PE_Service_Tab_Handler()
        {
            if (peUpdateTaskAlreadyRunning)
            {
                buttonPeUpdateSelectFirmware.Enabled = false;
                buttonPeUpdateSelectSnapshot.Enabled = false;

                // The Start button is left as buttonPeUpdateStart_Click set it, disabled, while
                // the update runs.
                PeUpdate();


            }
            else
            {
                buttonPeUpdateSelectFirmware.Enabled = true;
                buttonPeUpdateSelectSnapshot.Enabled = true;
                // The labels double as the stored paths, so Start stays disabled until both
                // selections name existing files, and again if either file disappears.
                if (File.Exists(LabelPeUpdateFirmware.Text) && File.Exists(LabelPeUpdateSnapshot.Text))
                {
                    buttonPeUpdateStart.Enabled = true;
                }
                else
                {
                    buttonPeUpdateStart.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Stores the chosen firmware path in LabelPeUpdateFirmware, which PE_Service_Tab_Handler
        /// checks before enabling Start; the chosen folder also becomes the next start folder.
        /// </summary>
        void buttonPeUpdateSelectFirmware_Click(object _sender, EventArgs _e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = Resources.str_eff_files_eef_eef,
                FilterIndex = 1,
                Multiselect = false
            };

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog1.FileName);              
                LabelPeUpdateFirmware.Text = openFileDialog1.FileName;
            }
        }
        
        /// <summary>
        /// Stores the chosen snapshot path in LabelPeUpdateSnapshot for the same Start check; a
        /// cancelled dialog keeps the previous path.
        /// </summary>
        void buttonPeUpdateSelectSnapshot_Click(object _sender, EventArgs _e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = Resources.str_Snaphot_files,
                FilterIndex = 1,
                Multiselect = false
            };
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog1.FileName);
                LabelPeUpdateSnapshot.Text = openFileDialog1.FileName;
            }
        }
        
        /// <summary>
        /// Arms a PE update. Role "911" skips the warning, and other roles must confirm with OK. On
        /// confirmation the state machine is reset to STOP, the hardware id and merge serial number
        /// are cleared, the three buttons are disabled, and peUpdateTaskAlreadyRunning is set last.
        /// After that, PE_Service_Tab_Handler calls PeUpdate. A press while an update is running
        /// only logs the current state.
        /// </summary>
        void buttonPeUpdateStart_Click(object _sender, EventArgs _e)
        {                     
            if (!peUpdateTaskAlreadyRunning)
            {
                DialogResult dialogResult = DialogResult.Abort;
                if (SessionSetup.getCurrentUserRole().Equals("911"))
                {
                    dialogResult = DialogResult.OK;
                }
                else
                {
                    dialogResult = Messagebox.AskQuestion(Resources.str_Warning_Your_are_going_to_update_the, Resources.str_Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                }

                if (dialogResult == DialogResult.OK)
                {   
                    // STOP is entered first so the update begins from a known state with a fresh
                    // stopwatch.
                    SetPeUpdateState(PeUpdateStates.STOP);                                       
                    _peUpdateHwid ="";
                    peServiceMergeDatasetSerialnumber = "";

                    UpdateButtonState(buttonPeUpdateSelectFirmware, false);
                    UpdateButtonState(buttonPeUpdateSelectSnapshot, false);
                    UpdateButtonState(buttonPeUpdateStart, false);

                    peUpdateTaskAlreadyRunning = true;
                }
                else
                {
                    // Cancelling leaves the flag false, so nothing is armed and the buttons stay
                    // as they were.
                    peUpdateTaskAlreadyRunning = false;
                }
            }
            else
            {
                WriteDebug.UserMessage("MC update already running in state: " + _peUpdateState);
            }
        }

        /// <summary>
        /// Enters a new PE update state, restarts the general stopwatch and sets that state's
        /// timeout: 1000 for STOP, 60000 for PROGRAMMING and CONNECT_AFTER_PROG, and 10000 for
        /// every other listed state. A value without a case throws ArgumentOutOfRangeException
        /// after the state and stopwatch have already been changed.
        /// </summary>
        void SetPeUpdateState(PeUpdateStates _newState)
        {
            _peUpdateState = _newState;
            _peServiceStopwatchgeneralTimeout.Restart();
            switch (_newState)
            {
                case PeUpdateStates.STOP:
                    _peServiceStateTimeout = 1000;
                    break;
                case PeUpdateStates.START:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.SEND_ECU_TO_BOOTLOADER:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.PROGRAMMING:
                    _peServiceStateTimeout = 60000;
                    break;

                case PeUpdateStates.DISCONNECT_BEFORE_BOOTLOADER:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.CONNECT_AFTER_PROG:
                    _peServiceStateTimeout = 60000;
                    break;

                case PeUpdateStates.MERGE_DATA:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.WRITE_SNAPSHOT:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.CHECK:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.FINISH:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.ERROR:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.DISCONNECT_AFTER_MERGE:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.CONNECT_AFTER_MERGE:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.DISCONNECT_AFTER_SNAPSHOT:
                    _peServiceStateTimeout = 10000;
                    break;

                case PeUpdateStates.CONNECT_AFTER_SNAPSHOT:
                    _peServiceStateTimeout = 10000;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(_newState), _newState, null);
            }

        }
      


        
    }
}
