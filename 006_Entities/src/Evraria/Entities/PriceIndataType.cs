/*
 * Carries pricing inputs as one string and many doubles, storing them without checks. Unset
 * doubles read 0 and exchangerType reads null.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
    [ComVisible(true)]
    public class PriceIndataType
    {
        public PriceIndataType()
        {
        }

        public string exchangerType { get; set; }

        public double MtypTP { get; set; }
        public double GlueTP { get; set; }
        public double GavelTP { get; set; }
        public double TotalBreddTP { get; set; }
        public double TotalBypassTP { get; set; }
        public double BypassTypTP { get; set; }
        public double DamperWidthTP { get; set; }
        public double StepsTP { get; set; }
        /// <summary>
        /// The Check properties are doubles rather than booleans, and no encoding of their values
        /// is enforced here.
        /// </summary>
        public double LackCheckTP { get; set; }
        public double DACheckTP { get; set; }
        public double DCCheckTP { get; set; }
        public double DamperCheckTP { get; set; }
        public double DamperTypTP { get; set; }
        public double DiscountTP { get; set; }
        public double CurrencyFactorTP { get; set; }
        /// <summary>
        /// Horisontal lacks the TP suffix of its neighbours but is stored the same way.
        /// </summary>
        public double Horisontal { get; set; }
        public double DamperAxleTypeTP { get; set; }
    }
}
