/*
 * Exercises the main window's jobs that talk to the control unit by calling its private handlers
 * through reflection: data logging, firmware and service updates, the battery overview, ride-mode
 * speed limits, delivery preparation, the EOL test and label printing. RunConnected is the shared
 * frame around every test. It saves the static state the jobs change, opens the form on a UI
 * thread with a generated variable description and every variable read as 0, and swaps the link's
 * worker and timer for idle ones. Its finally block puts the saved state back. Test bodies set
 * read values, call one handler or one state-machine tick at a time, and check controls, the
 * dialogs that Dialogs records and the debug log; Refused turns the log's gate messages into
 * variable names, and the Machine records let each service-update Theory run the same steps
 * against the motor-controller or the battery members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.Tabs_Operations;
using Xunit;
using States = Enable_Tool_NG.ConnectionManager.ConnectionManagerStates;

namespace Enable_Tool_NG.Tests
{
    /// <summary>
    /// Jobs that need the control unit, followed behind the device link: the link is stilled and
    /// values are put into Variables as a read would. A write reaches the gates of SafeWriteToEcu;
    /// one that a gate refuses is named in the debug log, one that passes ends at the missing port.
    /// </summary>
    public class DeviceJobTests
    {
        /// <summary>
        /// Static and instance, public and non-public together, so one lookup reaches private
        /// statics of CommunicationHandler, DataLogging and Form1 as well as the form's own fields.
        /// </summary>
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt or renamed member shows up as a
        /// NullReferenceException in Set or Value rather than as a failed assertion.
        /// </summary>
        private static FieldInfo Field(Type _type, string _name)
        {
            return _type.GetField(_name, All);
        }

        private static void Set(object _instance, string _field, object _value)
        {
            // A Type argument means a static field of that type, set with a null target; any other
            // object is searched by its runtime type and set on itself. Example:
            // Set(typeof(Form1), "_startEolTest", false) changes the static, while Set(_form,
            // machine.Backup, path) looks the name up on the form's type.
            Field(_instance as Type ?? _instance.GetType(), _field).SetValue(_instance is Type ? null : _instance, _value);
        }

        private static object Value(object _instance, string _field)
        {
            // Reflection ignores the instance for a static field, so Value(_form,
            // "_eolTestStatus") also reads the static that RunConnected resets with a null target.
            return Field(_instance.GetType(), _field).GetValue(_instance);
        }

        private static Control Control(Form1 _form, string _name)
        {
            return TestData.Get<Control>(_form, _name);
        }

        /// <summary>
        /// Variable descriptions from "NAME[|LONGIDENTIFIER[|SCALING|MIN|MAX]]": ULONG, scaling 1 and
        /// the ULONG range unless given
        /// </summary>
        private static string[] Describe(params string[] _variables)
        {
            // The index of each entry becomes its address slot, so the order of _variables decides
            // every address.
            return _variables.Select((_variable, _index) =>
            {
                // Padding with five separators guarantees that f[0] to f[4] exist even for a bare
                // name; "SM_State" splits into its name and empty fields that fall back to their
                // defaults.
                string[] f = (_variable + "|||||").Split('|');
                // Columns are name, long identifier, type, scaling, min, max, address and a fixed
                // last field, with addresses stepping by 4 from 0x20000000. Example:
                // "APP_C_Speed|Speed|0.1" at index 0 becomes
                // APP_C_Speed|Speed|ULONG|0.1|0|4294967295|0x20000000|-, and the next entry gets
                // 0x20000004.
                return string.Join("|", f[0], f[1] == "" ? f[0] : f[1], "ULONG", f[2] == "" ? "1" : f[2], f[3] == "" ? "0" : f[3],
                    f[4] == "" ? "4294967295" : f[4], "0x" + (0x20000000 + 4 * _index).ToString("X8"), "-");
            }).ToArray();
        }

        /// <summary>
        /// Runs _test on a UI thread with the main window open behind the link in STATE_APP_MODE,
        /// the state-machine timer stopped, the given description loaded and every variable read
        /// as 0; restores the shared state afterwards.
        /// </summary>
        private static void RunConnected(string[] _variables, Action<Form1, Dialogs> _test, string _role = "100",
            Func<string, string, DialogResult> _answer = null, params string[] _tabs)
        {
            // Copied because tests lock variables by adding to this list, and the finally block
            // clears the list before refilling it from this copy.
            List<string> denied = new List<string>(Variables.WriteAccessDeniedList);
            string log = Program.DebugString;
            // The live static list inside CryptoDb is kept by reference so it can be emptied and
            // refilled in place; the copy on the next line holds its entries, such as DFUFilePath,
            // as they were before the test.
            List<KeyValuePair<string, string>> entries = (List<KeyValuePair<string, string>>)Field(typeof(CryptoDb), "_entries").GetValue(null);
            List<KeyValuePair<string, string>> cryptoDb = new List<KeyValuePair<string, string>>(entries);
            // These values are saved here and written back in the finally block, because test
            // bodies run jobs that change them; the firmware test, for one, sees
            // EstimatedResetType become AFTER_UPDATE.
            string workingDirectory = Program.UserWorkingDirectory;
            Program.ApplicationStates applicationState = Program.StateOfApplication;
            UploadLifeCycleData.ResetTypeState resetType = UploadLifeCycleData.EstimatedResetType;
            bool upload = UploadLifeCycleData.GetUploadLifeCycleDataEnabled();
            // Files the bodies write by bare name, such as image.bin, merge.p and the Log files
            // folder, resolve against the current directory while this scope is open.
            using (new WorkingDirectory())
            {
                // Opening the form, the test body and the cleanup all run inside this one call, so
                // the controls, their handlers and the restoring code share one thread.
                Ui.Run(() =>
                {
                    // Called here and again in the finally block, so the worker setup brackets
                    // every test body.
                    TestData.FreshWorkers();
                    try
                    {
                        // The form is disposed before Dialogs, because the using blocks nest in
                        // that order. Without explicit tabs, the form gets a Parameters tab with
                        // speed and state and a Log tab with the state only.
                        using (Dialogs dialogs = new Dialogs(_answer))
                        using (Form1 form = TestData.OpenForm1(_role, _tabs.Length > 0 ? _tabs : new[] { "Parameters:APP_C_Speed,SM_State", "Log:SM_State" }))
                        {
                            // the link is stilled: its worker and timer give way to idle ones
                            Set(typeof(CommunicationHandler), "_bgWorkerCommHandler", new BackgroundWorker());
                            // Both are replaced by an idle BackgroundWorker and a Timer that is
                            // never started, so values change only through the reads the test
                            // sets.
                            Set(typeof(CommunicationHandler), "_timerCommHandlerCyclicTask", new System.Windows.Forms.Timer());
                            // With the system state machine's timer off, the connection state
                            // stays where SetConnectionState puts it; the service-update test
                            // switches the timer back on when it wants real ticks.
                            TestData.Get<System.Windows.Forms.Timer>(form, "_timerSystemStateMachine").Enabled = false;
                            // Loaded after the link is stilled, so nothing can overwrite the zero
                            // reads that Load sets.
                            Load(_variables);
                            // The handlers under test look at this state, as the not-connected
                            // cases show, so bodies start from application mode.
                            TestData.SetConnectionState(States.STATE_APP_MODE);
                            // Emptied after setup so that Refused and the Contains checks search
                            // only what the test body caused.
                            Program.DebugString = "";
                            _test(form, dialogs);
                        }
                    }
                    finally
                    {
                        // A body that left logging running or suspended is stopped here, so the
                        // next test starts from STOP, as the interval and file-name test expects.
                        if (DataLogging.GetDataLoggingState() != DataLogging.DataLoggingState.STOP)
                        {
                            DataLogging.NotifyStateStop();
                        }
                        // The connection ends in FIRST_RUN, whatever state the body left it in.
                        TestData.SetConnectionState(States.FIRST_RUN);
                        TestData.FreshWorkers();
                        // The list is cleared and refilled rather than replaced, because Variables
                        // keeps this same list object.
                        Variables.WriteAccessDeniedList.Clear();
                        Variables.WriteAccessDeniedList.AddRange(denied);
                        Program.DebugString = log;
                        // Likewise refilled in place, which drops entries such as DFUFilePath and
                        // EncryptedDFUFile that the firmware tests set.
                        entries.Clear();
                        entries.AddRange(cryptoDb);
                        // The update mode, the EOL stopwatch and the hardware type are set to
                        // fixed values here rather than to saved ones; HWType goes back to 1, the
                        // type the motor-controller Machine uses.
                        Variables.VariableUpdateMode = Variables.UpdateMode.SINGLE;
                        ((System.Diagnostics.Stopwatch)Field(typeof(Form1), "_stopwatchEolTestTimer").GetValue(null)).Reset();
                        Program.UserWorkingDirectory = workingDirectory;
                        Program.StateOfApplication = applicationState;
                        UploadLifeCycleData.EstimatedResetType = resetType;
                        UploadLifeCycleData.AllowLifeCycleDataUpload(upload);
                        VariableConfigXmlProvider.HWType = 1;
                        // The two service-update states, the EOL start flag, the label name and
                        // the configuration path are statics on Form1 and would otherwise outlive
                        // the form that set them.
                        Set(typeof(Form1), "_peUpdateState", Form1.PeUpdateStates.STOP);
                        Set(typeof(Form1), "_bmsUpdateState", Form1.BmsUpdateStates.STOP);
                        Set(typeof(Form1), "_startEolTest", false);
                        Set(typeof(Form1), "_labelEcuName", "ecuNameUndefinded");
                        Set(typeof(Form1), "_eolTestConfigNameWithPath", null);
                        // The status enum is reached only through the field's own type, so
                        // Enum.ToObject builds its member with value 0 without naming the type.
                        Field(typeof(Form1), "_eolTestStatus").SetValue(null, Enum.ToObject(Field(typeof(Form1), "_eolTestStatus").FieldType, 0));
                    }
                });
            }
        }

        /// <summary>
        /// Loads a description of software 100021024 and reads every variable as 0
        /// </summary>
        private static void Load(string[] _variables)
        {
            // The software number written here is the one GetValidXmlFile is asked for next; the
            // assertion stops the test if that description is not accepted.
            TestData.WriteVariableDescription("100021024", _variables);
            Assert.True(Variables.GetValidXmlFile("100021024"));
            ReadAll(new Dictionary<string, double>());
        }

        /// <summary>
        /// Reads every variable as 0, then the given values (a tab change marks all values outdated)
        /// </summary>
        private static void ReadAll(IDictionary<string, double> _values)
        {
            // Every described variable is read as 0 first, so values from an earlier ReadAll do
            // not linger when only some values are given.
            Read(Variables.AvailableVariables.ToDictionary(_v => _v.Name, _v => 0.0));
            // The given values come second and override the zeros.
            Read(_values);
        }

        private static void Read(IDictionary<string, double> _values)
        {
            foreach (KeyValuePair<string, double> value in _values)
            {
                TestData.SetRead(value.Key, value.Value);
            }
        }

        /// <summary>
        /// Names of the variables whose writes a gate of SafeWriteToEcu refused for _reason, oldest
        /// first (the debug log is newest first)
        /// </summary>
        private static List<string> Refused(string _reason)
        {
            // Matches ": NAME: reason" anywhere in the debug log and captures the word before the
            // reason; the reason is escaped, so resource text with dots or brackets matches
            // literally. Example: a log with ": EEPROM_Do_Store: R" above ": SET_C_Prod_Info_1: R"
            // yields SET_C_Prod_Info_1 and then EEPROM_Do_Store after the Reverse.
            return Regex.Matches(Program.DebugString, @": (\w+): " + Regex.Escape(_reason)).Cast<Match>()
                .Select(_m => _m.Groups[1].Value).Reverse().ToList();
        }

        /// <summary>
        /// A firmware image encrypted to .eef with the program's own file cipher; returns the plain bytes
        /// </summary>
        private static byte[] WriteFirmware(string _eefName)
        {
            // A short readable header is followed by 300 counting bytes, and the byte cast wraps
            // 256 to 299 round to 0 to 43, so any decryption slip changes what the tests compare.
            byte[] image = Encoding.ASCII.GetBytes("DfuSe\u0001 target MC image ").Concat(Enumerable.Range(0, 300).Select(_i => (byte)_i)).ToArray();
            // The plain image stays on disk as image.bin, which the EOL flash test compares with
            // the decrypted DFU file.
            File.WriteAllBytes("image.bin", image);
            // The firmware is encrypted with the same method used for XML files; the update paths
            // must turn it back into exactly these bytes.
            EncryptFile.EncryptXmlFile("image.bin", _eefName);
            return image;
        }

        /// <summary>
        /// Logs two variables at interval 100 and loses the connection in the middle. The CSV file
        /// must have a header, filled rows, then rows with only the time, then filled rows again,
        /// with times that never decrease.
        /// </summary>
        [Fact]
        public void LoggingWritesTheHeaderAndARowPerIntervalAndMarksTheLostConnection()
        {
            RunConnected(Describe("APP_C_Speed|Speed|0.1", "SM_State"), (_form, _dialogs) =>
            {
                // A raw speed of 125 at scaling 0.1 is 12.5, which the log writes as 12,5; the
                // state value 2 has scaling 1.
                Read(new Dictionary<string, double> { { "APP_C_Speed", 125 }, { "SM_State", 2 } });
                Control(_form, "IntervalText").Text = "100";
                Control(_form, "textBoxLogfileName").Text = "ride";
                // Mono hands every WinForms post to the first UI thread of the process: the
                // logger's worker gets a context of its own
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                // Handlers are invoked directly by name with a null sender, as a click on the
                // button would do.
                TestData.Call(_form, "BtnLoggingStart_Click", null, EventArgs.Empty);
                // Pumping gives the logger time to write rows: about 500 ms connected, 700 ms
                // without a connection and 500 ms connected again, which is where the pattern
                // below demands two or more rows of each kind.
                Ui.Pump(500);
                TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                Ui.Pump(700);
                // A lost connection suspends the session rather than ending it, which is why rows
                // continue after the reconnection.
                Assert.Equal(DataLogging.DataLoggingState.SUSPENDED, DataLogging.GetDataLoggingState());
                TestData.SetConnectionState(States.STATE_APP_MODE);
                Ui.Pump(500);
                TestData.Call(_form, "BtnLoggingStop_Click", null, EventArgs.Empty);
                Ui.Pump(200);

                Assert.Equal(DataLogging.DataLoggingState.STOP, DataLogging.GetDataLoggingState());
                // Single fails if the session wrote no file or more than one.
                string file = Directory.GetFiles("Log files").Single();
                // The name is eight digits, an underscore, six digits, then the name from the text
                // box; the test does not pin the digits down.
                Assert.Matches(@"^\d{8}_\d{6}_ride\.csv$", Path.GetFileName(file));
                string[] lines = File.ReadAllLines(file);
                // The header is the time column followed by one column per logged variable, each
                // ending in a semicolon.
                Assert.Equal("Elapsed time;APP_C_Speed;SM_State;", lines[0]);
                // rows while connected, empty rows while the connection is lost, rows again
                string kinds = string.Concat(lines.Skip(1).Select(_l => Regex.IsMatch(_l, @"^\d+(\.\d+)?;12,5;2;$") ? "r" : Regex.IsMatch(_l, @"^\d+(\.\d+)?;$") ? "-" : "?"));
                // The kinds string holds r for a full row with 12,5 and 2, - for a row with only
                // the time, and ? for anything else. So a stray ? line, or too few rows of any
                // kind, fails.
                Assert.Matches("^r{2,}-{2,}r{2,}$", kinds);
                // The time column uses a decimal point, so it is parsed with the invariant culture
                // whatever the station's culture.
                double[] times = lines.Skip(1).Select(_l => double.Parse(_l.Split(';')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                // Zip pairs each time with the next one, and every pair must be ordered, so time
                // never runs backwards across the break.
                Assert.True(times.Zip(times.Skip(1), (_a, _b) => _a <= _b).All(_ordered => _ordered));
            }, _tabs: new[] { "Parameters:APP_C_Speed,SM_State", "Log:APP_C_Speed,SM_State" });
        }

        /// <summary>
        /// Any invalid input leaves logging stopped and creates no Log files folder, and a file
        /// name that cannot be created stops the session at once.
        /// </summary>
        [Fact]
        public void LoggingStartsOnlyWithANumericIntervalAndAFileName()
        {
            RunConnected(Describe("SM_State"), (_form, _dialogs) =>
            {
                // Each row holds interval text, file name and the exact messages expected. An
                // empty interval raises the interval message twice, a non-numeric one raises it
                // once, and an empty name raises the file-name message.
                foreach (Tuple<string, string, string[]> input in new[]
                {
                    Tuple.Create("", "ride", new[] { Resources.str_Log_interval_invalid, Resources.str_Log_interval_invalid }),
                    Tuple.Create("ten", "ride", new[] { Resources.str_Log_interval_invalid }),
                    Tuple.Create("100", "", new[] { Resources.str_logfileNameWithPath_invalid })
                })
                {
                    // Cleared so each row compares only its own messages.
                    _dialogs.Messages.Clear();
                    Control(_form, "IntervalText").Text = input.Item1;
                    Control(_form, "textBoxLogfileName").Text = input.Item2;
                    TestData.Call(_form, "BtnLoggingStart_Click", null, EventArgs.Empty);
                    Assert.Equal(input.Item3, _dialogs.Messages);
                    Assert.Equal(DataLogging.DataLoggingState.STOP, DataLogging.GetDataLoggingState());
                    // The folder is still missing, so the checks run before anything is created on
                    // disk.
                    Assert.False(Directory.Exists("Log files"));
                }

                // a file that cannot be created ends the first session at once
                Set(typeof(DataLogging), "_logFile", null);
                // _logFile was nulled above, so this session starts without a file left from
                // earlier; "no/such" points into a folder that does not exist.
                Control(_form, "IntervalText").Text = "100";
                Control(_form, "textBoxLogfileName").Text = "no/such";
                TestData.Call(_form, "BtnLoggingStart_Click", null, EventArgs.Empty);
                Assert.Equal(DataLogging.DataLoggingState.STOP, DataLogging.GetDataLoggingState());
                // The failure is caught inside notifyStatePrepare and logged, and the state stays
                // STOP.
                Assert.Contains("Catching in notifyStatePrepare(): System.IO.DirectoryNotFoundException", Program.DebugString);
            });
        }

        /// <summary>
        /// Decrypts a firmware image chosen in the file dialog and asks before flashing, because
        /// the hardware type cannot be read. The DFU file path and flag are left in CryptoDb.
        /// </summary>
        [Fact]
        public void FirmwareUpdateDecryptsTheEefAndAsksBeforeFlashingAnImageItCannotCheck()
        {
            RunConnected(Describe("PROD_M_HW_Type"), (_form, _dialogs) =>
            {
                // The plain bytes are kept to compare with the decrypted file.
                byte[] image = WriteFirmware("fw_5301.eef");
                TestData.SetRead("PROD_M_HW_Type", 1);
                // FileDialogs supplies this full path as the picked file while the scope is open,
                // so the handler call sits inside it.
                using (new FileDialogs(Path.GetFullPath("fw_5301.eef")))
                {
                    TestData.Call(_form, "btnUpdateEcu_Click", null, EventArgs.Empty);
                }

                // the hardware type is not checked: loadDFUFile cannot load the ST DFU library
                Assert.Contains("Catching in readHWType(): System.DllNotFoundException", Program.DebugString);
                // The flashing confirmation is the only dialog, and the run goes on to produce the
                // DFU file, as the next checks show.
                Assert.Equal(new[] { Resources.str_Confirm_Flashing }, _dialogs.Titles);
                // The decrypted copy is named in CryptoDb with a .dfu extension and matches the
                // plain image byte for byte.
                string dfuFile = CryptoDb.GetString("DFUFilePath");
                Assert.Equal(".dfu", Path.GetExtension(dfuFile));
                Assert.Equal(image, File.ReadAllBytes(dfuFile));
                Assert.True(CryptoDb.GetBool("EncryptedDFUFile"));
                // The update marks the next reset as one after an update.
                Assert.Equal(UploadLifeCycleData.ResetTypeState.AFTER_UPDATE, UploadLifeCycleData.EstimatedResetType);
                // entering the bootloader drops the application connection
                Assert.Equal(States.STATE_NOT_CONNECTED, ConnectionManager.GetConnectionStatus());
                // Deleted so the later check reads the file from the second run.
                File.Delete(dfuFile);

                // the extension in capitals is decrypted as well
                WriteFirmware("FW_5302.EEF");
                // In bootloader mode no confirmation is asked, so this second run needs no answer.
                TestData.SetConnectionState(States.STATE_DFU_MODE);
                using (new FileDialogs(Path.GetFullPath("FW_5302.EEF")))
                {
                    TestData.Call(_form, "btnUpdateEcu_Click", null, EventArgs.Empty);
                }
                // The upper-case FW_5302.EEF was decrypted too, to the same bytes.
                Assert.Equal(image, File.ReadAllBytes(CryptoDb.GetString("DFUFilePath")));
                File.Delete(CryptoDb.GetString("DFUFilePath"));
            });
        }

        /// <summary>
        /// Every question here is cancelled. The test checks which connection states ask before
        /// flashing, which take the file directly, and which stop before any file dialog, and that
        /// a battery setup is sent to its service tab.
        /// </summary>
        [Fact]
        public void FirmwareIsCheckedOnlyInAppModeAndBmsUsersAreSentToTheServiceTab()
        {
            RunConnected(Describe("PROD_M_HW_Type"), (_form, _dialogs) =>
            {
                // Only the .eef file on disk matters here; the returned bytes are not needed.
                WriteFirmware("fw_5301.eef");
                // Emptied so the cancelled run can be seen to leave it unset.
                CryptoDb.Set("DFUFilePath", "");

                // a cancelled question leaves nothing to flash
                using (new FileDialogs(Path.GetFullPath("fw_5301.eef")))
                {
                    TestData.Call(_form, "btnUpdateEcu_Click", null, EventArgs.Empty);
                }
                Assert.Equal(new[] { Resources.str_Confirm_Flashing }, _dialogs.Titles);
                Assert.Equal("", CryptoDb.GetString("DFUFilePath"));
                // Still APP_MODE: with the question cancelled, the unit is not sent to the
                // bootloader.
                Assert.Equal(States.STATE_APP_MODE, ConnectionManager.GetConnectionStatus());
                // Cleared so the later runs can be checked to ask nothing.
                _dialogs.Titles.Clear();

                // in bootloader mode the file is taken without a question
                TestData.SetConnectionState(States.STATE_DFU_MODE);
                using (new FileDialogs(Path.GetFullPath("fw_5301.eef")))
                {
                    TestData.Call(_form, "btnUpdateEcu_Click", null, EventArgs.Empty);
                }
                Assert.Empty(_dialogs.Titles);
                Assert.EndsWith(".dfu", CryptoDb.GetString("DFUFilePath"));
                // The state stays DFU mode; the handler took the file without changing the
                // connection.
                Assert.Equal(States.STATE_DFU_MODE, ConnectionManager.GetConnectionStatus());
                File.Delete(CryptoDb.GetString("DFUFilePath"));

                // not connected: no file is asked for
                TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                // There is no FileDialogs scope here, because the handler stops before asking for
                // a file and writes its error to the debug log.
                TestData.Call(_form, "btnUpdateEcu_Click", null, EventArgs.Empty);
                // The logged text is the update error and the not-connected resource joined by ".
                // ".
                Assert.Contains(Resources.str_Update_Error + ". " + Resources.str_Not_connected, Program.DebugString);

                // a battery user without write role is sent to the battery service tab
                TestData.SetConnectionState(States.STATE_APP_MODE);
                // HWType 2 and a reload bring up the battery tabs, including tabBmsService.
                VariableConfigXmlProvider.HWType = 2;
                TestData.Call(_form, "ReloadTabContents");
                TestData.Call(_form, "btnUpdateEcu_Click", null, EventArgs.Empty);
                // The button selects the battery service tab instead of updating.
                Assert.Equal("tabBmsService", TestData.Get<TabControl>(_form, "tabControl1").SelectedTab.Name);
                Assert.Empty(_dialogs.Titles);
            }, _answer: (_title, _message) => DialogResult.Cancel);
        }

        /// <summary>
        /// The members of one service update state machine
        /// </summary>
        private sealed class Machine
        {
            /// <summary>
            /// The value read as PROD_M_HW_Type for this unit and set as
            /// VariableConfigXmlProvider.HWType: 1 for the motor-controller machine, 2 for the
            /// battery.
            /// </summary>
            internal int HwType;
            /// <summary>
            /// Names looked up by reflection or as controls on Form1: the tab, the tick and
            /// state-setter methods, the state and timeout fields, the status, firmware and
            /// snapshot labels, the running flag, the backup path, the start button, the unit text
            /// shown in status messages, and the backup folder.
            /// </summary>
            internal string Tab, Update, SetState, State, Timeout, Status, Running, Backup, Unit, Firmware, Snapshot, Start, BackupFolder;
            /// <summary>
            /// The enum that Step and the tests parse state names such as "START" into before
            /// calling the setter.
            /// </summary>
            internal Type StateType;
        }

        private static Machine For(string _name)
        {
            // Only "Pe" selects the motor-controller members; any other name, not just "Bms", gets
            // the battery set.
            return _name == "Pe"
                ? new Machine
                {
                    HwType = 1, Tab = "tabPeService", Update = "PeUpdate", SetState = "SetPeUpdateState", State = "_peUpdateState",
                    Timeout = "_peServiceStateTimeout", Status = "LabelPeUpdateStatus", Running = "peUpdateTaskAlreadyRunning",
                    Backup = "peServiceInstantSnapshotNameWithPath", Unit = "Motor-Controller", Firmware = "LabelPeUpdateFirmware",
                    Snapshot = "LabelPeUpdateSnapshot", Start = "buttonPeUpdateStart", BackupFolder = "PeBackupSnap", StateType = typeof(Form1.PeUpdateStates)
                }
                : new Machine
                {
                    HwType = 2, Tab = "tabBmsService", Update = "BmsUpdate", SetState = "SetBmsUpdateState", State = "_bmsUpdateState",
                    Timeout = "_stateTimeout", Status = "LabelBmsUpdateStatus", Running = "bmsUpdateTaskAlreadyRunning",
                    Backup = "instantSnapshotNameWithPath", Unit = "BMS", Firmware = "LabelBmsUpdateFirmware",
                    Snapshot = "LabelBmsUpdateSnapshot", Start = "buttonBmsUpdateStart", BackupFolder = "BmsBackupSnap", StateType = typeof(Form1.BmsUpdateStates)
                };
        }

        /// <summary>
        /// The serial number is limited to 0..100 and Speed to 0..10, so the backup values 777 and
        /// 50 in the merge test fall outside them; EEPROM_Do_Store is the store command that the
        /// merge test keeps locked.
        /// </summary>
        private static readonly string[] UpdateVariables = Describe("PROD_M_HW_ID1", "PROD_M_HW_ID2", "PROD_M_HW_ID3", "PROD_M_HW_ID4", "PROD_M_HW_Type",
            "SET_C_Prod_Info_1|Serial number|1|0|100", "APP_C_Speed|Speed|1|0|10", "BSW_C_BSW_ET_Dataset_ID1", "BSW_C_BSW_ET_Dataset_ID2",
            "BSW_C_BSW_ET_Dataset_ID3", "BSW_C_BSW_ET_Dataset_ID4", "PROD_M_BSW_Ver_Release", "EEPROM_Do_Store");

        /// <summary>
        /// The unit 4-3-2-1 as a read gives it, the firmware of release 5301 and the merge dataset
        /// 11/12/13/14 chosen on the service tab
        /// </summary>
        private static void PrepareUpdate(Form1 _form, Machine _machine)
        {
            // Hardware IDs 1, 2, 3 and 4 show up as 4-3-2-1 in the unit's name. The dataset IDs 11
            // to 14 equal those in merge.p, and release 5301 matches fw_5301.eef.
            ReadAll(new Dictionary<string, double>
            {
                { "PROD_M_HW_ID1", 1 }, { "PROD_M_HW_ID2", 2 }, { "PROD_M_HW_ID3", 3 }, { "PROD_M_HW_ID4", 4 }, { "PROD_M_HW_Type", _machine.HwType },
                { "SET_C_Prod_Info_1", 77 }, { "APP_C_Speed", 5 }, { "BSW_C_BSW_ET_Dataset_ID1", 11 }, { "BSW_C_BSW_ET_Dataset_ID2", 12 },
                { "BSW_C_BSW_ET_Dataset_ID3", 13 }, { "BSW_C_BSW_ET_Dataset_ID4", 14 }, { "PROD_M_BSW_Ver_Release", 5301 }
            });
            WriteFirmware("fw_5301.eef");
            // The merge dataset holds the four dataset IDs and one Speed value, encrypted as a
            // parameter file.
            EncryptFile.EncryptPFileFromString("BSW_C_BSW_ET_Dataset_ID1=11;\nBSW_C_BSW_ET_Dataset_ID2=12;\nBSW_C_BSW_ET_Dataset_ID3=13;\nBSW_C_BSW_ET_Dataset_ID4=14;\nAPP_C_Speed=5;\n", "merge.p");
            // Full paths go into the labels, which hold the files the update picks up.
            Control(_form, _machine.Firmware).Text = Path.GetFullPath("fw_5301.eef");
            Control(_form, _machine.Snapshot).Text = Path.GetFullPath("merge.p");
        }

        private static string State(Form1 _form, Machine _machine)
        {
            // ToString on the boxed enum gives the member name, which the tests compare with
            // strings such as "START".
            return Value(_form, _machine.State).ToString();
        }

        private static void Step(Form1 _form, Machine _machine, string _state = null, States? _connection = null)
        {
            // A given state is forced through the form's setter first, then the connection is set,
            // then the update method is called once. So each Step is a single tick with that state
            // and that link.
            if (_state != null)
            {
                TestData.Call(_form, _machine.SetState, Enum.Parse(_machine.StateType, _state));
            }
            if (_connection != null)
            {
                TestData.SetConnectionState(_connection.Value);
            }
            TestData.Call(_form, _machine.Update);
        }

        /// <summary>
        /// Starts the update with the service tab's button and lets the first step read the unit
        /// </summary>
        private static void StartUpdate(Form1 _form, Machine _machine)
        {
            // The click marks the update as running; the first tick then runs in application mode,
            // reads the unit and stays in START.
            TestData.Call(_form, _machine.Start + "_Click", null, EventArgs.Empty);
            Assert.True((bool)Value(_form, _machine.Running));
            Step(_form, _machine, _connection: States.STATE_APP_MODE);
            Assert.Equal("START", State(_form, _machine));
        }

        /// <summary>
        /// Runs the real start through the timer for each machine. The first click without a
        /// connection warns and asks for the unit; the connected run writes a backup snapshot and
        /// then ends in ERROR at the licence check.
        /// </summary>
        [Theory, InlineData("Pe"), InlineData("Bms")]
        public void ServiceUpdateBacksUpTheUnitAndStopsAtTheLicenceCheck(string _name)
        {
            Machine machine = For(_name);
            RunConnected(UpdateVariables, (_form, _dialogs) =>
            {
                // Emptied so the end of the test can show that nothing was prepared for flashing.
                CryptoDb.Set("DFUFilePath", "");
                VariableConfigXmlProvider.HWType = machine.HwType;
                // HWType must be set before the reload, which builds the machine's service tab.
                TestData.Call(_form, "ReloadTabContents");
                // Disconnected before the tab is chosen, so the first click finds no unit.
                TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                TabControl tabs = TestData.Get<TabControl>(_form, "tabControl1");
                tabs.SelectedTab = tabs.TabPages[machine.Tab];
                PrepareUpdate(_form, machine);
                // This test lets the state machine timer tick on its own instead of calling Step.
                TestData.Get<System.Windows.Forms.Timer>(_form, "_timerSystemStateMachine").Enabled = true;
                Ui.Pump(700);
                Button start = TestData.Get<Button>(_form, machine.Start);
                // With the files chosen on the tab, the start button is enabled.
                Assert.True(start.Enabled);

                start.PerformClick();
                Ui.Pump(700);
                // The warning is the only dialog so far.
                Assert.Equal(new[] { Resources.str_Warning }, _dialogs.Titles);
                Assert.Equal("Connect " + machine.Unit + " to start update", Control(_form, machine.Status).Text);
                TestData.SetConnectionState(States.STATE_APP_MODE);
                // Waits at most 10 seconds for the running flag to drop; the loop ends early once
                // the update stops.
                for (DateTime end = DateTime.Now.AddSeconds(10); (bool)Value(_form, machine.Running) && DateTime.Now < end;)
                {
                    Ui.Pump(50);
                }

                // the backup instant snapshot of the unit, named after its hardware ID
                string backup = (string)Value(_form, machine.Backup);
                // The backup path is the temp folder, the program's folder, the machine's backup
                // folder, and a prefix plus the hardware ID read as 4-3-2-1.
                Assert.Equal(Path.Combine(Path.GetTempPath(), "Enable_Tool_NG.MSIL.70.5.0.0", machine.BackupFolder, (_name == "Pe" ? "PeBackup_" : "BmsBackup_") + "4-3-2-1.p"), backup);
                string[] lines = DecryptFile.DecryptPFile(backup);
                // Removed right after reading, before any assertion can fail and leave it behind.
                File.Delete(backup);
                Assert.Equal(new[] { "InstantSnapshotType=0;", "InstantSnapshot_HW_Type=" + machine.HwType + ";", "BSW_C_BSW_ET_Dataset_ID1=11;" }, new[] { lines[0], lines[2], lines[3] });
                // A calibration line carries the value, unit, long identifier and limits after the
                // name, here 77 with 0 and 100.
                int calibration = Array.IndexOf(lines, "SET_C_Prod_Info_1=77;% [-];Serial number;0;100");
                // The calibration line must sit at index 7 or later and no later than the first
                // hardware-ID line.
                Assert.InRange(calibration, 7, Array.FindIndex(lines, _l => _l.StartsWith("PROD_M_HW_ID1=1;")));
                // The first dataset ID appears in exactly one line of the snapshot.
                Assert.Single(lines, _l => _l.StartsWith("BSW_C_BSW_ET_Dataset_ID1="));

                // flashing needs the licence session, which is not loaded behind the start gate:
                // its check throws, and the update ends with an error before the unit is sent to
                // the bootloader
                Assert.Matches(@"Catching in (pe|bms)update\(\): System.FormatException(.|\n)*LicenseCheckLocal.GetRemainingDays", Program.DebugString);
                // ERROR is the end state, with the general error text on the status label.
                Assert.Equal("ERROR", State(_form, machine));
                Assert.Equal(Resources.str_An_error_occured, Control(_form, machine.Status).Text);
                // A second dialog, titled with the snapshot-writing resource, follows the warning.
                Assert.Equal(new[] { Resources.str_Warning, Resources.str_Write_Snapshot }, _dialogs.Titles);
                // Still empty, so no DFU file was produced.
                Assert.Equal("", CryptoDb.GetString("DFUFilePath"));
                Ui.Pump(200);
                // After more pumping, the start button is enabled again for another run.
                Assert.True(start.Enabled);
            });
        }

        /// <summary>
        /// Walks the machine through its states by forcing one state and one connection per tick.
        /// It also checks that only the same unit is taken back after programming, and that a
        /// timeout ends the update in every state but the wait to start.
        /// </summary>
        [Theory, InlineData("Pe"), InlineData("Bms")]
        public void ServiceUpdateFollowsTheUnitThroughItsStatesAndTimesOut(string _name)
        {
            Machine machine = For(_name);
            RunConnected(UpdateVariables, (_form, _dialogs) =>
            {
                PrepareUpdate(_form, machine);
                StartUpdate(_form, machine);
                // Each row holds the state forced before the tick, the connection during it, the
                // state expected after it, and the status text expected.
                foreach (Tuple<string, States, string, string> step in new[]
                {
                    Tuple.Create("DISCONNECT_BEFORE_BOOTLOADER", States.STATE_APP_MODE, "DISCONNECT_BEFORE_BOOTLOADER", "Waiting on " + machine.Unit + " disconnect"),
                    Tuple.Create("DISCONNECT_BEFORE_BOOTLOADER", States.STATE_NOT_CONNECTED, "PROGRAMMING", ""),
                    Tuple.Create("PROGRAMMING", States.STATE_NOT_CONNECTED, "PROGRAMMING", ""),
                    Tuple.Create("PROGRAMMING", States.STATE_DFU_MODE_WRITING, "CONNECT_AFTER_PROG", Resources.str_Programming_started),
                    Tuple.Create("PROGRAMMING", States.STATE_APP_MODE, "ERROR", "ERROR: ECU did not enter update mode"),
                    Tuple.Create("DISCONNECT_AFTER_MERGE", States.STATE_NOT_CONNECTED, "CONNECT_AFTER_MERGE", ""),
                    Tuple.Create("CONNECT_AFTER_MERGE", States.STATE_APP_MODE, "WRITE_SNAPSHOT", ""),
                    Tuple.Create("DISCONNECT_AFTER_SNAPSHOT", States.STATE_NOT_CONNECTED, "CONNECT_AFTER_SNAPSHOT", ""),
                    Tuple.Create("CONNECT_AFTER_SNAPSHOT", States.STATE_APP_MODE, "CHECK", "")
                })
                {
                    // The status is cleared so each row's expected text comes from its own tick;
                    // an empty expectation means the tick wrote nothing.
                    Control(_form, machine.Status).Text = "";
                    Step(_form, machine, step.Item1, step.Item2);
                    Assert.Equal(step.Item3, State(_form, machine));
                    Assert.Equal(step.Item4, Control(_form, machine.Status).Text);
                }

                // after programming only the same unit is taken up again
                TestData.SetRead("PROD_M_HW_ID1", 9);
                // With ID1 read as 9, the connected unit is 4-3-2-9, not the backed-up 4-3-2-1, so
                // the tick waits and names the unit it wants.
                Step(_form, machine, "CONNECT_AFTER_PROG", States.STATE_APP_MODE);
                Assert.Equal("Waiting on " + machine.Unit + " 4-3-2-1", Control(_form, machine.Status).Text);
                TestData.SetRead("PROD_M_HW_ID1", 1);
                // The same state ticks again with ID1 back at 1 and moves on to merging.
                Step(_form, machine);
                Assert.Equal("MERGE_DATA", State(_form, machine));

                // waiting for a connection to start has no time limit, every later state has one
                TestData.Call(_form, machine.SetState, Enum.Parse(machine.StateType, "STOP"));
                // Setting the timeout field to 0 and sleeping 10 ms puts any limit measured from
                // it in the past before the next tick.
                Set(_form, machine.Timeout, 0);
                Thread.Sleep(10);
                Step(_form, machine, _connection: States.STATE_NOT_CONNECTED);
                // STOP has no limit, and the tick leaves it unchanged.
                Assert.Equal("STOP", State(_form, machine));
                TestData.Call(_form, machine.SetState, Enum.Parse(machine.StateType, "CONNECT_AFTER_PROG"));
                Set(_form, machine.Timeout, 0);
                Thread.Sleep(10);
                Step(_form, machine);
                // CONNECT_AFTER_PROG does have a limit: the timeout is logged with the unit and
                // the state.
                Assert.Contains(machine.Unit + " update failed with timeout in state CONNECT_AFTER_PROG", Program.DebugString);
                Assert.Equal("ERROR", State(_form, machine));
                // The running flag is cleared, and the last dialog is the snapshot-writing one.
                Assert.False((bool)Value(_form, machine.Running));
                Assert.Equal(Resources.str_Write_Snapshot, _dialogs.Titles.Last());
            });
        }

        /// <summary>
        /// Unlocks and writes only the calibration values of a backup and retries after a refused
        /// write. It locks the parameters again before the snapshot and stops on a malformed backup
        /// line.
        /// </summary>
        [Theory, InlineData("Pe"), InlineData("Bms")]
        public void ServiceUpdateMergesOnlyTheCalibrationValuesOfTheBackup(string _name)
        {
            Machine machine = For(_name);
            RunConnected(UpdateVariables, (_form, _dialogs) =>
            {
                PrepareUpdate(_form, machine);
                StartUpdate(_form, machine);
                string backup = Path.GetFullPath("backup.p");
                // The backup path is redirected to a file that this test writes.
                Set(_form, machine.Backup, backup);
                // locked, as a former update left them
                Variables.WriteAccessDeniedList.AddRange(new[] { "SET_C_Prod_Info_1", "EEPROM_Do_Store" });

                // the calibration value is unlocked and written, the other value is not; the
                // write is refused (out of its limits), so the merge is tried again
                EncryptFile.EncryptPFileFromString("InstantSnapshotType=0;\nAPP_C_Speed=50;% [-];Speed;0;10\nSET_C_Prod_Info_1=777;% [-];Serial number;0;100\n", backup);
                // SET_C_Prod_Info_1 at 777 is above its limit of 100, so its write is refused and
                // named; APP_C_Speed at 50 is named by no refusal at all.
                Step(_form, machine, "MERGE_DATA");
                Assert.Equal(new[] { "SET_C_Prod_Info_1" }, Refused(Resources.str_Did_not_write_parameter_Variable));
                // The unlock stays in place after the refused write.
                Assert.DoesNotContain("SET_C_Prod_Info_1", Variables.WriteAccessDeniedList);
                // The merge did not go through, so the machine returns to waiting for the unit
                // after programming and will merge again.
                Assert.Equal("CONNECT_AFTER_PROG", State(_form, machine));

                // nothing to merge: the parameters are stored, and locked again before the snapshot
                Program.DebugString = "";
                // Only the non-calibration value remains, so there is nothing to merge.
                EncryptFile.EncryptPFileFromString("InstantSnapshotType=0;\nAPP_C_Speed=50;% [-];Speed;0;10\n", backup);
                Step(_form, machine, "MERGE_DATA");
                // Storing is tried; EEPROM_Do_Store is still locked, so its refusal is the only
                // one logged.
                Assert.Equal("Merging done", Control(_form, machine.Status).Text);
                Assert.Equal(new[] { "EEPROM_Do_Store" }, Refused(Resources.str_Did_not_write_parameter_Access_denied));
                Assert.Equal("DISCONNECT_AFTER_MERGE", State(_form, machine));
                // WRITE_SNAPSHOT locks SET_C_Prod_Info_1 again and moves on to waiting for the
                // disconnect.
                Step(_form, machine, "WRITE_SNAPSHOT");
                Assert.Contains("SET_C_Prod_Info_1", Variables.WriteAccessDeniedList);
                Assert.Equal("DISCONNECT_AFTER_SNAPSHOT", State(_form, machine));

                // a backup line without a value ends the update, and the parameters are locked again
                EncryptFile.EncryptPFileFromString("InstantSnapshotType=0;\nbroken;\n", backup);
                // The line "broken;" has no equals sign and so no value.
                Step(_form, machine, "MERGE_DATA");
                Assert.Equal("ERROR", State(_form, machine));
                Assert.Equal(Resources.str_Something_is_wrong_with_the_backup, Control(_form, machine.Status).Text);
                // After one more tick in ERROR, SET_C_Prod_Info_1 appears exactly once in the
                // list, so locking it again adds no duplicate.
                Step(_form, machine);
                Assert.Single(Variables.WriteAccessDeniedList, "SET_C_Prod_Info_1");
            });
        }

        /// <summary>
        /// The final comparison passes when the unit reads the same IDs, the merge dataset and the
        /// new release, and the backup is then deleted. A differing dataset ID fails it and keeps
        /// the backup.
        /// </summary>
        [Theory, InlineData("Pe"), InlineData("Bms")]
        public void ServiceUpdateFinalCheckComparesTheUnitWithTheBackupAndTheMergeDataset(string _name)
        {
            Machine machine = For(_name);
            RunConnected(UpdateVariables, (_form, _dialogs) =>
            {
                PrepareUpdate(_form, machine);
                StartUpdate(_form, machine);
                // The tick in START writes the backup whose path the machine holds.
                Step(_form, machine);
                string backup = (string)Value(_form, machine.Backup);
                Assert.True(File.Exists(backup));

                // the same unit with the merge dataset and the new release: done, the backup goes
                Step(_form, machine, "CHECK");
                // All compared values match, so CHECK moves to FINISH and the backup file is
                // deleted.
                Assert.Equal("FINISH", State(_form, machine));
                Assert.False(File.Exists(backup));
                // The FINISH tick ends the run with the success dialog and clears the running
                // flag.
                Step(_form, machine);
                Assert.Equal(Resources.str_Cool, _dialogs.Titles.Last());
                Assert.False((bool)Value(_form, machine.Running));

                // another dataset on the unit: failed, the backup stays for the next run
                StartUpdate(_form, machine);
                // A second run writes a new backup at the same path.
                Step(_form, machine);
                // An ID2 of 99 differs from the 12 in merge.p.
                TestData.SetRead("BSW_C_BSW_ET_Dataset_ID2", 99);
                Step(_form, machine, "CHECK");
                Assert.Equal("ERROR", State(_form, machine));
                // The log names the differing ID with its value and result, and says nothing of
                // ID1, which matched.
                Assert.Contains("Dataset ID2 99: False", Program.DebugString);
                Assert.DoesNotContain("Dataset ID1", Program.DebugString);
                // The backup stays after a failed check, so the test removes it itself.
                Assert.True(File.Exists(backup));
                File.Delete(backup);
            });
        }

        /// <summary>
        /// Fills the battery service tab from one battery's values and then from a grid of four. It
        /// checks the group boxes shown, their titles and the scaled texts, and that everything is
        /// hidden without the application connection.
        /// </summary>
        [Fact]
        public void BmsOverviewShowsTheSingleBatteryOrTheGrid()
        {
            // Three variables carry scalings: pack voltage 0.01, output voltage and current 0.1.
            // ERR_E_Permanent_Shutdown gets no value below and stays at 0.
            string[] single = { "SET_C_Prod_Info_1", "PROD_M_HW_ID1", "SM_State", "CM_PackVoltage|Pack voltage|0.01", "SOC_SOC_Raw",
                "SOC_MEM_Num_Charge_Loops", "SOC_FCC_mAh", "ERR_Errorcode", "BCF_Output_Voltage|Output voltage|0.1", "BCF_DC_Current|Current|0.1",
                "INFO_Max_Discharge_Current", "INFO_Max_Charge_Current", "ERR_E_Permanent_Shutdown" };
            // Raw pack 5237 × 0.01 = 52.37, shown as 52.4V; output 523 × 0.1 = 52.3V; current 15 ×
            // 0.1 = 1.5A.
            Dictionary<string, double> values = new Dictionary<string, double>
            {
                { "SET_C_Prod_Info_1", 77 }, { "PROD_M_HW_ID1", 1 }, { "SM_State", 2 }, { "CM_PackVoltage", 5237 }, { "SOC_SOC_Raw", 80 },
                { "SOC_MEM_Num_Charge_Loops", 12 }, { "SOC_FCC_mAh", 20000 }, { "ERR_Errorcode", 4 }, { "BCF_Output_Voltage", 523 },
                { "BCF_DC_Current", 15 }, { "INFO_Max_Discharge_Current", 30 }, { "INFO_Max_Charge_Current", 10 }
            };
            RunConnected(Describe(single), (_form, _dialogs) =>
            {
                VariableConfigXmlProvider.HWType = 2;
                // Reloaded after setting HWType 2, so the battery tabs exist before one is
                // selected.
                TestData.Call(_form, "ReloadTabContents");
                TabControl tabs = TestData.Get<TabControl>(_form, "tabControl1");
                tabs.SelectedTab = tabs.TabPages["tabBmsService"];
                Func<string, string> text = _label => Control(_form, _label).Text;
                Func<int, bool> shown = _box => Control(_form, "groupBoxBmsOverview" + _box).Visible;

                ReadAll(values);
                // Called directly to refresh the tab's labels from the reads just set.
                TestData.Call(_form, "UpdateBmsServiceTab");
                Assert.Equal(Resources.str_Battery + " #1", text("groupBoxBmsOverview1"));
                // The error label is compared with the form's own GetDisplayValue for 4, so the
                // test does not fix that text.
                Assert.Equal(new[] { "#SN: 77 #HWID: 1", Resources.str_State + ": 2", Resources.str_Voltage + ": 52.4V", Resources.str_SOC + ": 80%",
                    Resources.str_Charge_Cycles + ": 12", Resources.str_FCC + ": 20000mAh", Resources.str_Error + ": " + TestData.Call(_form, "GetDisplayValue", "ERR_Errorcode", 4.0) },
                    new[] { "SerialNumber1", "Status1", "Voltage1", "Soc1", "Cycles1", "Fcc1", "Errorcode1" }.Select(_l => text("labelBmsService" + _l)));
                // For a single battery, only the first of the five boxes is visible.
                Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(1, 5).Select(shown));
                // The summary shows the battery's own output voltage, current and limits, with an
                // empty status line.
                Assert.Equal(new[] { Resources.str_Further_Battery_Infos, "", Resources.str_Voltage + ": 52.3V", Resources.str_Current + ": 1.5A",
                    Resources.str_Max_Discharge_Current + ": 30A", Resources.str_Max_Charge_Current + ": 10A" },
                    new[] { "groupBoxBmsOverviewSummary", "labelBmsServiceStatusGrid", "labelBmsServiceVoltageGrid", "labelBmsServiceCurrentGrid",
                        "labelBmsServiceMaxDischargeGrid", "labelBmsServiceMaxChargeGrid" }.Select(text));

                // a grid of four, the unit at the USB port is the second
                Load(Describe(single.Concat(new[] { "GRID_Info_Detected_Devices_Dev_000", "GRID_Info_HWID_Dev_000", "GRID_Info_HWID_Dev_001",
                    "GRID_Info_HWID_Dev_002", "GRID_Info_HWID_Dev_003", "GRID_Info_Pack_Voltage_Dev_001|Pack voltage|0.01", "GRID_Info_State_Active",
                    "GRID_Info_Voltage|Voltage|0.1", "GRID_Info_Current|Current|0.1", "GRID_Info_Fullcharge_Capacity" }).ToArray()));
                // The values are read again because Load reset every variable to 0.
                Read(values);
                // Four devices with hardware IDs 5, 1, 6 and 8; the unit at the port reads HW_ID1
                // = 1, the second entry. Three of four are active; grid voltage 524 × 0.1 = 52.4V,
                // current 123 × 0.1 = 12.3A, and capacity 60 is shown in Ah.
                Read(new Dictionary<string, double>
                {
                    { "GRID_Info_Detected_Devices_Dev_000", 4 }, { "GRID_Info_HWID_Dev_000", 5 }, { "GRID_Info_HWID_Dev_001", 1 }, { "GRID_Info_HWID_Dev_002", 6 },
                    { "GRID_Info_HWID_Dev_003", 8 }, { "GRID_Info_Pack_Voltage_Dev_001", 5241 }, { "GRID_Info_State_Active", 3 }, { "GRID_Info_Voltage", 524 },
                    { "GRID_Info_Current", 123 }, { "GRID_Info_Fullcharge_Capacity", 60 }
                });
                TestData.Call(_form, "UpdateBmsServiceTab");
                // Four boxes for four devices; the fifth stays hidden.
                Assert.Equal(new[] { true, true, true, true, false }, Enumerable.Range(1, 5).Select(shown));
                // The first box is titled as grid master, and the second, whose ID matches the
                // unit, as the one at USB.
                Assert.Equal(new[] { Resources.str_Battery + " #1 - Grid Master", Resources.str_Battery + " #2 @USB", Resources.str_Battery + " #3", Resources.str_Battery + " #4" },
                    Enumerable.Range(1, 4).Select(_box => text("groupBoxBmsOverview" + _box)));
                // Each box shows the serial 77 with its own ID. Cycles and pack voltage appear
                // only for the USB unit, whose pack reads 5241 × 0.01 = 52.41, shown as 52.4V.
                Assert.Equal(new[] { "#SN: 77 #HWID: 5", "", "#SN: 77 #HWID: 1", Resources.str_Charge_Cycles + ": 12", Resources.str_Voltage + ": 52.4V", "" },
                    new[] { "SerialNumber1", "Cycles1", "SerialNumber2", "Cycles2", "Voltage2", "Cycles3" }.Select(_l => text("labelBmsService" + _l)));
                // The summary switches to grid info: 3 of 4 participants, grid voltage, total
                // current and full-charge capacity.
                Assert.Equal(new[] { Resources.str_Grid_Info, Resources.str_Grid_Participants + ": 3 / 4", Resources.str_Voltage + ": 52.4V",
                    Resources.str_Grid_Total_Current + ": 12.3A", Resources.str_FCC + ": 60Ah" },
                    new[] { "groupBoxBmsOverviewSummary", "labelBmsServiceStatusGrid", "labelBmsServiceVoltageGrid", "labelBmsServiceCurrentGrid", "labelBmsServiceFccGrid" }.Select(text));

                // without the application connection the overview is hidden
                TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                TestData.Call(_form, "UpdateBmsServiceTab");
                // All five boxes and the summary are hidden.
                Assert.DoesNotContain(true, Enumerable.Range(1, 5).Select(shown));
                Assert.False(Control(_form, "groupBoxBmsOverviewSummary").Visible);
            });
        }

        /// <summary>
        /// Four ride modes, 0 to 3, each with scaling 0.001 and limits 1 to 6.2.
        /// </summary>
        private static readonly string[] SpeedVariables = Enumerable.Range(0, 4).Select(_mode => "APP_C_Ride_Mode_" + _mode + "_Speed_Limit|Speed limit|0.001|1|6.2").ToArray();

        /// <summary>
        /// Shows each ride-mode limit as a share of the project's top speed and caps the slider for
        /// values over that speed. Writes above the description's maximum are refused, and values
        /// below its minimum are skipped.
        /// </summary>
        [Fact]
        public void SpeedLimitTabShowsTheLimitsAsShareOfTheProjectMaximumAndWritesThemWithinTheirBounds()
        {
            RunConnected(Describe(SpeedVariables), (_form, _dialogs) =>
            {
                // Raw 8312, 10390, 5195 and 2078 become 8.312, 10.39, 5.195 and 2.078 after
                // scaling; against 10.39 these are 80, 100, 50 and 20 percent.
                Read(new Dictionary<string, double>
                {
                    { "APP_C_Ride_Mode_0_Speed_Limit", 8312 }, { "APP_C_Ride_Mode_1_Speed_Limit", 10390 },
                    { "APP_C_Ride_Mode_2_Speed_Limit", 5195 }, { "APP_C_Ride_Mode_3_Speed_Limit", 2078 }
                });
                TabControl tabs = TestData.Get<TabControl>(_form, "tabControl1");
                // Selecting the tab fills the sliders and labels from the reads, with no further
                // call.
                tabs.SelectedTab = tabs.TabPages["customerIxrevanTab"];
                string[] bars = { "Eco", "Custom", "Sport", "Wheely" };
                Assert.Equal(new[] { 80, 100, 50, 20 }, bars.Select(_bar => TestData.Get<TrackBar>(_form, "trackBarSpeed" + _bar).Value));
                Assert.Equal(new[] { "80 %", "100 %", "50 %", "20 %" }, bars.Select(_bar => Control(_form, "labelSpeed" + _bar).Text));

                // 60 % of 10.39 is 6.234, above the 6.2 the description allows: refused in each mode, and so named
                foreach (string bar in bars)
                {
                    TestData.Get<TrackBar>(_form, "trackBarSpeed" + bar).Value = 60;
                    // Setting Value does not raise Scroll, so the scroll handler is called after
                    // it.
                    TestData.Call(_form, "trackBarSpeed" + bar + "_Scroll", null, EventArgs.Empty);
                }
                // The label follows the slider even though the write was refused.
                Assert.Equal("60 %", Control(_form, "labelSpeedEco").Text);
                // The refusals come in mode order 0 to 3, the order in which the sliders were
                // moved.
                Assert.Equal(Enumerable.Range(0, 4).Select(_mode => "APP_C_Ride_Mode_" + _mode + "_Speed_Limit"), Refused(Resources.str_Did_not_write_parameter_Variable));

                // 59 % (6.13) passes the limits on to the port; 4 % (0.42) is not written at all
                foreach (int percent in new[] { 59, 4 })
                {
                    // The log is cleared for each value so each check sees only its own write.
                    Program.DebugString = "";
                    TestData.Get<TrackBar>(_form, "trackBarSpeedEco").Value = percent;
                    TestData.Call(_form, "trackBarSpeedEco_Scroll", null, EventArgs.Empty);
                    Assert.Empty(Refused(Resources.str_Did_not_write_parameter_Variable));
                    // 59 % of 10.39 is 6.13, inside 1 to 6.2, so it reaches the port. 4 % gives
                    // 0.42, below 1, which neither reaches the port nor is named as refused.
                    Assert.Equal(percent == 59, Program.DebugString.Contains(TestData.ReachedPort));
                }

                // the project's maximum speed (11 for project 1-2-1) and the cap of the slider
                string[] project = { VariableConfigXmlProvider.OEM_Client_ID, VariableConfigXmlProvider.Sub_Client_ID, VariableConfigXmlProvider.Project_ID };
                // The project IDs are set for the next sync only and restored before the
                // assertion.
                VariableConfigXmlProvider.OEM_Client_ID = "1";
                VariableConfigXmlProvider.Sub_Client_ID = "2";
                VariableConfigXmlProvider.Project_ID = "1";
                // Against 11: 5.5 is 50 %, 11 is 100 %, 12 would be 109 % and the slider stops at
                // 105, and 1.1 is 10 %.
                Read(new Dictionary<string, double>
                {
                    { "APP_C_Ride_Mode_0_Speed_Limit", 5500 }, { "APP_C_Ride_Mode_1_Speed_Limit", 11000 },
                    { "APP_C_Ride_Mode_2_Speed_Limit", 12000 }, { "APP_C_Ride_Mode_3_Speed_Limit", 1100 }
                });
                TestData.Call(_form, "SynchIxrevanTrackBars");
                VariableConfigXmlProvider.OEM_Client_ID = project[0];
                VariableConfigXmlProvider.Sub_Client_ID = project[1];
                VariableConfigXmlProvider.Project_ID = project[2];
                Assert.Equal(new[] { 50, 100, 105, 10 }, bars.Select(_bar => TestData.Get<TrackBar>(_form, "trackBarSpeed" + _bar).Value));

                TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                // Without a connection, each label shows the not-connected text.
                TestData.Call(_form, "SynchIxrevanTrackBars");
                Assert.All(bars, _bar => Assert.Equal(Resources.str_Not_connected, Control(_form, "labelSpeed" + _bar).Text));
            }, _tabs: new[] { "Parameters:SM_State", "customerIxrevanTab" });
        }

        /// <summary>
        /// The reset variables for hardware type 1, odometer and trip; DeliveryResets3 below holds
        /// those of type 3.
        /// </summary>
        private static readonly string[] DeliveryResets1 = { "SYS_INFO_MEM_ODO_Total_Meters", "APP_C_Reset_Trip", "APP_C_Reset_Consumption", "SYS_INFO_MEM_ODO_Trip_Meters" };

        private static readonly string[] DeliveryResets3 =
        {
            "SYS_INFO_MEM_Num_Hall_Edge_Front", "SYS_INFO_MEM_Num_Hall_Edge_Front_Trip", "SYS_INFO_MEM_Num_Hall_Edge_Rear", "SYS_INFO_MEM_Num_Hall_Edge_Rear_Trip",
            "SYS_INFO_MEM_ODO_via_V_Ref_integral", "SYS_INFO_MEM_ODO_via_V_Ref_integral_Trip", "SYS_INFO_MEM_Power_Integral_Trip", "SYS_INFO_MEM_Power_Integral_Total",
            "SYS_INFO_MEM_Time_PowerOn_Driving", "SYS_INFO_MEM_Time_PowerOn_Total", "SYS_INFO_MEM_Time_PowerOn_Trip", "SYS_INFO_MEM_Time_Driving_Trip",
            "SYS_INFO_MEM_Time_Driving_Total", "SYS_INFO_MEM_Power_Integral_Mode_Eco", "SYS_INFO_MEM_Power_Integral_Mode_Custom", "SYS_INFO_MEM_Power_Integral_Mode_Sport",
            "SYS_INFO_MEM_Power_Integral_Mode_Wheely", "SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Eco", "SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Custom",
            "SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Sport", "SYS_INFO_MEM_ODO_via_V_Ref_integral_Mode_Wheely", "SYS_INFO_MEM_Time_Driving_Mode_Eco",
            "SYS_INFO_MEM_Time_Driving_Mode_Custom", "SYS_INFO_MEM_Time_Driving_Mode_Sport", "SYS_INFO_MEM_Time_Driving_Mode_Wheely"
        };

        /// <summary>
        /// The resets of prepare delivery, one fault memory entry of each hardware type and the
        /// store command, all locked so that each write is refused and named
        /// </summary>
        private static void RunDelivery(Action<Form1, Dialogs> _test, Func<string, string, DialogResult> _answer = null)
        {
            // The locked list holds both reset lists, one fault-memory entry for each of types 1,
            // 2 and 3, and the store command; PROD_M_HW_Type stays unlocked.
            string[] locked = DeliveryResets1.Concat(DeliveryResets3).Concat(new[] { "ERR_MEM_Trace_0_Errorcode", "ERR_MEM_Num_E_Cell_Overvoltage", "ERR_MEM_Num_E_BMS_Error", "EEPROM_Do_Store" }).ToArray();
            RunConnected(Describe(locked.Concat(new[] { "PROD_M_HW_Type" }).ToArray()), (_form, _dialogs) =>
            {
                // Locked after RunConnected has loaded the description and before the body runs,
                // so each write the job tries is refused with access denied and logged by name.
                Variables.WriteAccessDeniedList.AddRange(locked);
                _test(_form, _dialogs);
            }, _answer: _answer);
        }

        /// <summary>
        /// For each hardware type, checks which variables delivery preparation tries to write, and
        /// in what order, and that a type it does not handle or a missing connection writes
        /// nothing.
        /// </summary>
        [Fact]
        public void PrepareDeliveryResetsWhatTheUnitsHardwareTypeHas()
        {
            RunDelivery((_form, _dialogs) =>
            {
                // Each row holds the configured type, the type read from the unit, and the
                // expected refusals in order.
                foreach (Tuple<int, double, string[]> type in new[]
                {
                    Tuple.Create(1, 1.0, DeliveryResets1.Concat(new[] { "ERR_MEM_Trace_0_Errorcode", "EEPROM_Do_Store" }).ToArray()),
                    Tuple.Create(2, 2.0, new[] { "ERR_MEM_Num_E_Cell_Overvoltage", "EEPROM_Do_Store" }),
                    Tuple.Create(3, 3.0, DeliveryResets3.Concat(new[] { "ERR_MEM_Num_E_BMS_Error", "EEPROM_Do_Store" }).ToArray()),
                    // the configured type picks the question, the unit's type what is reset
                    Tuple.Create(2, 7.0, new string[0])
                })
                {
                    Program.DebugString = "";
                    VariableConfigXmlProvider.HWType = type.Item1;
                    TestData.SetRead("PROD_M_HW_Type", type.Item2);
                    TestData.Call(_form, "BtnPrepareDeliverytoCustomer_Click", null, EventArgs.Empty);
                    // For types 1 to 3 the refusals follow the job's order and end with the store
                    // command; for type 7 nothing is tried.
                    Assert.Equal(type.Item3, Refused(Resources.str_Did_not_write_parameter_Access_denied));
                    // The success message is logged only when the unit reads type 1.
                    Assert.Equal(type.Item2 == 1, Program.DebugString.Contains(Resources.str_Your_motor_controller_is_now_prepared));
                }
                // Four questions, then the apology for the unknown type 7.
                Assert.Equal(new[] { Resources.str_Prepare_for_delivery_to_customer, Resources.str_Prepare_for_delivery_to_customer, Resources.str_Prepare_for_delivery_to_customer,
                    Resources.str_Prepare_for_delivery_to_customer, Resources.str_Sorry_that_did_not_work }, _dialogs.Titles);
                // The first message belongs to type 1's odometer and trip reset, the second to
                // type 2's error memory.
                Assert.StartsWith(Resources.str_The_total_kilometers_ODO_and_trip, _dialogs.Messages[0]);
                Assert.StartsWith(Resources.str_The_errorcode_memory_and_errorcode, _dialogs.Messages[1]);

                // not connected, or a type without delivery preparation: nothing is written
                _dialogs.Titles.Clear();
                Program.DebugString = "";
                TestData.SetConnectionState(States.STATE_NOT_CONNECTED);
                // Not connected, with the configured type still 2 from the last row.
                TestData.Call(_form, "BtnPrepareDeliverytoCustomer_Click", null, EventArgs.Empty);
                VariableConfigXmlProvider.HWType = 4;
                // Type 4, still not connected.
                TestData.Call(_form, "BtnPrepareDeliverytoCustomer_Click", null, EventArgs.Empty);
                // The two calls together add one question and one apology; the last message asks
                // for a connection, and the log says the feature is not available.
                Assert.Equal(new[] { Resources.str_Prepare_for_delivery_to_customer, Resources.str_Sorry_that_did_not_work }, _dialogs.Titles);
                Assert.Equal(Resources.str_You_need_to_be_connected, _dialogs.Messages.Last());
                Assert.Contains(Resources.str_This_feature_is_currenly_not, Program.DebugString);
                // Neither call tried a write.
                Assert.Empty(Refused(Resources.str_Did_not_write_parameter_Access_denied));
            });
        }

        /// <summary>
        /// When the question is cancelled, no write is tried and the cancellation is logged.
        /// </summary>
        [Fact]
        public void PrepareDeliveryCancelledWritesNothing()
        {
            RunDelivery((_form, _dialogs) =>
            {
                TestData.SetRead("PROD_M_HW_Type", 1);
                TestData.Call(_form, "BtnPrepareDeliverytoCustomer_Click", null, EventArgs.Empty);
                Assert.Empty(Refused(Resources.str_Did_not_write_parameter_Access_denied));
                Assert.Contains(Resources.str_Prepare_for_delivery_was_cancled_by, Program.DebugString);
            }, (_title, _message) => DialogResult.Cancel);
        }

        /// <summary>
        /// BCF_Current has scaling 0.5; the hardware IDs and the release feed the EOL start and the
        /// label.
        /// </summary>
        private static readonly string[] EolVariables = Describe("PROD_M_HW_ID1", "PROD_M_HW_ID2", "PROD_M_HW_ID3", "PROD_M_HW_ID4", "PROD_M_BSW_Ver_Release",
            "SM_State", "APP_C_Speed", "CM_Voltage", "TEMP_Motor", "BCF_Current|Current|0.5", "PROD_M_Prod_Month");

        /// <summary>
        /// The EOL test's files in the working directory: firmware, snapshot, label logo and the
        /// encrypted test configuration with a check of each kind
        /// </summary>
        private static void WriteEolFiles()
        {
            WriteFirmware("fw_5301.eef");
            EncryptFile.EncryptPFileFromString("APP_C_Speed=5;\n", "eol.p");
            // A blank 311 × 74 bitmap is saved as the label logo.
            using (System.Drawing.Bitmap logo = new System.Drawing.Bitmap(311, 74))
            {
                logo.Save("Label_logo.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
            }
            // The configuration sets release 5301 read from PROD_M_BSW_Ver_Release, a dynamic
            // timeout of 60 and label name MC-100. It has five static checks (compare
            // keep-negative, compare keep-positive, above, below, and a range 11.5 to 14.5), an
            // OTP write of 13 to BCF_Current, and an OTP read of SM_State against 2.5.
            EncryptFile.EncryptPFileFromString(
                "<EOL_TESTCONFIG><SW_Release_VersionNumber>5301</SW_Release_VersionNumber><SW_Release_ParameterName>PROD_M_BSW_Ver_Release</SW_Release_ParameterName>"
                + "<EOL_PARAM_DynamicTestTimeout>60</EOL_PARAM_DynamicTestTimeout><LabelEcuName>MC-100</LabelEcuName>"
                + "<EOL_STATIC_CompareKeepNegativeResult_SM_State>2</EOL_STATIC_CompareKeepNegativeResult_SM_State>"
                + "<EOL_STATIC_CompareKeepPositiveResult_APP_C_Speed>12</EOL_STATIC_CompareKeepPositiveResult_APP_C_Speed>"
                + "<EOL_STATIC_CheckAboveKeepPositiveResult_CM_Voltage>40</EOL_STATIC_CheckAboveKeepPositiveResult_CM_Voltage>"
                + "<EOL_STATIC_CheckBelowKeepNegativeResult_TEMP_Motor>80</EOL_STATIC_CheckBelowKeepNegativeResult_TEMP_Motor>"
                + "<EOL_STATIC_CheckRangeKeepPositiveResult_BCF_Current>11.5;14.5</EOL_STATIC_CheckRangeKeepPositiveResult_BCF_Current>"
                + "<EOL_OTP_WRITE_BCF_Current>13</EOL_OTP_WRITE_BCF_Current><EOL_OTP_READ_SM_State>2.5</EOL_OTP_READ_SM_State></EOL_TESTCONFIG>",
                "EOL_Testconfig_MC.xml");
        }

        private static string[][] EolRows(Form1 _form)
        {
            // One string array per result row, holding its subitems in column order: variable,
            // check kind, value and result.
            return TestData.Get<ListView>(_form, "listViewEolResult").Items.Cast<ListViewItem>()
                .Select(_item => _item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(_sub => _sub.Text).ToArray()).ToArray();
        }

        /// <summary>
        /// With release 5301 on the unit, the EOL test finds its files, loads the configuration,
        /// skips flashing and moves to licensing, whose server cannot be reached here.
        /// </summary>
        [Fact]
        public void EolTestLoadsItsConfigAndGoesOnToLicensingWhenTheSoftwareMatches()
        {
            RunConnected(EolVariables, (_form, _dialogs) =>
            {
                WriteEolFiles();
                // The release matches the configured 5301, and the IDs read as 1 to 4.
                Read(new Dictionary<string, double> { { "PROD_M_BSW_Ver_Release", 5301 }, { "PROD_M_HW_ID1", 1 }, { "PROD_M_HW_ID2", 2 }, { "PROD_M_HW_ID3", 3 }, { "PROD_M_HW_ID4", 4 } });
                TestData.Call(_form, "EolFindSetupFiles");
                // The search finds each kind of file in the working directory and shows its bare
                // name.
                Assert.Equal(new[] { "fw_5301.eef", "eol.p", "Label_logo.bmp", "EOL_Testconfig_MC.xml" },
                    new[] { "EOL_Textbox_Flashfile", "EOL_Textbox_Snapshot", "EOL_Textbox_CustLabel", "EOL_Textbox_EOL_Config" }.Select(_box => Control(_form, _box).Text));
                TestData.Call(_form, "EOL_Tab_Handler");
                Assert.Equal("Start klicken um Test zu beginnen", Control(_form, "Label_EOL_Hints").Text);
                Assert.True(Control(_form, "button_EOL_Start").Enabled);

                TestData.Call(_form, "button_EOL_Start_Click", null, EventArgs.Empty);
                // Each handler call is one step; this one finds the software already installed and
                // sets WRITE_LICENSE.
                TestData.Call(_form, "EOL_Tab_Handler");
                Assert.Equal("Richtige ECU software ist bereits installiert", Control(_form, "Label_EOL_Hints").Text);
                Assert.Equal("WRITE_LICENSE", Value(_form, "_eolTestStatus").ToString());
                // The label name comes from the configuration.
                Assert.Equal("MC-100", Value(_form, "_labelEcuName"));
                // One row per static check, in configuration order, each with value 0 and Pending
                // until the dynamic test runs; the OTP entries get no rows.
                Assert.Equal(new[]
                {
                    new[] { "SM_State", "CompareKeepNegativeResult", "0", "Pending" }, new[] { "APP_C_Speed", "CompareKeepPositiveResult", "0", "Pending" },
                    new[] { "CM_Voltage", "CheckAboveKeepPositiveResult", "0", "Pending" }, new[] { "TEMP_Motor", "CheckBelowKeepNegativeResult", "0", "Pending" },
                    new[] { "BCF_Current", "CheckRangeKeepPositiveResult", "0", "Pending" }
                }, EolRows(_form));

                // the licence is requested from the session's licensing server, which is not loaded
                // behind the start gate
                TestData.Call(_form, "EOL_Tab_Handler");
                // The next step starts licensing and logs that the server could not be reached,
                // and the status stays WRITE_LICENSE.
                Assert.Equal("Starte Lizensierung", Control(_form, "Label_EOL_Hints").Text);
                Assert.Contains("Licensing Manager: " + Resources.str_Could_not_connect_to_server, Program.DebugString);
                Assert.Equal("WRITE_LICENSE", Value(_form, "_eolTestStatus").ToString());

                // the portal page's values go to the unit; an empty date field is left out
                Program.DebugString = "";
                // The empty year is left out and month 5 is written; the write reaches the port.
                LoadLicensingData.WriteProductionDataToController(new ProductionData { ProdYear = "", ProdMonth = "5" });
                Assert.Contains(TestData.ReachedPort, Program.DebugString);
            });
        }

        /// <summary>
        /// With release 5300, the EOL test decrypts the firmware for flashing and follows the
        /// connection states through the bootloader back to licensing.
        /// </summary>
        [Fact]
        public void EolTestFlashesTheFirmwareWhenTheUnitHasAnotherRelease()
        {
            RunConnected(EolVariables, (_form, _dialogs) =>
            {
                WriteEolFiles();
                // 5300 differs from the configured 5301.
                TestData.SetRead("PROD_M_BSW_Ver_Release", 5300);
                TestData.Call(_form, "EolFindSetupFiles");
                TestData.Call(_form, "button_EOL_Start_Click", null, EventArgs.Empty);
                TestData.Call(_form, "EOL_Tab_Handler");
                Assert.Equal("ECU software muss aktualisiert werden", Control(_form, "Label_EOL_Hints").Text);
                // The decrypted DFU file matches the plain image that WriteFirmware left.
                Assert.Equal(File.ReadAllBytes("image.bin"), File.ReadAllBytes(CryptoDb.GetString("DFUFilePath")));
                File.Delete(CryptoDb.GetString("DFUFilePath"));
                // Each row holds a connection state, the expected hint and the expected status; in
                // these rows, only leaving DFU mode moves on to WRITE_LICENSE.
                foreach (Tuple<States, string, string> step in new[]
                {
                    // a unit still booting is not taken for one restarting after the flash
                    Tuple.Create(States.STATE_BEFORE_APP_MODE, "ECU software muss aktualisiert werden", "BOOTLOADER"),
                    Tuple.Create(States.STATE_APP_MODE, "Sende ECU in den Update-Modus", "BOOTLOADER"),
                    Tuple.Create(States.STATE_DFU_MODE_WRITING, "ECU wird gerade programmiert", "BOOTLOADER"),
                    Tuple.Create(States.STATE_DFU_MODE_LEAVE, "ECU startet nach dem Update neu", "WRITE_LICENSE")
                })
                {
                    TestData.SetConnectionState(step.Item1);
                    TestData.Call(_form, "EOL_Tab_Handler");
                    Assert.Equal(step.Item2, Control(_form, "Label_EOL_Hints").Text);
                    Assert.Equal(step.Item3, Value(_form, "_eolTestStatus").ToString());
                }
            });
        }

        /// <summary>
        /// Runs the dynamic test in a German culture and checks how each static check judges its
        /// value and how keep-positive and keep-negative results stick. It also checks how the
        /// overall result is decided, and how the OTP entries are written and checked.
        /// </summary>
        [Fact]
        public void EolStaticChecksKeepTheirResultsAndDecideTheTest()
        {
            RunConnected(EolVariables, (_form, _dialogs) =>
            {
                // a station whose culture writes decimal commas reads the configuration's decimal points
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                WriteEolFiles();
                // The configuration path is set directly rather than through the file search.
                Set(_form, "_eolTestConfigNameWithPath", Path.GetFullPath("EOL_Testconfig_MC.xml"));
                // Loading must succeed with decimal points, although the culture writes commas.
                Assert.True((bool)TestData.Call(_form, "EolLoadTestconfigXml"));
                // The failure text is emptied so the later check sees only what this run writes.
                Set(_form, "_testFailureInfo", "");
                // Each call runs one pass over all checks and returns the overall result as text.
                Func<string> test = () => TestData.Call(_form, "EOL_Dynamic_Test").ToString();
                // Each row is summed up as value:result, for example 2:Pass.
                Func<string> results = () => string.Join(" ", EolRows(_form).Select(_row => _row[2] + ":" + _row[3]));

                // equal is not above; range limits are inside
                Read(new Dictionary<string, double> { { "SM_State", 2 }, { "APP_C_Speed", 12 }, { "CM_Voltage", 40 }, { "TEMP_Motor", 79 }, { "BCF_Current", 29 } });
                // 40 is not above 40, so the voltage check fails; BCF_Current raw 29 × 0.5 = 14.5
                // sits on the range's upper limit and passes. With a keep-positive check failing
                // but able to pass later, the result is UNDECIDED.
                Assert.Equal("UNDECIDED", test());
                Assert.Equal("2:Pass 12:Pass 40:Fail 79:Pass 14.5:Pass", results());
                // a passed "keep positive" check stays passed
                Read(new Dictionary<string, double> { { "APP_C_Speed", 11 }, { "CM_Voltage", 41 } });
                // The speed is now 11, not 12, but its earlier pass is kept; voltage 41 passes, so
                // all checks pass.
                Assert.Equal("PASSED", test());
                Assert.Equal("2:Pass 11:Pass 41:Pass 79:Pass 14.5:Pass", results());
                // equal is not below: a failed "keep negative" check fails the test and stays failed
                TestData.SetRead("TEMP_Motor", 80);
                // 80 is not below 80, so a keep-negative check fails and the test fails.
                Assert.Equal("FAILED", test());
                TestData.SetRead("TEMP_Motor", 20);
                // 20 would pass, but the failure is kept, and the row shows Fail beside the new
                // value.
                Assert.Equal("FAILED", test());
                Assert.Equal("2:Pass 11:Pass 41:Pass 20:Fail 14.5:Pass", results());
                // The failure info starts with the failing variable's name and a space.
                Assert.StartsWith("TEMP_Motor ", (string)Value(_form, "_testFailureInfo"));

                // the OTP register gets its own entry's value, not that of the range check before it
                TestData.Call(_form, "EOL_Write_OTP");
                // The write reaches the port and no NaN is logged, so the entry's own value of 13
                // was used.
                Assert.Contains(TestData.ReachedPort, Program.DebugString);
                Assert.DoesNotContain("_valueToWrite is NaN", Program.DebugString);
                // and is read back below its entry's value
                Assert.True((bool)TestData.Call(_form, "EOL_Check_OTP"));
                // SM_State at 2 is below 2.5 and passed; at 3 it is not, so the check fails.
                TestData.SetRead("SM_State", 3);
                Assert.False((bool)TestData.Call(_form, "EOL_Check_OTP"));
            });
        }

        /// <summary>
        /// A label needs hardware IDs from the unit and the EOL configuration. Without IDs it asks
        /// for a retry; without the configuration it logs that setup files are missing.
        /// </summary>
        [Fact]
        public void LabelIsMadeOnlyWithTheEolConfigAndAHardwareId()
        {
            RunConnected(EolVariables, (_form, _dialogs) =>
            {
                WriteEolFiles();
                // no hardware ID read
                TestData.Call(_form, "QRCodeLabel_2x39x19_with_Customlogo", "CAB EOS1/300", "Label_logo.bmp");
                Assert.Equal(new[] { "Did not get a hardware-ID from the ECU, please retry!" }, _dialogs.Messages);

                // the barcodes are made; no printer of the label's name is installed, so nothing prints
                Read(new Dictionary<string, double> { { "PROD_M_HW_ID1", 10000001 }, { "PROD_M_HW_ID2", 20001 }, { "PROD_M_HW_ID3", 3 }, { "PROD_M_HW_ID4", 4 } });
                TestData.Call(_form, "QRCodeLabel_2x39x19_with_Customlogo", "CAB EOS1/300", "Label_logo.bmp");
                // Only the earlier message remains, so this run raised no new dialog.
                Assert.Single(_dialogs.Messages);
                // The label name comes from the configuration.
                Assert.Equal("MC-100", Value(_form, "_labelEcuName"));
                Assert.DoesNotContain("Error loading setup files", Program.DebugString);

                // With the configuration gone, the same call logs the setup-file error.
                File.Delete("EOL_Testconfig_MC.xml");
                TestData.Call(_form, "QRCodeLabel_2x39x19_with_Customlogo", "CAB EOS1/300", "Label_logo.bmp");
                Assert.Contains("Error loading setup files for EOL-Test, make sure all files are there", Program.DebugString);
            });
        }
    }
}
