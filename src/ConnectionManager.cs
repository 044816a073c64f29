namespace Enable_Tool_NG
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Manages the connection state of the targeted ECU.
    /// </summary>
    internal sealed class ConnectionManager
    {
        /// <summary>
        /// Written by NotifyUpdateProgress and read by GetUpdateProgress with no lock. Volatile
        /// makes each read see the latest write from any thread. Nothing here clamps or checks the
        /// value.
        /// </summary>
        private static volatile int _updateProgress;

        /// <summary>
        /// Every Notify method changes the state with a single plain assignment and no lock, so the
        /// last writer wins. NotifyConnectionLost reads the state and then writes it, so another
        /// thread's Notify call can land between its check and its assignment.
        /// </summary>
        private static volatile ConnectionManagerStates _connectionStatus;

        /// <summary>Initializes static members of the <see cref="ConnectionManager" /> class.</summary>
        static ConnectionManager()
        {
            // The state before any Notify call. It is distinct from NEW_FIRST_RUN, which only
            // NotifyNewFirstRun sets.
            _connectionStatus = ConnectionManagerStates.FIRST_RUN;
        }

        /// <summary>
        ///   Gets the name of current connection manager state.
        /// </summary>
        /// <returns>Name of current state.</returns>
        internal static string GetStateName()
        {
            // The returned names match the enum member names except for NEW_FIRST_RUN, which maps
            // to "STATE_NEW_FIRST_RUN". Enum.ToString() would therefore give different text for
            // that one value.
            switch (_connectionStatus)
            {
                case ConnectionManagerStates.FIRST_RUN:
                    return "FIRST_RUN";
                case ConnectionManagerStates.STATE_NOT_CONNECTED:
                    return "STATE_NOT_CONNECTED";
                case ConnectionManagerStates.STATE_CONNECTED:
                    return "STATE_CONNECTED";
                case ConnectionManagerStates.STATE_DFU_MODE:
                    return "STATE_DFU_MODE";
                case ConnectionManagerStates.STATE_BEFORE_APP_MODE:
                    return "STATE_BEFORE_APP_MODE";
                case ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
                    return "STATE_PREPARE_GUI_WILL_APPEAR";
                case ConnectionManagerStates.STATE_APP_MODE:
                    return "STATE_APP_MODE";
                case ConnectionManagerStates.STATE_APP_MODE_DENIED:
                    return "STATE_APP_MODE_DENIED";
                case ConnectionManagerStates.STATE_DFU_MODE_ERASING:
                    return "STATE_DFU_MODE_ERASING";
                case ConnectionManagerStates.STATE_DFU_MODE_WRITING:
                    return "STATE_DFU_MODE_WRITING";
                case ConnectionManagerStates.STATE_DFU_MODE_LEAVE:
                    return "STATE_DFU_MODE_LEAVE";
                case ConnectionManagerStates.ERROR_STATE:
                    return "ERROR_STATE";
                case ConnectionManagerStates.STATE_GUI_WANTS_TO_DISAPPEAR:
                    return "STATE_GUI_WANTS_TO_DISAPPEAR";
                case ConnectionManagerStates.STATE_NO_ACTIVE_GUI_FOUND:
                    return "STATE_NO_ACTIVE_GUI_FOUND";
                case ConnectionManagerStates.NEW_FIRST_RUN:
                    return "STATE_NEW_FIRST_RUN";
                // Reached only for a value outside the declared members, such as an integer cast
                // to the enum.
                default:
                    return "THIS SHOULD NOT HAPPEN TO THE STATE";
            }
        }

        /// <summary>
        /// Gets the connection status.
        /// </summary>
        /// <returns>On of <see cref="ConnectionManagerStates"/></returns>
        internal static ConnectionManagerStates GetConnectionStatus()
        {
            // The state can change right after this returns. A caller that reads it twice, as
            // CreateSnapshot does, may see two different states.
            return _connectionStatus;
        }

        /// <summary>
        /// Notify the progress of the firmware update
        /// </summary>
        /// <param name="_newProgressValue">The new progress value as number between 0 and 100.</param>
        internal static void NotifyUpdateProgress(int _newProgressValue)
        {
            // Stored as given, so a value outside 0 to 100 reaches GetUpdateProgress unchanged.
            _updateProgress = _newProgressValue;
        }

        /// <summary>
        /// Gets the update progress that has been notified.
        /// </summary>
        /// <returns>0 or a number between 1 and 100</returns>
        internal static int GetUpdateProgress()
        {
            return _updateProgress;
        }

        /// <summary>
        /// Acknowledge that a device was found in DFU-mode.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyDeviceFoundInDfuMode(
            [CallerMemberName] string _callerId = "",
            [CallerLineNumber] int _callerLine = 0)
        {
            // The compiler fills in _callerId and _callerLine at each call site through
            // CallerMemberName and CallerLineNumber. Passing them explicitly replaces those values
            // in the log.
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            // This setter and the other Notify setters do not look at the previous state. Any
            // state, ERROR_STATE included, is overwritten.
            _connectionStatus = ConnectionManagerStates.STATE_DFU_MODE;
        }

        /// <summary>
        /// Acknowledge that a device is to be checked before going app-mode.
        /// </summary>
        internal static void NotifyDeviceCheckBeforeAppMode([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_BEFORE_APP_MODE;
        }

        /// <summary>
        /// Acknowledge to wait for a for the GUI to disappear.
        /// </summary>
        internal static void NotifyWaitingOnGui([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR;
        }

        /// <summary>
        /// Acknowledge that a device is ready to go app-mode, e.g. GUI is ready to go -> device can start communication.
        /// </summary>
        internal static void NotifyGuiReadyForAppMode([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            // NotifyConnectionLost cancels the current CommunicationHandler task only when it
            // finds this state.
            _connectionStatus = ConnectionManagerStates.STATE_APP_MODE;
        }

        /// <summary>
        /// Acknowledge that a device application information says that is not compatible with application.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyDeviceAppModeDenied([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_APP_MODE_DENIED;
        }

        /// <summary>
        /// Acknowledge that we have lost connection to the device
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyConnectionLost([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);

            // Next scan for devices is 1500 ticks (milliseconds) from here:
            CommunicationHandler.StopwatchWaitUntilNextScanForDevice.Restart();
            // The 1500 in this message is a literal and is not read from the stopwatch or from
            // CommunicationHandler, so the logged text stays 1500 whatever the actual scan delay
            // is.
            WriteDebug.DeveloperMessage("Next scan for devices in " + 1500.ToString());

            // Runs before the state check below, so resources are released even when the state is
            // kept as STATE_GUI_WANTS_TO_DISAPPEAR or STATE_NO_ACTIVE_GUI_FOUND.
            EcuReadWrite.ReleaseAllResources();
            // Collects generations 0 and 1 only.
            System.GC.Collect(1);

            // Reads the state before the assignment below overwrites it. Moving that assignment
            // above this check would mean the task is never cancelled.
            if (_connectionStatus == ConnectionManagerStates.STATE_APP_MODE)
            {
                // This one is specially called since we could be in a state not connected:
                CommunicationHandler.CancelCurrentTask("NotifyConnectionLost()");
            }

            // I do not want to change the state in some specific cases:
            if (_connectionStatus == ConnectionManagerStates.STATE_GUI_WANTS_TO_DISAPPEAR || _connectionStatus == ConnectionManagerStates.STATE_NO_ACTIVE_GUI_FOUND)
            {
                // do nothing
            }
            else
            {
                // Every other state lands here, including ERROR_STATE and all DFU states. The two
                // closing-related states are kept so that a disconnect during shutdown does not
                // replace them.
                _connectionStatus = ConnectionManagerStates.STATE_NOT_CONNECTED;
            }
        }

        /// <summary>
        /// Acknowledge that the device is connected.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyDeviceConnected([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_CONNECTED;
        }

        /// <summary>
        /// Acknowledge that device has started to erase memory in DFU-mode.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyDfuErasingStarted([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_DFU_MODE_ERASING;
        }

        /// <summary>
        /// Acknowledge that device has started to program memory in DFU-mode.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyDfuProgrammingStarted([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_DFU_MODE_WRITING;
        }

        /// <summary>
        /// Acknowledge to leave DFU-Mode.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyDfumodeLeave([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_DFU_MODE_LEAVE;
        }

        /// <summary>
        /// Acknowledge that we are in an error state.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyErrorState([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            // The state is set before resources are released and before the user message, so a
            // status read during the release already returns ERROR_STATE.
            _connectionStatus = ConnectionManagerStates.ERROR_STATE;
            EcuReadWrite.ReleaseAllResources();

            // Shown on every call, so repeated error notifications repeat the message.
            WriteDebug.UserMessage(Properties.Resources.str_Enable_Tool_does_not_Work);
        }

        /// <summary>
        /// Acknowledge to stop communication.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyGuiWantsToDisappear([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            _connectionStatus = ConnectionManagerStates.STATE_GUI_WANTS_TO_DISAPPEAR;
        }

        /// <summary>
        /// Acknowledge that GUI is not here.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyNoActiveGuiFound([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            // Unlike NotifyGuiWantsToDisappear, this also releases the ECU read/write resources
            // straight away.
            _connectionStatus = ConnectionManagerStates.STATE_NO_ACTIVE_GUI_FOUND;

            EcuReadWrite.ReleaseAllResources();
        }

        /// <summary>
        /// Acknowledge to reset GUI for a new first start.
        /// </summary>
        /// <param name="_callerId">
        /// The caller Identifier.
        /// </param>
        /// <param name="_callerLine">
        /// The caller Line.
        /// </param>
        internal static void NotifyNewFirstRun([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
        {
            WriteDebug.DeveloperMessage(
                System.Reflection.MethodBase.GetCurrentMethod().Name + " called by: " + _callerId + " "
                + _callerLine);
            // Distinct from FIRST_RUN, which only the static constructor sets.
            _connectionStatus = ConnectionManagerStates.NEW_FIRST_RUN;
        }

        /// <summary>
        /// Connection Manager states
        /// </summary>
        internal enum ConnectionManagerStates
        {
            /// <summary>
            ///   0
            /// </summary>
            FIRST_RUN,

            /// <summary>
            ///   GUI started, not connected to the ECU
            /// </summary>
            STATE_NOT_CONNECTED,

            /// <summary>
            ///   GUI started, connected to the ECU
            /// </summary>
            STATE_CONNECTED,

            /// <summary>
            ///   Device belongs to DFU-mode
            /// </summary>
            STATE_DFU_MODE,

            /// <summary>
            ///   ECU is going to check the application firmware
            /// </summary>
            STATE_BEFORE_APP_MODE,

            /// <summary>
            ///   Device is going to change state to app-mode. Wait until GUI is visible due to sequence problem.
            /// </summary>
            STATE_PREPARE_GUI_WILL_APPEAR,

            /// <summary>
            ///   Device has compatible device-firmware, app-mode started.
            /// </summary>
            STATE_APP_MODE,

            /// <summary>
            ///   Device has dot compatible device-firmware, app-mode denied.
            /// </summary>
            STATE_APP_MODE_DENIED,

            /// <summary>
            ///   ECU has started to erase the module-partition in DFU-mode
            /// </summary>
            STATE_DFU_MODE_ERASING,

            /// <summary>
            ///   ECU has started to write the module-partition in DFU-mode
            /// </summary>
            STATE_DFU_MODE_WRITING,

            /// <summary>
            ///   ECU was asked to finish DFU-mode
            /// </summary>
            STATE_DFU_MODE_LEAVE,

            /// <summary>
            ///   ECU has an error in NVM memory.
            /// </summary>
            ERROR_STATE,

            /// <summary>
            ///   GUI has sent a close event and desires to be ended
            /// </summary>
            STATE_GUI_WANTS_TO_DISAPPEAR,

            /// <summary>
            ///   No GUI was found that has started the communication
            /// </summary>
            STATE_NO_ACTIVE_GUI_FOUND,

            /// <summary>
            ///   First run, after program has been closed the first time.
            /// </summary>
            NEW_FIRST_RUN
        }
    }
}
