/*
 * Reads and writes MySQL tables for the rest of the program through one shared static connection,
 * letting only one thread use it at a time by holding a monitor. Every public method follows the
 * same path: GetDatabaseAccessSema enters the monitor under a key built from the database and the
 * table or upload name, OpenSqlConnection opens the connection for that database, a query or
 * stored procedure runs, and ReleaseDatabaseAccessSema closes the connection and exits the
 * monitor. Writes call stored procedures whose values CreateProcedureCommand binds as positional
 * parameters, and reads fill DataTables using a bound key value. Errors caught in the query code
 * are logged and reported as false, an empty string or null rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;
using MySql.Data.MySqlClient;

namespace Enable_Tool_NG.MYSQL_DATA
{
    /// <summary>
    /// Static, so every caller shares one connection, one caller queue and one lock.
    /// </summary>
    internal static class SqlGeneralServices
    {
        /// <summary>
        /// Busy while a caller holds the slot and idle after its release; the value is only read to
        /// log an inconsistency when a caller is added to an empty queue.
        /// </summary>
        private enum DataTransmissionSlotStates
        {
            STATE_IDLE = 0,
            STATE_BUSY = 1,
        }

        /// <summary>
        /// The one connection used by every query. Its connection string is rewritten each time it
        /// is opened from Closed, so consecutive calls can target different databases, and each
        /// release closes it again.
        /// </summary>
        private static volatile MySqlConnection _mySqlConnection = new MySqlConnection();
        private static volatile DataTransmissionSlotStates _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_IDLE;
        /// <summary>
        /// Caller keys in arrival order; only the head may dequeue itself. A key is added at most
        /// once, because Contains is checked before enqueueing.
        /// </summary>
        private static volatile Queue<string> _transmissionQueue = new Queue<string>();
        /// <summary>
        /// Entered in GetDatabaseAccessSema and exited at the end of ReleaseDatabaseAccessSema, so
        /// it stays held for the whole query. Monitor is reentrant, which lets UpdateColumnValue
        /// call GetColumnValue on the same thread while already holding it.
        /// </summary>
        private static readonly object _databaseAccessLock = new object();

        /// <summary>
        /// Waits until no other thread uses the shared connection; each call is followed by a
        /// ReleaseDatabaseAccessSema on the same thread
        /// </summary>
        private static bool GetDatabaseAccessSema(String _caller)
        {
            // Blocks until no other thread holds the monitor. The matching Monitor.Exit is in
            // ReleaseDatabaseAccessSema, not in this method, so the lock outlives this call.
            Monitor.Enter(_databaseAccessLock);
            Debug.WriteLine("\nGetAccess command from " + _caller);
            Debug.WriteLine("Current State: " + _transmissionQueue.Count + " in Line");

            // With an empty queue the caller becomes the head at once and the slot is marked busy.
            if (_transmissionQueue.Count == 0)
            {
                _transmissionQueue.Enqueue(_caller);
                Debug.WriteLine("enqueued...");

                if (_manualTransmissionSlotState != DataTransmissionSlotStates.STATE_IDLE) //sound warining if queue is empty but state not idle
                {
                    WriteDebug.DeveloperMessage("STRANGE!!! Adding caller to empty queue but slot seems busy " + _caller);
                    Debug.WriteLine("Strange (queue was empty but busy)...");
                }

                // The busy flag is bookkeeping only; exclusion between threads comes from the
                // monitor entered above.
                _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_BUSY;
                Debug.WriteLine("now busy...okay\n");
                return true;
            }
            else if (_transmissionQueue.Peek().Equals(_caller))
            {
                // Reached on a same-thread reentry with the same key, as when UpdateColumnValue
                // verifies through GetColumnValue: the key is already at the head, so it is not
                // queued twice.
                Debug.WriteLine("first in line...");
                _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_BUSY;
                Debug.WriteLine("now busy...okay\n");
                return true;
            }
            else
            {
                // Another key is at the head, so this key is queued once behind it and false is
                // returned. The monitor stays entered in this branch too, and the callers in this
                // file continue without checking the result.
                if (!_transmissionQueue.Contains(_caller)) { _transmissionQueue.Enqueue(_caller); Debug.WriteLine("enqueued...waiting on" + _transmissionQueue + "\n"); }
                else { Debug.WriteLine("still waiting on" + _transmissionQueue + "\n"); }

                return false;
            }
        }

        private static void ReleaseDatabaseAccessSema(String _caller)
        {
            Debug.WriteLine("\nRelease command from " + _caller);
            Debug.WriteLine("Current State: " + _transmissionQueue.Count + " in Line");

            // The queue is empty here when an inner release on the same thread has already
            // dequeued the key, e.g. the outer release in UpdateColumnValue after its
            // GetColumnValue call; the slot still goes idle and the connection is closed.
            if (_transmissionQueue.Count == 0)
            {
                _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_IDLE;
                if (_mySqlConnection.State == ConnectionState.Open) { _mySqlConnection.Close(); Debug.WriteLine("connection closed..."); }
                Debug.WriteLine("okay\n");
            }
            else
            {
                if (_transmissionQueue.Peek().Equals(_caller))
                {
                    // Only the head removes itself, so the next outermost caller normally finds an
                    // empty queue.
                    _transmissionQueue.Dequeue();
                    Debug.WriteLine("dequeued...");

                    _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_IDLE;
                    // Closing on every release means each public call starts OpenSqlConnection
                    // from Closed and sets a fresh connection string.
                    if (_mySqlConnection.State == ConnectionState.Open) { _mySqlConnection.Close(); Debug.WriteLine("connection closed..."); }
                    Debug.WriteLine("okay\n");
                }
                else //error catch
                {
                    // A key that is not the head leaves the queue unchanged, but the monitor is
                    // still exited below.
                    WriteDebug.DeveloperMessage("caller " + _caller + " trying to dequeue while not first in line");
                    Debug.WriteLine("not in line..." + _transmissionQueue.Peek() + " is the first...failed\n");
                }
            }
            // Pairs with the Monitor.Enter in GetDatabaseAccessSema; it must run on the thread
            // that entered, otherwise Monitor.Exit throws SynchronizationLockException.
            Monitor.Exit(_databaseAccessLock);
        }

        /// <summary>
        /// Returns true only when the shared connection is Open afterwards: a Closed connection
        /// gets a connection string for _databaseName and is opened, an Open one is reused, and any
        /// other state or any exception logs a message and yields false.
        /// </summary>
        private static bool OpenSqlConnection(String _databaseName)

        {
            // Each open attempt advances the splash progress, so a public read or update adds two
            // increments, one here and one in the method itself, while an upload adds only this
            // one.
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

            Boolean returnCode = false;

            try
            {
                switch (_mySqlConnection.State)
                {
                    case ConnectionState.Closed:
                        // The credential part is decrypted on each open and placed between the
                        // server and database parts; the database name is appended as given.
                        _mySqlConnection.ConnectionString = "server= database.vendor-server.example;" + Crypto.EncryptFile.Decrypt(Crypto.EncryptFile.SQL_CredentialForOpen) + ";database=" + _databaseName;
                        try
                        {
                            _mySqlConnection.Open();
                        }
                        catch (InvalidCastException e)
                        {
                            // MySql.Data 6.9 fails on the first connection to MariaDB 10.10 or newer
                            // (collations without id); the pooled connection then opens
                            WriteDebug.DeveloperMessage("Opening the database connection again after: " + e.Message);
                            // Close returns the connection to Closed so a second Open is allowed;
                            // an exception from that retry reaches the outer catch and the method
                            // returns false.
                            _mySqlConnection.Close();
                            _mySqlConnection.Open();
                        }
                        if (_mySqlConnection.State == ConnectionState.Open) { returnCode = true; }

                        break;

                    case ConnectionState.Open: returnCode = true; break;
                    // ConnectionState is a flags enum, so combined values are listed; these and
                    // Fetching or Broken all fall to the default branch, which logs the state and
                    // returns false without reopening.
                    case ConnectionState.Connecting:
                    case ConnectionState.Open | ConnectionState.Connecting:
                    case ConnectionState.Executing:
                    case ConnectionState.Open | ConnectionState.Executing:
                    case ConnectionState.Connecting | ConnectionState.Executing:
                    case ConnectionState.Open | ConnectionState.Connecting | ConnectionState.Executing:
                    case ConnectionState.Fetching:
                    case ConnectionState.Broken:
                    default:

                        WriteDebug.DeveloperMessage("Catching error: " + _mySqlConnection.State);
                        break;
                }

            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching error: " + e);
            }

            return returnCode;
        }

        private static MySqlCommand CreateProcedureCommand(String _procedureName, params String[] _values)
        {
            MySqlCommand mySqlCommand = new MySqlCommand();
            mySqlCommand.Connection = _mySqlConnection;

            List<String> parameterNames = new List<String>();
            for (int i = 0; i < _values.Length; i++)
            {
                String parameterName = "@p" + i;
                parameterNames.Add(parameterName);
                mySqlCommand.Parameters.AddWithValue(parameterName, _values[i] ?? "");
            }

            // Only the values are bound; the procedure name goes into the statement text as given.
            mySqlCommand.CommandText = "call " + _procedureName + " (" + String.Join(", ", parameterNames) + ")";
            return mySqlCommand;
        }

        /// <summary>
        /// Passes the six arguments to the WriteDB procedure, then reads the column back through
        /// GetColumnValue and returns true only if the read text equals _columnValue. A failed open
        /// or any exception in the write or the check returns false.
        /// </summary>
        internal static Boolean UpdateColumnValue(String _databaseName, String _tableName, String _columnName, String _columnValue, String _primaryKey, String _primaryKeyValue)
        {
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

            Boolean returnCode = false;


            // The queue key is database and table joined without a separator; the release below
            // must pass the same text.
            GetDatabaseAccessSema(_databaseName + _tableName);
            if (OpenSqlConnection(_databaseName))
            {

                try
                {
                    MySqlCommand mySqlCommand = CreateProcedureCommand("WriteDB", _databaseName, _tableName, _columnName, _columnValue, _primaryKey, _primaryKeyValue);
                    mySqlCommand.ExecuteNonQuery();

                    // The verification runs while this thread still holds the monitor, so
                    // GetColumnValue re-enters it with the same key; its release closes the
                    // connection, which is no longer needed after the write.
                    if (GetColumnValue(_databaseName, _tableName, _columnName, _primaryKey, _primaryKeyValue).Equals(_columnValue)) { returnCode = true; } else { returnCode = false; }
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in updateColumnValue() " + e);
                    returnCode = false;
                }

            }

            ReleaseDatabaseAccessSema(_databaseName + _tableName);
            return returnCode;
        }

        /// <summary>
        /// Puts _columnValue, a line break and then the column's current text into the column: the
        /// row is read by exact key, then the combined text is written through WriteDB, both under
        /// one hold of the monitor. Example: stored "old" and _columnValue "new" write "new", a
        /// line break, "old". Returns true when the write throws nothing; no read-back check is
        /// made.
        /// </summary>
        internal static Boolean updateColumnValue_addText(String _databaseName, String _tableName, String _columnName, String _columnValue, String _primaryKey, String _primaryKeyValue)
        {
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

            Boolean returnCode = false;
            Boolean successfulReadNewValues = false;
            String oldValue = "";

            GetDatabaseAccessSema(_databaseName + _tableName);
            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    // Exact match, unlike the prefix match in GetColumnValue; a null key is bound
                    // as an empty string.
                    String mySqlString2 = "SELECT * FROM " + _databaseName + "." + _tableName + " where " + _primaryKey + "=@primaryKeyValue";
                    MySqlCommand mySqlCommand2 = new MySqlCommand(mySqlString2, _mySqlConnection);
                    mySqlCommand2.Parameters.AddWithValue("@primaryKeyValue", _primaryKeyValue ?? "");
                    MySqlDataAdapter mySqlDataAdapter2 = new MySqlDataAdapter(mySqlCommand2);
                    DataTable dataTable2 = new DataTable();
                    mySqlDataAdapter2.Fill(dataTable2);
                    // With several rows the last row's value wins; with no row or no column of
                    // that name oldValue stays empty and the write stores _columnValue followed by
                    // a bare line break.
                    foreach (DataRow row in dataTable2.Rows)
                    {
                        foreach (DataColumn col in dataTable2.Columns)
                        {
                            if (col.ColumnName.Equals(_columnName)) { oldValue = Convert.ToString(row[col]); }
                        }

                    }

                    // Set only after the read finished without an exception, so a failed read
                    // never leads to a write.
                    successfulReadNewValues = true;
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in updateColumnValue_addText() " + e);
                    returnCode = false;
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in updateColumnValue_addText(), cannot write with closed connection");
            }

            // Also false when the connection could not be opened, so the write is skipped in that
            // case too.
            if (successfulReadNewValues)
            {
                try
                {
                    String newValue = _columnValue + "\n" + oldValue;
                    MySqlCommand mySqlCommand = CreateProcedureCommand("WriteDB", _databaseName, _tableName, _columnName, newValue, _primaryKey, _primaryKeyValue);
                    mySqlCommand.ExecuteNonQuery();

                    returnCode = true;
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in updateColumnValue_addText() " + e);
                    returnCode = false;
                }
            }

            ReleaseDatabaseAccessSema(_databaseName + _tableName);
            return returnCode;
        }

        /// <summary>
        /// Maps a "database.table" name to the column whose largest numeric value marks the most
        /// recent row for GetColumnValue. The match is an exact, case-sensitive string compare;
        /// unlisted tables get an empty name, which no column carries.
        /// </summary>
        private static String GetColumnNameToDetectTheMostRecentEntry(String _databaseNameAndTableName)
        {
            switch (_databaseNameAndTableName)
            {
                case "ET_Licenses.Session_Setup": return "uniqueUserId";
                case "ET_Snapshots.PE_LifeCycleData": return "SYS_INFO_MEM_Time_PowerOn_Total";
                case "ET_Snapshots.BCM_LifeCycleData": return "SYS_INFO_MEM_Time_PowerOn_Total";
                case "ET_Snapshots.BMS_LifeCycleData": return "SDC_MEM_Time_PowerOn_Total";
                case "Emerge.PE": case "Emerge.BMS": case "Emerge.BCM": return "Emerge Serial Number";
                default: return "";
            }
        }

        /// <summary>
        /// Returns the text of _columnName from rows whose key column starts with _primaryKeyValue,
        /// or an empty string when nothing matches, the open fails or the query throws. If the
        /// table is listed in GetColumnNameToDetectTheMostRecentEntry and has that column, the row
        /// with the highest value in it is chosen; otherwise the last row returned wins.
        /// </summary>
        internal static String GetColumnValue(String _databaseName, String _tableName, String _columnName, String _primaryKey, String _primaryKeyValue)
        {
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

            String returnValue = "";

            GetDatabaseAccessSema(_databaseName + _tableName);
            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    String mySqlString = "SELECT * FROM " + _databaseName + "." + _tableName + " where " + _primaryKey + " LIKE @primaryKeyValue";
                    MySqlCommand mySqlCommand = new MySqlCommand(mySqlString, _mySqlConnection);
                    // The appended % makes this a prefix match: "A1" matches the keys "A1" and
                    // "A12". A null _primaryKeyValue becomes "%", which matches every row with a
                    // non-null key.
                    mySqlCommand.Parameters.AddWithValue("@primaryKeyValue", _primaryKeyValue + "%");
                    MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(mySqlCommand);
                    DataTable dataTable = new DataTable();
                    mySqlDataAdapter.Fill(dataTable);

                    if (dataTable.Rows.Count > 0)
                    {
                        // This name has a dot between database and table, unlike the queue key.
                        String mostRecent = GetColumnNameToDetectTheMostRecentEntry(_databaseName + "." + _tableName);
                        DataColumn mostRecentColumn = new DataColumn("");
                        foreach (DataColumn col in dataTable.Columns) { if (col.ColumnName.Equals(mostRecent)) { mostRecentColumn = col; } }
                        // No column carried the ranking name, so the placeholder column keeps its
                        // blank name and rows are taken in result order.
                        Boolean bypassMostRecent = mostRecentColumn.ColumnName.Equals("");

                        // Best ranking value seen so far. Starting at 0 means rows with negative
                        // values never win, and if no row qualifies the result stays empty.
                        Double mostRecentVal = 0;
                        foreach (DataRow row in dataTable.Rows)
                        {
                            foreach (DataColumn col in dataTable.Columns)
                            {
                                if (!col.ColumnName.Equals(_columnName)) {continue; } //only interested in column with _columnName
                                else if (bypassMostRecent) //no special column that helps to detect the most recent entry
                                {
                                    // Each matching row overwrites returnValue, so the last row in
                                    // result order is returned.
                                    returnValue = Convert.ToString(row[col]);
                                }
                                else 
                                {
                                    // Example with ranking values 100, 250 and 250 in that order:
                                    // the first row beats 0, the second beats 100, and the third
                                    // also wins because the compare is <=, so ties go to the later
                                    // row. The value is stored after commas become dots, parsed
                                    // the same way as in IsThisEntryMostRecent.
                                    if (IsThisEntryMostRecent(mostRecentVal, row, mostRecentColumn)) { returnValue = Convert.ToString(row[col]); mostRecentVal = Convert.ToDouble(row[mostRecentColumn].ToString().Replace(',', '.')); }
                                    else continue; 
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure during the row scan leaves returnValue at whatever it held before
                    // the exception.
                    WriteDebug.DeveloperMessage("Catching in getColumnValue() " + e);
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in getColumnValue(), cannot write with closed connection");
            }

            ReleaseDatabaseAccessSema(_databaseName + _tableName);
            return returnValue;
        }

        private static Boolean IsThisEntryMostRecent(double _mostRecent, DataRow _row, DataColumn _mostRecentColumn)
        {
            try { double mostRecentCheck = Convert.ToDouble(_row[_mostRecentColumn].ToString().Replace(',', '.')); if (_mostRecent <= mostRecentCheck) { return true; } } catch { return false; };
            return false;
        }

        /// <summary>
        /// Returns all columns of the rows whose key equals _primaryKeyValue, with null bound as an
        /// empty string. The result is an empty table when nothing matches but null when the open
        /// fails or the query throws, so callers must tell the two apart.
        /// </summary>
        internal static DataTable GetDataTableExactPrimKey(String _databaseName, String _tableName, String _primaryKey, String _primaryKeyValue)
        {
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

            DataTable dataTable = new DataTable();
            bool success = false;

            GetDatabaseAccessSema(_databaseName + _tableName);
            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    String mySqlString = "SELECT * FROM " + _databaseName + "." + _tableName + " where " + _primaryKey + " = @primaryKeyValue";
                    MySqlCommand mySqlCommand = new MySqlCommand(mySqlString, _mySqlConnection);
                    mySqlCommand.Parameters.AddWithValue("@primaryKeyValue", _primaryKeyValue ?? "");
                    MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(mySqlCommand);
                    mySqlDataAdapter.Fill(dataTable);
                    success = true;
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in getDataTable() " + e);
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in getDataTable(), cannot write with closed connection");
            }

            // Runs on both outcomes, before the result is chosen, so the monitor is exited before
            // returning.
            ReleaseDatabaseAccessSema(_databaseName + _tableName);
            if (success) { return dataTable; }
            else return null;
        }

        /// <summary>
        /// Same as the exact variant but matches keys that start with _primaryKeyValue; a null
        /// value becomes "%" and returns every row with a non-null key. Null means a failed open or
        /// query; an empty table means no key matched.
        /// </summary>
        internal static DataTable GetDataTableLikePrimKey(String _databaseName, String _tableName, String _primaryKey, String _primaryKeyValue)
        {
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

            DataTable dataTable = new DataTable();
            bool success = false;

            GetDatabaseAccessSema(_databaseName + _tableName);
            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    String mySqlString = "SELECT * FROM " + _databaseName + "." + _tableName + " where " + _primaryKey + " like @primaryKeyValue";
                    MySqlCommand mySqlCommand = new MySqlCommand(mySqlString, _mySqlConnection);
                    mySqlCommand.Parameters.AddWithValue("@primaryKeyValue", _primaryKeyValue + "%");
                    MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(mySqlCommand);
                    mySqlDataAdapter.Fill(dataTable);
                    success = true;
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in getDataTable() " + e);
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in getDataTable(), cannot write with closed connection");
            }
            ReleaseDatabaseAccessSema(_databaseName + _tableName);
            if (success) { return dataTable; }
            else return null;
        }

        /// <summary>
        /// Reads the whole table with no filter; null on a failed open or query, an empty table if
        /// the table has no rows.
        /// </summary>
        internal static DataTable GetDataTable(String _databaseName, String _tableName)
        {
            Program.splashScreenProgressValue += Program.splashScreenProgressIncrement;

            DataTable dataTable = new DataTable();
            bool success = false;
            GetDatabaseAccessSema(_databaseName + _tableName);
            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    // Database and table names go into the statement text, since MySQL parameters
                    // can only stand for values, not identifiers.
                    String mySqlString = "SELECT * FROM " + _databaseName + "." + _tableName;
                    MySqlCommand mySqlCommand = new MySqlCommand(mySqlString, _mySqlConnection);
                    MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(mySqlCommand);
                    mySqlDataAdapter.Fill(dataTable);
                    success = true;
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in getDataTable() " + e);
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in getDataTable(), cannot write with closed connection");
            }

            ReleaseDatabaseAccessSema(_databaseName + _tableName);
            if (success) { return dataTable; }
            else return null;
        }

        internal static Boolean UploadPEInstantSnap(String _databaseName,
            String _hwId, String _uploadUser, String _uploadDate, String _uploadTime, String _hardwareType, String _snapshotTime,
            String _snapshotType, String _etVersion, String _oemClientProjectId, String _prodMBswVerRelease, String _bswCBswEtDatasetId1,
            String _bswCBswEtDatasetId2, String _bswCBswEtDatasetId3, String _bswCBswEtDatasetId4, String _bswCBswEtDatasetUser,
            String _bswCBswEtDatasetDate, String _appDispTotalDistance,
            String _errMemTrace1A, String _errMemTrace1B, String _errMemTrace1C,
            String _sysInfoAhPos, String _sysInfoAhNeg, String _sysInfoConsumptionAveTotal,
            String _sysInfoMMeasConsumptionModeEco, String _sysInfoMMeasConsumptionModeCustom, String _sysInfoMMeasConsumptionModeSport,
            String _sysInfoMMeasConsumptionModeWheely, String _sysInfoMemTimePowerOnTotal, String _sysInfoMemTimeDrivingTotal,
            String _sysInfoMemTimeDrivingModeEco, String _sysInfoMemTimeDrivingModeCustom, String _sysInfoMemTimeDrivingModeSport,
            String _sysInfoMemTimeDrivingModeWheely, String _sysInfoMemNumRotorIncrTotal, String _sdcMemNumEeepromWriteCylces,
            String _sdcMemEeepromActivePage, String _sdcMemDcVoltageMax, String _sdcMemDcCurrentMax, String _sdcMemAcCurrentMax,
            String _sdcMemTimeDeratingTempFet, String _sdcMemNumFetTempCycles60100)
        {
            Boolean returnCode = false;

            // The queue key is the database plus a fixed upload name rather than a table name; the
            // release below must use the same text.
            GetDatabaseAccessSema(_databaseName + "uploadPEinstantSnap");

            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    MySqlCommand mySqlCommand = CreateProcedureCommand("CreatePEInstantSnapEntry", _hwId, _uploadUser, _uploadDate, _uploadTime,
                    _hardwareType, _snapshotTime, _snapshotType, _etVersion, _oemClientProjectId,
                    _prodMBswVerRelease, _bswCBswEtDatasetId1, _bswCBswEtDatasetId2, _bswCBswEtDatasetId3, _bswCBswEtDatasetId4,
                    _bswCBswEtDatasetUser, _bswCBswEtDatasetDate, _appDispTotalDistance,
                    _errMemTrace1A, _errMemTrace1B, _errMemTrace1C,
                    _sysInfoAhPos, _sysInfoAhNeg, _sysInfoConsumptionAveTotal,
                    _sysInfoMMeasConsumptionModeEco, _sysInfoMMeasConsumptionModeCustom, _sysInfoMMeasConsumptionModeSport,
                    _sysInfoMMeasConsumptionModeWheely, _sysInfoMemTimePowerOnTotal, _sysInfoMemTimeDrivingTotal,
                    _sysInfoMemTimeDrivingModeEco, _sysInfoMemTimeDrivingModeCustom, _sysInfoMemTimeDrivingModeSport,
                    _sysInfoMemTimeDrivingModeWheely, _sysInfoMemNumRotorIncrTotal, _sdcMemNumEeepromWriteCylces,
                    _sdcMemEeepromActivePage, _sdcMemDcVoltageMax, _sdcMemDcCurrentMax, _sdcMemAcCurrentMax,
                    _sdcMemTimeDeratingTempFet, _sdcMemNumFetTempCycles60100);

                    // Any affected-row count other than 1 returns false without a log message.
                    if (mySqlCommand.ExecuteNonQuery() == 1) { returnCode = true; }
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in uploadPEinstantSnap() " + e);
                    returnCode = false;
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in uploadPEinstantSnap(), cannot write with closed connection");
            }

            ReleaseDatabaseAccessSema(_databaseName + "uploadPEinstantSnap");
            return returnCode;
        }


        internal static Boolean UploadBMSInstantSnap(String _databaseName,
            String _hwId, String _uploadUser, String _uploadDate, String _uploadTime, String _hardwareType, String _snapshotTime, String _snapshotType,
            String _etVersion, String _oemClientProjectId, String _prodMBswVerRelease, String _bswCBswEtDatasetId1, String _bswCBswEtDatasetId2,
            String _bswCBswEtDatasetId3, String _bswCBswEtDatasetId4, String _bswCBswEtDatasetUser, String _bswCBswEtDatasetDate,
            String _socNumChargeCycles, String _socSocRaw, String _socStateOfHealth, String _socFccMAh,
            String _bcfCCurrentCalibrationTeachedFactor, String _bcfCVoltageCalibrationTeachedFactor,
            String _errMemTrace1A, String _errMemTrace1B, String _errMemTrace1C,
            String _cmMLowestCellVoltage, String _cmMHighestCellVoltage, String _cmPackVoltage, String _cmMLevelOfInbalanceV,
            String _sdcMemNumberOfEepromWrites, String _sdcMemTempFetMaxEver, String _sdcMemTempFetMinEver, String _sdcMemTimePowerOnTotal, String _sdcMemTimeStateActive,
            String _sdcMemTimeStateCharging, String _sdcMemCurrLevelCntr1,
            String _sdcMemCurrLevelCntr2, String _sdcMemCurrLevelCntr3, String _sdcMemCurrLevelCntr4, String _sdcMemCurrLevelCntr5,
            String _sdcMemCurrLevelCntr6, String _sdcMemCurrLevelCntr7, String _sdcMemCurrLevelCntr8, String _sdcMemCurrLevelCntr9, String _sdcMemCurrLevelCntr10,
            String _sdcMemCurrLevelCntr11)
        {
            Boolean returnCode = false;

            // Fixed upload name in the key, matched by the release below.
            GetDatabaseAccessSema(_databaseName + "uploadBMSinstantSnap");
            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    MySqlCommand mySqlCommand = CreateProcedureCommand("CreateBMSInstantSnapEntry", _hwId, _uploadUser, _uploadDate, _uploadTime,
                    _hardwareType, _snapshotTime, _snapshotType, _etVersion, _oemClientProjectId,
                    _prodMBswVerRelease, _bswCBswEtDatasetId1, _bswCBswEtDatasetId2, _bswCBswEtDatasetId3, _bswCBswEtDatasetId4,
                    _bswCBswEtDatasetUser, _bswCBswEtDatasetDate, _socNumChargeCycles, _socSocRaw,
                    _socStateOfHealth, _socFccMAh, _bcfCCurrentCalibrationTeachedFactor,
                    _bcfCVoltageCalibrationTeachedFactor, _errMemTrace1A, _errMemTrace1B, _errMemTrace1C,
                    _cmMLowestCellVoltage, _cmMHighestCellVoltage, _cmPackVoltage, _cmMLevelOfInbalanceV,
                    _sdcMemNumberOfEepromWrites, _sdcMemTempFetMaxEver, _sdcMemTempFetMinEver, _sdcMemTimePowerOnTotal,
                    _sdcMemTimeStateActive, _sdcMemTimeStateCharging, _sdcMemCurrLevelCntr1,
                    _sdcMemCurrLevelCntr2, _sdcMemCurrLevelCntr3, _sdcMemCurrLevelCntr4, _sdcMemCurrLevelCntr5,
                    _sdcMemCurrLevelCntr6, _sdcMemCurrLevelCntr7, _sdcMemCurrLevelCntr8, _sdcMemCurrLevelCntr9, _sdcMemCurrLevelCntr10,
                    _sdcMemCurrLevelCntr11);

                    // Exactly one affected row counts as success; other counts return false
                    // without a log message.
                    if (mySqlCommand.ExecuteNonQuery() == 1) { returnCode = true; }
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in uploadBMSinstantSnap() " + e);
                    returnCode = false;
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in uploadBMSinstantSnap(), cannot write with closed connection");
            }

            ReleaseDatabaseAccessSema(_databaseName + "uploadBMSinstantSnap");
            return returnCode;
        }

        /// <summary>
        /// Same flow for a BCM snapshot through CreateBCMInstantSnapEntry. Here the DC current
        /// maximum comes before the DC voltage maximum, the reverse of the PE upload, and values
        /// are bound in this signature's order.
        /// </summary>
        internal static Boolean UploadBCMInstantSnap(String _databaseName,
            String _hwId, String _uploadUser, String _uploadDate, String _uploadTime, String _hardwareType,
            String _snapshotTime, String _snapshotType, String _etVersion, String _oemClientProjectId, String _prodMBswVerRelease, String _bswCBswEtDatasetId1,
            String _bswCBswEtDatasetId2, String _bswCBswEtDatasetId3, String _bswCBswEtDatasetId4, String _bswCBswEtDatasetUser, String _bswCBswEtDatasetDate,
            String _appDispTotalDistance,
            String _errMemTrace1A, String _errMemTrace1B, String _errMemTrace1C,
            String _sysInfoConsumptionAveTotal, String _sysInfoMMeasConsumptionModeEco, String _sysInfoMMeasConsumptionModeCustom,
            String _sysInfoMMeasConsumptionModeSport, String _sysInfoMMeasConsumptionModeWheely, String _sysInfoMemTimePowerOnTotal, String _sysInfoMemTimeDrivingTotal,
            String _sysInfoMemTimeDrivingModeEco, String _sysInfoMemTimeDrivingModeCustom, String _sysInfoMemTimeDrivingModeSport,
            String _sysInfoMemTimeDrivingModeWheely, String _sdcMemNumEeepromWriteCylces,
            String _sdcMemEeepromActivePage, String _sdcMemDcCurrentMax, String _sdcMemDcVoltageMax)
        {
            Boolean returnCode = false;

            // Fixed upload name in the key, matched by the release below.
            GetDatabaseAccessSema(_databaseName + "uploadBCMinstantSnap");
            if (OpenSqlConnection(_databaseName))
            {
                try
                {
                    MySqlCommand mySqlCommand = CreateProcedureCommand("CreateBCMInstantSnapEntry", _hwId, _uploadUser, _uploadDate, _uploadTime,
                    _hardwareType, _snapshotTime, _snapshotType, _etVersion, _oemClientProjectId,
                    _prodMBswVerRelease, _bswCBswEtDatasetId1, _bswCBswEtDatasetId2, _bswCBswEtDatasetId3, _bswCBswEtDatasetId4,
                    _bswCBswEtDatasetUser, _bswCBswEtDatasetDate, _appDispTotalDistance,
                    _errMemTrace1A, _errMemTrace1B, _errMemTrace1C,
                    _sysInfoConsumptionAveTotal, _sysInfoMMeasConsumptionModeEco, _sysInfoMMeasConsumptionModeCustom,
                    _sysInfoMMeasConsumptionModeSport, _sysInfoMMeasConsumptionModeWheely, _sysInfoMemTimePowerOnTotal, _sysInfoMemTimeDrivingTotal,
                    _sysInfoMemTimeDrivingModeEco, _sysInfoMemTimeDrivingModeCustom, _sysInfoMemTimeDrivingModeSport,
                    _sysInfoMemTimeDrivingModeWheely, _sdcMemNumEeepromWriteCylces,
                    _sdcMemEeepromActivePage, _sdcMemDcCurrentMax, _sdcMemDcVoltageMax);

                    // Exactly one affected row counts as success; other counts return false
                    // without a log message.
                    if (mySqlCommand.ExecuteNonQuery() == 1) { returnCode = true; }
                }
                catch (Exception e)
                {
                    WriteDebug.DeveloperMessage("Catching in uploadBCMinstantSnap() " + e);
                    returnCode = false;
                }
            }
            else
            {
                WriteDebug.DeveloperMessage("Error in uploadBCMinstantSnap(), cannot write with closed connection");
            }

            ReleaseDatabaseAccessSema(_databaseName + "uploadBCMinstantSnap");
            return returnCode;
        }
    }
}
