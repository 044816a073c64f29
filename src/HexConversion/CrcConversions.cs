#region Using Directives ===============================================

using System;
using static Enable_Tool_NG.HexConversion.HexCommand;

#endregion Using Directives ============================================

namespace Enable_Tool_NG.HexConversion
{
    /// <summary>
    /// This class contains the methods to calculate and check the CRC32 in different components
    /// </summary>
    internal static class CrcConversions
    {
        #region Internal Method =======================================

        /// <summary>
        /// Calculates and returns the CRC32 value
        /// </summary>
        /// <param name="_crc"></param>
        /// <param name="_data"></param>
        /// <returns></returns> 
        internal static int Crc32(int _crc, long _data)
        {
            // One step feeds a 32-bit word MSB first into the running CRC, with no reflection and
            // no final XOR. Only the low 32 bits of _data are used, and callers chain steps by
            // passing back the previous result. Crc32(0, 0) returns 0.
            _crc = (int)(_crc ^ _data);
            for (int i = 0; i < 32; i++)
            {
                // 0x80000000 is a uint, so the AND is done as a long and tests only the top bit.
                if (Convert.ToBoolean(_crc & 0x80000000))
                {
                    _crc = (_crc << 1) ^ 0x04C11DB7;  // CRC-32 polynomial
                }
                else
                {
                    _crc = _crc << 1;
                }
            }
            return _crc;
        }


        /// <summary>
        /// Checks the CRC32 of the response against the command and value received
        /// </summary>
        /// <param name="_command"></param>
        /// <param name="_value"></param>
        /// <param name="_checksum"></param>
        /// <returns></returns> 
        internal static bool CrcOutput(byte[] _command, byte[] _value, byte[] _checksum)
        {
            int Crc = 0;
            // The command bytes are swapped before hashing; see GetCommand.
            Crc = Crc32(Crc, GetCommand(ByteArrayToHexString(_command)));
            // The value is read little-endian: {0x78,0x56,0x34,0x12} gives 0x12345678. When
            // _value[3] is 0x80 or more, the unchecked sum wraps to the same 32-bit pattern.
            // _value needs at least 4 bytes.
            int _byte3 = _value[3] * 0x1000000;
            int _byte2 = _value[2] * 0x10000;
            int _byte1 = _value[1] * 0x100;
            int _byte0 = _value[0];
            Crc = Crc32(Crc, _byte3 + _byte2 + _byte1 + _byte0);
            // This reverses the caller's array in place, so the checksum bytes arrive least
            // significant first.
            Array.Reverse(_checksum);
            // Eight hex digits of 0x80000000 or more parse as a negative int, matching how the
            // computed CRC is held.
            int _receivedCrc = Convert.ToInt32(ByteArrayToHexString(_checksum), 16);
            if (Crc == _receivedCrc)
                return true;

            return false;
        }


        #endregion

        #region Private Method ===========================================

        /// <summary>
        /// Swaps the two bytes of the command and converts it to an integer for the CRC32
        /// </summary>
        /// <param name="_commandHexa"></param>
        /// <returns></returns> 
        private static int GetCommand(string _commandHexa)
        {
            string _part1, _part2, _command;
            int _convCommand, _return;
            try
            {
                _part1 = "";
                _part2 = "";
                _command = "";
                // For example, "A1B2" becomes "B2A1", which is 0xB2A1. At least 4 hex characters
                // are required.
                _part1 = _commandHexa.Substring(0, 2);
                _part2 = _commandHexa.Substring(2, 2);
                _command = _part2 + _part1;
                _convCommand = Convert.ToInt32(_command, 16);
                _return = _convCommand;
            }
            catch (Exception _ex)
            {
                WriteDebug.DeveloperMessage(_ex.Message);
                // This fallback value is hashed like a real command, so the check normally fails
                // instead of throwing.
                _return = 0x0FFFFF;
            }
            return _return;
        }
        #endregion

    }
}
