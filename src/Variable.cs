/*
 * Holds one ECU variable from the software description. The constructor sets its fixed metadata
 * once: unit, limits, address and datatype. A raw value times a scaling gives the physical value,
 * and two flags mark whether the variable is due for cyclic update or for logging.
 * ValueFitsDatatype checks a number against the integer range that a datatype name stands for.
 */
using System;

namespace Enable_Tool_NG
{
   internal sealed class Variable
   {
      /// <summary>
      /// DateTime.MinValue marks a variable that has not been read since it was built or reset, and
      /// callers test for it to decide whether a read is still needed.
      /// </summary>
      internal DateTime LastUpdateTime
      {
         get;
         set;
      }

      internal string Name
      {
         get;
         set;
      }

      internal string LongIdentifier
      {
         get;
         set;
      }

      internal string Unit
      {
         get;
         private set;
      }

      internal double Min
      {
         get;
         private set;
      }

      internal double Max
      {
         get;
         private set;
      }

      internal string Address
      {
         get;
         private set;
      }

      internal string Datatype
      {
         get;
         private set;
      }

      private double _scaling;
      internal double Scaling
      {
         get
         {
            return _scaling;
         }
         set
         {
            _scaling = value;
         }
      }

      private double _rawValue;
      internal double RawValue
      {
         get
         {
            return _rawValue;
         }
         set
         {
            _rawValue = value;
         }
      }

      /// <summary>
      /// Computed on each get as raw times scaling, so raw 250 with scaling 0.1 gives 25. With the
      /// parameterless constructor the scaling is 0, so the result stays 0 until Scaling is set.
      /// </summary>
      internal double PhysicalValue
      {
         get
         {
            return _rawValue * _scaling;
         }
      }

      internal bool UpdateRequired
      {
         get;
         set;
      }

      internal bool IsBeingLogged
      {
         get;
         set;
      }

      internal Variable()
         : this("", "", "", 0, 0, 0, "", "")
      { }

      /// <summary>
      /// The lower and upper limits end up in Min and Max. Both flags start false, and
      /// LastUpdateTime starts at MinValue so the variable counts as never read.
      /// </summary>
      internal Variable(string _name, string _longIdentifier, string _datatype, double _scaling, double _lowerLimit, double _upperLimit, string _address, string _unit)
      {
         IsBeingLogged = false;
         UpdateRequired = false;
         Name = _name;
         LongIdentifier = _longIdentifier;
         Datatype = _datatype;
         Scaling = _scaling;
         Min = _lowerLimit;
         Max = _upperLimit;
         Address = _address;
         Unit = _unit;
         LastUpdateTime = DateTime.MinValue;
      }

      /// <summary>
      /// Accepts a value only inside the inclusive range of the named integer type, so 255 passes
      /// UBYTE and 256 fails. Only the range is checked, so -1.5 passes SBYTE. NaN fails every
      /// integer type because all its comparisons are false. Both float names accept any value, and
      /// an unknown or differently cased name returns false.
      /// </summary>
      internal static bool ValueFitsDatatype(double _value, string _datatype)
      {
         switch (_datatype)
         {
            case "UBYTE":
               if ((_value >= 0) && (255 >= _value))
                  return true;
               break;
            case "SBYTE":
               if ((_value >= -128) && (127 >= _value))
                  return true;
               break;
            case "UWORD":
               if ((_value >= 0) && (65535 >= _value))
                  return true;
               break;
            case "SWORD":
               if ((_value >= -32768) && (32767 >= _value))
                  return true;
               break;
            case "ULONG":
               if ((_value >= 0) && (4294967295 >= _value))
                  return true;
               break;
            case "SLONG":
               if ((_value >= -2147483648) && (2147483647 >= _value))
                  return true;
               break;
            case "UFLOAT":
            case "SFLOAT":
               return true;
            default:
               break;
         }

         return false;
      }
   }
}
