using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Globalization;

namespace CYBERA.Helper
{
    /// <summary>
    /// Class for conversion of values. To Be Used Everywhere.
    /// </summary>
    public class TypeConverter
    {
        /// <summary>
        /// Lock object.
        /// </summary>
        [XmlIgnore]
        public static object Lock_ToString_Double = new object();
        /// <summary>
        /// Lock object.
        /// </summary>
        [XmlIgnore]
        public static object Lock_ToString_Int = new object();
        /// <summary>
        /// Lock object.
        /// </summary>
        [XmlIgnore]
        public static object Lock_ToString_String = new object();

        /// <summary>
        /// Lock object.
        /// </summary>
        [XmlIgnore]
        public static object Lock_ToDouble = new object();

        /// <summary>
        /// Lock object.
        /// </summary>
        [XmlIgnore]
        public static object Lock_ToInt = new object();
        /// <summary>
        /// Double number corresponding to empty.
        /// </summary>
        [XmlIgnore]
        public const double Empty_Double = -2147483648;

        /// <summary>
        /// Integer number corresponding to empty.
        /// </summary>
        [XmlIgnore]
        public const int Empty_Int = -2147483647;

        /// <summary>
        /// Empty string.
        /// </summary>
        [XmlIgnore]
        public const string Empty_String = "";

        /// <summary>
        /// Convert the double to string using FI culture.
        /// </summary>
        /// <param name="value">Value to be converted.</param>
        /// <param name="decimals">Grouping decimals.</param>
        public static string ToString(double value, int decimals = 2)
        {
            lock (Lock_ToString_Double)
            {
                // If empty, then return empty string.
                if (value == Empty_Double)
                {
                    return Empty_String;
                }
                // NaN equals nothing, not even itself, so it needs its own check. It is also shown
                // as "".
                if (Double.IsNaN(value))
                {
                    return Empty_String;
                }

                // useUserOverride false ignores user settings for fi-FI. The decimal separator is
                // a comma and grouping is removed, so 1234.567 at 2 decimals gives "1234,57".
                CultureInfo culture = new CultureInfo("fi-FI", false);
                NumberFormatInfo nfi = culture.NumberFormat;
                nfi.NumberGroupSeparator = "";

                // Format to current culture.
                string text = value.ToString("N" + Convert.ToString(decimals), nfi);
                return text;
            }
        }

        /// <summary>
        /// Convert the integer to string.
        /// </summary>
        /// <param name="value">Value to be converted.</param>
        public static string ToString(int value)
        {
            // Empty_Int is int.MinValue + 1, so int.MinValue itself is still printed.
            lock (Lock_ToString_Int)
            {
                // If empty, then return empty string.
                if (value == Empty_Int)
                {
                    return Empty_String;
                }

                // Format to current culture.
                string text = value.ToString();
                // This uses the current culture, unlike the double overload.
                return text;
            }
        }

        /// <summary>
        /// Convert the number text to string using FI culture.
        /// </summary>
        /// <param name="value">Value to be converted.</param>
        /// <param name="decimals">Grouping decimals.</param>
        public static string ToString(string value, int decimals = 2)
        {
            lock (Lock_ToString_String)
            {
                double x = ToDouble(value);
                return ToString(x, decimals);
            }
        }

        /// <summary>
        /// Convert the number text to double.
        /// </summary>
        /// <param name="value">Value to be converted</param>
        public static double ToDouble(string value)
        {
            lock (Lock_ToDouble)
            {
                // Starts at the marker, so null, empty and unparsable text all return
                // Empty_Double.
                double result = Empty_Double;

                try
                {
                    // Check empty.
                    if (value == null || value.Length == 0)
                    {
                        return result;
                    }

                    // Replace comma with point.
                    string textReplaced = value.Replace(",", ".");

                    // Only allow numbers and dot.
                    Regex rgx = new Regex("[^0-9.-]");
                    // Minus signs are kept wherever they stand. "5-3" survives here and then fails
                    // to parse. Exponent letters are dropped, so "1e3" becomes "13".
                    textReplaced = rgx.Replace(textReplaced, "");

                    // Convert to double.
                    bool isParsed = false;

                    // If nothing is left after stripping, e.g. "abc", the marker is returned
                    // without logging.
                    if (textReplaced.Length > 0)
                    {
                        // InvariantCulture matches the dots produced above. NumberStyles.Any also
                        // accepts a trailing sign, so "5-" gives -5.
                        isParsed = Double.TryParse(textReplaced, NumberStyles.Any, CultureInfo.InvariantCulture, out result);

                        if (isParsed == false)
                        {
                            throw new Exception("This text can not be converted to number: " + textReplaced);
                        }

                    }
                }
                catch (Exception e)
                {
                    // A failed TryParse has set result to 0, so the marker is restored.
                    result = Empty_Double;
                    Log.Error("DRAVERIO: CYBERA.Helper.TypeConverter.ToDouble: Conversion from string launched an exception: " + e.ToString());
                }
                return result;
            }
        }

        /// <summary>
        /// Convert the number text to int.
        /// </summary>
        /// <param name="value">Value to be converted</param>
        public static int ToInt(string value)
        {
            lock (Lock_ToInt)
            {
                int result = Empty_Int;

                try
                {
                    // Check empty.
                    if (value == null)
                    {
                        return result;
                    }
                    result = Convert.ToInt32(value);
                }
                catch (Exception e)
                {
                    // The exception is logged but not rethrown, so callers see only Empty_Int.
                    Log.Error("DRAVERIO: CYBERA.Helper.TypeConverter.ToInt: Conversion from string launched an exception: " + e.ToString());
                }
                return result;
            }
        }
    }
}
