/*
 * Tests that drive the program's own database code against a live server and then check the stored
 * rows with direct SQL. Each test deletes the rows it will write before it starts and again in
 * finally, so a run that failed half way does not spoil the next one. SavedState takes a copy of
 * the static program state (connection state, variables, CryptoDb entries, configuration fields,
 * offline mode) when it is created and puts it back when it is disposed. Tests that need windows
 * build them inside Ui.Run and read the message-box titles and texts from Dialogs. The Sql helper
 * borrows the program's private connection through reflection, so setup and checks use the same
 * login as the code under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Enable_Tool_NG.FTP;
using Enable_Tool_NG.MYSQL_DATA;
using Enable_Tool_NG.Properties;
using MySql.Data.MySqlClient;
using Xunit;

namespace Enable_Tool_NG.Tests
{
    /// <summary>
    /// The jobs that keep records in the databases ET_Licenses and ET_Snapshots. They need
    /// MariaDB with src/MYSQL_DATA/ET_Database.sql loaded and the server name mapped to this
    /// machine (README, .ci/run).
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// The uniqueUserId shared by the Session_Setup row AddUser inserts and the CryptoDb entry
        /// it sets; DeleteRows removes that row by this id, and the upload tests expect it back in
        /// EOL_Test_User and Upload_User.
        /// </summary>
        private const string UserId = "990001";

        /// <summary>
        /// Runs one statement on the program's own connection, opened as the program logs in and
        /// closed again as after each of its statements; the values are @p0, @p1, ...
        /// </summary>
        private static object Sql(string _statement, params object[] _values)
        {
            // Opens the program's connection through its private OpenSqlConnection with
            // "ET_Licenses" and fails the test at once if that returns false; statements name
            // their schema in full (ET_Snapshots.PE_Service and so on), so this one connection
            // serves both databases.
            Assert.True((bool)CallStatic(typeof(SqlGeneralServices), "OpenSqlConnection", "ET_Licenses"));
            // Reads the private static _mySqlConnection field, so the command runs on the very
            // object the program uses rather than on a second connection.
            MySqlConnection connection = (MySqlConnection)typeof(SqlGeneralServices).GetField("_mySqlConnection", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using (MySqlCommand command = new MySqlCommand(_statement, connection))
            {
                // Parameter names follow the argument index: in AddUser UserId is the first value,
                // so it is @p0 even though it fills the second column of the VALUES list.
                for (int i = 0; i < _values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, _values[i]);
                }
                try
                {
                    // ExecuteScalar returns the first column of the first row, or null when no row
                    // matches (the grid test relies on that null); for INSERT, UPDATE and DELETE
                    // the result is ignored.
                    return command.ExecuteScalar();
                }
                finally
                {
                    // Closing in finally leaves the connection closed even when the statement
                    // throws; the exception still reaches the test.
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Removes the rows of the given HW_IDs (and the test user) from every table the tests write
        /// </summary>
        private static void DeleteRows(params string[] _hwIds)
        {
            // The Session_Setup row is removed by user id whatever HW_IDs are passed, so
            // DeleteRows() with no arguments still clears the test user.
            Sql("DELETE FROM ET_Licenses.Session_Setup WHERE uniqueUserId = @p0", UserId);
            foreach (string hwId in _hwIds)
            {
                // Every HW_ID is removed from all six service and life-cycle tables, even from
                // tables a given test never writes, so leftovers of any earlier run are gone too.
                foreach (string table in new[] { "PE_Service", "BMS_Service", "BCM_Service", "PE_LifeCycleData", "BMS_LifeCycleData", "BCM_LifeCycleData" })
                {
                    // The table name is joined into the text because a table cannot be a
                    // parameter; it only ever comes from the fixed array above.
                    Sql("DELETE FROM ET_Snapshots." + table + " WHERE HW_ID = @p0", hwId);
                }
            }
        }

        /// <summary>
        /// The test user's licence row, and its id in the session as the loaded session setup holds it
        /// </summary>
        private static void AddUser()
        {
            // The values are not in column order: UserId is @p0 but fills uniqueUserId, the second
            // column; the dongle id is @p1 and fills Dongle_ID.
            Sql("INSERT INTO ET_Licenses.Session_Setup (Dongle_ID, uniqueUserId, userName, userSurname, userEmail) VALUES (@p1, @p0, @p2, @p3, @p4)", UserId, "TEST-DONGLE-1", "Ada", "Lovelace", "ada@example.com");
            // SavedState swaps in a copy of the CryptoDb entries and restores the original list on
            // Dispose, so this entry only lasts for the test.
            CryptoDb.Set("uniqueUserId", UserId);
        }

        /// <summary>
        /// Loads a variable description of its own as the program does for the connected software,
        /// puts the unit into app mode and gives the variables values as a read would
        /// </summary>
        private static void ConnectUnit(params string[] _nameAndValue)
        {
            // Each "name=value" becomes one description line with the name twice and the value
            // dropped; for example "EEPROM_Do_Store=0" gives
            // "EEPROM_Do_Store|EEPROM_Do_Store|ULONG|1|0|4294967295|0x20000000|-", and every line
            // shares the same remaining fields.
            TestData.WriteVariableDescription("900000001", _nameAndValue.Select(_v => _v.Split('=')[0] + "|" + _v.Split('=')[0] + "|ULONG|1|0|4294967295|0x20000000|-").ToArray());
            // The description must load before any value is set; asserting it here makes a bad
            // description fail at this point instead of in a later lookup.
            Assert.True(Variables.GetValidXmlFile("900000001"));
            TestData.SetConnectionState(ConnectionManager.ConnectionManagerStates.STATE_APP_MODE);
            foreach (string nameAndValue in _nameAndValue)
            {
                // double.Parse follows the current culture; all values passed are whole numbers,
                // so no decimal separator comes into play.
                TestData.SetRead(nameAndValue.Split('=')[0], double.Parse(nameAndValue.Split('=')[1]));
            }
        }

        /// <summary>
        /// Only non-public static methods are found; a missing name makes GetMethod return null and
        /// Invoke throw, and an exception inside the method arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        private static object CallStatic(Type _type, string _method, params object[] _arguments)
        {
            return _type.GetMethod(_method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, _arguments);
        }

        /// <summary>
        /// Like CallStatic, finds only non-public static fields.
        /// </summary>
        private static void SetStatic(Type _type, string _field, object _value)
        {
            _type.GetField(_field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _value);
        }

        /// <summary>
        /// Runs posted work on the thread of a window, as the thread's synchronization context
        /// does under .NET (Mono's posts to the thread of the process's first window)
        /// </summary>
        private sealed class WindowContext : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// Send is not overridden, so the base class runs a Send callback directly on the
            /// calling thread; only Post goes to the window.
            /// </summary>
            private readonly Control _window;

            internal WindowContext(Control _window)
            {
                this._window = _window;
            }

            public override void Post(System.Threading.SendOrPostCallback _callback, object _state)
            {
                // BeginInvoke queues the callback on the window's thread and returns at once; the
                // window's handle must already exist for this to work.
                _window.BeginInvoke(_callback, new object[] { _state });
            }
        }

        /// <summary>
        /// Keeps the shared state the tests change and puts it back
        /// </summary>
        private sealed class SavedState : IDisposable
        {
            /// <summary>
            /// These initializers run before the constructor body, so every field holds the state
            /// as it was when the test began.
            /// </summary>
            private readonly ConnectionManager.ConnectionManagerStates _connection = ConnectionManager.GetConnectionStatus();
            /// <summary>
            /// ToList makes a separate copy, so clearing AvailableVariables during the test leaves
            /// this snapshot intact.
            /// </summary>
            private readonly List<Variable> _variables = Variables.AvailableVariables.ToList();
            /// <summary>
            /// Keeps the original list object itself, so Dispose can put that same object back.
            /// </summary>
            private readonly object _cryptoDb = typeof(CryptoDb).GetField("_entries", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            private readonly int _hwType = VariableConfigXmlProvider.HWType;
            private readonly string _userRole = VariableConfigXmlProvider.User_Role;
            private readonly string _oemId = VariableConfigXmlProvider.OEM_Client_ID;
            private readonly string _subId = VariableConfigXmlProvider.Sub_Client_ID;
            private readonly string _projectId = VariableConfigXmlProvider.Project_ID;
            private readonly string _configPath = VariableConfigXmlProvider.XMLFilePath;
            private readonly string _configDescription = VariableConfigXmlProvider.Description;
            private readonly bool _offlineMode = Program.OfflineMode;

            internal SavedState()
            {
                // Installs a copy of the entries, so every CryptoDb.Set in the test changes only
                // the copy and is discarded on Dispose; the cast requires the field to hold a
                // List<KeyValuePair<string, string>>.
                typeof(CryptoDb).GetField("_entries", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<KeyValuePair<string, string>>((List<KeyValuePair<string, string>>)_cryptoDb));
            }

            public void Dispose()
            {
                TestData.SetConnectionState(_connection);
                // The collection is cleared and refilled in place rather than replaced, so code
                // holding a reference to AvailableVariables sees the restored contents.
                Variables.AvailableVariables.Clear();
                _variables.ForEach(_v => Variables.AvailableVariables.Add(_v));
                typeof(CryptoDb).GetField("_entries", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, _cryptoDb);
                VariableConfigXmlProvider.HWType = _hwType;
                VariableConfigXmlProvider.User_Role = _userRole;
                VariableConfigXmlProvider.OEM_Client_ID = _oemId;
                VariableConfigXmlProvider.Sub_Client_ID = _subId;
                VariableConfigXmlProvider.Project_ID = _projectId;
                VariableConfigXmlProvider.XMLFilePath = _configPath;
                VariableConfigXmlProvider.Description = _configDescription;
                Program.OfflineMode = _offlineMode;
            }
        }

        [Fact]
        public void WriteDbAddsAMissingRowUpdatesAnExistingOneAndKeepsTheValueAsGiven()
        {
            const string hddId = "TEST-HDD-1";
            // Removing the row first makes the first UpdateColumnValue find nothing, so it has to
            // create the row.
            Sql("DELETE FROM ET_Licenses.License_Request WHERE hostHddId = @p0", hddId);
            try
            {
                // the licence request form relies on the first write creating the row
                Assert.True(SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userName", "Ada", "hostHddId", hddId));
                // A value with a quote, backticks, an ampersand and a semicolon; a later check
                // reads it back character for character.
                Assert.True(SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userCompany", "O'Brien `&` Sons; DROP", "hostHddId", hddId));
                Assert.True(SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userName", "Grace", "hostHddId", hddId));
                // CAST to CHAR makes ExecuteScalar return a string comparable with "1"; one row
                // after three writes shows that the later writes updated the row instead of adding
                // rows.
                Assert.Equal("1", Sql("SELECT CAST(COUNT(*) AS CHAR) FROM ET_Licenses.License_Request WHERE hostHddId = @p0", hddId));
                Assert.Equal("Grace", Sql("SELECT userName FROM ET_Licenses.License_Request WHERE hostHddId = @p0", hddId));
                Assert.Equal("O'Brien `&` Sons; DROP", Sql("SELECT userCompany FROM ET_Licenses.License_Request WHERE hostHddId = @p0", hddId));
                // threads that read at the same time take turns on the one connection
                string[] reads = new string[40];
                // Forty reads run at once through Parallel.For, and each must come back as
                // "Grace".
                System.Threading.Tasks.Parallel.For(0, reads.Length, _i => reads[_i] = SqlGeneralServices.GetColumnValue("ET_Licenses", "License_Request", "userName", "hostHddId", hddId));
                Assert.All(reads, _read => Assert.Equal("Grace", _read));
                // a column the table does not have is an error, not a new column
                Assert.False(SqlGeneralServices.UpdateColumnValue("ET_Licenses", "License_Request", "userName`; DROP TABLE License_Request; --", "x", "hostHddId", hddId));
                // The count is still one; had the table been dropped, this SELECT would throw.
                Assert.Equal("1", Sql("SELECT CAST(COUNT(*) AS CHAR) FROM ET_Licenses.License_Request WHERE hostHddId = @p0", hddId));
            }
            finally
            {
                // Removes the row even when an assertion failed.
                Sql("DELETE FROM ET_Licenses.License_Request WHERE hostHddId = @p0", hddId);
            }
        }

        [Fact]
        public void ServiceTicketShowsAnAllowedSerialRefusesAnotherAndPrependsTheSubmittedEntry()
        {
            const string allowed = "9101-1-1-1";
            const string foreign = "9102-1-1-1";
            // Clears both serials before the test, in case an earlier run left rows behind.
            DeleteRows(allowed, foreign);
            using (WorkingDirectory directory = new WorkingDirectory())
            using (SavedState saved = new SavedState())
            {
                try
                {
                    // Both the licence row and the CryptoDb id must exist before the window opens;
                    // the history entry later carries this user's name.
                    AddUser();
                    // two snapshots of the allowed unit: the statistics come from the one with the longer power-on time
                    Sql("INSERT INTO ET_Snapshots.PE_LifeCycleData (HW_ID, OEM_Client_Project_ID, APP_Disp_Total_Distance, SYS_INFO_MEM_Time_PowerOn_Total) VALUES (@p0, @p1, @p2, @p3), (@p0, @p1, @p4, @p5)", allowed, "12-7-3", "20", "1000", "10", "900");
                    // another customer's project id that holds the user's "12-7"
                    Sql("INSERT INTO ET_Snapshots.PE_LifeCycleData (HW_ID, OEM_Client_Project_ID, SYS_INFO_MEM_Time_PowerOn_Total) VALUES (@p0, @p1, @p2)", foreign, "112-7-3", "5");
                    // The foreign unit gets a service row too, and the end of the test checks that
                    // submitting for the allowed unit left it unchanged.
                    Sql("INSERT INTO ET_Snapshots.PE_Service (HW_ID, Service_History_Log) VALUES (@p0, @p1)", allowed, "earlier entry");
                    Sql("INSERT INTO ET_Snapshots.PE_Service (HW_ID, Service_History_Log) VALUES (@p0, @p1)", foreign, "foreign entry");
                    TestData.SelectVariablesConfig(TestData.WriteVariablesConfig("PE_VARIABLES_CONFIG.xml", 1, "100", "Motor controller", "Log:"));
                    // Emptied so that the mail check at the end only sees debug text written while
                    // this ticket ran.
                    Program.DebugString = "";

                    Ui.Run(() =>
                    {
                        using (Dialogs dialogs = new Dialogs())
                        using (ServiceTicket ticket = new ServiceTicket())
                        {
                            MetroFramework.Controls.MetroTextBox serial = TestData.Get<MetroFramework.Controls.MetroTextBox>(ticket, "textBoxSerialNumber");
                            RichTextBox history = TestData.Get<RichTextBox>(ticket, "richTextBoxServiceHistory");
                            RichTextBox request = TestData.Get<RichTextBox>(ticket, "richTextBoxServiceRequest");
                            // Submitting is disabled until a serial has been loaded.
                            Assert.False(TestData.Get<Button>(ticket, "button_ServiceRequestSubmit").Enabled);

                            serial.Text = foreign;
                            TestData.Call(ticket, "buttonChangeSerialNumber_Click", null, EventArgs.Empty);
                            // A serial outside the user's projects shows the access-denied text in
                            // the request box, loads no history and keeps the box read-only.
                            Assert.Equal(Resources.str_Access_denied, request.Text);
                            Assert.Equal("", history.Text);
                            Assert.True(request.ReadOnly);

                            // the serial as typed, with spaces around it
                            serial.Text = " " + allowed + " ";
                            TestData.Call(ticket, "buttonChangeSerialNumber_Click", null, EventArgs.Empty);
                            // The stored entry is shown with a newline added.
                            Assert.Equal("earlier entry\n", history.Text);
                            // Of the two snapshots, power-on 1000 beats 900, so the distance shown
                            // is 20, not 10.
                            Assert.StartsWith(Resources.str_ODO + " 20\n" + Resources.str_Time_power_on1 + " 1000\n", TestData.Get<RichTextBox>(ticket, "richTextBoxStatisticalData").Text);
                            Assert.False(request.ReadOnly);

                            request.Text = "The brake squeaks";
                            TestData.Call(ticket, "button_ServiceRequestSubmit_Click", null, EventArgs.Empty);
                            // The new entry goes before the earlier one: a line of asterisks, a
                            // time stamp with "by" and the user's surname and first name, an empty
                            // line, "Message:", then the text.
                            Assert.Matches(@"^\*+\n\d\d-\d\d-\d\d \d\d:\d\d:\d\d by Lovelace Ada:\n\nMessage:\nThe brake squeaks\nearlier entry\n$", history.Text);
                            // Submitting shows exactly one message box.
                            Assert.Equal(new[] { Resources.str_Cool }, dialogs.Titles);
                        }
                    });

                    // The stored log ends without the newline the text box adds after the earlier
                    // entry.
                    Assert.EndsWith("Message:\nThe brake squeaks\nearlier entry", (string)Sql("SELECT Service_History_Log FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", allowed));
                    Assert.Equal("foreign entry", Sql("SELECT Service_History_Log FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", foreign));
                    // the mail cannot go out here: its login is not part of the code
                    Assert.Contains("In eMail.send", Program.DebugString);
                }
                finally
                {
                    // Runs whether or not the window checks passed.
                    DeleteRows(allowed, foreign);
                }
            }
        }

        [Fact]
        public void SpecialServiceJobIsLoggedAndClearedThroughWriteDbThenNothingIsPending()
        {
            const string hwId = "9201-3-2-1";
            DeleteRows(hwId);
            using (WorkingDirectory directory = new WorkingDirectory())
            using (SavedState saved = new SavedState())
            {
                try
                {
                    AddUser();
                    // A pending command "1" with its description; the description shows up in the
                    // confirmation title and in the log.
                    Sql("INSERT INTO ET_Snapshots.PE_Service (HW_ID, Service_History_Log, Control_Command, Command_Description) VALUES (@p0, @p1, @p2, @p3)", hwId, "earlier entry", "1", "Write VIN");
                    // The program puts the HW_ID together from these reads as ID4-ID3-ID2-ID1,
                    // which gives 9201-3-2-1 and so reaches the service row inserted above.
                    ConnectUnit("PROD_M_HW_ID1=1", "PROD_M_HW_ID2=2", "PROD_M_HW_ID3=3", "PROD_M_HW_ID4=9201", "EEPROM_Do_Store=0");

                    Ui.Run(() =>
                    {
                        using (Dialogs dialogs = new Dialogs())
                        {
                            // The first run asks about the one-time job by its description and
                            // then reports it as done.
                            Assert.True(Services.RunServiceJob("PE"));
                            Assert.Equal(new[] { Resources.str_Do_you_want_to_run_the_one_time_service + " Write VIN", Resources.str_Done }, dialogs.Titles);

                            // The first run has reset the command, so a second run shows only the
                            // nothing-to-do message, for three titles in all.
                            Assert.True(Services.RunServiceJob("PE"));
                            Assert.Equal(Resources.str_Nothing_to_do_here, dialogs.Titles.Last());
                            Assert.Equal(3, dialogs.Titles.Count);

                            // command 2 stores what it wrote as well
                            Sql("UPDATE ET_Snapshots.PE_Service SET Control_Command = @p1 WHERE HW_ID = @p0", hwId, "2");
                            // Emptied so the check below only sees output from this third run.
                            Program.DebugString = "";
                            Assert.True(Services.RunServiceJob("PE"));
                            Assert.Equal(Resources.str_Done, dialogs.Titles.Last());
                            // The debug text must contain whatever TestData.ReachedPort holds.
                            Assert.Contains(TestData.ReachedPort, Program.DebugString);
                        }
                    });

                    // After the last run the command is back at "0".
                    Assert.Equal("0", Sql("SELECT Control_Command FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", hwId));
                    // Exactly two log entries are expected: the first and third runs each add one,
                    // while the run with nothing to do adds none; the earlier entry stays last,
                    // with no newline after it.
                    Assert.Matches(@"^(\*+\n\d\d-\d\d-\d\d \d\d:\d\d:\d\d by Lovelace Ada:\nRunning special job: Write VIN\n){2}earlier entry$", (string)Sql("SELECT Service_History_Log FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", hwId));
                }
                finally
                {
                    DeleteRows(hwId);
                }
            }
        }

        [Fact]
        public void GridErrorResetIsLoggedBeforeTheCommandAndRefusedWithSeveralDevices()
        {
            const string hwId = "9301-3-2-1";
            DeleteRows(hwId);
            using (WorkingDirectory directory = new WorkingDirectory())
            using (SavedState saved = new SavedState())
            {
                try
                {
                    AddUser();
                    Exception reset = null;
                    Ui.Run(() =>
                    {
                        using (Dialogs dialogs = new Dialogs())
                        using (Form1 form = TestData.OpenForm1())
                        {
                            // Values are set after the form opens; the unit reports two detected
                            // devices, and the battery serial 5555 and error value 77 end up in
                            // the log text.
                            ConnectUnit("PROD_M_HW_ID1=1", "PROD_M_HW_ID2=2", "PROD_M_HW_ID3=3", "PROD_M_HW_ID4=9301", "GRID_Info_Detected_Devices_Dev_000=2",
                                "SET_C_Prod_Info_1=5555", "ERR_MEM_E_Grid_Shutdown=77", "ERR_Grid_Shutdown_Reset=0");

                            TestData.Call(form, "btnResetGridError_Click", null, EventArgs.Empty);
                            // With two devices the reset is refused: the header dialog and the
                            // failure dialog appear, and no BMS_Service row is written, so the
                            // lookup returns null.
                            Assert.Equal(new[] { Resources.str_Grid_Shutdown_Reset_Header, Resources.str_Grid_Error_Reset_Failed_Header }, dialogs.Titles);
                            Assert.Null(Sql("SELECT HW_ID FROM ET_Snapshots.BMS_Service WHERE HW_ID = @p0", hwId));

                            // With one device the reset goes ahead; Record.Exception catches what
                            // the click throws, so the window block still finishes.
                            TestData.SetRead("GRID_Info_Detected_Devices_Dev_000", 1);
                            reset = Record.Exception(() => TestData.Call(form, "btnResetGridError_Click", null, EventArgs.Empty));
                            // This second attempt adds one more dialog, for three in all.
                            Assert.Equal(3, dialogs.Titles.Count);
                        }
                    });

                    // The entry is written to BMS_Service before the command is sent, with the
                    // serial 5555 and the value 77 from the reads above.
                    Assert.Matches(@"^\*+\n\d\d-\d\d-\d\d \d\d:\d\d:\d\d by Lovelace Ada:\n\nMessage:\nA permanent grid shutdown error was reset\. It was issued by the battery #SN 5555 with HW_ID1 77\n$",
                        (string)Sql("SELECT Service_History_Log FROM ET_Snapshots.BMS_Service WHERE HW_ID = @p0", hwId));
                    // the logged reset goes on to the device link, which has no serial port here
                    Assert.Contains("EcuReadWrite.SafeWriteToEcu", reset?.InnerException?.StackTrace ?? "");
                }
                finally
                {
                    TestData.FreshWorkers();
                    DeleteRows(hwId);
                }
            }
        }

        [Fact]
        public void EolResultUploadCreatesTheServiceRowAndPrependsEachResult()
        {
            const string hwId = "9401-3-2-1";
            DeleteRows(hwId);
            using (WorkingDirectory directory = new WorkingDirectory())
            using (SavedState saved = new SavedState())
            {
                try
                {
                    AddUser();
                    ConnectUnit("PROD_M_HW_ID1=1", "PROD_M_HW_ID2=2", "PROD_M_HW_ID3=3", "PROD_M_HW_ID4=9401");
                    // as the EOL state machine sets the result before it uploads it
                    SetStatic(typeof(Form1), "_eolTestResultString", "24-05-01 10:00:00: EOL-Test passed");
                    // Each call uploads the result string as it stands at that moment, so two
                    // calls give two log entries.
                    CallStatic(typeof(Form1), "UploadEolTestResult");
                    SetStatic(typeof(Form1), "_eolTestResultString", "05/02/2024 11:00:00: Speed out of range");
                    CallStatic(typeof(Form1), "UploadEolTestResult");
                    // Cleared by hand because SavedState does not keep this field.
                    SetStatic(typeof(Form1), "_eolTestResultString", "");

                    // The first upload creates the PE_Service row for this HW_ID and records the
                    // uploading user.
                    Assert.Equal(UserId, Sql("SELECT EOL_Test_User FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", hwId));
                    // EOL_Test_DateTime must be exactly twelve digits and EOL_Test_Zeitmessung
                    // digits only.
                    Assert.Matches(@"^\d{12}$", (string)Sql("SELECT EOL_Test_DateTime FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", hwId));
                    Assert.Matches(@"^\d+$", (string)Sql("SELECT EOL_Test_Zeitmessung FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", hwId));
                    // The newer result comes first and each one ends with a newline; both date
                    // styles are stored exactly as given.
                    Assert.Equal("05/02/2024 11:00:00: Speed out of range\n24-05-01 10:00:00: EOL-Test passed\n", Sql("SELECT EOL_Test_Log FROM ET_Snapshots.PE_Service WHERE HW_ID = @p0", hwId));
                }
                finally
                {
                    DeleteRows(hwId);
                }
            }
        }

        [Fact]
        public void UpdateButtonShowsTheStoredReleaseNotesOrTheFallbackAndNoLeavesTheWindowOpen()
        {
            Sql("DELETE FROM ET_Licenses.ReleaseNotesEnableTool WHERE ET_Version = @p0", "98.7");
            Sql("DELETE FROM ET_Licenses.ReleaseNotesSoftware WHERE softwareReleasePackage = @p0", "SRP-TEST-1");
            // Called with no HW_IDs, so only the test user's Session_Setup row is removed.
            DeleteRows();
            // The application state is kept here because SavedState does not include it; finally
            // puts it back.
            Program.ApplicationStates applicationState = Program.StateOfApplication;
            using (WorkingDirectory directory = new WorkingDirectory())
            using (SavedState saved = new SavedState())
            {
                try
                {
                    Sql("INSERT INTO ET_Licenses.ReleaseNotesEnableTool (ET_Version, releaseDate, en) VALUES (@p0, @p1, @p2)", "98.7", "2024-05-01", "Faster start");
                    CryptoDb.Set("enableToolTargetVersion", "98.7");
                    CryptoDb.Set("softwareReleasePackageVersion", "SRP-TEST-1");
                    // as the version check sets them when the database names newer versions
                    SetStatic(typeof(UpdateService), "_enableToolUpdateAvailableOnFtp", true);
                    SetStatic(typeof(UpdateService), "_softwareReleaseUpdateAvailableOnFtp", true);
                    // The dialog callback reads this variable on every call, so changing it later
                    // changes the answer for the next prompt.
                    DialogResult answer = DialogResult.No;
                    bool askedFromOtherThread = false;

                    Ui.Run(() =>
                    {
                        using (Dialogs dialogs = new Dialogs((_title, _message) =>
                        {
                            // The |= keeps the flag true once any call saw a MetroMessageBox whose
                            // thread differs from the thread running the callback.
                            askedFromOtherThread |= Application.OpenForms.Cast<Form>().Any(_f => _f.Name == "MetroMessageBox" && _f.InvokeRequired);
                            return answer;
                        }))
                        using (Form1 form = TestData.OpenForm1("100", "Parameters:APP_C_Speed", "serviceTab", "Log"))
                        {
                            Button update = TestData.Get<Button>(form, "btnUpdateEnableTool");
                            TestData.Get<TabControl>(form, "tabControl1").SelectTab("serviceTab");
                            update.PerformClick();
                            Assert.Equal(new[] { Resources.str_Update_available }, dialogs.Titles);
                            // The text consists of "V", the version and the date in brackets with
                            // the stored notes, then the fallback line for the package without
                            // notes, an empty line and the continue question.
                            Assert.Equal("V98.7 (2024-05-01):\nFaster start\nNo release notes were found for software release package SRP-TEST-1\n\n" + Resources.str_Do_you_want_to_continue, dialogs.Messages[0]);
                            // Messages are pumped for a while so that anything queued after the No
                            // answer has run before the window is checked.
                            Ui.Pump(300);
                            Assert.True(form.Visible);

                            // the developer role is not asked
                            VariableConfigXmlProvider.User_Role = "911";
                            update.PerformClick();
                            // The count stays at one: no new prompt was shown.
                            Assert.Single(dialogs.Titles);
                            Assert.True(form.Visible);

                            // the licence timer's version check asks on the window's thread
                            VariableConfigXmlProvider.User_Role = "100";
                            AddUser();
                            // The user's row names the same target versions as CryptoDb, so the
                            // check finds the updates again.
                            Sql("UPDATE ET_Licenses.Session_Setup SET enableToolTargetVersion = @p0, softwareReleasePackageVersion = @p1 WHERE uniqueUserId = @p2", "98.7", "SRP-TEST-1", UserId);
                            CryptoDb.Set("Dongle_ID0", "TEST-DONGLE-1");
                            CryptoDb.Set("minimumRequiredEnableToolVersion", 0);
                            // Posts from this thread now reach the form through BeginInvoke, on
                            // the form's thread.
                            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowContext(form));
                            UpdateService.SearchForUpdates();
                            // Pumps for up to 20 seconds until the second prompt has appeared,
                            // since the search finishes later than this call returns.
                            for (DateTime end = DateTime.Now.AddSeconds(20); dialogs.Titles.Count < 2 && DateTime.Now < end;)
                            {
                                Ui.Pump(50);
                            }
                            Assert.Equal(new[] { Resources.str_Update_available, Resources.str_Update_available }, dialogs.Titles);
                            Assert.False(askedFromOtherThread);

                            // Yes starts the updater of the working directory and closes the application
                            File.WriteAllText("Enable_Tool_Updater.exe", "#!/bin/sh\ntouch updater_started\n");
                            // The updater is a shell script made executable with chmod, so this
                            // step needs a Unix-like host.
                            System.Diagnostics.Process.Start("chmod", "+x Enable_Tool_Updater.exe").WaitForExit();
                            answer = DialogResult.Yes;
                            update.PerformClick();
                            // The form is already disposed when the click returns.
                            Assert.True(form.IsDisposed);
                            // Polls for up to 10 seconds for the file the script creates, because
                            // the started process runs on its own.
                            for (DateTime end = DateTime.Now.AddSeconds(10); !File.Exists("updater_started") && DateTime.Now < end;)
                            {
                                Ui.Pump(50);
                            }
                            Assert.True(File.Exists("updater_started"));
                        }
                    });
                }
                finally
                {
                    // Reset by hand because SavedState does not hold these flags.
                    SetStatic(typeof(UpdateService), "_enableToolUpdateAvailableOnFtp", false);
                    SetStatic(typeof(UpdateService), "_softwareReleaseUpdateAvailableOnFtp", false);
                    Sql("DELETE FROM ET_Licenses.ReleaseNotesEnableTool WHERE ET_Version = @p0", "98.7");
                    DeleteRows();
                    Program.StateOfApplication = applicationState;
                }
            }
        }

        [Fact]
        public void InstantSnapshotsOfEachHardwareTypeAreStoredThroughTheirProcedure()
        {
            string[] hwIds = { "9501-3-2-1", "9502-3-2-1", "9503-3-2-1" };
            DeleteRows(hwIds);
            using (WorkingDirectory directory = new WorkingDirectory())
            using (SavedState saved = new SavedState())
            {
                try
                {
                    AddUser();
                    // All values are set once; PE and BCM read distance and power-on time, BMS
                    // reads charge cycles and its own power-on time, and the client ids 12, 7 and
                    // 3 make "12-7-3".
                    ConnectUnit("PROD_M_HW_Type=1", "PROD_M_HW_ID1=1", "PROD_M_HW_ID2=2", "PROD_M_HW_ID3=3", "PROD_M_HW_ID4=9501",
                        "PROD_C_Client_OEM_ID=12", "PROD_C_Client_Sub_ID=7", "PROD_C_Client_Project_ID=3",
                        "APP_Disp_Total_Distance=1234", "SYS_INFO_MEM_Time_PowerOn_Total=55", "SOC_Num_Charge_Cycles=321", "SDC_MEM_Time_PowerOn_Total=66");
                    // one unit of each type connects, each reset leaves an instant snapshot
                    for (int hwType = 1; hwType <= 3; hwType++)
                    {
                        TestData.SetRead("PROD_M_HW_Type", hwType);
                        // Type and fourth HW_ID part change together: type 2 gives 9502 and so the
                        // HW_ID 9502-3-2-1, the second entry of hwIds.
                        TestData.SetRead("PROD_M_HW_ID4", 9500 + hwType);
                        UploadLifeCycleData.HandleResetAndCreateInstantSnapshot();
                    }

                    // All three snapshots are uploaded by this one call.
                    UploadLifeCycleData.UploadInstantSnapshotToDatabase();

                    Assert.Empty(UploadLifeCycleData.CorruptFilesList);
                    // Every snapshot file must be gone from the temp folder's InstantSnapshots
                    // directory once it is uploaded, and none may be marked corrupt.
                    Assert.Empty(Directory.GetFiles(Path.Combine(Program.GetTempFolder(), "InstantSnapshots"), "*.p"));
                    string[] tables = { "PE_LifeCycleData", "BMS_LifeCycleData", "BCM_LifeCycleData" };
                    for (int i = 0; i < 3; i++)
                    {
                        // For i = 0 the expected value is "1|0|12-7-3|" followed by UserId and the
                        // program version: the hardware type matches the table, and the snapshot
                        // type is 0.
                        Assert.Equal((i + 1) + "|0|12-7-3|" + UserId + "|" + Program.EtVersionString, Sql("SELECT CONCAT_WS('|', InstantSnapshot_HW_Type, InstantSnapshotType, OEM_Client_Project_ID, Upload_User, ET_Version) FROM ET_Snapshots." + tables[i] + " WHERE HW_ID = @p0", hwIds[i]));
                    }
                    Assert.Equal("1234|55", Sql("SELECT CONCAT_WS('|', APP_Disp_Total_Distance, SYS_INFO_MEM_Time_PowerOn_Total) FROM ET_Snapshots.PE_LifeCycleData WHERE HW_ID = @p0", hwIds[0]));
                    // The BMS row takes its own columns, 321 charge cycles and 66 power-on; PE and
                    // BCM both store 1234 and 55.
                    Assert.Equal("321|66", Sql("SELECT CONCAT_WS('|', SOC_Num_Charge_Cycles, SDC_MEM_Time_PowerOn_Total) FROM ET_Snapshots.BMS_LifeCycleData WHERE HW_ID = @p0", hwIds[1]));
                    Assert.Equal("1234|55", Sql("SELECT CONCAT_WS('|', APP_Disp_Total_Distance, SYS_INFO_MEM_Time_PowerOn_Total) FROM ET_Snapshots.BCM_LifeCycleData WHERE HW_ID = @p0", hwIds[2]));
                }
                finally
                {
                    // Cleared by hand because this static list is not part of SavedState and would
                    // otherwise carry into later tests.
                    UploadLifeCycleData.CorruptFilesList.Clear();
                    DeleteRows(hwIds);
                }
            }
        }
    }
}
