/*
 * Writes a semicolon-separated log file of variable values while the connection is in app mode,
 * using one shared static state. NotifyStatePrepare opens the file, writes the header and sets
 * SNAPSHOT before it starts the background worker. Each worker run makes one pass of the state
 * switch. The completed handler starts the next run while the state is SNAPSHOT, RUNNING or
 * SUSPENDED, so the passes form a loop. NotifyStateStop sets STOP, which ends that loop, and
 * closes the file. The connection status moves the state between RUNNING and SUSPENDED.
 */
using Enable_Tool_NG;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Enable_Tool_NG.Tabs_Operations
{
    internal sealed class DataLogging
    {
        /// <summary>
        /// Variable names the worker reads for each row, in the same order as the header columns;
        /// each prepare clears and refills the list.
        /// </summary>
        private static volatile List<string> _loggingVariables = new List<string>();
        /// <summary>
        /// Minimum number of milliseconds between rows, checked against the stopwatch; while
        /// suspended it is also how long each pass sleeps.
        /// </summary>
        private static volatile int _logInterval = 100;
        private static volatile DataLoggingState _dataLoggingState = DataLoggingState.STOP;

        private static DateTime _timeStartLogging;
        private static double _timeLogging;
        private static BackgroundWorker _bgWorkerLogFile = new BackgroundWorker();
        private static volatile StreamWriter _logFile;
        /// <summary>
        /// Cleared once the performance notice has been shown, so the notice appears at most once
        /// per process run and not once per session.
        /// </summary>
        private static volatile bool _showOnceAdditionalLogInfo = true;
        /// <summary>
        /// Measures the time since the last row; _timeStartLogging is the base for the elapsed-time
        /// column.
        /// </summary>
        private static Stopwatch _stopwatchLogtimer = new Stopwatch();


        internal enum DataLoggingState
        {
            STOP,
            PREPARE,
            SNAPSHOT,
            RUNNING,
            SUSPENDED
        }

        /// <summary>
        /// The handlers are attached to the shared static worker, so NotifyStatePrepare depends on
        /// an instance having been constructed; otherwise the worker's runs execute no logging pass
        /// and never restart.
        /// </summary>
        internal DataLogging()
        {
            _bgWorkerLogFile.DoWork += new DoWorkEventHandler(BgWorkerLogFileTask);
            _bgWorkerLogFile.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgWorkerLogFileCompletedEvent);
        }

        internal static void NotifyStatePrepare(int _interval, TabContent _log)
        {
            try
            {
                _dataLoggingState = DataLoggingState.PREPARE;

                // This StreamWriter constructor overwrites any existing file at that path, so each
                // session starts a new file.
                _logFile = new StreamWriter(CryptoDb.GetString("logfileNameWithPath"));
                string firstLoggingLine = "";
                _loggingVariables.Clear();

                // With variables A and B the header becomes "Elapsed time;A;B;", and every field
                // ends with a separator.
                firstLoggingLine += "Elapsed time" + ";";
                foreach (string loggingVariable in _log.ChildrenNames)
                {
                    firstLoggingLine += loggingVariable + ";";
                    _loggingVariables.Add(loggingVariable);
                }

                _logFile.WriteLine(firstLoggingLine);

                _logInterval = _interval;
                // The notice appears only for a fast interval (below 100 ms) or more than five
                // variables, and never for the role compared here.
                if (_showOnceAdditionalLogInfo && (_logInterval < 100 || _log.ChildrenNames.Count > 5) && !SessionSetup.getCurrentUserRole().Equals("911")) {
                    _showOnceAdditionalLogInfo = false;
                    // The clamp to at least 1 ms sits inside this once-only branch, so only the
                    // session that shows the notice gets it.
                    if (_logInterval < 1) {
                        _logInterval = 1;
                    }
                    Messagebox.AskQuestion(Properties.Resources.str_The_Data_logging_performance_update + "\n" + Properties.Resources.str_You_can_increase_the_performance, Properties.Resources.str_Logging_performance, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                // SNAPSHOT must be set before the worker starts, so that its first pass records
                // the start time instead of writing a row.
                NotifyStateSnapshot();

                // A worker still ending the last session's pass takes this session up when it
                // completes.
                if (!_bgWorkerLogFile.IsBusy)
                {
                    _bgWorkerLogFile.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                WriteDebug.DeveloperMessage("Catching in notifyStatePrepare(): " + exception);
                // Any failure during preparation ends the session.
                NotifyStateStop();
            }
        }

        private static void BgWorkerLogFileTask(Object _sender, DoWorkEventArgs _e)
        {
            try 
            {
                switch (_dataLoggingState)
                {
                    case DataLoggingState.SNAPSHOT:

                        // The first pass only sets the time base and restarts the stopwatch; the
                        // first data row follows at least one interval later.
                        _timeStartLogging = DateTime.Now;

                        _stopwatchLogtimer.Restart();
                        NotifyStateRunning();
                        break;

                    case DataLoggingState.RUNNING:
                        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) {
                            // A pass that comes before the interval has run out writes nothing,
                            // and the completed handler starts the next one straight away.
                            if (_stopwatchLogtimer.ElapsedMilliseconds >= _logInterval) {
                                //Logs the values from the list
                                string _valuesToLogString = "";
                                foreach (string _loggingVariable in _loggingVariables) {
                                    if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) {
                                        // Points are turned into decimal commas, while the time
                                        // column keeps a point; for example "1.235;3,14;0,5;".
                                        _valuesToLogString += Variables.GetStringValueFromDb(_loggingVariable, 5000).Replace('.', ',') + ";";
                                    } else {
                                        _valuesToLogString += ";";
                                        // If the connection drops partway through a row, the
                                        // remaining cells stay empty and the row is still written
                                        // before the next pass runs in SUSPENDED.
                                        NotifyStateSuspended();
                                    }
                                }
                                // For example, 1234.5678 ms since the start gives 1.235 seconds.
                                _timeLogging = Math.Round((DateTime.Now - _timeStartLogging).TotalMilliseconds / 1000, 3); //time in seconds
                                _logFile.WriteLine(_timeLogging.ToString(CultureInfo.InvariantCulture) + ";" + _valuesToLogString);
                                _stopwatchLogtimer.Restart();
                            }
                        } else {
                            NotifyStateSuspended();
                            // _timeLogging is not recomputed here, so this time-only row repeats
                            // the time of the last row that was written.
                            _logFile.WriteLine(_timeLogging.ToString(CultureInfo.InvariantCulture) + ";");
                            _stopwatchLogtimer.Restart();
                        }
                        break;

                    case DataLoggingState.SUSPENDED:
                        // While suspended, a time-only row is written once per interval and the
                        // pass then sleeps for that interval.
                        if (_stopwatchLogtimer.ElapsedMilliseconds >= _logInterval) {
                            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE) {
                                // When the connection is back, the state goes to RUNNING, but this
                                // pass still writes its empty row first.
                                NotifyStateRunning();
                            }

                            _timeLogging = Math.Round((DateTime.Now - _timeStartLogging).TotalMilliseconds / 1000, 3); //time in seconds
                            _logFile.WriteLine(_timeLogging.ToString(CultureInfo.InvariantCulture) + ";" + "");
                            _stopwatchLogtimer.Restart();
                            Thread.Sleep(_logInterval);
                        }
                        break;

                    default:
                        WriteDebug.DeveloperMessage("bgWorkerLogFileTask(): Invalid logging state" + _dataLoggingState);
                        break;
                }
            }

            // Catch all application exceptions
            catch(Exception exception)
            {
                WriteDebug.DeveloperMessage("Catching in bgWorkerLogFileTask: " + exception);
            }

        }

        private static void BgWorkerLogFileCompletedEvent(object _sender, RunWorkerCompletedEventArgs _e)
        {
            // RUNNING and SUSPENDED restart the worker, and so does SNAPSHOT, when a new session
            // was prepared while the last pass still ran; STOP ends the loop.
            if(_dataLoggingState == DataLoggingState.RUNNING || _dataLoggingState == DataLoggingState.SUSPENDED || _dataLoggingState == DataLoggingState.SNAPSHOT)
            {
                _bgWorkerLogFile.RunWorkerAsync();
            }
        }
        /// <summary>
        /// STOP is set first, so the completed handler does not start another run.
        /// </summary>
        internal static void NotifyStateStop()
        {
            _dataLoggingState = DataLoggingState.STOP;
            // Reset already stops the stopwatch and sets the elapsed time to zero.
            _stopwatchLogtimer.Reset();
            _stopwatchLogtimer.Stop();
            // The file is closed while the worker may still be in a run; a write after this throws
            // and is caught there. It is null if the first session could not create it.
            _logFile?.Close();
        }

        private static void NotifyStateRunning()
        {
            _dataLoggingState = DataLoggingState.RUNNING;

        }

        private static void NotifyStateSuspended()
        {
            _dataLoggingState = DataLoggingState.SUSPENDED;
        }

        private static void NotifyStateSnapshot()
        {
            _dataLoggingState = DataLoggingState.SNAPSHOT;
        }

        internal static DataLoggingState GetDataLoggingState()
        {
            return _dataLoggingState;
        }

    }
}
