/*
 * Builds and parses the hex strings exchanged with a device. It produces read and write requests
 * for a 32-bit address, each ending in a CRC32 from CrcConversions, and it turns 8-character
 * response values back into numbers. The identifier is a sign letter followed by a type name, such
 * as U or S followed by BYTE, WORD, LONG or FLOAT. Addresses arrive as a two-character prefix plus
 * eight big-endian hex digits, while commands carry the address, value and CRC in little-endian
 * byte order. HexStringToByteArray and ByteArrayToHexString convert between byte arrays and hex
 * text, and CompleteValue pads hex to eight digits.
 */
using System;
using System.Globalization;
using System.Text;
using static Enable_Tool_NG.WriteDebug;
using static Enable_Tool_NG.HexConversion.CrcConversions;

namespace Enable_Tool_NG.HexConversion
{
    internal static class HexCommand
    {
        /// <summary>
        /// Builds the read command for an address, with its CRC32
        /// </summary>
        /// <param name="_address"></param>
        /// <param name="_identifier"></param>
        /// <returns></returns> 
        internal static string GetRxCommand(string _address, string _identifier)
        {
            int _readCommand = 0;
            int _crcReady = 0;
            string _convertedCRC = "";
            int _dataToBeAdded = 0;
            string _readType = "";
            // The first character is the sign letter and is ignored here. An unknown type leaves
            // _readType empty, and Convert.ToInt32 then throws a FormatException.
            switch (_identifier.Substring(1))
            {
                case "BYTE":
                    _readType = "01";
                    break;
                case "WORD":
                    _readType = "02";
                    break;
                case "LONG":
                    _readType = "04";
                    break;
                case "FLOAT":
                    _readType = "04";
                    break;
            }

            // The first two characters of the address are skipped, so "0x12345678" yields the
            // parts 12, 34, 56 and 78. A shorter address throws an ArgumentOutOfRangeException.
            string _part1 = _address.Substring(2, 2);
            string _part2 = _address.Substring(4, 2);
            string _part3 = _address.Substring(6, 2);
            string _part4 = _address.Substring(8, 2);

            _crcReady = 0;
            // The size is parsed as decimal, which for "01", "02" and "04" equals the hex value,
            // so the CRC starts from the size byte.
            _readCommand = Convert.ToInt32(_readType);
            _crcReady = Crc32(0, _readCommand);
            byte[] _addr = HexStringToByteArray(_part1 + _part2 + _part3 + _part4);
            // The address is rebuilt as a big-endian 32-bit value, such as 0x12345678, and fed
            // into the CRC after the size. An address at or above 0x80000000 wraps to a negative
            // int, which contributes the same 32 bits to the CRC.
            _dataToBeAdded = _addr[0] * 0x1000000 + _addr[1] * 0x10000 + _addr[2] * 0x100 + _addr[3];
            _crcReady = Crc32(_crcReady, _dataToBeAdded);
            // The "x" format prints a negative int as eight-digit two's complement, so only short
            // positive values need padding; 0x1a, for example, becomes "0000001a".
            _convertedCRC = CompleteValue(_crcReady.ToString("x"));
            string _crc1 = _convertedCRC.Substring(0, 2);
            string _crc2 = _convertedCRC.Substring(2, 2);
            string _crc3 = _convertedCRC.Substring(4, 2);
            string _crc4 = _convertedCRC.Substring(6, 2);
            // The byte order is reversed so the CRC is sent little-endian. With address 0x12345678
            // and size 04, the result is "04" + "78563412" + four CRC bytes, 18 characters in all.
            _convertedCRC = _crc4 + _crc3 + _crc2 + _crc1;
            return _readType + _part4 + _part3 + _part2 + _part1 + _convertedCRC;
        }


