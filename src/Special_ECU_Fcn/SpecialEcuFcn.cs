/*
 * Zeroes the ECU's stored error memory, with the set of variables to clear chosen by the hardware
 * type read from the database. The method does nothing unless the connection manager reports
 * STATE_APP_MODE. It then reads PROD_M_HW_Type from the EEPROM area of the database and converts
 * it to an unsigned integer. The values 1, 2 and 3 each select their own fixed list of ERR_MEM
 * names, and each name gets one SafeWriteToEcu call with 0.0, in the order written. A NaN reading,
 * or any other type value, leaves every variable untouched.
 */
using System;
using System.Windows.Forms;

namespace Enable_Tool_NG.Special_ECU_Fcn
{
    /// <summary>
    /// A static class with no fields, so Clear_DTC carries no state between calls and depends only
    /// on the connection status and the stored hardware type at the moment it runs.
    /// </summary>
    static class SpecialEcuFcn
    {
        /// <summary>
        /// Runs start to finish on the calling thread, issuing the writes one after another. An
        /// exception thrown by the conversion or by a write ends the method, and any variables
        /// later in the selected list are not written on that call.
        /// </summary>
        internal static void Clear_DTC()
        {
            // Any connection state other than STATE_APP_MODE returns at once, before the database
            // is read, so calling this while not connected or in another mode has no effect at
            // all.
            if (ConnectionManager.GetConnectionStatus() != ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
            {
                return;
            }

            // A NaN result is treated as "no usable hardware type". For example, a stored 2.0
            // passes the NaN check and later selects the second branch.
            double hwTypeValue = Variables.GetDoubleFromDb("PROD_M_HW_Type", Variables.MemAddress.Eeprom);
            // Starting at 0 matters: if the read is NaN the conversion is skipped, 0 matches none
            // of the three branches, and the method ends without writing anything.
            uint hwType = 0;
            if (!Double.IsNaN(hwTypeValue))
            {
                // This reads the database a second time rather than reusing hwTypeValue, so the converted
                // value comes from a separate read from the one checked for NaN. Convert.ToUInt32
                // rounds to the nearest integer with ties to even, so 1.4 becomes 1 and 2.5
                // becomes 2; a negative value below -0.5 or one above UInt32.MaxValue throws
                // OverflowException.
                hwType = Convert.ToUInt32(Variables.GetDoubleFromDb("PROD_M_HW_Type", Variables.MemAddress.Eeprom));
            }
            // Type 1 clears the three trace groups (Trace1 to Trace3, slots a to c), then their
            // timestamps, then the per-error counters, then the numbered trace slots. Every trace
            // value is written before any timestamp in this branch.
            if (hwType == 1)
            {
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_c", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_c", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_c", Convert.ToDouble("0"));
                // The nine timestamps are cleared in the same Trace1a through Trace3c order as the
                // values above. A failure partway through this run can leave a cleared value
                // paired with its old timestamp.
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_c_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_c_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_c_timestamp", Convert.ToDouble("0"));
                // Per-error counters come next. Each name is written once per call, so a counter
                // that fails to clear stays at its old count until the next call.
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_AWD_High", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_AWD_Low", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Block_Det", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_BMS_Trig_HV_Off", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Brake_Monitoring", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_CAN_MC", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_CAN_Timeout", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Current_Sensor", Convert.ToDouble("0"));
                // Like every other entry in this list, this counter gets exactly one write of 0.0.
                // The name is passed to SafeWriteToEcu unchanged.
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Current_Setpoint_Monitoring", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_EEPROM", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_FET_Temp_Max", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Flux_Angle", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_HW_Var_Code", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_I_Max_AC", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_I_Max_DC", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Motor_Sensor", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Phase_Connection", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Powerstage_Monitoring", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Rotor_Offset_Calibration", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Rotor_Speed_Limit", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Temp_Aux_Max", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Temp_MCU_Max", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Temp_Motor_Max", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Throttle_Monitoring", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_U_HV_Max", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_U_HV_Min", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_U_LV_Min", Convert.ToDouble("0"));
                // This is the last counter in the type 1 list. The numbered trace slots below are
                // cleared only after all the counters.
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Immobilizer", Convert.ToDouble("0"));

                //clear fault code memory:
                Variables.SafeWriteToEcu("ERR_MEM_Trace_0_Errorcode", Convert.ToDouble("0"));
                // Each numbered slot is cleared as an Errorcode and ODO pair, slot by slot from 0
                // to 8. Because of this order, an interruption leaves the lower-numbered slots
                // fully cleared and the higher ones untouched.
                Variables.SafeWriteToEcu("ERR_MEM_Trace_0_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_1_Errorcode", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_1_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_2_Errorcode", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_2_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_3_Errorcode", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_3_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_4_Errorcode", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_4_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_5_Errorcode", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_5_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_6_Errorcode", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_6_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_7_Errorcode", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_7_ODO", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_8_Errorcode", Convert.ToDouble("0"));
                // This is the final write for type 1. Types 2 and 3 never reach these
                // numbered-slot names.
                Variables.SafeWriteToEcu("ERR_MEM_Trace_8_ODO", Convert.ToDouble("0"));
            }
            else if (hwType == 2)
            {
                // Type 2 clears the counters first and then the trace groups. It finishes with the
                // warning entries, and it has no numbered Errorcode/ODO slots.
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Analog_Overcurrent", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Analog_Overvoltage", Convert.ToDouble("0"));
                // The same name also appears in the type 1 list. Only one branch runs per call, so
                // it is still written once per call.
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_CAN_Timeout", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Cell_Connection", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Cell_Monitor_Alert", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Cell_Monitor_CRC", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Cell_Monitor_Fault", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Cell_Overvoltage", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Cell_Undervoltage", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Charge_Current", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Current_Flow_Passive_State", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Current_Sensor_Offset", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Discharge_Current", Convert.ToDouble("0"));
                // ERR_MEM_Num_E_EEPROM appears in the lists for all three types, so it is cleared
                // for every recognised hardware type.
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_EEPROM", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_External_Enable", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Output_Voltage_High", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Overtemp_Charge", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Overtemp_Discharge", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Pack_Discharge_Voltage_Active_State", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Pack_Voltage_Max", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Pack_Voltage_Min", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Powerstage", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_PreCharge", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_TEMP_Powerstage_1", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_TEMP_Powerstage_2", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Undertemp_Charge", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Undertemp_Discharge", Convert.ToDouble("0"));
                // Here each trace value is followed directly by its own timestamp, unlike type 1,
                // which writes all the values first. An interruption therefore leaves any
                // already-visited value and timestamp pair cleared together.
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_c", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_c_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_c", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_c_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_c", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_c_timestamp", Convert.ToDouble("0"));
                // The warnings are written in string-sorted order, so Warning10 comes between
                // Warning1 and Warning2. All ten, from 1 to 10, are still zeroed.
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning1", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning10", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning2", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning3", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning4", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning5", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning6", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning7", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning8", Convert.ToDouble("0"));
                // This is the last write for type 2. Nothing happens after it, and the method
                // returns.
                Variables.SafeWriteToEcu("ERR_MEM_Trace_Warning9", Convert.ToDouble("0"));

            }
            else if (hwType == 3)
            {
                // Type 3 has the shortest list: its counters, then the trace groups as interleaved
                // value and timestamp pairs, as in type 2. It has no warnings and no numbered
                // slots.
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_BMS_Error", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Brake_Error", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_CAN_Timeout_BMS", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_CAN_Timeout_Display", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_CAN_Timeout_PE", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_EEPROM", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_PE_Error", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Num_E_Throttle_Error", Convert.ToDouble("0"));
                // The trace names match those used by types 1 and 2. Only the counters above are
                // specific to this type.
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_c", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace1_c_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_c", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace2_c_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_a", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_a_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_b", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_b_timestamp", Convert.ToDouble("0"));
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_c", Convert.ToDouble("0"));
                // This is the final write for type 3. Any hardware type other than 1, 2 or 3 falls
                // past all the branches to here without writing.
                Variables.SafeWriteToEcu("ERR_MEM_Trace3_c_timestamp", Convert.ToDouble("0"));
            }
        }
    }
}
