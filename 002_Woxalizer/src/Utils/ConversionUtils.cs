using System;
using System.Globalization;

namespace Woxalizer.Utils
{
    static class ConversionUtils
    {
        internal static string IntToHex(int number)
        {
            // Gives lowercase hexadecimal with no padding: 233 becomes "e9".
            return String.Format("{0:x}", number);
        }

        public static int HexToInt(string hexString)
        {
            return Int32.Parse(hexString,
                          NumberStyles.HexNumber);
        }

        public static char GetCharacterValue(string unicodeValue)
        {
            var sub = unicodeValue.Substring(2, 4);

            return (char)HexToInt(sub);
        }


        public static string GetUnicodeValue(char character)
        {
            var hex = IntToHex(character);
            return "\\u" + FillWithZeros(hex);
        }

        public static string GetInvariantString(object value)
        {
            if (value is float || value is double)
            {
                // The "R" format gives text that parses back to exactly the same float or double.
                return ((IFormattable) value).ToString("R", CultureInfo.InvariantCulture);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string FillWithZeros(string hexValue)
        {
            switch (hexValue.Length)
            {
                case 1:
                    return "000" + hexValue;
                case 2:
                    return "00" + hexValue;
                case 3:
                    return "0" + hexValue;
                default:
                    return hexValue;
            }
        }
    }
}