        /// <summary>
        /// Builds the write command for an address and value, with its CRC32
        /// </summary>
        /// <param name="_addressHexa"></param>
        /// <param name="_identifier"></param>
        /// <param name="_physicalValue"></param>
        /// <returns></returns> 
        internal static string GetTxCommand(string _addressHexa, string _identifier, double _physicalValue)
        {
            int _addressTemp;
            string _txID = "";
            string _part1 = "";
            string _part2 = "";
            string _part3 = "";
            string _part4 = "";
            string _txValue1 = "";
            string _txValue2 = "";
            string _txValue3 = "";
            string _txValue4 = "";
            string _crc1 = "";
            string _crc2 = "";
            string _crc3 = "";
            string _crc4 = "";
            int _crcReady = 0;
            string _convertedCRC = "";
            string _valueTemp = "";
            int _valueConverted;
            byte[] _addressBytes = new byte[4];
            string _command = _identifier.Substring(1);

            switch (_command)
            {
                case "BYTE":
                    _txID = "0B";
                    break;
                case "WORD":
                    _txID = "0C";
                    break;
                case "LONG":
                    _txID = "0E";
                    break;
                case "FLOAT":
                    _txID = "0E";
                    break;
            }

            _part1 = _addressHexa.Substring(2, 2);
            _part2 = _addressHexa.Substring(4, 2);
            _part3 = _addressHexa.Substring(6, 2);
            _part4 = _addressHexa.Substring(8, 2);

            _crcReady = 0;
            // Unlike the read path, the write ID is parsed as hex, so 0B, 0C and 0E start the CRC
            // as 11, 12 and 14.
            _valueConverted = int.Parse(_txID, NumberStyles.HexNumber);
            _crcReady = Crc32(0, _valueConverted);
            _addressBytes = HexStringToByteArray(_part1 + _part2 + _part3 + _part4);
            _addressTemp = _addressBytes[0] * 0x1000000 + _addressBytes[1] * 0x10000 + _addressBytes[2] * 0x100 + _addressBytes[3];
            _crcReady = Crc32(_crcReady, _addressTemp);

            if (_command.Equals("FLOAT"))
            {
                // BitConverter follows the machine's byte order, so on a little-endian host 1.0f
                // gives the bytes 00 00 80 3F.
                byte[] _floatBytes = BitConverter.GetBytes((Single)_physicalValue);
                _txValue1 = _floatBytes[0].ToString("X");
                if (_txValue1.Length == 1)
                    _txValue1 = "0" + _txValue1;

                _txValue2 = _floatBytes[1].ToString("X");
                if (_txValue2.Length == 1)
                    _txValue2 = "0" + _txValue2;

                _txValue3 = _floatBytes[2].ToString("X");
                if (_txValue3.Length == 1)
                    _txValue3 = "0" + _txValue3;

                _txValue4 = _floatBytes[3].ToString("X");
                if (_txValue4.Length == 1)
                    _txValue4 = "0" + _txValue4;

                // The bytes are joined from high to low, for example "3F800000". _physicalValue is
                // then replaced by that bit pattern, 1065353216, so the CRC below covers the
                // float's raw bits rather than its numeric value.
                _valueTemp = _txValue4 + _txValue3 + _txValue2 + _txValue1;
                _physicalValue = Convert.ToInt32(_valueTemp, 16);
                _valueTemp = CompleteValue(Convert.ToInt32(_physicalValue).ToString("x"));
                _txValue1 = _valueTemp.Substring(0, 2);
                _txValue2 = _valueTemp.Substring(2, 2);
                _txValue3 = _valueTemp.Substring(4, 2);
                _txValue4 = _valueTemp.Substring(6, 2);
                // The value is padded and reversed again, giving the little-endian "0000803f" that
                // goes into the command.
                _valueTemp = _txValue4 + _txValue3 + _txValue2 + _txValue1;
            }
            else
            {
                if (_physicalValue >= 0)
                {
                    // Convert.ToInt64 rounds a fractional value to the nearest integer, with ties
                    // going to the even number, so 2.5 is sent as 2. The value 300, for example,
                    // becomes "0000012c" and is sent as "2c010000".
                    _valueTemp = CompleteValue(Convert.ToInt64(_physicalValue).ToString("x"));
                    _txValue1 = _valueTemp.Substring(0, 2);
                    _txValue2 = _valueTemp.Substring(2, 2);
                    _txValue3 = _valueTemp.Substring(4, 2);
                    _txValue4 = _valueTemp.Substring(6, 2);
                    _valueTemp = _txValue4 + _txValue3 + _txValue2 + _txValue1;
                }
                else if (_physicalValue < 0)
                {
                    // A negative value prints as its 32-bit two's complement, so -1 gives
                    // "ffffffff".
                    _valueTemp = CompleteValue(Convert.ToInt32(_physicalValue).ToString("x"));
                    _txValue1 = _valueTemp.Substring(0, 2);
                    _txValue2 = _valueTemp.Substring(2, 2);
                    _txValue3 = _valueTemp.Substring(4, 2);
                    _txValue4 = _valueTemp.Substring(6, 2);
                    _valueTemp = _txValue4 + _txValue3 + _txValue2 + _txValue1;
                }
            }

            // Crc32 XORs the long into the CRC and keeps the low 32 bits, so a negative value
            // contributes the same bits as its two's-complement text above.
            _crcReady = Crc32(_crcReady, Convert.ToInt64(_physicalValue));
            _convertedCRC = "";
            _convertedCRC = CompleteValue(_crcReady.ToString("x"));
            _crc1 = _convertedCRC.Substring(0, 2);
            _crc2 = _convertedCRC.Substring(2, 2);
            _crc3 = _convertedCRC.Substring(4, 2);
            _crc4 = _convertedCRC.Substring(6, 2);
            _convertedCRC = _crc4 + _crc3 + _crc2 + _crc1;
            // The command is the ID followed by the little-endian address, value and CRC, 26 hex
            // characters in all.
            return _txID + _part4 + _part3 + _part2 + _part1 + _valueTemp + _convertedCRC;
        }


