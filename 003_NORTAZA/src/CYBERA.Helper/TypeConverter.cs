using System;
using System.Globalization;
using System.Xml.Serialization;

namespace CYBERA.Helper
{
    /// <summary>
    /// Converts between text and numbers. The Empty_* values mark "no value" in both directions.
    /// </summary>
    public class TypeConverter
    {
        #region Constants

        /// <summary>
        /// Marker for a missing double. ToString(double, int) turns it back into "". It is one
        /// below Empty_Int, so the two markers are not interchangeable.
        /// </summary>
        [XmlIgnore] public const double Empty_Double = -2147483648;
        [XmlIgnore] public const int Empty_Int = -2147483647;
        [XmlIgnore] public const string Empty_String = "";

        #endregion Constants

        #region ToString-Overrides

        [XmlIgnore] public static object Lock_ToString_Double = new object();
        [XmlIgnore] public static object Lock_ToString_Int = new object();
        [XmlIgnore] public static object Lock_ToString_String = new object();

        #endregion ToString-Overrides

        #region ToString-methods

        public static string ToString(double value, int decimals)
        {
            lock (Lock_ToString_Double)
            {
                if (value == Empty_Double) { return Empty_String; }
                else if (double.IsNaN(value)) { return Empty_String; }
                else
                {
                    // Finnish formatting gives a comma as decimal separator and grouping is
                    // removed, so 1234.5 with 1 decimal becomes "1234,5".
                    NumberFormatInfo format = new CultureInfo("fi-FI", false).NumberFormat;
                    format.NumberGroupSeparator = "";
                    return value.ToString("N" + Convert.ToString(decimals), format);
                }
            }
        }

        public static string ToString(int value)
        {
            lock (Lock_ToString_Int)
            {
                if (value == Empty_Int) { return Empty_String; }
                else { return value.ToString(); }
            }
        }

        public static string ToString(string value, int decimals)
        {
            lock (Lock_ToString_String)
            {
                return ToString(ToDouble(value), decimals);
            }
        }

        #endregion  ToString-methods

        #region ToDouble-, ToInt-method

        [XmlIgnore] public static object Lock_ToDouble = new object();
        [XmlIgnore] public static object Lock_ToInt = new object();

        public static double ToDouble(string value)
        {
            lock (Lock_ToDouble)
            {
                double d = Empty_Double;
                try
                {
                    if (value == null || value.Length == 0) { return d; }
                    else
                    {
                        // Commas become dots, then everything except digits, dots and minus is
                        // dropped. "12,5 m" parses as 12.5, but "1.234,5" becomes "1.234.5" and
                        // fails.
                        string sValue = value.Replace(",", ".");
                        System.Text.RegularExpressions.Regex regularExp = new System.Text.RegularExpressions.Regex("[^0-9.-]");
                        sValue = regularExp.Replace(sValue, "");
                        // Text with nothing left after stripping, such as "abc", keeps the marker
                        // and logs nothing.
                        if (sValue.Length > 0)
                        {
                            bool result = Double.TryParse(sValue, NumberStyles.Any, CultureInfo.InvariantCulture, out d);
                            if (result == false)
                            {
                                throw new System.Exception("This text can not be converted to number: " + sValue);
                            }
                        }
                    }
                }
                catch (System.Exception exp)
                {
                    // A failed TryParse has set d to 0, so the marker is restored here.
                    d = Empty_Double;
                    Log.Error("DRAVERIO: CYBERA.Helper.TypeConverter.ToDouble: Conversion from string launched an exception: " + exp.ToString());
                }
                return d;
            }
        }

        public static int ToInt(string value)
        {
            lock (Lock_ToInt)
            {
                int i = Empty_Int;
                try
                {
                    if (value == null) { return i; }
                    i = System.Convert.ToInt32(value);
                }
                catch (System.Exception exp)
                {
                    Log.Error("DRAVERIO: CYBERA.Helper.TypeConverter.ToInt: Conversion from string launched an exception: " + exp.ToString());

                }
                return i;
            }
        }

        #endregion ToDouble-, ToInt-method


    }
}
