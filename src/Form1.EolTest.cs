/*
 * Runs an end-of-line test of an ECU as a state machine held in _eolTestStatus; each call of
 * EOL_Tab_Handler handles one state: load the test configuration, flash software if the ECU
 * version differs, license, reset statistics and write a snapshot, run the dynamic checks, write
 * and verify OTP registers, print a label and upload the result. Entries of _eolConfigVariables
 * drive the steps by name prefix, and the text after the prefix names the ECU parameter. The
 * dynamic checks keep their state in listViewEolResult: GetCurrentResult reads a row's status, a
 * compare helper decides the new one, and SetResult writes it back. Failure text collects in
 * _testFailureInfo until it is uploaded.
 */
using MetroFramework.Controls;
using MetroFramework.Forms;
using System;
using System.Management;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using Enable_Tool_NG.Crypto;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Threading;

namespace Enable_Tool_NG
{
    partial class Form1 : MetroForm
    {
        #region EOL (End of Line)

        /// <summary>
        /// Handles one step of the EOL test per call. Most states poll the connection status and
        /// only move on when the ECU is in the expected mode, so the method relies on being called
        /// again and again. The method itself sets at most one next state per call.
        /// </summary>
        private void EOL_Tab_Handler()
        {
            // Any exception is only logged, and _eolTestStatus is left as it was, so the next call
            // runs the same state again.
            try
            {
                Variables.VariableUpdateMode = Variables.UpdateMode.AUTO;
                double eolSoftware;
                double eolEcuSoftware;
                string dateTimeString;
                
                // The state lives in the field _eolTestStatus, so progress survives between calls;
                // only the case for the current state runs.
                switch (_eolTestStatus)
                {
                    case EolTestStates.INIT:
                        metroProgressBarEolTest.Value = 0;

                        EoLInfoCyclic("Start klicken um Test zu beginnen");
                        // Reset on every INIT call, so the stopwatch is not running when
                        // BOOTLOADER starts; BOOTLOADER uses IsRunning to tell whether update mode
                        // has already been seen.
                        _stopwatchEolTestTimer.Reset();
                        pictureBox_EOL_Test_Fail.Visible = false;
                        pictureBox_EOL_Test_Okay.Visible = false;
                        listViewEolResult.Visible = true;
                        _clickAllowedOnUserPage = true;
                        _clickAllowedOnReviewEnteredValues = true;

                        // The Start button becomes usable once all four file boxes are filled;
                        // emptying a box later does not disable it here.
                        if (!string.IsNullOrEmpty(EOL_Textbox_Flashfile.Text)
                            && !string.IsNullOrEmpty(EOL_Textbox_Snapshot.Text)
                            && !string.IsNullOrEmpty(EOL_Textbox_CustLabel.Text)
                            && !string.IsNullOrEmpty(EOL_Textbox_EOL_Config.Text))
                        {
                            button_EOL_Start.Enabled = true;
                        }

                        // The test starts only when the four boxes are filled and _startEolTest is
                        // set; until then INIT keeps being repeated.
                        if (!string.IsNullOrEmpty(EOL_Textbox_Flashfile.Text)
                            && !string.IsNullOrEmpty(EOL_Textbox_Snapshot.Text)
                            && !string.IsNullOrEmpty(EOL_Textbox_CustLabel.Text)
                            && !string.IsNullOrEmpty(EOL_Textbox_EOL_Config.Text)
                            && _startEolTest)
                        {
                            // Cleared at the start of a run so that only this run's failure names
                            // end up in the uploaded result.
                            _testFailureInfo = "";
                            // The configuration must be loaded before anything else, because every
                            // later step and lookup reads _eolConfigVariables.
                            if (EolLoadTestconfigXml())
                            {
                                if (ConnectionManager.GetConnectionStatus().Equals(ConnectionManager.ConnectionManagerStates.STATE_APP_MODE))
                                {
                                    // The wanted version comes from the configuration, and the
                                    // entry SW_Release_ParameterName names the ECU parameter to
                                    // read; the two doubles must match exactly to skip flashing.
                                    eolSoftware = EolGetTestConfigValue("SW_Release_VersionNumber", _eolConfigVariables);
                                    eolEcuSoftware = Variables.GetDoubleFromDb(EolGetTestConfigLongIdentifier("SW_Release_ParameterName", _eolConfigVariables), 5000);
                                    if (eolSoftware == eolEcuSoftware)
                                    {
                                        EoLInfoCyclic("Richtige ECU software ist bereits installiert");
                                        _eolTestStatus = EolTestStates.WRITE_LICENSE;
                                    }
                                    else
                                    {
                                        // The flash file is decrypted and the result is put into
                                        // CryptoDb under DFUFilePath, with EncryptedDFUFile set,
                                        // for the flashing code to use once the ECU enters update
                                        // mode.
                                        EoLInfoCyclic("ECU software muss aktualisiert werden");
                                        //Flash Software Image
                                        CryptoDb.Set("DFUFilePath", DecryptFile.DecryptEEFFile(EOL_Textbox_Flashfile.Text));
                                        CryptoDb.Set("EncryptedDFUFile", "true");
                                        _eolTestStatus = EolTestStates.BOOTLOADER;
                                    }
                                }
                                else
                                {
                                    // Without app mode the installed version cannot be read, so
                                    // the ECU is flashed in every such case.
                                    EoLInfoCyclic("Aktuelle ECU software kann nicht bestimmt werden");
                                    // starte update
                                    //Flash Software Image
                                    CryptoDb.Set("DFUFilePath", DecryptFile.DecryptEEFFile(EOL_Textbox_Flashfile.Text));
                                    CryptoDb.Set("EncryptedDFUFile", "true");
                                    _eolTestStatus = EolTestStates.BOOTLOADER;
                                }
                            }
                            else
                            {
                                EolNotifyStateException("EolLoadTestconfigXml():false", "EOL_Tab_Handler", 124);
                            }
                        }
                        break;

                    case EolTestStates.BOOTLOADER:
                        // Reacts to the connection status on each call; a state not listed here
                        // leaves the test waiting in BOOTLOADER.
                        switch (ConnectionManager.GetConnectionStatus())
                        {
                            case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE:
                                EoLInfoCyclic("Sende ECU in den Update-Modus");
                                // Repeated on every call for as long as the ECU still reports app
                                // mode.
                                Variables.EnterBootLoaderMode();
                                break;

                            case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE:
                            case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_ERASING:
                            case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_WRITING:
                                // Restarted on each call that sees update mode, so after flashing
                                // the elapsed time counts from the last call that saw update mode.
                                _stopwatchEolTestTimer.Restart();
                                _stopwatchLeerlaufTimer.Stop();
                                EoLInfoCyclic("ECU wird gerade programmiert");
                                break;

                            // After the flash, which started the test timer above, these states
                            // mean the ECU has left update mode and is restarting. Licensing waits
                            // in WRITE_LICENSE until app mode returns. Before it the ECU is still
                            // booting, and app mode is awaited to send it into update mode.
                            case ConnectionManager.ConnectionManagerStates.STATE_CONNECTED:
                            case ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE:
                            case ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
                            case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_LEAVE:
                                if (_stopwatchEolTestTimer.IsRunning)
                                {
                                    EoLInfoCyclic("ECU startet nach dem Update neu");
                                    _eolTestStatus = EolTestStates.WRITE_LICENSE;
                                }
                                break;

                            // An error state from the connection manager is reported as an EOL
                            // exception instead of being waited out.
                            case ConnectionManager.ConnectionManagerStates.ERROR_STATE:
                                EolNotifyStateException("Bootloader saw state appModeDenied or ErrorStarte", "EOL_Tab_Handler", 162);
                                break;

                            default:
                                // do nothing
                                break;
                        }
                        break;

                    case EolTestStates.WRITE_LICENSE:
                        EoLInfoCyclic("Starte Lizensierung");
                        // Licensing waits, without a time limit in this method, until the ECU is
                        // back in app mode.
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            // Start does not reset the time: after a flash the stopwatch keeps
                            // running from the flash, and on the path without a flash it starts at
                            // zero, because INIT reset it. The dynamic-test timeout is measured on
                            // this stopwatch.
                            _stopwatchEolTestTimer.Start();
                            _stopwatchLeerlaufTimer.Stop();
                            // On success the state moves on at once, so licensing is started a
                            // single time in that case.
                            if (StartEolAutomaticLicensing())
                            {
                                _eolTestStatus = EolTestStates.CHECK_LICENSE;
                            }
                            else
                            {
                                EolNotifyStateException("StartEolAutomaticLicensing didn't work", "EOL_Tab_Handler", 194);
                            }
                        }
                        break;

                    case EolTestStates.CHECK_LICENSE:
                        EoLInfoCyclic("Pruefe Lizensierung");
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            // The state moves on only while PROD_M_Prod_Immo reads between 2 and 3
                            // inclusive, e.g. 2 or 3 passes and 4 keeps waiting; there is no time
                            // limit in this state.
                            if (Variables.GetDoubleFromDb("PROD_M_Prod_Immo", 5000) >= 2
                                && Variables.GetDoubleFromDb("PROD_M_Prod_Immo", 5000) <= 3)
                            {
                                _eolTestStatus = EolTestStates.WRITE_SNAPSHOT;
                            }
                        }
                        break;

                    case EolTestStates.WRITE_SNAPSHOT:
                        EoLInfoCyclic("Schreibe Snapshot");
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            EoLInfoCyclic("Setze Statistikdaten zurück");
                            // A failed reset is reported, but the snapshot is still written in the
                            // same call.
                            if (!EolResetStatisticalData())
                            {
                                EolNotifyStateException("Could not reset all EOL_RESET_STATISTIC-parameters", "EOL_Tab_Handler", 223);
                            }
                            // Convert.ToBoolean on a double gives true for any value other than
                            // zero, so a configured 1 enables the write and 0 disables it.
                            WriteSnapshot.AllowWriteXc = Convert.ToBoolean(EolGetTestConfigValue("EOL_PARAM_allow_Write_XC_", _eolConfigVariables));
                            WriteSnapshot.AllowWriteMem = Convert.ToBoolean(EolGetTestConfigValue("EOL_PARAM_allow_Write_MEM_", _eolConfigVariables));
                            // Writes the parameters from the snapshot file named in the text box
                            // while the two permission flags above are active.
                            WriteSnapshot.RewriteAllVariablesFromSnapShot(EOL_Textbox_Snapshot.Text, false);
                            WriteSnapshot.AllowWriteXc = false; //Reset for other snapshot writings
                            WriteSnapshot.AllowWriteMem = false;//Reset for other snapshot writings
                            _eolTestStatus = EolTestStates.WAIT_ON_ECU_AFTER_SNAPSHOT;
                        }
                        else
                        {
                            EolNotifyStateException("ECU was expected to be in app mode to write snapshot", "EOL_Tab_Handler", 236);
                        }
                        break;