        /// <summary>
        /// Convert a string from the response to double wit or without signed
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="_identifier"></param>
        /// <returns></returns> 
        internal static double ConvertHexStringToDouble(string _value, string _identifier)
        {
            string _valueConverted = "";
            double _return = 0.0;

            string _first = "00";
            string _second = "00";
            string _third = "00";
            string _fourth = "00";
            // Response values must be exactly eight hex characters; anything else is logged and
            // read as 0.
            if (_value.Length != 8)
            {
                DeveloperMessage("ConvertHexStringToDouble with short param");
                return Convert.ToDouble(0);
            }

            // The response is little-endian, and only the bytes belonging to the type are used,
            // with the rest left as "00". For UBYTE, "FF000000" becomes "000000FF" and gives 255,
            // while SBYTE gives -1.
            switch (_identifier.Substring(1))
            {
                case "BYTE":
                    _first = _value.Substring(0, 2);
                    _valueConverted = _fourth + _third + _second + _first;
                    switch (_identifier.Substring(0, 1))
                    {
                        case "U":
                            _return = Convert.ToByte(_valueConverted, 16);
                            break;
                        case "S":
                            _return = Convert.ToSByte(_valueConverted, 16);
                            break;
                    }
                    break;
                case "WORD":
                    // WORD takes the first two bytes, so "3412ABCD" becomes "00001234", which is
                    // 4660.
                    _first = _value.Substring(0, 2);
                    _second = _value.Substring(2, 2);
                    _valueConverted = _fourth + _third + _second + _first;
                    switch (_identifier.Substring(0, 1))
                    {
                        case "U":
                            _return = Convert.ToUInt16(_valueConverted, 16);
                            break;
                        case "S":
                            _return = Convert.ToInt16(_valueConverted, 16);
                            break;
                    }
                    break;
                case "LONG":
                    _first = _value.Substring(0, 2);
                    _second = _value.Substring(2, 2);
                    _third = _value.Substring(4, 2);
                    _fourth = _value.Substring(6, 2);
                    _valueConverted = _fourth + _third + _second + _first;
                    switch (_identifier.Substring(0, 1))
                    {
                        case "U":
                            _return = Convert.ToUInt32(_valueConverted, 16);
                            break;
                        case "S":
                            _return = Convert.ToInt32(_valueConverted, 16);
                            break;
                    }
                    break;
                case "FLOAT":
                    // Both sign letters decode the same way: the bytes keep their order and
                    // BitConverter reads them in host order, so on a little-endian host "0000803F"
                    // gives 1.0.
                    switch (_identifier.Substring(0, 1))
                    {
                        case "U":
                            byte[] _bytesF = HexStringToByteArray(_value);
                            _return = BitConverter.ToSingle(_bytesF, 0);
                            break;
                        case "S":
                            byte[] _bytesS = HexStringToByteArray(_value);
                            _return = BitConverter.ToSingle(_bytesS, 0);
                            break;
                    }
                    break;
                // An unknown type name, or an unknown sign letter in any case above, returns 0.0.
                default:
                    _valueConverted = _fourth + _third + _second + _first;
                    break;
            }
            return _return;
        }


        /// <summary>
        /// Pads a hexa string with leading zeros to 8 characters
        /// </summary>
        /// <param name="_string"></param>
        /// <returns></returns> 
        private static string CompleteValue(string _string)
        {
            // A string that already has 8 or more characters is returned unchanged, because length
            // is then zero or negative.
            int length = 8 - _string.Length;

            for (var _i = 0; _i < length; _i++)
            {
                _string = "0" + _string;
            }

            return _string;
        }


        /// <summary>
        /// Convert a string dot byte array
        /// </summary>
        /// <param name="_hexaString"></param>
        /// <returns></returns>
        internal static byte[] HexStringToByteArray(string _hexaString)
        {
            _hexaString = _hexaString.Replace(" ", "");
            // Spaces are removed first, so "12 34" gives {0x12, 0x34}. An odd number of digits
            // makes the last Substring throw.
            byte[] arr = new byte[_hexaString.Length >> 1];

            for (int i = 0; i < _hexaString.Length; i += 2)
            {
                arr[i / 2] = Convert.ToByte(_hexaString.Substring(i, 2), 16);
            }


            return arr;
        }



        /// <summary>
        /// Convert a ByteArray to hexa string
        /// </summary>
        /// <param name="_data"></param>
        /// <returns></returns> 
        internal static string ByteArrayToHexString(byte[] _data)
        {
            StringBuilder _sb = new StringBuilder(8);
            try
            {
                _sb.Clear();
                foreach (byte _byte in _data)
                {
                    // Each byte becomes two digits, so 0x0A gives "0a", and the whole string is
                    // upper-cased at the end.
                    _sb.Append(Convert.ToString(_byte, 16).PadLeft(2, '0'));
                }
                return _sb.ToString().ToUpper();
            }
            catch
            {
                // On failure, such as a null array, the fixed text "01234567" is returned instead
                // of throwing.
                DeveloperMessage("Catching exception in function ByteArrayToHexString");
                return "01234567";
            }
        }
    }
}
