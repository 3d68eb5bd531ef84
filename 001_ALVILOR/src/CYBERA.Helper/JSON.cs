using Newtonsoft.Json.Linq;

namespace CYBERA.Helper
{
    public static class JSON
    {
        public static double JObject_GetValue_Double(JObject jobject, string property)
        {
            JToken valueToken = jobject[property];
            if (valueToken == null || valueToken.Type == JTokenType.Null)
                return 0;
            double value = 0;
            if (valueToken.Type == JTokenType.String)
            {
                string valueString = (string)valueToken;
                if (valueString == null)
                    return 0;
                // Example: "3,5" has its comma turned into a dot and becomes 3.5.
                value = TypeConverter.ToDouble(valueString);
            }
            else value = (double)valueToken;
            return value;
        }
    }
}
