using System;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Globalization;


namespace CYBERA.Helper
{
    public class TypeConverter
    {
        [XmlIgnore] public static object Lock_ToString_Double = new object();
        [XmlIgnore] public static object Lock_ToString_Int = new object();
        [XmlIgnore] public static object Lock_ToString_String = new object();
        [XmlIgnore] public static object Lock_ToDouble = new object();
        [XmlIgnore] public static object Lock_ToInt = new object();
        [XmlIgnore] public static object Lock_ToEnum = new object();
        //
        // ToString:
        public static string ToString(double value, int decimals)
        {
            lock (Lock_ToString_Double)
            {
                // NaN formats as an empty string.
                if (double.IsNaN(value))
                    return "";
                System.Globalization.CultureInfo finFI = new System.Globalization.CultureInfo("fi-FI", false);
                System.Globalization.NumberFormatInfo finNumberInfo = finFI.NumberFormat;
                // A newly created culture is writable, so clearing the group separator affects
                // only this instance. Example: 1234.5 with 2 decimals gives "1234,50".
                finNumberInfo.NumberGroupSeparator = ""; // ignore high number format
                return (value.ToString("N" + System.Convert.ToString(decimals), finNumberInfo));
            }
        }
        public static string ToString(int value)
        {
            lock (Lock_ToString_Int)
            {
                return (value.ToString());
            }
        }
        public static string ToString(string value, int decimals)
        {
            lock (Lock_ToString_String)
            {
                // Example: "1 234,5" with 1 decimal is stripped to 1234.5 and formatted as
                // "1234,5".
                return TypeConverter.ToString(TypeConverter.ToDouble(value), decimals);
            }
        }
        //
        // ToDouble:
        public static bool ToDouble(string value, out double valueDouble)
        {
            try
            {
                valueDouble = TypeConverter.ToDouble(value);
                string corrected = new Regex(@"[^E0-9.+-]").Replace(value.Replace(",", "."), "");
                return (System.Double.TryParse(corrected, NumberStyles.Any, CultureInfo.InvariantCulture, out _));
            }
            catch (Exception)
            {
                valueDouble = 0.0;
                return (false);
            }
        }
        public static double ToDouble(string value)
        {
            lock (Lock_ToDouble)
            {
                double valueDouble = 0.0;
                try
                {
                    // Null or empty text returns 0 without logging.
                    if (value == null || value.Length == 0)
                        return (valueDouble);
                    string corrected = value.Replace(",", ".");
                    Regex digitsOnly = new Regex(@"[^E0-9.+-]");
                    // Example: "12,5 kg" becomes "12.5". A lowercase 'e' is stripped too; only
                    // uppercase E survives.
                    corrected = digitsOnly.Replace(corrected, "");
                    bool success = false;
                    // Text with no kept characters, such as "abc", stays 0 and is not logged.
                    if (corrected.Length > 0)
                    {
                        success = System.Double.TryParse(corrected, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out valueDouble);
                        if (success == false)
                        {
                            // Example: "1.2.3" keeps every character but fails to parse. The
                            // exception is caught below, logged, and the result is 0.
                            throw new Exception("This text can not be converted to number: " + corrected);
                        }
                    }
                }
                catch (Exception ex)
                {
                    valueDouble = 0.0;
                    Log.Error("CYBERA.Helper.TypeConverter.ToDouble: Conversion from string launched an exception: " + ex.ToString());
                }
                return (valueDouble);
            }
        }
        public static int ToInt(string value)
        {
            lock (Lock_ToInt)
            {
                int valueInt = 0;
                try
                {
                    // Convert.ToInt32 gives 0 for null. Text such as "4.2", or a value out of int
                    // range, throws and is logged, and the result is 0.
                    valueInt = System.Convert.ToInt32(value);
                }
                catch (Exception ex)
                {
                    Log.Error("CYBERA.Helper.TypeConverter.ToInt: Conversion from string launched an exception: " + ex.ToString());
                }
                return (valueInt);
            }
        }
        public static bool ToEnum<TEnum>(string value, out TEnum convertedEnumValue) where TEnum : struct, IComparable
        {
            lock (Lock_ToEnum)
            {
                // TryParse also accepts numeric text such as "7", so IsDefined is needed to reject
                // values that have no named member.
                bool converted = Enum.TryParse<TEnum>(value, out TEnum enumValue);
                bool defined = false;
                if (converted)
                {
                    defined = Enum.IsDefined(typeof(TEnum), enumValue);
                }
                // The out value is set even when false is returned: it holds the parsed number
                // when that number is undefined, and default(TEnum) when parsing failed.
                convertedEnumValue = enumValue;
                if (converted && defined)
                {
                    return (true);
                }
                else
                {
                    return (false);
                }
            }
        }
    }
}
