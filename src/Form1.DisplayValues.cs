/*
 * Holds two service button handlers that act on the grid shutdown error, and the routines that
 * turn raw variable values into display text. The reset handler asks for confirmation and stops
 * when the value stored under GRID_Info_Detected_Devices_Dev_000 exceeds 1. Otherwise it appends a
 * signed entry to the unit's service history in the database, reads the log back, and writes the
 * reset command to the ECU only if that entry is found. The simulate handler copies a hardware id
 * value into the grid shutdown memory variable, which the reset log later quotes. GetDisplayValue
 * routes each value by the variable's name and LongIdentifier: state lists go to a single-entry
 * lookup or a bitwise decode, error and trace codes go to a decoder chosen by hardware type, and
 * plain numbers get more decimals as their magnitude shrinks. The decoders show zero as dashes and
 * cut a trailing two-character separator off their joined text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text; 
using System.Windows.Forms;
using System.Management;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Enable_Tool_NG
{
    partial class Form1 : MetroFramework.Forms.MetroForm
    {
        #region Toxic

        /// <summary>
        /// Resets a permanent grid shutdown error only after the user confirms, the stored device
        /// value is at most 1, and the reset's log entry has been confirmed in the database. The
        /// ECU write comes last, so no reset command is sent without a recorded history entry.
        /// </summary>
        private void btnResetGridError_Click(object sender, EventArgs e)
        {
            // The dialog offers OKCancel, so any answer other than OK ends the handler at the next
            // step without touching the database or the ECU.
            DialogResult answer = xDialog.Messagebox.AskQuestion(Properties.Resources.str_Grid_Shutdown_Reset_Body,
                Properties.Resources.str_Grid_Shutdown_Reset_Header, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

            if (answer != DialogResult.OK) return;

            // A stored value above 1 blocks the reset: the error dialog is shown and the handler
            // returns before any logging or ECU write.
            if (Variables.GetDoubleFromDb("GRID_Info_Detected_Devices_Dev_000", 500) > 1)
            {
                xDialog.Messagebox.AskQuestion(Properties.Resources.str_Grid_Error_Reset_Failed_Body,
                    Properties.Resources.str_Grid_Error_Reset_Failed_Header, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // Both name parts are looked up in the session setup table by the unique user id held
            // in CryptoDb, so the log entry records who performed the reset.
            String _performedBy = MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userSurname",
                                                   "uniqueUserId",
                                                   CryptoDb.GetString("uniqueUserId"));
            String _userName = MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Licenses", "Session_Setup", "userName",
                                                                  "uniqueUserId",
                                                                  CryptoDb.GetString("uniqueUserId"));

            // log this reset
            String _reason = "***************************\n";
            // The header line uses the pattern yy-MM-dd HH:mm:ss in local time with a 24-hour
            // clock, followed by both name parts and a colon.
            _reason += DateTime.Now.ToString("yy-MM-dd HH:mm:ss") + " by " + _performedBy + " " + _userName + ":\n";
            _reason += "\nMessage:\n";
            // The serial number comes from SET_C_Prod_Info_1. The value labelled HW_ID1 is read
            // from ERR_MEM_E_Grid_Shutdown, the variable that btnBmsServiceSimulateGridError_Click
            // fills with a hardware id.
            _reason += "A permanent grid shutdown error was reset. " +
                "It was issued by the battery #SN " +
                Variables.GetStringValueFromDb("SET_C_Prod_Info_1", 100) +
                " with HW_ID1 " +
                Variables.GetStringValueFromDb("ERR_MEM_E_Grid_Shutdown", 100);

            // Appends the text to the service history log of the row whose HW_ID matches this
            // unit. The read-back that follows uses the same key and requires the whole log to
            // contain this exact text before "1" is written to ERR_Grid_Shutdown_Reset.
            MYSQL_DATA.SqlGeneralServices.updateColumnValue_addText("ET_Snapshots", "BMS_Service", "Service_History_Log",
                _reason, "HW_ID", Variables.GetHwIdLongString());            

            // check if the service was logged
            if (MYSQL_DATA.SqlGeneralServices.GetColumnValue("ET_Snapshots",
                "BMS_Service", "Service_History_Log", "HW_ID",
                Variables.GetHwIdLongString()).
                Contains(_reason))
            {
                // write cmd value to bms for deleting grid error
                EcuReadWrite.SafeWriteToEcu(
                Variables.GetVariableInstanceByName(
                "ERR_Grid_Shutdown_Reset", nameof(btnResetGridError_Click)), "1",
                nameof(btnResetGridError_Click), 258);
            }
            else
            {
                // Reached when the read-back lacks the entry. The ECU is left untouched and the
                // user gets a warning with the str_Are_we_online text.
                xDialog.Messagebox.AskQuestion(Properties.Resources.str_Error,
                    Properties.Resources.str_Are_we_online, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Writes the value stored under BSW_M_HW_ID1 into ERR_MEM_E_Grid_Shutdown without
        /// confirmation or logging. btnResetGridError_Click later quotes that variable as HW_ID1 in
        /// its log entry.
        /// </summary>
        private void btnBmsServiceSimulateGridError_Click(object sender, EventArgs e)
        {
            // write hw id to bms for grid error simulation
            EcuReadWrite.SafeWriteToEcu(Variables.GetVariableInstanceByName("ERR_MEM_E_Grid_Shutdown", nameof(btnBmsServiceSimulateGridError_Click)),
                Variables.GetStringValueFromDb("BSW_M_HW_ID1", 100), nameof(btnBmsServiceSimulateGridError_Click), 269);
        }

        /// <summary>
        /// Converts one raw value into the text shown for the named variable. The checks run in a
        /// fixed order, so a state list variable never reaches the error code, warning code or
        /// number branches. Any exception ends in "N/A", for example a failed lookup or a value
        /// outside the Int64 range in the integer check.
        /// </summary>
        private static string GetDisplayValue(string _variableName, double _variableValue)
        {
            // NaN gives an empty string before any variable lookup happens.
            if (Double.IsNaN(_variableValue))
                return "";
         
            try
            {
                Variable _currentVariable = Variables.GetVariableInstanceByName(_variableName, nameof(GetDisplayValue));


                // LongIdentifier holds ';'-separated entries. The marker text "StateList;" selects
                // decoding against those entries instead of numeric output.
                if (_currentVariable.LongIdentifier.Contains("StateList;"))
                {
                    // Bitwise decoding is chosen in three cases: the name or LongIdentifier
                    // mentions ERRORCODE or WARNINGCODE, LongIdentifier mentions BITCODED, or the
                    // name mentions MEM_TRACE but neither TIMESTAMP nor ODO. All tests are
                    // case-insensitive through ToUpper. For example, a name containing
                    // MEM_TRACE_TIMESTAMP takes the single-entry lookup instead.
                    if (
                        (_variableName.ToUpper().Contains("ERRORCODE") ||
                         _variableName.ToUpper().Contains("WARNINGCODE") ||
                         _currentVariable.LongIdentifier.ToUpper().Contains("ERRORCODE") ||
                         _currentVariable.LongIdentifier.ToUpper().Contains("WARNINGCODE") ||
                         _currentVariable.LongIdentifier.ToUpper().Contains("BITCODED")) ||
                        (_variableName.ToUpper().Contains("MEM_TRACE") &&
                         !_variableName.ToUpper().Contains("TIMESTAMP") &&
                         !_variableName.ToUpper().Contains("ODO")))
                        
                        return GetCodeStringFromBinaryCodedStateList(_currentVariable, _variableValue);
                    // Other state lists map the whole value to one entry. The value is formatted
                    // with Program.CultureInfo, so a fractional value carries a separator that the
                    // digit-only match in ExtractStateListString cannot equal, and the raw text
                    // comes back.
                    return ExtractStateListString(_currentVariable, _variableValue.ToString(Program.CultureInfo));
                }

                // Without a state list, error codes and trace values (again excluding TIMESTAMP
                // and ODO) go to the hardware-specific bit decoder. Unlike the state list test,
                // this one consults only the name, not LongIdentifier.
                if (_variableName.ToUpper().Contains("ERRORCODE") ||
                    (_variableName.ToUpper().Contains("MEM_TRACE") &&
                     !_variableName.ToUpper().Contains("TIMESTAMP") && !_variableName.ToUpper().Contains("ODO")))
                {
                    return GetErrorcodeClearText(_variableValue);
                }
               
                // Warning codes are matched by name only and handed to GetWarningcodeClearText.
                if (_variableName.ToUpper().Contains("WARNINGCODE"))
                    return GetWarningcodeClearText(_variableValue);

                // NotAssigned also marks that no format has been chosen yet. Each threshold below
                // applies only while it is still set, so the first matching rule wins. A value of
                // magnitude 1e-5 or less that is not within 1e-6 of an integer keeps this text.
                var _displayValueString = "NotAssigned";

                // Convert.ToInt64 rounds to the nearest integer, so values within 1e-6 of a whole
                // number print without decimals: 3.0000004 gives "3". Values beyond the Int64
                // range throw and end in "N/A".
                if (Math.Abs(Convert.ToInt64(_variableValue) - _variableValue) < 1e-6)
                {
                    _displayValueString = _variableValue.ToString("F0", CultureInfo.InvariantCulture);
                }
                // Magnitudes above 0.1 use three decimals, and each lower band adds one: 2.5 gives
                // "2.500", 0.05 gives "0.0500", and 0.0012 gives "0.00120".
                if ((Math.Abs(_variableValue) > 1e-1) && (_displayValueString == "NotAssigned"))
                {
                    _displayValueString = _variableValue.ToString("F3", CultureInfo.InvariantCulture);
                }
                if ((Math.Abs(_variableValue) > 1e-2) && (_displayValueString == "NotAssigned"))
                {
                    _displayValueString = _variableValue.ToString("F4", CultureInfo.InvariantCulture);
                }
                if ((Math.Abs(_variableValue) > 1e-3) && (_displayValueString == "NotAssigned"))
                {
                    _displayValueString = _variableValue.ToString("F5", CultureInfo.InvariantCulture);
                }
                if ((Math.Abs(_variableValue) > 1e-4) && (_displayValueString == "NotAssigned"))
                {
                    _displayValueString = _variableValue.ToString("F6", CultureInfo.InvariantCulture);
                }
                if ((Math.Abs(_variableValue) > 1e-5) && (_displayValueString == "NotAssigned"))
                {
                    _displayValueString = _variableValue.ToString("F7", CultureInfo.InvariantCulture);
                }

                // A non-negative result gets a leading space in the place a negative one has its
                // minus sign, for example " 2.500" next to "-2.500".
                if (!_displayValueString.StartsWith(@"-"))
                    _displayValueString = " " + _displayValueString;

                return _displayValueString;
            }
            catch (Exception _ex)
            {
                // The exception text goes only to the developer log; the caller sees "N/A".
                WriteDebug.DeveloperMessage("Error in GetDisplayValue(): " + _ex);
                return "N/A";
            }
        }

        /// <summary>
        ///     With given binary coded register values, return a list of the actual existing state list
        /// </summary>
        static string GetCodeStringFromBinaryCodedStateList(Variable _binaryCodedVariable, double _variableValue)
        {
            // Convert.ToUInt32 rounds to the nearest integer and throws for negative values or
            // values above UInt32.MaxValue. When called from GetDisplayValue, that exception ends
            // in "N/A".
            var _converted = Convert.ToUInt32(_variableValue);
            var _realValueStr = "";

            // A zero register has no bit set, so there is nothing to look up, and three dashes are
            // returned instead of an empty string.
            if (_converted == 0)
            {
                _realValueStr = "---";
                return _realValueStr;
            }// zero is not contain in a binary coded list!

            // The 32 bits are tested from lowest to highest, so the texts appear in bit order. A
            // value of 5 looks up the entries "1" and "4" and joins their texts with ", ".
            for (int _i = 0; _i <= 31; _i++)
            {
                // Math.Pow returns a double. Even 2^31 = 2147483648 fits in UInt32, so the
                // conversion succeeds for every bit.
                var _currentValue = Convert.ToUInt32(Math.Pow(2, _i));

                if ((_converted & _currentValue) != 0)
                {
                    // Each set bit is looked up by its power of two as a decimal string, not by
                    // its bit index. A bit without an entry contributes that number itself,
                    // because ExtractStateListString returns the value unchanged when nothing
                    // matches.
                    _realValueStr += ExtractStateListString(_binaryCodedVariable, _currentValue.ToString()) + ", "; 
                }
            }

            // The value is non-zero at this point, so at least one part was added and ends with ",
            // ". Removing two characters drops that final separator.
            if (_realValueStr.Contains(","))
            {
                _realValueStr = _realValueStr.Remove(_realValueStr.Length - 2);
            }
                
            return _realValueStr;
        }

        /// <summary>
        /// As input, variable of StateList type and the value whose state description is returned
        /// </summary>
        static string ExtractStateListString(Variable _targetedVariable, String _variableValue)
        {
            // Entries are separated by ';'. An entry holding no digits, such as the StateList
            // marker, gives an empty match and never equals a number.
            string[] _states = _targetedVariable.LongIdentifier.Split(';');
            try
            {
                // The entries are searched in the order they appear in LongIdentifier. Only the
                // first match with an '=' is used.
                foreach (string _state in _states)
                {
                    // For a negative value, only a signed number in an entry can match. A positive
                    // value is compared with the first number in the entry, sign included, so
                    // "-3 = X" does not match "3".
                    if (_variableValue.Contains("-"))
                    {
                        // The pattern takes the first run of digits preceded by a minus anywhere
                        // in the entry. So "-12 = X" matches "-12" but not "-1".
                        if (Regex.Match(_state, @"-\d{1,}").Value.Equals(_variableValue) && _state.Contains("="))
                        {
                            var _parValue = _state.Split('=');
                            // Only the text between the first and second '=' is returned, trimmed:
                            // " 2 = Charging " gives "Charging". Because the entry contains '=',
                            // the split has at least two parts.
                            return _parValue.Any() ? _parValue[1].Trim() : _state;
                        }
                    }
                    else if (Regex.Match(_state, @"-?\d{1,}").Value.Equals(_variableValue) && _state.Contains("="))
                    {
                        // Whole digit runs are compared, so the value "1" does not match an entry
                        // starting "10 = ...". The first number in the entry decides, even if
                        // later text holds other digits.
                        var _parValue = _state.Split('=');
                        return _parValue.Any() ? _parValue[1].Trim() : _state;
                    }
                }
                
            }
            catch
            {
                // A failure ends the search. The method then falls through and returns the raw
                // value.
                WriteDebug.DeveloperMessage(
                    "Catching Faulty binaryCode Description in exctractStateListString()");
            }
            // With no matching entry, or after an exception, the caller gets its own value string
            // back: "7" when no entry's first number is 7.
            return _variableValue;
        }
        

        /// <summary>
        /// Description of the error code to raw F32 error code
        /// May be empty if no hardware code match was found
        /// </summary>
        static string GetErrorcodeClearText(double _errorcodeF32)
        {
            // The result text is built from the set bits. VariableConfigXmlProvider.HWType chooses
            // which bit table is used, so the same code reads differently per hardware type.
            var _errors = "";
            uint _errorcode = 0;
            // NaN is treated as code 0, which shows as "-". Other values are rounded by
            // Convert.ToUInt32, which throws for negatives or values above UInt32.MaxValue.
            if (Double.IsNaN(_errorcodeF32))
                _errorcode = 0;
            else
                _errorcode = Convert.ToUInt32(_errorcodeF32);

            // HWType is compared as an int against the HardwareReleaseDataType members; any other
            // type falls to the default branch.
            switch (VariableConfigXmlProvider.HWType)
            {

                #region Motorcontroller+
                case (int) HardwareReleaseDataType.MotorController:
                    // A zero code has no error bits and shows a single dash.
                    if (_errorcode == 0)
                    {
                        _errors = "-";
                    }
                    else
                    {
                        // Bits 0 to 26 append resource texts directly, with no separator added
                        // here. Bits 27 to 31 have no text and append the bit's value with ", ":
                        // code 134217728 (bit 27) yields "134217728, " before the final trim.
                        _errors = "";
                        //Error at Bit 0
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 0))) != 0)
                            _errors += Properties.Resources.str_Standby_Init_pending;

                        //Error at Bit 1
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 1))) != 0)
                            _errors += Properties.Resources.str_Powerstage;

                        //Error at Bit 2
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 2))) != 0)
                            _errors += Properties.Resources.str_Overcurrent_DC;

                        //Error at Bit 3
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 3))) != 0)
                            _errors += Properties.Resources.str_Voltage_low;

                        //Error at Bit 4
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 4))) != 0)
                            _errors += Properties.Resources.str_Voltage_high;

                        //Error at Bit 5
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 5))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_FET;

                        //Error at Bit 6
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 6))) != 0)
                            _errors += Properties.Resources.str_Throttle_Range;

                        //Error at Bit 7
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 7))) != 0)
                            _errors += Properties.Resources.str_Blocking_detected;

                        //Error at Bit 8
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 8))) != 0)
                            _errors += Properties.Resources.str_Voltage_low_high;

                        //Error at Bit 9
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 9))) != 0)
                            _errors += Properties.Resources.str_Motorsensor;

                        //Error at Bit 10
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 10))) != 0)
                            _errors += Properties.Resources.str_Currentsensor;

                        //Error at Bit 11
                       if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 11))) != 0)
                            _errors += Properties.Resources.str_Motorspeed_high;

                        //Error at Bit 12
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 12))) != 0)
                            _errors += Properties.Resources.str_Iq_Setpoint_Monitoring;

                        //Error at Bit 13
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 13))) != 0)
                            _errors += Properties.Resources.str_Motorsetup;

                        //Error at Bit 14
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 14))) != 0)
                            _errors += Properties.Resources.str_EEPROM;

                        //Error at Bit 15
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 15))) != 0)
                            _errors += Properties.Resources.str_CAN_bus_timeout;

                        //Error at Bit 16
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 16))) != 0)
                            _errors += Properties.Resources.str_Battery_cutoff;

                        //Error at Bit 17
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 17))) != 0)
                            _errors += Properties.Resources.str_Overcurrent_AC;

                        //Error at Bit 18
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 18))) != 0)
                            _errors += Properties.Resources.str_HW_variant_code;

                        //Error at Bit 19
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 19))) != 0)
                            _errors += Properties.Resources.str_Flux_Angle;

                        //Error at Bit 20
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 20))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_MCU;

                        //Error at Bit 21
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 21))) != 0)
                            _errors += Properties.Resources.str_CAN_bus_MC;

                        //Error at Bit 22
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 22))) != 0)
                            _errors += Properties.Resources.str_Brake_Range;

                        //Error at Bit 23
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 23))) != 0)
                            _errors += Properties.Resources.str_Motor_phase_connection;

                        //Error at Bit 24
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 24))) != 0)
                            _errors += Properties.Resources.str_Voltage_int;

                        //Error at Bit 25
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 25))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_Motor;

                        //Error at Bit 26
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 26))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_Aux;

                        //Error at Bit 27
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 27))) != 0)
                            _errors += Math.Pow(2, 27).ToString(CultureInfo.InvariantCulture) + ", ";

                        //Error at Bit 28
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 28))) != 0)
                            _errors += Math.Pow(2, 28).ToString(CultureInfo.InvariantCulture) + ", ";

                        //Error at Bit 29
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 29))) != 0)
                            _errors += Math.Pow(2, 29).ToString(CultureInfo.InvariantCulture) + ", ";

                        //Error at Bit 30
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 30))) != 0)
                            _errors += Math.Pow(2, 30).ToString(CultureInfo.InvariantCulture) + ", ";

                        //Error at Bit 31
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 31))) != 0)
                            _errors += Math.Pow(2, 31).ToString(CultureInfo.InvariantCulture) + ", ";
                    }
                    break;

                #endregion

                #region BMS
                // The BMS table assigns its own meaning to each bit. For example, EEPROM is bit 7
                // here but bit 14 in the motor controller table.
                case (int)HardwareReleaseDataType.BMS:
                    if (_errorcode == 0)
                    {
                        _errors = "-";
                    }
                    else
                    {
                        // All 32 bits map to resource texts, and bits 0 and 1 use the same text.
                        _errors = "";
                        //Error at Bit 0
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 0))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_powerstage_sensor;

                        //Error at Bit 1
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 1))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_powerstage_sensor;

                        //Error at Bit 2
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 2))) != 0)
                            _errors += Properties.Resources.str_Charge_current;

                        //Error at Bit 3
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 3))) != 0)
                            _errors += Properties.Resources.str_Discharge_current;

                        //Error at Bit 4
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 4))) != 0)
                            _errors += Properties.Resources.str_Pack_voltage_too_high;

                        //Error at Bit 5
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 5))) != 0)
                            _errors += Properties.Resources.str_Analog_overvoltage;

                        //Error at Bit 6
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 6))) != 0)
                            _errors += Properties.Resources.str_Current_sensor_offset;

                        //Error at Bit 7
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 7))) != 0)
                            _errors += Properties.Resources.str_EEPROM;

                        //Error at Bit 8
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 8))) != 0)
                            _errors += Properties.Resources.str_Cell_monitoring_CRC;

                        //Error at Bit 9
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 9))) != 0)
                            _errors += Properties.Resources.str_External_enable;

                        //Error at Bit 10
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 10))) != 0)
                            _errors += Properties.Resources.str_Cell_monitoring_Alert;

                        //Error at Bit 11
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 11))) != 0)
                            _errors += Properties.Resources.str_Cell_monitoring_Fault;

                        //Error at Bit 12
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 12))) != 0)
                            _errors += Properties.Resources.str_Powerstage;

                        //Error at Bit 13
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 13))) != 0)
                            _errors += Properties.Resources.str_Pre_charge_error;

                        //Error at Bit 14
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 14))) != 0)
                            _errors += Properties.Resources.str_Output_voltage_high;

                        //Error at Bit 15
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 15))) != 0)
                            _errors += Properties.Resources.str_Pack_voltage_low;

                        //Error at Bit 16
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 16))) != 0)
                            _errors += Properties.Resources.str_Cell_voltage_discharge_limit;

                        //Error at Bit 17
                       if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 17))) != 0)
                            _errors += Properties.Resources.str_Cell_voltage_critical;

                        //Error at Bit 18
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 18))) != 0)
                            _errors += Properties.Resources.str_cell_voltage_charge_limit;

                        //Error at Bit 19
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 19))) != 0)
                            _errors += Properties.Resources.str_Analog_overcurrent;

                        //Error at Bit 20
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 20))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_in_charge_mode;

                        //Error at Bit 21
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 21))) != 0)
                            _errors += Properties.Resources.str_Overtemperature_in_discharge_mode;

                        //Error at Bit 22
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 22))) != 0)
                            _errors += Properties.Resources.str_Undertemperature_in_charge_mode;

                        //Error at Bit 23
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 23))) != 0)
                            _errors += Properties.Resources.str_Undertemperature_in_discharge_mode;

                        //Error at Bit 24
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 24))) != 0)
                            _errors += Properties.Resources.str_Current_flow_in_passive_state;

                        //Error at Bit 25
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 25))) != 0)
                            _errors += Properties.Resources.str_CAN_bus_timeout;

                        //Error at Bit 26
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 26))) != 0)
                            _errors += Properties.Resources.str_Cell_connection;

                        //Error at Bit 27
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 27))) != 0)
                            _errors += Properties.Resources.str_Selftest_required;

                        //Error at Bit 28
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 28))) != 0)
                            _errors += Properties.Resources.str_Permanent_safety_shutdown;

                        //Error at Bit 29
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 29))) != 0)
                            _errors += Properties.Resources.str_ICS_current_monitoring;

                        //Error at Bit 30
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 30))) != 0)
                            _errors += Properties.Resources.str_ICS_voltage_monitoring;

                        //Error at Bit 31
                        if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 31))) != 0)
                            _errors += Properties.Resources.str_Keylock;

                    }
                    break;
                #endregion

                #region REGEN+
                // Bits 0 to 6 and bit 14 are tested with hex masks, 0x01 through 0x40 and 0x4000,
                // each equal to 2 to the power of its bit. Only these eight bits have texts; every
                // other set bit appends its numeric value with ", ".
                case (int)HardwareReleaseDataType.RegenControl:
                        if (_errorcode == 0)
                            {
                                _errors = "-";
                            }
                            else
                            {
                                _errors = "";
								
								//Error at Bit 0
								if ((_errorcode & 0x01) == 0x01)
								    _errors += Properties.Resources.str_Motor_errorflag_PE;
									
                                //Error at Bit 1		
                                if ((_errorcode & 0x02) == 0x02)
                                    _errors += Properties.Resources.str_Smesh_gear_error;
									
								//Error at Bit 2
								if ((_errorcode & 0x04) == 0x04)
								    _errors += Properties.Resources.str_Battery_errorflag_BMS;
			
								//Error at Bit 3
								if ((_errorcode & 0x08) == 0x08)
								    _errors += Properties.Resources.str_CAN_timeout_BMS;

								//Error at Bit 4
								if ((_errorcode & 0x10) == 0x10)
								    _errors += Properties.Resources.str_CAN_timeout_Display;
			
								//Error at Bit 5
								if ((_errorcode & 0x20) == 0x20)
								    _errors += Properties.Resources.str_CAN_timeout_PE;

								//Error at Bit 6
								if ((_errorcode & 0x40) == 0x40)
								    _errors += Properties.Resources.str_Throttle_error_Display;

                                //Error at Bit 7
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 7))) != 0)
                                    _errors += Math.Pow(2, 7).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 8
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 8))) != 0)
                                    _errors += Math.Pow(2, 8).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 9
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 9))) != 0)
                                    _errors += Math.Pow(2, 9).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 10
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 10))) != 0)
                                    _errors += Math.Pow(2, 10).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 11
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 11))) != 0)
                                    _errors += Math.Pow(2, 11).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 12
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 12))) != 0)
                                    _errors += Math.Pow(2, 12).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 13
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 13))) != 0)
                                    _errors += Math.Pow(2, 13).ToString(CultureInfo.InvariantCulture) + ", ";

            					//Error at Bit 14
            					if((_errorcode & 0x4000) == 0x4000)
            						_errors += Properties.Resources.str_EEPROM;

                                //Error at Bit 15
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 15))) != 0)
                                    _errors += Math.Pow(2, 15).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 16
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 16))) != 0)
                                    _errors += Math.Pow(2, 16).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 17
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 17))) != 0)
                                    _errors += Math.Pow(2, 17).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 18
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 18))) != 0)
                                    _errors += Math.Pow(2, 18).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 19
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 19))) != 0)
                                    _errors += Math.Pow(2, 19).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 20
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 20))) != 0)
                                    _errors += Math.Pow(2, 20).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 21
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 21))) != 0)
                                    _errors += Math.Pow(2, 21).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 22
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 22))) != 0)
                                    _errors += Math.Pow(2, 22).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 23
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 23))) != 0)
                                    _errors += Math.Pow(2, 23).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 24
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 24))) != 0)
                                    _errors += Math.Pow(2, 24).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 25
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 25))) != 0)
                                    _errors += Math.Pow(2, 25).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 26
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 26))) != 0)
                                    _errors += Math.Pow(2, 26).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 27
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 27))) != 0)
                                    _errors += Math.Pow(2, 27).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 28
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 28))) != 0)
                                    _errors += Math.Pow(2, 28).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 29
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 29))) != 0)
                                    _errors += Math.Pow(2, 29).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 30
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 30))) != 0)
                                    _errors += Math.Pow(2, 30).ToString(CultureInfo.InvariantCulture) + ", ";

                                //Error at Bit 31
                                if ((_errorcode & Convert.ToUInt32(Math.Pow(2, 31))) != 0)
                                    _errors += Math.Pow(2, 31).ToString(CultureInfo.InvariantCulture) + ", ";

                            }
                            break;
                #endregion		
                // Unknown hardware types show "-" even for a non-zero code.
                default:
                    _errors = "-";
                break;
            }

            // Whenever the text contains a comma, its last two characters are removed. When the
            // last part came from a numeric bit, these are exactly the ", " after it: "134217728,
            // " becomes "134217728".
            if (_errors.Contains(","))
            {
                _errors = _errors.Remove(_errors.Length - 2);
            }

            return _errors;
        }

        #endregion
    }
}