                    case EolTestStates.WAIT_ON_ECU_AFTER_SNAPSHOT:
                        EoLInfoCyclic("Warte auf Reset nach Snapshot");
                        // Writing the snapshot makes the ECU reset; any status other than app mode
                        // counts as the reset, and the dynamic test then waits for app mode to
                        // return.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            _eolTestStatus = EolTestStates.DYNAMIC_TEST;
                        }
                        break;

                    case EolTestStates.DYNAMIC_TEST:
                        // The dynamic test only runs in app mode; otherwise the state is kept, and
                        // the timeout stopwatch keeps running meanwhile.
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            EoLInfoCyclic("Dynamischer Test läuft");

                            // EOL_Dynamic_Test is called on every cycle and re-checks all values;
                            // UNDECIDED keeps the test in this state for the next call.
                            switch (EOL_Dynamic_Test())
                            {
                                case DYNAMIC_TEST_RESULTS.UNDECIDED:
                                    //Test still running. Do nothing
                                    break;

                                case DYNAMIC_TEST_RESULTS.PASSED:
                                    _eolTestStatus = EolTestStates.OTP_PROGRAMMING;
                                    break;

                                case DYNAMIC_TEST_RESULTS.FAILED:
                                    _eolTestStatus = EolTestStates.EOL_TEST_FAILED;
                                    break;
                            }
                        }
                        else
                        {
                            EoLInfoCyclic("Dynamischer Test wartet auf die ECU");
                        }
                        break;

                    case EolTestStates.OTP_PROGRAMMING:
                        // Unlike the earlier waiting states, a missing app mode here is reported
                        // as an exception at once.
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            EoLInfoCyclic("Schreibe OTP Register");
                            // EOL_Write_OTP returns false if any single write failed, even though
                            // it attempts every write.
                            if (EOL_Write_OTP())
                            {
                               _eolTestStatus = EolTestStates.OTP_CHECK;
                            }
                            else
                            {
                                EolNotifyStateException("OTP could not be written", "EOL_Tab_Handler", 294);
                            }
                        }
                        else
                        {
                            EolNotifyStateException("ECU disconnected during OTP write", "EOL_Tab_Handler", 299);
                        }
                        break;

                    case EolTestStates.OTP_CHECK:
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            EoLInfoCyclic("Prüfe OTP Register");
                            // Each EOL_OTP_READ_ entry must read below its configured value for
                            // this to pass.
                            if (EOL_Check_OTP())
                            {
                                _eolTestStatus = EolTestStates.PRINT_LABEL;
                            }
                            else
                            {
                                EolNotifyStateException("OTP could not be checked", "EOL_Tab_Handler", 316);
                            }
                        }
                        else
                        {
                            EolNotifyStateException("ECU disconnected during OTP check", "EOL_Tab_Handler", 321);
                        }
                        break;

                    case EolTestStates.PRINT_LABEL:
                        // Writes 0 to SET_C_PE_Mode_Request on the ECU before the label is
                        // printed.
                        Variables.SafeWriteToEcu("SET_C_PE_Mode_Request", 0d);
                        EoLInfoCyclic("EOL-Test erfolgreich. Label entnehmen!");
                        // Prints a QR-code label on the named printer, with the custom logo taken
                        // from the customer label path.
                        QRCodeLabel_2x39x19_with_Customlogo("CAB EOS1/300", EOL_Textbox_CustLabel.Text);
                        WriteDebug.UserMessage("EOL-Test Finished -> Printing lable");

                        _eolTestStatus = EolTestStates.EOL_TEST_DONE;
                        break;
                        
                    case EolTestStates.EOL_TEST_DONE:
                        EoLInfoCyclic("EOL-Test erfolgreich");
                        // Uses a two-digit-year format in the current culture for the pass record.
                        dateTimeString = DateTime.Now.ToString("yy-MM-dd HH:mm:ss");
                        _eolTestResultString = dateTimeString + ": EOL-Test passed";
                        // Uploads _eolTestResultString, which must be set just before this call.
                        UploadEolTestResult();
                        pictureBox_EOL_Test_Okay.Visible = true;
                        _stopwatchEolTestTimer.Stop();
                        _stopwatchLeerlaufTimer.Restart();
                        // In auto mode the next run waits until the tested ECU has left app mode;
                        // otherwise INIT follows directly.
                        if (checkBoxEolAutoMode.Checked)
                        {
                            _eolTestStatus = EolTestStates.AUTO_MODE_WAIT;
                        }
                        else
                        {
                            _eolTestStatus = EolTestStates.INIT;
                        }
                        break;

                    case EolTestStates.EOL_TEST_FAILED:
                        EoLInfoCyclic("EOL-Test fehlgeschlagen");
                        // The failure record uses the invariant culture's default date format,
                        // which differs from the format used for a pass.
                        dateTimeString = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                        _eolTestResultString = dateTimeString + ": " + _testFailureInfo;
                        UploadEolTestResult();
                        pictureBox_EOL_Test_Fail.Visible = true;
                        _stopwatchEolTestTimer.Stop();
                        _stopwatchLeerlaufTimer.Restart();
                        if (checkBoxEolAutoMode.Checked)
                        {
                            _eolTestStatus = EolTestStates.AUTO_MODE_WAIT;
                        }
                        else
                        {
                            _eolTestStatus = EolTestStates.INIT;
                        }
                        break;

                    case EolTestStates.AUTO_MODE_WAIT:
                        EoLInfoCyclic("Warte auf Trennung der ECU");
                        // Any status other than app mode counts as disconnected. INIT still needs
                        // _startEolTest before a new run begins.
                        if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
                        {
                            _eolTestStatus = EolTestStates.INIT;
                        }
                        break;

                    // This method has no exit from EXCEPTION; it only keeps showing the hint.
                    case EolTestStates.EXCEPTION:
                    default:
                        EoLInfoCyclic("EOL-Test Ausnahmesituation");
                        break;
                }
            }
            catch (Exception e) 
            {
                // Only logged; the state is not changed by this catch.
                WriteDebug.DeveloperMessage("Catching in EOL-EOL_Tab_Handler(): " + e);
            }
        }

        /// <summary>
        /// Re-evaluates every EOL_STATIC_ check against live ECU values, updates the result rows,
        /// scrolls to the first row not yet passed and then decides. The order is: timeout first
        /// (FAILED), then any Fail row of a KeepNegative type (FAILED), then all rows Pass
        /// (PASSED), else UNDECIDED. An exception inside the decision part yields FAILED.
        /// </summary>
        private DYNAMIC_TEST_RESULTS EOL_Dynamic_Test()
        {
            #region Perform checks
            // An entry can match more than one block only if its name contains more than one
            // prefix; each block that matches runs.
            foreach (Variable eolConfigVariable in _eolConfigVariables)
            {
                #region CompareKeepNegativeResult_

                // Contains plus Replace strips the prefix, e.g.
                // EOL_STATIC_CompareKeepNegativeResult_ERR_Errorcode gives the parameter
                // ERR_Errorcode, checked in the row of type CompareKeepNegativeResult against the
                // entry's PhysicalValue.
                if (eolConfigVariable.Name.Contains("EOL_STATIC_CompareKeepNegativeResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CompareKeepNegativeResult_", "");
                    // The row's present status (Pass, Fail or Pending) decides whether the compare
                    // helper keeps it or re-reads the ECU value.
                    var currentTestResult = GetCurrentResult(parameterName, "CompareKeepNegativeResult"); //Get Current result

                    var compareResult = EolCompare_Values(parameterName, eolConfigVariable.PhysicalValue, currentTestResult, "KeepNegativeResult");
                    // The live value is only for display, e.g. 12.34 shows as 12.3; the pass or
                    // fail status comes from compareResult.
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CompareKeepNegativeResult", liveValue, compareResult);
                }

                #endregion

                #region CompareKeepPositiveResult_

                // KeepPositiveResult: once a row shows Pass it stays Pass, while Pending or Fail
                // is re-checked on every cycle.
                if (eolConfigVariable.Name.Contains("EOL_STATIC_CompareKeepPositiveResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CompareKeepPositiveResult_", "");
                    var currentTestResult = GetCurrentResult(parameterName, "CompareKeepPositiveResult"); //Get Current result

                    var compareResult = EolCompare_Values(parameterName, eolConfigVariable.PhysicalValue, currentTestResult, "KeepPositiveResult");
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CompareKeepPositiveResult", liveValue, compareResult);
                }

                #endregion

                #region CheckAboveKeepNegativeResult_

                // Passes when the live value is strictly above the entry's PhysicalValue; a value
                // equal to it fails.
                if (eolConfigVariable.Name.Contains("EOL_STATIC_CheckAboveKeepNegativeResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CheckAboveKeepNegativeResult_", "");
                    var currentTestResult = GetCurrentResult(parameterName, "CheckAboveKeepNegativeResult"); //Get Current result

                    var compareResult = EOL_Compare_Threshold_Above(parameterName, eolConfigVariable.PhysicalValue, currentTestResult, "KeepNegativeResult");
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CheckAboveKeepNegativeResult", liveValue, compareResult);
                }

                #endregion

                #region CheckAboveKeepPositiveResult_

                if (eolConfigVariable.Name.Contains("EOL_STATIC_CheckAboveKeepPositiveResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CheckAboveKeepPositiveResult_", "");
                    var currentTestResult = GetCurrentResult(parameterName, "CheckAboveKeepPositiveResult"); //Get Current result

                    var compareResult = EOL_Compare_Threshold_Above(parameterName, eolConfigVariable.PhysicalValue, currentTestResult, "KeepPositiveResult");
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CheckAboveKeepPositiveResult", liveValue, compareResult);
                }

                #endregion

                #region CheckBelowKeepNegativeResult_

                // Passes when the live value is strictly below the entry's PhysicalValue.
                if (eolConfigVariable.Name.Contains("EOL_STATIC_CheckBelowKeepNegativeResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CheckBelowKeepNegativeResult_", "");
                    var currentTestResult = GetCurrentResult(parameterName, "CheckBelowKeepNegativeResult"); //Get Current result

                    var compareResult = EOL_Compare_Threshold_Below(parameterName, eolConfigVariable.PhysicalValue, currentTestResult, "KeepNegativeResult");
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CheckBelowKeepNegativeResult", liveValue, compareResult);
                }

                #endregion

                #region CheckBelowKeepPositiveResult_

                if (eolConfigVariable.Name.Contains("EOL_STATIC_CheckBelowKeepPositiveResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CheckBelowKeepPositiveResult_", "");
                    var currentTestResult = GetCurrentResult(parameterName, "CheckBelowKeepPositiveResult"); //Get Current result

                    var compareResult = EOL_Compare_Threshold_Below(parameterName, eolConfigVariable.PhysicalValue, currentTestResult, "KeepPositiveResult");
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CheckBelowKeepPositiveResult", liveValue, compareResult);
                }

                #endregion

                #region CheckRangeKeepNegativeResult_

                // Range entries carry their limits in LongIdentifier instead of PhysicalValue.
                if (eolConfigVariable.Name.Contains("EOL_STATIC_CheckRangeKeepNegativeResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CheckRangeKeepNegativeResult_", "");
                    var currentTestResult = GetCurrentResult(parameterName, "CheckRangeKeepNegativeResult"); //Get Current result

                    // LongIdentifier must hold "min;max" with '.' as the decimal point, e.g.
                    // "11.5;14.2" gives 11.5 and 14.2; both limits are inclusive.
                    var minValue = Convert.ToDouble(eolConfigVariable.LongIdentifier.Split(';')[0], CultureInfo.InvariantCulture);
                    var maxValue = Convert.ToDouble(eolConfigVariable.LongIdentifier.Split(';')[1], CultureInfo.InvariantCulture);


                    var compareResult = EOL_Compare_Range(parameterName, minValue, maxValue, currentTestResult, "KeepNegativeResult");
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CheckRangeKeepNegativeResult", liveValue, compareResult);
                }

                #endregion

                #region CheckRangeKeepPositiveResult_

                if (eolConfigVariable.Name.Contains("EOL_STATIC_CheckRangeKeepPositiveResult_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_STATIC_CheckRangeKeepPositiveResult_", "");
                    var currentTestResult = GetCurrentResult(parameterName, "CheckRangeKeepPositiveResult"); //Get Current result

                    var minValue = Convert.ToDouble(eolConfigVariable.LongIdentifier.Split(';')[0], CultureInfo.InvariantCulture);
                    var maxValue = Convert.ToDouble(eolConfigVariable.LongIdentifier.Split(';')[1], CultureInfo.InvariantCulture);


                    var compareResult = EOL_Compare_Range(parameterName, minValue, maxValue, currentTestResult, "KeepPositiveResult");
                    var liveValue = Math.Round(Variables.GetDoubleFromDb(parameterName, 100), 1);

                    SetResult(parameterName, "CheckRangeKeepPositiveResult", liveValue, compareResult);
                }

                #endregion
            }
            #endregion

            #region Update lisView (mark red line)

            // Redraws the list so that the colours set by SetResult show before scrolling.
            listViewEolResult.Refresh();
            //Scroll to first failed parameter
            int lc = 0;
            // lc counts rows from 1, so on reaching a row, the index of the current row is lc - 1.
            foreach (ListViewItem item in listViewEolResult.Items)
            {
                lc++;
                // Only "Pass" is skipped, so the scroll target is the first row that is Fail or
                // still Pending.
                if (item.SubItems[3].Text.Equals("Pass"))
                {

                }
                else
                {
                    // The bounds keep lc - 2 and lc + 2 inside the list. With 20 rows this branch
                    // runs for lc 4 to 15; a non-passing row at index 9 (lc 10) selects indexes 8,
                    // 10 and 12 and makes 10 and 12 visible.
                    if (lc > 3 && lc < listViewEolResult.Items.Count - 4)
                    {
                        listViewEolResult.Focus();
                        listViewEolResult.Items[lc - 2].Selected = true;
                        listViewEolResult.EnsureVisible(lc);
                        listViewEolResult.Items[lc].Selected = true;
                        listViewEolResult.EnsureVisible(lc);
                        listViewEolResult.Items[lc + 2].Selected = true;
                        listViewEolResult.EnsureVisible(lc + 2);
                    }
                    else //If we are closer to the beginning or end, we can't reach the target position
                    {
                        // Near the start or end, e.g. the row at index 1 (lc 2), the row itself is
                        // selected and made visible.
                        listViewEolResult.Focus();
                        listViewEolResult.Items[lc - 1].Selected = true;
                        listViewEolResult.EnsureVisible(lc - 1);
                    }

                    break;
                }
            }
            //Disable selction from items
            foreach (ListViewItem item in listViewEolResult.Items)
            {
                // Selection is only used to move the view, so it is cleared again right away.
                item.Selected = false;
            }
            #endregion

            // Stays UNDECIDED unless one of the checks below decides.
            var eolTestResult = DYNAMIC_TEST_RESULTS.UNDECIDED;
            
            try
            {
                #region Timeout

                // ElapsedMilliseconds / 1000 is integer division: with a timeout of 60, 60999 ms
                // gives 60, which is not greater, and the test fails from 61000 ms. The timeout is
                // checked first, so it wins even if every row passed in the same cycle.
                if (_stopwatchEolTestTimer.ElapsedMilliseconds/1000 > EolGetTestConfigValue("EOL_PARAM_DynamicTestTimeout", _eolConfigVariables))
                {
                    _testFailureInfo += "Timeout nach " + Convert.ToInt32(EolGetTestConfigValue("EOL_PARAM_DynamicTestTimeout", _eolConfigVariables)) + " Sekunden";
                    // The name of every row that is not Pass is added to the failure text,
                    // separated by spaces.
                    foreach (ListViewItem item in listViewEolResult.Items)
                    {
                        if (!item.SubItems[3].Text.Equals("Pass"))
                        {
                            _testFailureInfo += item.SubItems[0].Text + " ";
                        }
                    }

                    eolTestResult = DYNAMIC_TEST_RESULTS.FAILED;
                    return eolTestResult; // return
                }

                #endregion

                #region One single parameter is failed

                // Only the four KeepNegative types end the test early; a KeepPositive row that is
                // Fail just keeps the test undecided until it passes or the timeout hits.
                foreach (ListViewItem item in listViewEolResult.Items)
                {
                    if (    (item.SubItems[1].Text.Equals("CompareKeepNegativeResult")
                         || item.SubItems[1].Text.Equals("CheckAboveKeepNegativeResult")
                         || item.SubItems[1].Text.Equals("CheckBelowKeepNegativeResult")
                         || item.SubItems[1].Text.Equals("CheckRangeKeepNegativeResult")
                         ) && item.SubItems[3].Text.Equals("Fail")
                         )
                    {
                        _testFailureInfo += item.SubItems[0].Text;
                        eolTestResult = DYNAMIC_TEST_RESULTS.FAILED;
                        return eolTestResult; // return
                    }
                }

                #endregion

                #region All parameters passed

                // With no rows at all allPassed stays true and the test passes.
                bool allPassed = true;
                foreach (ListViewItem item in listViewEolResult.Items)
                {
                    if (!item.SubItems[3].Text.Equals("Pass"))
                    {
                        allPassed = false;
                    }
                }

                if (allPassed)
                {
                    eolTestResult = DYNAMIC_TEST_RESULTS.PASSED;
                    return eolTestResult; // return
                }
                #endregion

                eolTestResult = DYNAMIC_TEST_RESULTS.UNDECIDED;
            }
            catch (Exception e)
            {
                // Any exception in the decision part is logged, reported as an EOL exception and
                // counted as a failed test.
                WriteDebug.DeveloperMessage("Catching in EOL_Dynamic_Test(): " + e);
                EolNotifyStateException("Dynamic test problem", "EOL_Dynamic_Test", 594);
                eolTestResult = DYNAMIC_TEST_RESULTS.FAILED;
            }

            return eolTestResult;
        }

        /// <summary>
        /// Returns the status column of the first row whose name and test type both match. If no
        /// row matches or an exception occurs, it returns "Invalid Parameter Status", which none of
        /// the compare helpers accepts, so they return false; SetResult then finds no row to update
        /// either.
        /// </summary>
        private string GetCurrentResult(string _parameterName, string _testType)
        {
            try
            {
                foreach (ListViewItem item in listViewEolResult.Items)
                {
                    // item.Text is the first column, the parameter name; column 1 holds the test
                    // type.
                    if (item.Text.Equals(_parameterName)
                      && item.SubItems[1].Text.Equals(_testType))
                    {
                        return item.SubItems[3].Text;
                    }
                }
            }
            catch (Exception e)
            {
                WriteDebug.UserMessage(e.ToString());
            }
            return "Invalid Parameter Status";
        }

        /// <summary>
        /// Writes the rounded live value and the new status into every row matching name and test
        /// type. Pass is shown in green and Fail in orange-red; rows are not removed.
        /// </summary>
        private void SetResult(string _parameterName, string _testType, double _liveValue, bool _newState)
        {
            try
            {
                // There is no break, so duplicate rows for the same name and type are all updated.
                foreach (ListViewItem item in listViewEolResult.Items)
                {
                    if (item.Text.Equals(_parameterName)
                     && item.SubItems[1].Text.Equals(_testType))
                    {
                        /* Set LIVE-value */
                        if (_newState)
                        {
                            // Formatted with Program.CultureInfo, which decides the decimal
                            // separator shown.
                            item.SubItems[2].Text = _liveValue.ToString(Program.CultureInfo); 

                            //Parameter moved from fail to Pass
                            item.SubItems[3].Text = "Pass";
                            //Update color
                            item.ForeColor = Color.LimeGreen;
                        }
                        else
                        {
                            item.SubItems[2].Text = _liveValue.ToString(Program.CultureInfo);

                            item.SubItems[3].Text = "Fail";
                            //Update color
                            item.ForeColor = Color.OrangeRed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteDebug.UserMessage(e.ToString());
            }
        }

        /// <summary>
        /// Writes each EOL_OTP_WRITE_ entry to the ECU and returns true only if every write
        /// succeeded; with no such entries it returns true.
        /// </summary>
        private static bool EOL_Write_OTP()
        {
            bool allWritesSuccessfull = true;
            foreach (Variable eolConfigVariable in _eolConfigVariables)
            {
                if (eolConfigVariable.Name.Contains("EOL_OTP_WRITE_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_OTP_WRITE_", "");
                    // The entry's own value is written to the parameter with the prefix stripped.
                    var parameterValue = eolConfigVariable.RawValue;
                    // SafeWriteToEcu stands left of &&, so it still runs after an earlier failure;
                    // the remaining writes are attempted and only the result stays false.
                    if (Variables.SafeWriteToEcu(parameterName, parameterValue) && allWritesSuccessfull)
                    {
                        allWritesSuccessfull = true;
                    }
                    else
                    {
                        allWritesSuccessfull = false;
                    }
                }
            }
            return allWritesSuccessfull;
        }

        /// <summary>
        /// Reads each EOL_OTP_READ_ parameter and returns true only if every one is strictly below
        /// its configured value, e.g. configured 5 with an ECU value of 4 passes, and 5 fails. With
        /// no entries it returns true.
        /// </summary>
        private static bool EOL_Check_OTP()
        {
            bool allChecksSuccessfull = true;
            foreach (Variable eolConfigVariable in _eolConfigVariables)
            {
                if (eolConfigVariable.Name.Contains("EOL_OTP_READ_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_OTP_READ_", "");
                    // The configured value is looked up by name through EolGetTestConfigValue,
                    // which returns the RawValue of the first entry whose name contains this one.
                    var parameterValue = EolGetTestConfigValue(eolConfigVariable.Name, _eolConfigVariables);

                    // Passing "Pending" makes the helper read the ECU value fresh; with
                    // KeepPositiveResult a failure adds nothing to _testFailureInfo.
                    var compareResult = EOL_Compare_Threshold_Below(parameterName, parameterValue, "Pending", "KeepPositiveResult");

                    if (compareResult && allChecksSuccessfull)
                    {
                        allChecksSuccessfull = true;
                    }
                    else
                    {
                        allChecksSuccessfull = false;
                    }
                }
            }
            return allChecksSuccessfull;
        }

        /// <summary>
        /// Writes each EOL_RESET_STATISTIC_ entry's configured value to its ECU parameter and
        /// returns true only if all writes succeeded; every write is attempted either way.
        /// </summary>
        private static bool EolResetStatisticalData()
        {
            bool allResetsSuccessfull = true;
            foreach (Variable eolConfigVariable in _eolConfigVariables)
            {
                if (eolConfigVariable.Name.Contains("EOL_RESET_STATISTIC_"))
                {
                    var parameterName = eolConfigVariable.Name.Replace("EOL_RESET_STATISTIC_", "");
                    var parameterValue = EolGetTestConfigValue(eolConfigVariable.Name, _eolConfigVariables);
                    if (Variables.SafeWriteToEcu(parameterName, parameterValue) && allResetsSuccessfull)
                    {
                        allResetsSuccessfull = true;
                    }
                    else
                    {
                        // Logs the target value next to the value read back from the ECU, so a
                        // failed write can be traced.
                        WriteDebug.UserMessage("Failed to write: " + parameterName + " to " + parameterValue.ToString(CultureInfo.InvariantCulture) + " is: " + Variables.GetStringValueFromDb(parameterName, 1000));
                        allResetsSuccessfull = false;
                    }
                }
            }
            return allResetsSuccessfull;
        }

        /// <summary>
        /// Compares the ECU value to the expected value by exact double equality, with sticky
        /// results. KeepNegativeResult: Pass or Pending is re-checked and a mismatch adds the name
        /// to _testFailureInfo; Fail stays Fail without a new read or new text. KeepPositiveResult:
        /// Pass stays Pass without a read; Pending or Fail is re-checked and adds no text. Any
        /// other test state or type returns false.
        /// </summary>
        private static bool EolCompare_Values(string _variable, double _value, string _currentTestState, string _type)
        {
            bool result = false;

            if (_type.Equals("KeepNegativeResult"))
            {
                if (_currentTestState.Equals("Pass") || _currentTestState.Equals("Pending"))
                {
                    // Exact equality, so a live value of 0.9999 does not match an expected 1.
                    if (Variables.GetDoubleFromDb(_variable, 1) == _value)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;

                        // For ERR_Errorcode the display text of the code is recorded instead of
                        // the parameter name.
                        if (_variable.Equals("ERR_Errorcode"))
                        {
                            var errorCode = GetDisplayValue("ERR_Errorcode", Variables.GetDoubleFromDb("ERR_Errorcode", 1));
                            _testFailureInfo += errorCode + " ";
                        }
                        else
                        {
                            _testFailureInfo += _variable + " ";
                        }
                    }
                }
                else if (_currentTestState.Equals("Fail"))
                {
                    result = false;
                }
            }


            else if (_type.Equals("KeepPositiveResult"))
            {
                // A pass is kept without reading the ECU again.
                if (_currentTestState.Equals("Pass"))
                {
                    result = true;
                }
                else if (_currentTestState.Equals("Pending") || _currentTestState.Equals("Fail"))
                {
                    if (Variables.GetDoubleFromDb(_variable, 1) == _value)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            else
            {
                // An unknown type string only logs a warning and counts as a failed check.
                result = false;
                WriteDebug.UserMessage("WARNING: Unknown Testtype");
            }
            return result;
        }

        /// <summary>
        /// Checks whether the ECU value lies between the two limits, both inclusive, e.g. 11.5 to
        /// 14.2 accepts 11.5 and 14.2 but not 14.3. Keep behaviour and failure text work as in
        /// EolCompare_Values.
        /// </summary>
        private static bool EOL_Compare_Range(string _variable, double _minValue, double _maxValue, string _currentTestState, string _type)
        {
            bool result = false;

            if (_type.Equals("KeepNegativeResult"))
            {
                if (_currentTestState.Equals("Pass") || _currentTestState.Equals("Pending"))
                {
                    // The value is read twice, once for each limit.
                    if (Variables.GetDoubleFromDb(_variable, 1) >= _minValue 
                     && Variables.GetDoubleFromDb(_variable, 1) <= _maxValue)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                        _testFailureInfo += _variable + " ";
                    }
                }
                else if (_currentTestState.Equals("Fail"))
                {
                    result = false;
                }
            }
            else if (_type.Equals("KeepPositiveResult"))
            {
                if (_currentTestState.Equals("Pass"))
                {
                    result = true;
                }
                else if (_currentTestState.Equals("Pending") || _currentTestState.Equals("Fail"))
                {
                    if (Variables.GetDoubleFromDb(_variable, 1) >= _minValue
                     && Variables.GetDoubleFromDb(_variable, 1) <= _maxValue)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            else
            {
                result = false;
                WriteDebug.UserMessage("WARNING: Unknown Testtype");
            }
            return result;
        }

        /// <summary>
        /// Checks whether the ECU value is strictly greater than the threshold, e.g. threshold 10
        /// with value 10 fails. Keep behaviour and failure text work as in EolCompare_Values.
        /// </summary>
        private static bool EOL_Compare_Threshold_Above(string _variable, double _threshold, string _currentTestState, string _type)
        {
            bool result = false;

            if (_type.Equals("KeepNegativeResult"))
            {
                if (_currentTestState.Equals("Pass") || _currentTestState.Equals("Pending"))
                {
                    if (Variables.GetDoubleFromDb(_variable, 1) > _threshold)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                        _testFailureInfo += _variable + " ";
                    }
                }
                else if (_currentTestState.Equals("Fail"))
                {
                    result = false;
                }
            }
            else if (_type.Equals("KeepPositiveResult"))
            {
                if (_currentTestState.Equals("Pass"))
                {
                    result = true;
                }
                else if (_currentTestState.Equals("Pending") || _currentTestState.Equals("Fail"))
                {
                    if (Variables.GetDoubleFromDb(_variable, 1) > _threshold)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            else
            {
                result = false;
                WriteDebug.UserMessage("WARNING: Unknown Testtype");
            }
            return result;
        }

        /// <summary>
        /// Checks whether the ECU value is strictly less than the threshold. Keep behaviour and
        /// failure text work as in EolCompare_Values. EOL_Check_OTP also uses it with "Pending" to
        /// force a fresh read.
        /// </summary>
        private static bool EOL_Compare_Threshold_Below(string _variable, double _threshold, string _currentTestState, string _type) //Compare value is below other
        {
            bool result = false;

            if (_type.Equals("KeepNegativeResult"))
            {
                if (_currentTestState.Equals("Pass") || _currentTestState.Equals("Pending"))
                {
                    if (Variables.GetDoubleFromDb(_variable, 1) < _threshold)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                        _testFailureInfo += _variable + " ";
                    }
                }
                else if (_currentTestState.Equals("Fail"))
                {
                    result = false;
                }
            }
            else if (_type.Equals("KeepPositiveResult"))
            {
                if (_currentTestState.Equals("Pass"))
                {
                    result = true;
                }
                else if (_currentTestState.Equals("Pending") || _currentTestState.Equals("Fail"))
                {
                    if (Variables.GetDoubleFromDb(_variable, 1) < _threshold)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            else
            {
                result = false;
                WriteDebug.UserMessage("WARNING: Unknown Testtype");
            }
            return result;
        }
        #endregion
        #region Helperfunctions

        /// <summary>
        /// Shows the hint of the current EOL state. Called on every cycle, so only a new text is
        /// set and logged.
        /// </summary>
        private void EoLInfoCyclic(string _text)
        {
            if (!Label_EOL_Hints.Text.Equals(_text))
            {
                Label_EOL_Hints.Text = _text;
                WriteDebug.DeveloperMessage("EOL: " + _text);
            }
        }

        /// <summary>
        /// Returns the RawValue of the first configuration entry whose name contains the given
        /// text. Because matching uses Contains, a longer entry name that includes the searched
        /// name also matches, and with several matches the one returned depends on the HashSet's
        /// enumeration order.
        /// </summary>
        private static double EolGetTestConfigValue(string _variableName, HashSet<Variable> _customVariableHashset)
        {
            try
            {
                foreach (Variable customVariable in _customVariableHashset)
                {
                    if (customVariable.Name.Contains(_variableName))
                    {
                        return customVariable.RawValue;
                    }
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in EolGetTestConfigValue(): " + e);
            }
            // Reached when no entry matches or the loop threw; the miss is reported as an EOL
            // exception and NaN is returned to the caller.
            EolNotifyStateException("EolGetTestConfigValue " + _variableName + " not found", "EolGetTestConfigValue", 1056);
            return double.NaN;
        }

        #endregion
    }
}
