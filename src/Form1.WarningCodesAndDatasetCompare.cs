/*
 * Turns a numeric warning bitmask into display text chosen by the current hardware type, and fills
 * the dataset-compare grid with parameter names and their values from either the live connection
 * or a decrypted snapshot file. The decoder is static and depends only on its argument and the
 * global hardware type setting. The reload handler rebuilds the grid from scratch: it picks the
 * visible variable list by user role, drops excluded names, keeps only names containing "_C_" or
 * "_XC_", and then fills the second column. A file is read only when the connection is not in
 * application mode, and its values are shown only if the snapshot passes both the signature check
 * and the project check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.Tabs_Operations;
using MetroFramework;
using MetroFramework.Controls;
using MetroFramework.Forms;

namespace Enable_Tool_NG
{
  internal partial class Form1 : MetroForm
  {
    /// <summary>
    /// Builds the warning text by testing bits 0 to 31 in ascending order and appending one piece
    /// per set bit, then trims the trailing ", " if any comma is present. Zero, and NaN (treated as
    /// zero), give "-" for the three known hardware types. Any other hardware type gives "-"
    /// whatever the bits are.
    /// </summary>
    private static string GetWarningcodeClearText(double _warningcodeF32)
    {
      string warnings = "";
      uint warningcode;
      // NaN cannot be passed to Convert.ToUInt32, so it is mapped to 0 here and ends up as "-" for
      // the known hardware types.
      if (double.IsNaN(_warningcodeF32))
      {
        warningcode = 0U;
      }
      else
      {
        // Convert.ToUInt32 rounds to the nearest integer, with ties going to the even one, so 5.5
        // becomes 6. It throws OverflowException for values below -0.5 or too large for a uint.
        warningcode = Convert.ToUInt32(_warningcodeF32);
      }

      // HWType is compared as an int against the enum values cast to int. A value matching none of
      // the three cases falls through to default.
      switch (VariableConfigXmlProvider.HWType)
      {
        case (int)HardwareReleaseDataType.MotorController:
          // A zero code starts the text as "-" and sets no bits, so the result is "-". A nonzero
          // code starts empty, so only the flagged pieces appear.
          if (warningcode == 0U)
          {
            warnings = "-";
          }
          else
          {
            warnings = "";
          }
          // Math.Pow(2.0, n) converted to uint is the mask for bit n, so each test checks exactly
          // one bit. Bit 0 appends "-, " instead of a named text.
          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 0.0))) != 0U)
          {
            warnings = warnings + "-" + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 1.0))) != 0U)
          {
            // Named resource texts are appended exactly as stored. This code adds no ", " after
            // them, so any separator comes from the resource text itself.
            warnings += Resources.str_Current_sensor_offset;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 2.0))) != 0U)
          {
            warnings += Resources.str_err_Powerstage;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 3.0))) != 0U)
          {
            warnings += Resources.str_Temp_MCU;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 4.0))) != 0U)
          {
            // Bit 4 also appends "-, " instead of a named text.
            warnings = warnings + "-" + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 5.0))) != 0U)
          {
            warnings += Resources.str_ODO_OTP_check_allowance_required;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 6.0))) != 0U)
          {
            // Bits 6, 7 and 8 all append the same resource, so two or three of them set together
            // repeat that text.
            warnings += Resources.str_Temp_Phase;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 7.0))) != 0U)
          {
            warnings += Resources.str_Temp_Phase;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 8.0))) != 0U)
          {
            warnings += Resources.str_Temp_Phase;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 9.0))) != 0U)
          {
            warnings += Resources.str_Temp_Motor;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 10.0))) != 0U)
          {
            warnings += Resources.str_Throttle_Check_pending;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 11.0))) != 0U)
          {
            // Bits with no named text appear as their decimal value. For example, bit 11 adds
            // "2048, ". InvariantCulture keeps the number free of culture-specific formatting.
            warnings = warnings + Math.Pow(2.0, 11.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 12.0))) != 0U)
          {
            warnings += Resources.str_Brake_Check_pending;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 13.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 13.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 14.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 14.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 15.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 15.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 16.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 16.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 17.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 17.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 18.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 18.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 19.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 19.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 20.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 20.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 21.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 21.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 22.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 22.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 23.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 23.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 24.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 24.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 25.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 25.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 26.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 26.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 27.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 27.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 28.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 28.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 29.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 29.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 30.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 30.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 31.0))) != 0U)
          {
            // The highest bit prints as "2147483648, ", the largest piece any code can add here.
            warnings = warnings + Math.Pow(2.0, 31.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          break;
        // BMS codes map bits 0 to 10 to named texts and show bits 11 to 31 as numbers, in the same
        // way as the motor controller case.
        case (int)HardwareReleaseDataType.BMS:
          if (warningcode == 0U)
          {
            warnings = "-";
          }
          else
          {
            warnings = "";
          }
          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 0.0))) != 0U)
          {
            // Bit 0 is the first named BMS text. It is appended without a separator, like the
            // other named texts in this case.
            warnings += Resources.str_SOC_low;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 1.0))) != 0U)
          {
            warnings += Resources.str_Temperature_FET;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 2.0))) != 0U)
          {
            warnings += Resources.str_Temperature_cells;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 3.0))) != 0U)
          {
            warnings += Resources.str_Cell_voltage_balance;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 4.0))) != 0U)
          {
            warnings += Resources.str_Current_sensor_offset;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 5.0))) != 0U)
          {
            warnings += Resources.str_ICS_current_deviation;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 6.0))) != 0U)
          {
            warnings += Resources.str_ICS_voltage_deviation;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 7.0))) != 0U)
          {
            warnings += Resources.str_Discharge_current;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 8.0))) != 0U)
          {
            warnings += Resources.str_Charge_current;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 9.0))) != 0U)
          {
            warnings += Resources.str_Cell_voltage_empty;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 10.0))) != 0U)
          {
            warnings += Resources.str_Cell_voltage_critical;
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 11.0))) != 0U)
          {
            // From bit 11 upward, BMS bits have no named text and are shown as their power-of-two
            // value followed by ", ".
            warnings = warnings + Math.Pow(2.0, 11.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 12.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 12.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 13.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 13.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 14.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 14.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 15.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 15.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 16.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 16.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 17.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 17.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 18.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 18.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 19.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 19.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 20.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 20.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 21.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 21.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 22.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 22.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 23.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 23.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 24.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 24.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 25.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 25.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 26.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 26.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 27.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 27.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 28.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 28.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 29.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 29.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 30.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 30.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 31.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 31.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          break;
        // RegenControl has no named texts, so every set bit is shown as its value. For example,
        // code 6 builds "2, 4, " and the final trim turns it into "2, 4".
        case (int)HardwareReleaseDataType.RegenControl:
          if (warningcode == 0U)
          {
            warnings = "-";
          }
          else
          {
            warnings = "";
          }
          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 0.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 0.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 1.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 1.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 2.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 2.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 3.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 3.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 4.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 4.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 5.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 5.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 6.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 6.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 7.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 7.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 8.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 8.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 9.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 9.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 10.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 10.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 11.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 11.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 12.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 12.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 13.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 13.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 14.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 14.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 15.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 15.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 16.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 16.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 17.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 17.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 18.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 18.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 19.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 19.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 20.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 20.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 21.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 21.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 22.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 22.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 23.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 23.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 24.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 24.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 25.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 25.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 26.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 26.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 27.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 27.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 28.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 28.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 29.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 29.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 30.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 30.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          if ((warningcode & Convert.ToUInt32(Math.Pow(2.0, 31.0))) != 0U)
          {
            warnings = warnings + Math.Pow(2.0, 31.0).ToString(CultureInfo.InvariantCulture) + ", ";
          }

          break;
        // Unknown hardware types skip all bit decoding and report "-" even for nonzero codes.
        default:
          warnings = "-";
          break;
      }

      // Strips the last two characters, which are ", " when the last appended piece was a number
      // or "-". For example, code 2048 on a motor controller gives "2048, " and then "2048". A
      // plain "-" has no comma and is returned unchanged.
      if (warnings.Contains(","))
      {
        warnings = warnings.Remove(warnings.Length - 2);
      }

      return warnings;
    }

    /// <summary>
    /// Reloads the left-hand dataset-compare grid. It rebuilds the rows from the current variable
    /// list, then fills column 1 either from the live connection or from a snapshot file chosen by
    /// the user. It writes the chosen list into the _listDatasetEditorVisibleVariables field, which
    /// keeps that list after the handler returns.
    /// </summary>
    private void MetroButtonReloadDseLeft(object _sender, EventArgs _e)
    {
      // Rows are cleared first, so each reload starts from an empty grid and no values from an
      // earlier file or connection remain.
      dataGridViewDse.Rows.Clear();

      // The "911" role gets every variable name from the master XML document. Every other role
      // gets only the names from the loaded tabs.
      if (SessionSetup.getCurrentUserRole().Equals("911"))
      {
        _listDatasetEditorVisibleVariables = GetAllVariablesNamesFromMasterXml(Variables.TargetedA2LXmlDocument);
      }
      else
      {
        _listDatasetEditorVisibleVariables = TabContent.GetAllVariablesNamesFromAllTabs(_tabContents);
      }
      // Names in the exclusion list are removed before any rows are built, so they never appear in
      // the compare grid.
      foreach (string excludedName in Variables.ExcludeFromSnapshotList)
      {
        if (_listDatasetEditorVisibleVariables.Contains(excludedName))
        {
          _listDatasetEditorVisibleVariables.Remove(excludedName);
        }
      }
      foreach (string variableName in _listDatasetEditorVisibleVariables)
      {
        // Only names containing "_C_" or "_XC_" become rows. Column 0 holds the name, and columns
        // 1 and 2 start empty.
        if (variableName.Contains("_C_") || variableName.Contains("_XC_"))
        {
          dataGridViewDse.Rows.Add(new object[3]
          {
            variableName,
            "",
            ""
          });
          // The last row is the one just added. All three of its cells get the same light grey
          // background.
          DataGridViewCell cell = dataGridViewDse.Rows[dataGridViewDse.RowCount - 1].Cells[0];
          cell.Style.BackColor = Color.FromArgb(245, 245, 245);
          cell = dataGridViewDse.Rows[dataGridViewDse.RowCount - 1].Cells[1];
          cell.Style.BackColor = Color.FromArgb(245, 245, 245);
          cell = dataGridViewDse.Rows[dataGridViewDse.RowCount - 1].Cells[2];
          cell.Style.BackColor = Color.FromArgb(245, 245, 245);
          // Only the third cell is made read-only here. The first two cells keep whatever editing
          // rules the grid and its columns already have.
          cell.ReadOnly = true;
        }
      }
      // If no name passed the filter, a message is shown and nothing else runs, including the
      // ClearSelection call at the end.
      if (dataGridViewDse.Rows.Count == 0)
      {
        Enable_Tool_NG.xDialog.Messagebox.AskQuestion("No parameters to compare (missing _C_ and _XC_ parameters)", Resources.str_Ooops, MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      else
      {
        // In application mode, values come from the live connection and no file dialog is shown.
        if (ConnectionManager.GetConnectionStatus() == ConnectionManager.ConnectionManagerStates.STATE_APP_MODE)
        {
          // Only the column's Name property is set, not its HeaderText.
          dataGridViewDse.Columns[1].Name = Resources.str_Working_live_data_from_ECU;
          foreach (DataGridViewRow dataGridViewRow in dataGridViewDse.Rows)
          {
            // A name with no matching variable instance returns null. That row is skipped and
            // keeps an empty value cell.
            Variable variableInstanceByName = Variables.GetVariableInstanceByName(dataGridViewRow.Cells[0].Value.ToString(), "MetroButtonReloadDseLeft");
            if (variableInstanceByName != null)
            {
              dataGridViewRow.Cells[1].Value = Variables.GetStringValueFromDb(variableInstanceByName.Name, 5000);
            }
          }
        }
        else
        {
          // Multiselect is enabled, but FileName returns only the first selected file, and only
          // that file is read below.
          OpenFileDialog openFileDialog = new OpenFileDialog();
          openFileDialog.InitialDirectory = Program.UserWorkingDirectory;
          openFileDialog.Filter = Resources.str_Snaphot_files;
          openFileDialog.FilterIndex = 1;
          openFileDialog.Multiselect = true;
          if (openFileDialog.ShowDialog() == DialogResult.OK)
          {
            // The chosen folder is stored as the working directory, so the next dialog opens
            // there.
            Program.UserWorkingDirectory = Path.GetDirectoryName(openFileDialog.FileName);
            EncryptedFileLocationText.Text = openFileDialog.FileName;
            // The decrypted file is handled as an array of text lines. The null check below covers
            // the case where no lines come back.
            string[] snapshotLines = DecryptFile.DecryptPFile(openFileDialog.FileName);
            // Both checks always run, and each failure shows its own message. A file failing both
            // checks shows two dialogs in a row.
            bool signatureValid = CheckIfValidSnapshot(snapshotLines);
            if (!signatureValid)
            {
              Enable_Tool_NG.xDialog.Messagebox.AskQuestion(Resources.str_This_snapshot_was_not_signed_properly, Resources.str_Nope, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            bool projectMatches = DseCheckSnapshotOemClientProjectId(snapshotLines);
            if (!projectMatches)
            {
              Enable_Tool_NG.xDialog.Messagebox.AskQuestion(Resources.str_This_snapshot_does_not_match_your, Resources.str_Nope, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // Values are loaded only when both checks pass. Otherwise the grid keeps its names and
            // empty value cells.
            if (signatureValid && projectMatches)
            {
              // The column's Name is set to the file name without its folder path.
              dataGridViewDse.Columns[1].Name = Path.GetFileName(openFileDialog.FileName);
              if (snapshotLines != null)
              {
                // Each line with a ';' is read as "name=value;..." and only the part before the
                // first ';' is used. Lines without ';' are ignored.
                foreach (string line in snapshotLines)
                {
                  if (line.Contains(";"))
                  {
                    string assignment = line.Split(';')[0];
                    if (assignment != null)
                    {
                      // The split happens at the last '=', so everything before it is the name and
                      // everything after it is the value. For example, "A_C_x=12.5;rest" gives the
                      // name "A_C_x" and the value "12.5".
                      int equalsIndex = assignment.LastIndexOf("=", StringComparison.Ordinal);
                      string parameterName = assignment.Substring(0, equalsIndex);
                      string parameterValue = assignment.Substring(equalsIndex + 1, assignment.Length - 1 - equalsIndex);
                      // Every row is compared to the parsed name with exact string equality. If
                      // the file lists the same name twice, the later line's value wins. File
                      // names with no matching row are ignored.
                      foreach (DataGridViewRow dataGridViewRow in dataGridViewDse.Rows)
                      {
                        if (dataGridViewRow.Cells[0].Value.Equals(parameterName))
                        {
                          dataGridViewRow.Cells[1].Value = parameterValue;
                        }
                      }
                    }
                  }
                }
              }
              else
              {
                // This message appears only when both checks passed but the decrypted lines are
                // null.
                Enable_Tool_NG.xDialog.Messagebox.AskQuestion(Resources.str_This_was_not_valid_snapshot, Resources.str_Ooops, MessageBoxButtons.OK, MessageBoxIcon.Hand);
              }
            }
          }
        }
        // Runs after both the live and the file branch, so no row starts out selected. The branch
        // that returned early for an empty grid skips it.
        dataGridViewDse.ClearSelection();
      }
    }

  }
}
