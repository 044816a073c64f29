using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Globalization;
using System.Diagnostics;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Enable_Tool_NG.xDialog;
using Enable_Tool_NG.HexConversion;
using Enable_Tool_NG.Properties;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    /// <summary>
    /// All state is static, so every instance shares one serial port and one receive buffer. A
    /// reply frame is always 10 bytes: 2 checksum bytes, 4 command bytes, then 4 payload bytes.
    /// </summary>
    internal sealed class EcuReadWrite
    {
        private static volatile SerialPort _mySerialPort;
        /// <summary>
        /// Written by the DataReceived handler and handed out by GetResponse. Every path keeps it
        /// at exactly 10 bytes.
        /// </summary>
        private static volatile byte[] _ecuResponseArray = new byte[10];
        internal static volatile List<string> PortIgnoreList = new List<string>(); // List with COMxx position that are not allowed to open for communication with ECU.
        /// <summary>
        /// Set by the serial event thread and polled by FindEcuOnPort. Volatile makes the polling
        /// loop see the write.
        /// </summary>
        private static volatile bool _foundEcuOnMySerialPort;
        /// <summary>
        /// Cleared by GetResponse before sending and set by the handler once a full frame has been
        /// read.
        /// </summary>
        private static volatile bool _readCompleted;
        private static volatile Stopwatch _stopwatchGetResponse = new Stopwatch();
        private static volatile Stopwatch _stopwatchTimeoutFindEcuOnPort = new Stopwatch();

        // Inner class containing execution control for reads and writes to the ECU.
        private static class TransmissionSlot
        {
            private enum DataTransmissionSlotStates
            {
                STATE_IDLE,
                STATE_BUSY
            };

            private static volatile Stopwatch _stopwatchGetManualTransmissionSlot = new Stopwatch();
            private static volatile DataTransmissionSlotStates _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_IDLE;
            private static readonly object _slotLock = new object();

            // Called before data is sent to and read from the ECU.
            // If the slot is busy then try to wait until the slot is not busy. Maximum wait in ms. If exceeding give an error debug.
            internal static bool GetManualTransmissionSlot([CallerMemberName] string _callerId = "",[CallerLineNumber] int _callerLine = 0)
            {
                // The lock makes the check and the taking of the slot one step, so two threads cannot
                // both get it; a second waiter waits for the lock.
                lock (_slotLock)
                {
                    if (_manualTransmissionSlotState == DataTransmissionSlotStates.STATE_IDLE)
                    {
                        _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_BUSY;
                        return true;
                    }
                    else
                    {
                        // A data transfer is already ongoing so wait to get a usable slot.
                        _stopwatchGetManualTransmissionSlot.Restart();
                        // Spins without sleeping for up to 5000 ms. Callers must treat a false return
                        // as "do not transfer".
                        while (_stopwatchGetManualTransmissionSlot.ElapsedMilliseconds < 5000 && (_manualTransmissionSlotState != DataTransmissionSlotStates.STATE_IDLE)) // Set timeout to 5000 ms
                        {
                        }
                        // Checked again because the loop may have ended by timeout rather than by a
                        // release.
                        if (_manualTransmissionSlotState == DataTransmissionSlotStates.STATE_IDLE)
                        {
                            _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_BUSY;
                            return true;
                        }
                        WriteDebug.DeveloperMessage("Could not get TransmissionSlot for caller " + _callerId + " Line " + _callerLine);
                        return false;
                    }
                }
            }

            // Called after the data transfer with the ECU is done.
            internal static void ReleaseManualTransmissionSlot([CallerMemberName] string _callerId = "", [CallerLineNumber] int _callerLine = 0)
            {
                // The slot always ends IDLE. Releasing an idle slot is only logged, so
                // ReleaseAllResources can release it unconditionally.
                if (_manualTransmissionSlotState == DataTransmissionSlotStates.STATE_BUSY)
                {
                    _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_IDLE;
                }
                else
                {
                    _manualTransmissionSlotState = DataTransmissionSlotStates.STATE_IDLE;
                    WriteDebug.DeveloperMessage("ReleaseManualTransmissionSlot(): " + _callerId + " Line " + _callerLine + " released while slot was not busy");
                }
            }
        }

        /// <summary>
        /// Each new instance replaces the shared port and adds entries to the static
        /// PortIgnoreList.
        /// </summary>
        internal EcuReadWrite()
        {
            _mySerialPort = null;
                    
            SerialPort newSerialPort = new SerialPort();
            // DataReceived fires once at least 10 bytes are buffered, which matches the fixed
            // frame length.
            newSerialPort.ReceivedBytesThreshold = 10;
            // 250 ms, the same limit used by the wait loops in FindEcuOnPort and GetResponse.
            newSerialPort.ReadTimeout = 250;
          
            _mySerialPort = newSerialPort;
            _mySerialPort.DataReceived += new SerialDataReceivedEventHandler(sp_DataReceived);

            List<string> devSettingsIgnoreList = new List<string>();
            devSettingsIgnoreList = CryptoDb.GetList("ignoreComPort");

            foreach (string devComPort in devSettingsIgnoreList)
            {
                // Keeps only the first "COM" plus digits, e.g. "USB Serial (COM12)" gives "COM12".
                // The match is case-sensitive, and entries without a match are skipped.
                string ignoreComPort = Regex.Match(devComPort, @"COM\d+").Value;
                if (ignoreComPort.Length == 0)
                {
                    continue;
                }

                // The same port listed twice is added once.
                if (!PortIgnoreList.Contains(ignoreComPort))
                {
                    PortIgnoreList.Add(ignoreComPort);
                }
            }

            // Show in debug monitor if some ports are ignored.
            foreach (string ignoreComPorts in PortIgnoreList)
            {
                WriteDebug.UserMessage(Resources.str_Ignoring_device_on + " " + ignoreComPorts);
            }
        }

        // Gives "true" if the port actually has an ECU connected
        private static bool SafeOpenPort(string _portName)
        {
            // Opens the port only if WMI lists a serial device whose DeviceID contains the name
            // and whose description contains "STMICRO". Any exception, including a failed open,
            // yields false.
            try
            {
                // Closes the previous port first, because PortName cannot be changed while the
                // port is open. This also clears the discovery and read flags.
                ReleaseAllResources();

                _mySerialPort.PortName = _portName;

                // Verify port "description" is correct to avoid unnecessary opening of non STm ports
                bool openSerialPort = false;
                try
                {
                    ManagementObjectCollection searchResult = null;
                    ManagementObjectSearcher objSearcher = new ManagementObjectSearcher("SELECT * from Win32_SerialPort");
                    searchResult = objSearcher.Get();

                    string currentPort = "";
                    string portDescription = "";
                    // Read through all ManagementObjectSearcher nodes and break loop when found port name
                    foreach (ManagementObject obj in searchResult)
                    {
                        // DeviceID and Description are upper-cased, so the description test
                        // ignores case; _portName is compared as given.
                        currentPort = obj["DeviceID"].ToString().ToUpper();
                        portDescription = obj["Description"].ToString().ToUpper();
                        if (currentPort.Contains(_portName))
                        {
                            if (portDescription.Contains("STMICRO"))
                            {
                                openSerialPort = true;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the WMI query fails, the port is never opened.
                    WriteDebug.DeveloperMessage("Catching in SafeOpenPort() #1: " + ex);
                    return false;
                }
                if (openSerialPort)
                {
                    _mySerialPort.Open();
                }
                else
                {
                    return false;
                }

                return _mySerialPort.IsOpen;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static void ReleaseAllResources()
        {
            try
            {
                // Closed also when its device is gone from the system's port list, as an open
                // port's name cannot be changed for the next port.
                if (_mySerialPort.IsOpen)
                {
                    _mySerialPort.Close();
                }
                _foundEcuOnMySerialPort = false;
                _readCompleted = false;

                // Released without checking who holds it, so a stalled transfer cannot keep the
                // slot busy forever.
                EcuReadWrite.TransmissionSlot.ReleaseManualTransmissionSlot(); // Make sure slot is released if a lot freeze happens
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the serial port's worker thread. Before a connection exists, it validates the
        /// hardware type for FindEcuOnPort; afterwards, it fills the buffer for GetResponse.
        /// </summary>
        private static void sp_DataReceived(object _sender, SerialDataReceivedEventArgs _e)
        {
            if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_NOT_CONNECTED)
            {
                // This data received event function has two tasks. One is to detect and evaluate data during device discovery and one during
                // normal operation.
                // During device discovery the hardware type of the ECU is checked against the configuration.
                try
                {
                    // Only a buffer of exactly 10 bytes is consumed. Otherwise the bytes stay
                    // queued, and discovery times out.
                    if (_mySerialPort.BytesToRead == 10)
                    {
                        _ecuResponseArray = new byte[_mySerialPort.BytesToRead];
                        _mySerialPort.Read(_ecuResponseArray, 0, _mySerialPort.BytesToRead);
                    }
                    else
                    {
                        return;
                    }
                    byte[] serialChecksumBytes = _ecuResponseArray.Take(2).ToArray();
                    byte[] serialCmdBytes = _ecuResponseArray.Skip(2).Take(4).ToArray();
                    byte[] serialPayloadBytes = _ecuResponseArray.Skip(6).Take(4).ToArray();

                    bool isCrcCorrect = CrcConversions.CrcOutput(serialChecksumBytes, serialCmdBytes, serialPayloadBytes);
                    if (isCrcCorrect)
                    {
                        // Converting the result from the MCU to a variable scale (readable number)
                        // Get the HW_TYPE from the MCU that the GCU is programmed with.
                        string temp = HexCommand.ByteArrayToHexString(_ecuResponseArray);
                        // Hex characters 4 to 11 are bytes 2 to 5, the command field, which
                        // carries the hardware type as a UWORD.
                        temp = temp.Substring(4, 8);
                        string hw_type = HexCommand.ConvertHexStringToDouble(temp, "UWORD").ToString(System.Globalization.CultureInfo.InvariantCulture);//Get ECU hardware type
                        string hexString_checksumBytes = HexCommand.ByteArrayToHexString(serialChecksumBytes);
                        double cmdByte = HexCommand.ConvertHexStringToDouble(hexString_checksumBytes + "0000", "UBYTE");//Get first command byte. If ack =2 otherwise =1
                        // Accepted only when both the hardware type matches the loaded
                        // configuration and the first byte reads 2.
                        if ((int.Parse(hw_type) == VariableConfigXmlProvider.HWType)&(cmdByte==2))
                        {                            
                            _foundEcuOnMySerialPort = true;
                        }
                        else
                        {
                            WriteDebug.UserMessage(Resources.str_HWTYPE1_You_are_connected_to + " " + Program.GetDeviceLongName(int.Parse(hw_type)) + " " + Resources.str_HWTYPE2_But_your_configuration_is_setup_for + " " + Program.GetDeviceLongName(VariableConfigXmlProvider.HWType));
                            ConnectionManager.NotifyDeviceAppModeDenied();                                                                                 
                            _foundEcuOnMySerialPort = false;
                        }                       
                    }
                    else
                    {
                        // A checksum failure leaves the flag false, so FindEcuOnPort runs into its
                        // 250 ms timeout.
                        _foundEcuOnMySerialPort = false;
                    }
                }
                catch (Exception ex)
                {
                    WriteDebug.DeveloperMessage("Catching in sp_DataReceived() #1: " + ex);
                }
            }
            else
            {
                // Used in programming status checks, verification etc. Normal operation during app mode
                try
                {
                    if (_mySerialPort.BytesToRead == 10)
                    {
                        // Reads into the existing array in place, so the reference GetResponse
                        // returns holds this frame.
                        _mySerialPort.Read(_ecuResponseArray, 0, _mySerialPort.BytesToRead);
                        _readCompleted = true;
                    }
                    else
                    {
                        // Any other byte count clears both buffers so the next request starts
                        // clean. The waiting GetResponse then times out.
                        _mySerialPort.DiscardInBuffer();
                        _mySerialPort.DiscardOutBuffer();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    WriteDebug.DeveloperMessage("Catching in sp_DataReceived() #2: " + ex);
                }
            }
        }

        /// <summary>
        /// Sends a UWORD read of a fixed address and waits up to 250 ms for the handler to confirm
        /// the hardware type. If the port cannot be opened, the method still waits the full 250 ms
        /// before returning false.
        /// </summary>
        internal static bool FindEcuOnPort(string _port)
        {
            _foundEcuOnMySerialPort = false;
            try
            {
                if (SafeOpenPort(_port))
                {
                    // Stale bytes are cleared so that the 10-byte threshold counts only the reply.
                    _mySerialPort.DiscardInBuffer();
                    _mySerialPort.DiscardOutBuffer();
                    byte[] readCmd = HexCommand.HexStringToByteArray(HexCommand.GetRxCommand("0x20000004", "UWORD"));
                    _mySerialPort.Write(readCmd, 0, readCmd.Length);
                }

                _stopwatchTimeoutFindEcuOnPort.Restart();
                while (!_foundEcuOnMySerialPort)
                {
                    if (_stopwatchTimeoutFindEcuOnPort.ElapsedMilliseconds > 250)
                    {
                        break;
                    }
                }
                return _foundEcuOnMySerialPort;
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching: findEcuOnPort() " + ex);
                return _foundEcuOnMySerialPort;
            }
        }

        // _readCommand is a byte[] send to the ECU to request data. GetResponse() sends the _readCommand var to ECU, serial port DataReceivedEvent()
        // catches the response in @_ecuResponseArray
        private static byte[] GetResponse(byte[] _readCommand)
        {
            // Reset before sending, so only a frame handled after this point ends the wait.
            _readCompleted = false;
            _stopwatchGetResponse.Restart();

            try
            {
                _mySerialPort.DiscardInBuffer();
                _mySerialPort.DiscardOutBuffer();
                _mySerialPort.Write(_readCommand, 0, _readCommand.Length);
            }
            catch (Exception)
            {
                // A failed write is reported, but the method still waits out the 250 ms.
                ConnectionManager.NotifyConnectionLost();
            }

            // Wait for response from ECU on serial port or timeout
            // The timout is 250 ms. If the hardware does not respond in 250 ms it is considered to be lost        
            while (!_readCompleted)
            {
                // On timeout the buffer still holds the previous reply, so all zeros are returned
                // instead; callers reject them with the all-zero comparison.
                if (_stopwatchGetResponse.ElapsedMilliseconds > 250)
                {
                    ConnectionManager.NotifyConnectionLost();
                    return new byte[10];
                }
            }

            // Always return a 10 byte array. It might be filled with all zeros
            if (_ecuResponseArray.Length == 10)
                return _ecuResponseArray;
            return new byte[10];
        }

        /// <summary>
        /// Sends 9 zero bytes with the tool's major version at byte 1 and minor version at byte 5.
        /// Returns "0" on a CRC failure, a non-zero first byte, a one-character result, or any
        /// exception.
        /// </summary>
        internal static string GetSwVersion()
        {
            try
            {
                byte[] cmdByteString = HexCommand.HexStringToByteArray("000000000000000000");
                // Convert.ToByte throws for values above 255; the catch then returns "0".
                cmdByteString[1] = Convert.ToByte(Program.EtVersionMajor);
                cmdByteString[5] = Convert.ToByte(Program.EtVersionMinor);

                byte[] ecuResponseBytes = GetResponse(cmdByteString);
                byte[] serialChecksumBytes = ecuResponseBytes.Take(2).ToArray();
                byte[] serialCmdBytes = ecuResponseBytes.Skip(2).Take(4).ToArray();
                byte[] serialPayloadBytes = ecuResponseBytes.Skip(6).Take(4).ToArray();

                bool isCrcCorrect = CrcConversions.CrcOutput(serialChecksumBytes, serialCmdBytes, serialPayloadBytes);
                if (!isCrcCorrect)
                {
                    return "0";
                }
                string hexString_checksumBytes = HexCommand.ByteArrayToHexString(serialChecksumBytes);
                double ackByte = HexCommand.ConvertHexStringToDouble(hexString_checksumBytes + "0000", "UBYTE");

                // Here the first byte must be 0, unlike discovery, which expects 2.
                if (ackByte != 0)
                {
                    return "0";
                }

                string swVersion = "";
                swVersion = HexCommand.ByteArrayToHexString(ecuResponseBytes);
                swVersion = swVersion.Substring(4, 8);
                // Bytes 2 to 5 are read as ULONG and formatted with the invariant culture, so no
                // group separators appear.
                swVersion = HexCommand.ConvertHexStringToDouble(swVersion, "ULONG").ToString(System.Globalization.CultureInfo.InvariantCulture);
                // A single-digit result such as "7" is treated as invalid and becomes "0".
                if (swVersion.Length >= 2)
                {
                    return swVersion;
                }
                else
                {
                    WriteDebug.UserMessage(Resources.str_WARNING_SW_Version + swVersion);
                    swVersion = "0";
                    return swVersion;
                }
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching: getTargetedEcuSwVersion() " + ex);
                return "0";
            }
        }

        /// <summary>
        /// Returns the variable's PhysicalValue after storing the raw value and the update time.
        /// Returns NaN for a wrong connection state, an unknown name, a slot timeout, an all-zero
        /// reply, a CRC failure or an exception.
        /// </summary>
        internal static double SafeReadFromEcu(string _variableName, [CallerMemberName] string _callerId = "",[CallerLineNumber] int _callerLine = 0)
        {
            /*
            SafeReadFromEcu() has to be used for all readings from the ECU to ensure the correct operating states are read from the ECU.
            */
            ConnectionManager.ConnectionManagerStates connectionStatus = ConnectionManager.GetConnectionStatus();
            Variable simpleVariableForReading = null;
            if ((connectionStatus == ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE) ||
                (connectionStatus == ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR ||
                 connectionStatus == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE))
            {
                // accept the read command.
                simpleVariableForReading = Variables.GetVariableInstanceByName(_variableName, "SafeReadFromEcu");
            }
            else
            {
                WriteDebug.DeveloperMessage(Resources.str_Trying_to_read_from_Variable_while_not + " " + _variableName + " " + _callerId + _callerLine);
                return Double.NaN;
            }

            if (simpleVariableForReading != null)
            {
                try
                {
                    // Status is read again because it can change between the variable lookup and
                    // the transfer.
                    connectionStatus = ConnectionManager.GetConnectionStatus();
                    if ((connectionStatus == ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE) ||
                        (connectionStatus == ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR ||
                         connectionStatus == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE))
                    {
                        // The finally below releases the slot on every way out of the transfer, so
                        // a bad or missing reply cannot block later transfers.
                        if (TransmissionSlot.GetManualTransmissionSlot())
                        {
                            try
                            {
                                // All-zero reference frame, matching what GetResponse yields when
                                // no reply arrived.
                                var allZeroFrame = new byte[10];
                                // A bad address format is only logged; the read is still sent.
                                if (!Regex.IsMatch(simpleVariableForReading.Address, @"^0x([0-9a-fA-F]{4}|[0-9a-fA-F]{8})"))
                                {
                                    WriteDebug.UserMessage(simpleVariableForReading.Name + ": " + Resources.str_Wrong_adress_format);
                                }
                                byte[] readCmd = HexCommand.HexStringToByteArray(HexCommand.GetRxCommand(simpleVariableForReading.Address, simpleVariableForReading.Datatype));
                                byte[] ecuResponseBytes = GetResponse(readCmd);

                                // Check that the returned byte string does not equal "0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00"
                                if (!HexCommand.ByteArrayToHexString(ecuResponseBytes).Equals(HexCommand.ByteArrayToHexString(allZeroFrame)))
                                {
                                    string hexString_ecuResponseBytes = HexCommand.ByteArrayToHexString(ecuResponseBytes);
                                    if (hexString_ecuResponseBytes.Length == 0)
                                    {
                                        WriteDebug.DeveloperMessage(simpleVariableForReading.Name + " did not return any data " + _variableName + " " + _callerId + _callerLine);
                                    }
                                    else
                                    {
                                        byte[] serialChecksumBytes = ecuResponseBytes.Take(2).ToArray();
                                        byte[] serialCmdBytes = ecuResponseBytes.Skip(2).Take(4).ToArray();
                                        byte[] serialPayloadBytes = ecuResponseBytes.Skip(6).Take(4).ToArray();

                                        string CmdBytes = "";
                                        CmdBytes = hexString_ecuResponseBytes.Substring(4, 8);
                                        double Value = 0;
                                        // Decoded before the CRC check but stored only if the CRC
                                        // passes.
                                        Value = HexCommand.ConvertHexStringToDouble(CmdBytes, simpleVariableForReading.Datatype);

                                        bool isCrcCorrect = CrcConversions.CrcOutput(serialChecksumBytes, serialCmdBytes, serialPayloadBytes);
                                        if (!isCrcCorrect)
                                        {
                                            WriteDebug.DeveloperMessage("Checksum incorrect for: " + simpleVariableForReading.Name + " " + _variableName + " " + _callerId + _callerLine);//Check for data inconsistency.
                                        }
                                        else
                                        {
                                            simpleVariableForReading.RawValue = Value;
                                            simpleVariableForReading.LastUpdateTime = DateTime.Now;
                                            return simpleVariableForReading.PhysicalValue;
                                        }
                                    }
                                }
                                else
                                {
                                    WriteDebug.DeveloperMessage("Catching: readFromECU() #1  " + _variableName + " " + _callerId + _callerLine);
                                    return Double.NaN;
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteDebug.DeveloperMessage("Catching: readFromECU() #2" + ex + " " + _variableName + " " + _callerId + _callerLine);
                                return Double.NaN;
                            }
                            finally
                            {
                                TransmissionSlot.ReleaseManualTransmissionSlot();
                            }
                        }
                        else
                        {
                            WriteDebug.DeveloperMessage("Could not get transmission slot " + _variableName + " " + _callerId + _callerLine);
                            return Double.NaN;
                        }
                    }
                    WriteDebug.DeveloperMessage(Resources.str_Trying_to_read_from_Variable_while_not + _variableName + " " + _variableName + " " + _callerId + _callerLine);
                    return Double.NaN;
                }
                catch (Exception ex)
                {
                    WriteDebug.DeveloperMessage("Catching: readFromECU() #3 " + ex + " " + _variableName + " " + _callerId + _callerLine);
                    return Double.NaN;
                }
            }
            else
            {
                WriteDebug.DeveloperMessage(Resources.str_Trying_to_read_from_non_existing + _variableName + " " + _variableName + " " + _callerId + _callerLine);
                return Double.NaN;
            }
        }

        // Called by the GUI. The functionality writes a byte[] including CRC, COMMAND and PAYLOAD to the ECU.
        // This is the safest way to interact ECU in protected memory space.
        internal static bool SafeWriteToEcu(Variable _selectedVariableForWriting, string _valueToWrite, [CallerMemberName] string _callerId = "",[CallerLineNumber] int _callerLine = 0)
        {
            // Returns false only when a write frame was sent. Every rejection returns true: null
            // variable, wrong state, access denied, bad address, bad number, out of range,
            // cancelled, or slot timeout. No reply is awaited.
            try
            {
                if (_selectedVariableForWriting == null)
                {
                    WriteDebug.DeveloperMessage("Warning: in SafeWriteToEcu() " + _callerId + " tried to write null variable");
                    return true;
                }
                ConnectionManager.ConnectionManagerStates connectionStatus = ConnectionManager.GetConnectionStatus();
                if ((connectionStatus != ConnectionManager.ConnectionManagerStates.STATE_BEFORE_APP_MODE) &&
                    (connectionStatus != ConnectionManager.ConnectionManagerStates.STATE_PREPARE_GUI_WILL_APPEAR) &&
                    (connectionStatus != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE))
                {
                    return true;
                }
                // Check if the variable is listing in the ACCESS DENIED GUI list
                if (Variables.WriteAccessDeniedList.Contains(_selectedVariableForWriting.Name))
                {
                    // Only the "911" role may confirm a write to a denied variable; any other role
                    // is refused without a prompt.
                    if (SessionSetup.getCurrentUserRole().Equals("911"))
                    {
                        switch (Messagebox.AskQuestion(Resources.str_Parameter_is_on_the_deny_write_access_list + _selectedVariableForWriting.Name,
                            Resources.str_Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                        {
                            case DialogResult.OK:
                                break;
                            case DialogResult.Cancel:
                                WriteDebug.UserMessage(_selectedVariableForWriting.Name + Resources.str_Did_not_write_parameter_Variable + _selectedVariableForWriting.Min + @" .. " + _selectedVariableForWriting.Max);
                                return true;
                            default:
                                return true;
                        }
                    }
                    else
                    {
                        WriteDebug.DeveloperMessage(_selectedVariableForWriting.Name + ": " + Resources.str_Did_not_write_parameter_Access_denied);
                        return true;
                    }
                }
                if (!Regex.IsMatch(_selectedVariableForWriting.Address, @"^0x([0-9a-fA-F]{4}|[0-9a-fA-F]{8})"))
                {
                    WriteDebug.UserMessage(_selectedVariableForWriting.Name + ": " + Resources.str_Wrong_adress_format + " " + _selectedVariableForWriting.Address);
                    return true;
                }
                double number2Write = 0.0;
                double enteredNumber;
                // Check that what the user entered is a double
                if (double.TryParse(_valueToWrite.Replace(",", "."), System.Globalization.NumberStyles.Float, Program.CultureInfo, out enteredNumber))
                {
                    // Raw value = entered value / Scaling. For example, 3.6 with Scaling 0.1 gives
                    // 35.99999…, and rounding to 10 places makes it 36.
                    number2Write = enteredNumber / _selectedVariableForWriting.Scaling;
                    // Round number to remove floating point errors, ex 3.600000262 --> 3.60000026
                    // Keep 10 digits, but remove the the floating point errors
                    number2Write = Math.Round(number2Write, 10, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Can't read it into a number
                    WriteDebug.UserMessage(Resources.str_You_didn_enter_valid_numerical_data);
                    return true;
                }

                // Variables which is not ints (eg floats) should not be rounded since rounding floats into scaled uuints will lead to presision errors. 
                // Floats are sent to the ECU with infuturum precision.
                // However if the range check fails the result should still be rounded so the user doesnt see that the Datatype is changed during the range check
                double min2catch, max2catch, number2CatchInt;
                // FLOAT values are checked in physical units with a ±0.00001 tolerance. Other
                // types are checked in rounded raw counts.
                if (_selectedVariableForWriting.Datatype.Contains("FLOAT"))
                {
                    number2CatchInt = enteredNumber;
                    max2catch = _selectedVariableForWriting.Max + 0.00001;
                    min2catch = _selectedVariableForWriting.Min - 0.00001;
                }
                else
                {
                    // E.g. 12.34 with Scaling 0.1 gives 123.4, which rounds to 123; Min and Max
                    // are rounded the same way.
                    number2CatchInt = Math.Round(((enteredNumber) / _selectedVariableForWriting.Scaling), 0, MidpointRounding.AwayFromZero);
                    max2catch = Math.Round((_selectedVariableForWriting.Max / _selectedVariableForWriting.Scaling), 0, MidpointRounding.AwayFromZero);
                    min2catch = Math.Round((_selectedVariableForWriting.Min / _selectedVariableForWriting.Scaling), 0, MidpointRounding.AwayFromZero);
                }

                // Check that number is within limits
                if ((number2CatchInt < min2catch) || (number2CatchInt > max2catch))
                {
                    // An out-of-range value can be confirmed only by the "911" role, and only if
                    // it still fits the datatype.
                    if (SessionSetup.getCurrentUserRole().Equals("911") && Variable.ValueFitsDatatype(number2CatchInt, _selectedVariableForWriting.Datatype))
                    {
                        switch (Messagebox.AskQuestion(Resources.str_Do_you_want_to_override_the_Limit_of + _selectedVariableForWriting.Name,
                            Resources.str_Warning,
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                        {
                            case DialogResult.OK:
                                break;
                            case DialogResult.Cancel:
                                return true;
                            default:
                                return true;
                        }
                    }

                    else
                    {
                        WriteDebug.UserMessage(_selectedVariableForWriting.Name + ": " + Resources.str_Did_not_write_parameter_Variable + @" " + _selectedVariableForWriting.Min + @" .. " + _selectedVariableForWriting.Max);
                        return true;
                    }
                }
                // Try to get a semaphore. If not possible, abort
                if (TransmissionSlot.GetManualTransmissionSlot())
                {
                    // The 10-decimal raw value is passed, not the integer-rounded one used for the
                    // range check.
                    string cmdByteString = HexCommand.GetTxCommand(_selectedVariableForWriting.Address, _selectedVariableForWriting.Datatype, number2Write);
                    byte[] writeCmd = HexCommand.HexStringToByteArray(cmdByteString);
                    _mySerialPort.DiscardInBuffer();
                    _mySerialPort.DiscardOutBuffer();
                    _mySerialPort.Write(writeCmd, 0, writeCmd.Length);

                    // A return of "true" means the value was not written to the ECU
                    TransmissionSlot.ReleaseManualTransmissionSlot();
                    return false;
                }
            }
            catch (Exception)
            {
                // Released before rethrowing so a failed write cannot hold the slot. If the slot
                // was not held, the release is only logged.
                TransmissionSlot.ReleaseManualTransmissionSlot();
                throw;
            }
            // Reached only when the slot could not be obtained within 5000 ms.
            WriteDebug.DeveloperMessage("Warning: In SafeWriteToEcu(): You should not come here");
            return true;
        }
    }
}
