/*
 * Runs the device-connection state machine on one background worker. Each pass reads the
 * ConnectionManager state and does one step for that state: scanning serial ports or DFU devices,
 * identifying and loading variables, polling variables in app mode, or driving a DFU erase,
 * program and upload sequence. Each step ends by notifying ConnectionManager of the next state.
 * When a pass completes, active states restart the worker at once. Idle or waiting states hand
 * control to a 100 ms UI timer, which restarts the worker whenever it is not busy. The worker, the
 * timer and the stopwatches are static and shared.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Enable_Tool_NG.DFU;
using Enable_Tool_NG.Properties;

namespace Enable_Tool_NG
{
    internal sealed class CommunicationHandler
    {
#pragma warning disable CS0420
        /// <summary>
        /// The one worker that runs every state pass. It is shared by all callers, so no two passes
        /// of the state machine run at the same time.
        /// </summary>
        private static volatile BackgroundWorker
            _bgWorkerCommHandler = new BackgroundWorker();

        /// <summary>
        /// This is the Windows Forms timer, so its Tick handler runs on the UI message loop. It
        /// only restarts the worker while that worker is idle.
        /// </summary>
        private static Timer
            _timerCommHandlerCyclicTask = new Timer();
#pragma warning restore CS0420

        /// <summary>
        /// Makes the scanning message appear once per disconnected period. A scan clears it, and
        /// app mode or leaving DFU sets it again.
        /// </summary>
        private static volatile bool
            _displayScanningMessage = true;

        /// <summary>
        /// Receives the status that the DFU status call fills in. A fresh context is created at the
        /// start of every erase, write or leave pass.
        /// </summary>
        private DFU.DFU.DFUThreadContext _context;

        /// <summary>
        /// Times the wait in the app-mode-denied state before the connection is reported as lost.
        /// </summary>
        private static volatile Stopwatch
            _stopwatchAllowServiceJob = new Stopwatch();

        /// <summary>
        /// Scanning for a device only goes ahead once this stopwatch shows at least 1500 ms. It is
        /// internal, so other code can restart it to hold off the next scan.
        /// </summary>
        internal static volatile Stopwatch
            StopwatchWaitUntilNextScanForDevice = new Stopwatch();

        /// <summary>
        /// Duration in whole milliseconds of the most recent app-mode polling pass. The value comes
        /// from ElapsedMilliseconds.
        /// </summary>
        internal static double
            Looptime = 0;

        /// <summary>
        /// The latest DFU-device enumeration task. It is checked before a new one starts, so at
        /// most one enumeration started here runs at a time.
        /// </summary>
        private volatile Task _taskDfu;

        static internal void CancelCurrentTask(string _cancelationTrigger)
        {
            // Returns early when no pass is running, so nothing is logged and nothing is
            // requested.
            if (!_bgWorkerCommHandler.IsBusy) return;

            WriteDebug.DeveloperMessage(
                "Canceling bgWorker_CommHandler from " + _cancelationTrigger);
            
            // CancelAsync only sets the pending-cancellation request. The pass that is running
            // still goes to its end, because the state handler does not read CancellationPending.
            try
            {
                _bgWorkerCommHandler.CancelAsync();   
            }
            catch (Exception exception)
            {
                WriteDebug.DeveloperMessage(
                    "Catching in cancelCurrentTask(): " + exception);
            }
        }

        #region Constructor
        /// <summary>
        /// Constructor
        /// Starts the background worker bgWorker_CommHandler which performs
        /// all background tasks based on the connection state.
        /// Also start cyclic scanner to ensure bgWorker_CommHandler is running
        /// </summary>
        internal CommunicationHandler()
        {
            // The worker is wired before the first RunWorkerAsync call. Completed passes then
            // decide whether to restart at once or wait for the timer.
            _bgWorkerCommHandler.DoWork +=
                bgWorker_CommHandler_Task;
            _bgWorkerCommHandler.RunWorkerCompleted +=
                bgWorker_CommHandler_Completed_Event;
            _bgWorkerCommHandler.WorkerSupportsCancellation = true;

            // A 100 ms tick is the longest an idle worker waits before the next pass.
            _timerCommHandlerCyclicTask.Interval = 100; //100ms
            _timerCommHandlerCyclicTask.Enabled = true;
            _timerCommHandlerCyclicTask.Tick +=
                _CommHandlerCyclicTask;
            // Starts the first pass right away instead of waiting for the first timer tick.
            _bgWorkerCommHandler.RunWorkerAsync();
        }
        #endregion
        #region Background worker function
        /// <summary>
        /// This is the back ground worker
        /// Does all the task depending on connection state
        /// </summary>
        private void bgWorker_CommHandler_Task
            (object _sender, DoWorkEventArgs _e)
        {
            // The sender is the worker itself. A null sender is rejected before any state work
            // begins.
            if(_sender == null)
            {
                throw new ArgumentNullException("_sender");
            }
            // Exactly one branch runs per pass. The Notify calls change the state that the next
            // pass will see.
            switch (ConnectionManager.GetConnectionStatus())
            {
                // In first-run states the pass does nothing. The completed handler then re-enables
                // the timer.
                case ConnectionManager.ConnectionManagerStates.FIRST_RUN:
                case ConnectionManager.ConnectionManagerStates.NEW_FIRST_RUN:
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_NOT_CONNECTED:
                    // If the scan delay stopwatch shows under 1500 ms (for example 900 ms), the
                    // pass ends without scanning.
                    if (StopwatchWaitUntilNextScanForDevice.ElapsedMilliseconds < 1500) break;
                    if (_displayScanningMessage)
                    {
                        WriteDebug.DeveloperMessage(
                            Resources.str_Scanning_for +
                            " " +
                            Program.GetDeviceLongName(VariableConfigXmlProvider.HWType) +
                            " " +
                            Resources.str_on_all_USB_ports);
                        _displayScanningMessage = false;
                    }

                    // Serial ports are tried first. DFU mode is only considered if no ECU answers
                    // on any port.
                    if (FindValidPort())
                    {
                        ConnectionManager.NotifyDeviceConnected("bgWorker_CommHandler_Task",98);
                    }
                    else if (Enable_Tool_NG.DFU.GetDevicesInDFUMode.DFU_DevicePath.Length > 0)
                    {
                        WriteDebug.UserMessage(Resources.str_Connected_in_Bootloader_Mode);
                        ConnectionManager.NotifyDeviceFoundInDfuMode("bgWorker_CommHandler_Task",106);
                    }
                    else
                    {
                        // If a previous enumeration is still running, no new task is started. The
                        // path above is checked again on a later pass.
                        if(_taskDfu == null || _taskDfu.IsCompleted)
                        _taskDfu = Task.Factory.StartNew
                            (Enable_Tool_NG.DFU.GetDevicesInDFUMode.getAttachedDfuDevices);
                    }
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_CONNECTED:
                    // The software version read from the ECU chooses the XML variable description.
                    // Variables are loaded only when a matching file is found.
                    string swVersion =
                        EcuReadWrite.GetSwVersion();

                    if (Variables.GetValidXmlFile(swVersion))
                    {
                        if (Variables.LoadAllVariablesFromTargetedA2LXmFile())
                        {
                            WriteDebug.UserMessage(Resources.str_Connected_to_ECU_with_SW_Version + " " + swVersion);
                            ConnectionManager.NotifyDeviceCheckBeforeAppMode(
                                "bgWorker_CommHandler_Task",
                                127);
                        }
                        else
                        {
                            WriteDebug.UserMessage(Resources.str_Could_not_load_SW_variable);
                            ConnectionManager.NotifyDeviceAppModeDenied(
                                "bgWorker_CommHandler_Task",
                                132);
                        }
                    }
                    else
                    {
                        WriteDebug.UserMessage(
                                Resources.str_Cannot_find_XML_for_SW_version + " " +
                                swVersion);
                        ConnectionManager.NotifyDeviceAppModeDenied(
                            "bgWorker_CommHandler_Task",
                            138);
                    }
                    break;
                case ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE:
                    // Identification is written before any variable read. The result is kept for
                    // the combined checks below.
                    bool identify = SendEnableToolIdentificationToEcu();
                    bool readSuccessful = false;

                    // The non-short-circuit & means the license check runs even when
                    // identification failed. Variables are read only when both are true.
                    if (LicenseCheckLocal.CheckLicensedSession() & identify) readSuccessful = Variables.ReadAllVariablesfromEcu();

                    // Three things must pass: the ECU must match the selected configuration, the
                    // session must be licensed, and identification must have succeeded. Otherwise
                    // app mode is denied. The && skips the license check when the configuration
                    // does not match.
                    if ((SessionSetup.CheckConnectedEcuAgainstSelectedVariablesConfig() &&
                        LicenseCheckLocal.CheckLicensedSession()) &
                        identify)
                    {
                        if (readSuccessful)
                        {
                            // An instant snapshot is only made when the tool is online and the
                            // stored createInstantSnapshot flag is set.
                            if (!Program.OfflineMode && CryptoDb.GetBool("createInstantSnapshot"))
                            {
                                UploadLifeCycleData.HandleResetAndCreateInstantSnapshot();
                            }

                            LicenseCheckLocal.CheckLicensedSession();

                            // Access based on the hardware ID is checked after the variables are
                            // read. The break leaves the switch before the GUI notification, so a
                            // denied ECU never reaches the GUI-waiting state.
                            if (!SessionSetup.verifyHWIDbasedAccess())
                            {
                                WriteDebug.UserMessage(Resources.str_Access_to_this_ECU_SerialNumber_not);

                                ConnectionManager.NotifyDeviceAppModeDenied(
                                    "bgWorker_CommHandler_Task",
                                    166);
                                break;
                            }

                            ConnectionManager.NotifyWaitingOnGui(
                                    "bgWorker_CommHandler_Task",
                                    171);
                        }
                        else
                        {
                            // A failed full read denies app mode. That leads to the ten-second
                            // wait in the denied state and then to a lost connection.
                            ConnectionManager.NotifyDeviceAppModeDenied(
                                "bgWorker_CommHandler_Task",
                                175);
                            WriteDebug.DeveloperMessage("ReadAllVariablesfromECU(): Switching to slow mode");
                            WriteDebug.DeveloperMessage("At least one important variable was not updated in STATE_BEFORE_APP_MODE");
                        }
                    }
                    else
                    {
                        ConnectionManager.NotifyDeviceAppModeDenied(
                            "bgWorker_CommHandler_Task",
                            182);
                    }
                    break;
                // Nothing is done while the GUI is being prepared. The completed handler restarts
                // the worker right away, so this state is polled continuously until another part
                // of the program changes it.
                case ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
                    break;
                case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE:
                    //if app mode then reset values
                    _displayScanningMessage = true;
                    // Times the whole polling pass so the duration can be published in Looptime.
                    Stopwatch stw = new Stopwatch();
                    stw.Restart();
                    
                    // Stays true only if no variable needed reading in this pass.
                    bool readSvn = true;
                    HashSet<Variable> variables = Variables.AvailableVariables;
                    // Only variables flagged for update or being logged are read. For example,
                    // with three of twenty variables flagged, there are three reads and the
                    // fallback read below is skipped.
                    foreach (Variable variable in variables)
                    {
                        if (!variable.UpdateRequired && !variable.IsBeingLogged)
                            continue;
                        EcuReadWrite.SafeReadFromEcu(
                            variable.Name,
                            "bgWorker_CommHandler_Task",
                            210);
                        // Any read in this pass cancels the fallback read of the release-version
                        // variable.
                        readSvn = false;
                    }

                    // NOTE: Eliminate cyclic reading of a variable which seems non-present -
                    // otherwise we cycle need time to determine non-existence of that variable
                    if (readSvn)
                        EcuReadWrite.SafeReadFromEcu(
                            "PROD_M_BSW_Ver_Release",
                            "bgWorker_CommHandler_Task", 
                            217);

                    stw.Stop();

                    Looptime = stw.ElapsedMilliseconds;

                    break;
                case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE_DENIED:
                    // The stopwatch is restarted so the wait below is measured from entry into
                    // this state.
                    _stopwatchAllowServiceJob.Restart();
                    WriteDebug.UserMessage(Resources.str_Next_check_Seconds);
                    // Right after the restart the elapsed time is under 10000 ms, so one 10 s
                    // sleep runs before the check passes. The worker stays busy, so timer ticks do
                    // not start another pass meanwhile.
                    while (_stopwatchAllowServiceJob.ElapsedMilliseconds < 10000)
                    {
                        System.Threading.Thread.Sleep(10000);
                    }

                    // After the wait, the connection is reported as lost, which sends the state
                    // machine back to scanning.
                    ConnectionManager.NotifyConnectionLost(
                        "bgWorker_CommHandler_Task",
                        235);
                    break;
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE:
                    string dfuConnectedPath = DFU.GetDevicesInDFUMode.DFU_DevicePath;

                    // The four branches cover every combination of a found DFU device and a stored
                    // update file. Flashing starts only when both are present.
                    if (dfuConnectedPath.Length > 0 && CryptoDb.GetString("DFUFilePath").Length > 0)
                    {
                        WriteDebug.UserMessage(Resources.str_Device_is_ready_for_update);

                        // On success the state moves to erasing. The following passes then poll
                        // the erase progress.
                        if (Enable_Tool_NG.DFU.DFU.WriteDFUFileToController(
                            CryptoDb.GetString("DFUFilePath"),
                            Enable_Tool_NG.DFU.GetDevicesInDFUMode.DFU_DevicePath))
                        {
                            WriteDebug.UserMessage(Resources.str_Erasing_Flash);
                            ConnectionManager.NotifyDfuErasingStarted(
                                "bgWorker_CommHandler_Task",
                                254);
                        }
                        else
                        {
                            // The file could not be written: it is dropped, so it is not tried
                            // again on every run.
                            WriteDebug.UserMessage(Resources.str_Update_Error);
                            CryptoDb.Set("DFUFilePath", "");
                            // A failed write ends DFU handling by reporting the connection as
                            // lost.
                            ConnectionManager.NotifyConnectionLost(
                                "bgWorker_CommHandler_Task",
                                254);
                        }
                    }
                    //if update file is empty and device not connected in DfuMode 
                    else if (dfuConnectedPath.Length == 0 && CryptoDb.GetString("DFUFilePath").Length == 0)
                    {
                        // With neither a DFU device nor an update file, there is nothing to flash,
                        // so the connection is reported as lost.
                        ConnectionManager.NotifyConnectionLost("bgWorker_CommHandler_Task",258);
                    }
                    //if update file is set but no device was found in dfu mode 
                    else if (dfuConnectedPath.Length == 0 && CryptoDb.GetString("DFUFilePath").Length > 0)
                    {
                        // The update file is set but no device is seen yet, so enumeration is
                        // retried. At most one enumeration task started here runs at a time.
                        if(_taskDfu == null || _taskDfu.IsCompleted)
                        _taskDfu = Task.Factory.StartNew
                            (Enable_Tool_NG.DFU.GetDevicesInDFUMode.getAttachedDfuDevices);
                    }
                    //if update file is empty but DFU device connected
                    else if (dfuConnectedPath.Length > 0 && CryptoDb.GetString("DFUFilePath").Length == 0)
                    {
                        // A device is present but no file is stored. Enumeration is repeated while
                        // the state stays DFU mode.
                        if (_taskDfu == null || _taskDfu.IsCompleted)
                            _taskDfu = Task.Factory.StartNew
                                (Enable_Tool_NG.DFU.GetDevicesInDFUMode.getAttachedDfuDevices);
                    }
                    break;
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_ERASING:
                    // A new context is created each pass so the status call fills in only the
                    // current operation's progress.
                    _context = new DFU.DFU.DFUThreadContext();

                    // Polls the operation identified by the shared opCode. Erase, program and
                    // upload are all tracked through that one handle.
                    DFU.DFU.STDFUPRT_GetOperationStatus(
                                DFU.DFU.opCode,
                                ref _context);
                    // On an error code the shared handle is reset to zero. The operation and
                    // percentage checks below still use the context that was returned.
                    if (_context.ErrorCode != DFU.DFU.STDFU_NOERROR)
                    {
                        DFU.DFU.opCode = 0;
                    }

                    /* Erase Operation */
                    if (_context.Operation == 3)
                    {
                        // Progress is forwarded on every poll. When it reaches 100, the flow
                        // switches from erase to programming.
                        ConnectionManager.NotifyUpdateProgress(_context.Percent);
                        if (_context.Percent == 100)
                        {
                            WriteDebug.UserMessage(Resources.str_Programming_flash_segments);

                            /* Stop and close the Erase Operation */
                            DFU.DFU.STDFUPRT_StopOperation(
                                DFU.DFU.opCode,
                                ref _context);

                            /* Destroy the former image */
                            DFU.DFU.STDFUFILES_DestroyImage(ref _context.hImage);

                            /* Launch a Program Operation */
                            _context.Operation = 4;

                            // use cut image without signature
                            _context.hImage = DFU.DFU.m_BufferedImage;

                            // The launch fills opCode with the handle of the new programming
                            // operation. The writing state then polls that handle.
                            DFU.DFU.STDFUPRT_LaunchOperation(
                                ref _context,
                                ref DFU.DFU.opCode);

                            // The next passes then poll the programming operation in the writing
                            // state.
                            ConnectionManager.NotifyDfuProgrammingStarted(
                                "bgWorker_CommHandler_Task",
                                301);
                        }
                    }
                    else
                    {
                        // Any operation other than erase in this state is treated as an
                        // interrupted update. The user is warned, and the device path and file
                        // setting are cleared.
                        WriteDebug.UserMessage(
                            "************************************" +
                            "************************************\n" +
                             Resources.str_WARNING_READ_CAREFULLY +
                             Resources.str_The_update_was_interrupted_Do_not +
                             Resources.str_st_Turn_ON_the_ignition_or_the_battery +
                             Resources.str_nd_Make_sure_the_battery_voltage_at_the +
                             Resources.str_rd_Unplug_the_USB_then_plug_back_in_and +
                             "************************************" +
                             "************************************");

                        // The device path and the stored file are cleared so a later DFU-mode pass
                        // does not retry this update.
                        GetDevicesInDFUMode.DFU_DevicePath = "";
                        CryptoDb.Set("DFUFilePath", "");

                        // Stops the operation and resets the handle before the image is released,
                        // then the state returns to scanning.
                        DFU.DFU.STDFUPRT_StopOperation(
                                DFU.DFU.opCode,
                                ref _context);
                        DFU.DFU.opCode = 0;

                        DFU.DFU.STDFUFILES_DestroyImage(ref _context.hImage);

                        ConnectionManager.NotifyConnectionLost(
                            "bgWorker_CommHandler_Task",
                            312);
                    }
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_WRITING:
                    // The context is reset as in the erasing state, so only the programming
                    // operation's status is read.
                    _context = new DFU.DFU.DFUThreadContext();
                    DFU.DFU.STDFUPRT_GetOperationStatus(
                                DFU.DFU.opCode,
                                ref _context);
                    if (_context.ErrorCode != DFU.DFU.STDFU_NOERROR)
                    {
                        DFU.DFU.opCode = 0;
                    }

                    /* Program Operation */
                    if (_context.Operation == 4)
                    {
                        // The 100 percent value is forwarded twice in the completion branch.
                        // Progress listeners therefore see the final value before the success
                        // message.
                        ConnectionManager.NotifyUpdateProgress(_context.Percent);
                        if (_context.Percent == 100)
                        {
                            ConnectionManager.NotifyUpdateProgress(_context.Percent);
                            WriteDebug.UserMessage(Resources.str_Update_successful);
                            /* Stop and close the Program Operation */
                            DFU.DFU.STDFUPRT_StopOperation(
                                DFU.DFU.opCode,
                                ref _context);
                            // The handle is reset after stopping so the upload launch below writes
                            // its new handle into opCode.
                            DFU.DFU.opCode = 0;

                            /* Destroy the former image */
                            DFU.DFU.STDFUFILES_DestroyImage(ref _context.hImage);

                            /* Launch an Upload Operation */
                            _context.Operation = 1;

                            // launch upload with returnImage - this was written during proram and upload is just to test written data
                            _context.hImage = DFU.DFU.returnImage;

                            // Operation 1 reads back the image that was written, to check it. The
                            // leave state then polls that handle.
                            DFU.DFU.STDFUPRT_LaunchOperation(
                                ref _context,
                                ref DFU.DFU.opCode);

                            ConnectionManager.NotifyDfumodeLeave(
                                "bgWorker_CommHandler_Task",
                                343);
                        }
                    }
                    else
                    {
                        // Any operation other than programming here is treated as an interrupted
                        // update, with the same cleanup as the erasing branch.
                        WriteDebug.UserMessage(
                            "************************************" +
                            "************************************\n" +
                             Resources.str_WARNING_READ_CAREFULLY +
                             Resources.str_The_update_was_interrupted_Do_not +
                             Resources.str_st_Turn_ON_the_ignition_or_the_battery +
                             Resources.str_nd_Make_sure_the_battery_voltage_at_the +
                             Resources.str_rd_Unplug_the_USB_then_plug_back_in_and +
                             "************************************" +
                            "************************************");

                        GetDevicesInDFUMode.DFU_DevicePath = "";
                        CryptoDb.Set("DFUFilePath", "");

                        DFU.DFU.STDFUPRT_StopOperation(
                                DFU.DFU.opCode,
                                ref _context);
                        DFU.DFU.opCode = 0;

                        DFU.DFU.STDFUFILES_DestroyImage(ref _context.hImage);

                        ConnectionManager.NotifyConnectionLost(
                            "bgWorker_CommHandler_Task",
                            354);
                    }
                    break;
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_LEAVE:
                    // The scanning message is re-armed so the next disconnected period logs it
                    // again.
                    _displayScanningMessage = true;

                    _context = new DFU.DFU.DFUThreadContext();

                    // The final status poll gives the percentage forwarded below before the upload
                    // is stopped.
                    DFU.DFU.STDFUPRT_GetOperationStatus(
                                DFU.DFU.opCode,
                                ref _context);

                    if (_context.ErrorCode != DFU.DFU.STDFU_NOERROR)
                    {
                        DFU.DFU.opCode = 0;
                    }

                    ConnectionManager.NotifyUpdateProgress(_context.Percent);

                    // An update file flagged as encrypted is deleted from disk once it has been
                    // used. The flag is cleared before the file is removed.
                    if (CryptoDb.GetBool("EncryptedDFUFile"))
                    {
                        CryptoDb.Set("EncryptedDFUFile", "false");
                        File.Delete(CryptoDb.GetString("DFUFilePath"));
                    }

                    // All DFU state is cleared, the operation is stopped and its image released.
                    // Then the connection is reported lost, so scanning starts again.
                    GetDevicesInDFUMode.DFU_DevicePath = "";
                    CryptoDb.Set("DFUFilePath", "");

                    DFU.DFU.STDFUPRT_StopOperation(
                            DFU.DFU.opCode,
                            ref _context);
                    DFU.DFU.opCode = 0;

                    DFU.DFU.STDFUFILES_DestroyImage(ref _context.hImage);

                    ConnectionManager.NotifyConnectionLost(
                        "bgWorker_CommHandler_Task",
                        382);

                    break;
                
                // The error state does nothing. The completed handler leaves control to the timer,
                // so it is polled every 100 ms.
                case ConnectionManager.ConnectionManagerStates.ERROR_STATE:
                    break;
                
                case ConnectionManager.ConnectionManagerStates.STATE_GUI_WANTS_TO_DISAPPEAR:
                    // Reports the connection as lost first, then states that no GUI is active. The
                    // next pass sees the later of the two.
                    ConnectionManager.NotifyConnectionLost(
                                    "bgWorker_CommHandler_Task",
                                    392);
                    ConnectionManager.NotifyNoActiveGuiFound(
                        "bgWorker_CommHandler_Task",
                        393);
                    break;

                case ConnectionManager.ConnectionManagerStates.STATE_NO_ACTIVE_GUI_FOUND:
                    bool foundForm = false;

                    // Looks for any open form whose name contains the text Form1. Only when none
                    // exists does the machine start a new first run.
                    FormCollection originalForms = Application.OpenForms;
                    foreach (Form form in originalForms)
                    {

                        if (form.Name.Contains("Form1"))
                        {
                            foundForm = true;
                        }
                    }
                    if (foundForm == false)
                    {
                        ConnectionManager.NotifyNewFirstRun(
                        "bgWorker_CommHandler_Task",
                        411);

                    }
                    break;
                default:
                    // Any state without its own branch is turned into the error state.
                    ConnectionManager.NotifyErrorState(
                        "bgWorker_CommHandler_Task",
                        417);
                    break;
            }
        }
#endregion

        private static void bgWorker_CommHandler_Completed_Event
            (object _sender, RunWorkerCompletedEventArgs _e)
        {            
            // The state is read again after the pass, so it reflects any Notify call made during
            // the pass.
            switch (ConnectionManager.GetConnectionStatus())
            {
                case ConnectionManager.ConnectionManagerStates.STATE_CONNECTED:
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE:
                case ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE:
                case ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR:
                case ConnectionManager.ConnectionManagerStates.STATE_APP_MODE:
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_ERASING:
                case ConnectionManager.ConnectionManagerStates.STATE_DFU_MODE_WRITING:
                    // Active states keep the worker looping with no delay. The timer is switched
                    // off so it does not compete to start passes.
                    _timerCommHandlerCyclicTask.Enabled = false;
                    _bgWorkerCommHandler.RunWorkerAsync();
                    break;
                case ConnectionManager.ConnectionManagerStates.FIRST_RUN:
                case ConnectionManager.ConnectionManagerStates.NEW_FIRST_RUN:
                default:
                    // Every other state, including not-connected and denied, falls back to
                    // timer-driven passes every 100 ms.
                    _timerCommHandlerCyclicTask.Enabled = true;
                    break;
            }
        }

        private static void _CommHandlerCyclicTask(object o, EventArgs e)
        {       
            // Starting a busy worker would throw, so a tick during a pass is skipped.
            if (!_bgWorkerCommHandler.IsBusy)
            {
                _bgWorkerCommHandler.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Tries to find an ECU COM-port on all serial ports
        /// </summary>
        /// <returns>
        ///  false if no valid port was found or no port at all
        /// </returns>
        private static bool FindValidPort()
        {
            try
            {
                // Ports are tried in the order returned. The first port where an ECU is found ends
                // the search. With no ports the result is false.
                string[] availablePorts = 
                    SerialPort.GetPortNames();
                foreach (string comPort in availablePorts)
                {
                    // Ports on the ignore list are skipped without being probed.
                    if(EcuReadWrite.PortIgnoreList.Contains(comPort))
                    {
                        continue;
                    }
                    if (EcuReadWrite.FindEcuOnPort(comPort))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception exception)
            {
                WriteDebug.DeveloperMessage(
                    "Catching in CommunicationHandler:findValidPort() " + 
                    exception);
                return false;
            }
        }

        /// <summary>
        /// Send SW Identification to target.
        /// (Needed for context awareness in target software)
        /// </summary>
        /// <returns>
        ///  false if identification not successfull
        /// </returns>
        private static bool SendEnableToolIdentificationToEcu()
        {
            try
            {
                //init dummy to check wiht assignment sucessful in GetVariableInstanceByName()
                bool UserRoleSuccesfullSend = false;
                // Each flag stays false unless its variable exists and the write succeeds.
                bool UserIdSuccesfullSend = false;
                bool TimestampSuccesfullSend = false;
                bool OemIdSuccesfullSend = false;
                bool ClientSubOemIdSuccesfullSend = false;
                bool ProjectIdSuccesfullSend = false;

                //write identification to target if variable available 
                if (Variables.GetVariableInstanceByName("BSW_C_BSW_ET_Auth_User_Role", "SendEnableToolIdentificationToEcu") != null)
                    UserRoleSuccesfullSend = Variables.SafeWriteToEcu("BSW_C_BSW_ET_Auth_User_Role", 
                                                                      Convert.ToDouble(SessionSetup.getCurrentUserRole()));
                if (Variables.GetVariableInstanceByName("BSW_M_BSW_ET_User", "SendEnableToolIdentificationToEcu") != null)
                    UserIdSuccesfullSend = Variables.SafeWriteToEcu("BSW_M_BSW_ET_User", 
                                                                    CryptoDb.GetDouble("uniqueUserId"));
                // The date is sent as an eight-digit year-month-day number converted to double.
                if (Variables.GetVariableInstanceByName("BSW_M_BSW_ET_Date", "SendEnableToolIdentificationToEcu") != null)
                    TimestampSuccesfullSend = Variables.SafeWriteToEcu("BSW_M_BSW_ET_Date", 
                                                                       Convert.ToDouble(DateTime.Now.ToString("yyyyMMdd")));

                //create double temp container to prevent overflow in debug mode
                double currentUserOemIdValueTemp = Convert.ToDouble(SessionSetup.getCurrentUserOemId());
                double currentUserClientIdValueTemp = Convert.ToDouble(SessionSetup.getCurrentUserClientId());
                double currentUserProjectIdValueTemp = Convert.ToDouble(SessionSetup.getcurrentUserProjectId());
                if (Variables.GetVariableInstanceByName("BSW_C_BSW_ET_Auth_Client_OEM_ID", "SendEnableToolIdentificationToEcu") != null)
                    OemIdSuccesfullSend = Variables.SafeWriteToEcu("BSW_C_BSW_ET_Auth_Client_OEM_ID",
                                                                    currentUserOemIdValueTemp);
                if (Variables.GetVariableInstanceByName("BSW_C_BSW_ET_Auth_Client_Sub_ID", "SendEnableToolIdentificationToEcu") != null)
                    ClientSubOemIdSuccesfullSend = Variables.SafeWriteToEcu("BSW_C_BSW_ET_Auth_Client_Sub_ID", 
                                                                            currentUserClientIdValueTemp);
                if (Variables.GetVariableInstanceByName("BSW_C_BSW_ET_Auth_Client_Project_ID", "SendEnableToolIdentificationToEcu") != null)
                    ProjectIdSuccesfullSend = Variables.SafeWriteToEcu("BSW_C_BSW_ET_Auth_Client_Project_ID", 
                                                                        currentUserProjectIdValueTemp);

                // All six writes have already been attempted, so the & operators only combine
                // their results. Any single failure or missing variable gives false.
                return (UserRoleSuccesfullSend &
                        UserIdSuccesfullSend &
                        TimestampSuccesfullSend &
                        OemIdSuccesfullSend &
                        ClientSubOemIdSuccesfullSend &
                        ProjectIdSuccesfullSend);
            }
            catch (Exception exception)
            {
                WriteDebug.DeveloperMessage(
                    "Catching in SendEnableToolIdentificationToEcu(): " + 
                    exception.ToString());
                return false;
            }
        }

    }
}
