/*
 * Holds ten read-write double values as a COM-visible data object with no logic linking them, so
 * callers fill and read each one independently and any value, including negative numbers or NaN,
 * is stored as given.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
    /// <summary>
    /// ComVisible(true) exposes this public class and its public members to COM clients.
    /// </summary>
    [ComVisible(true)]
    public class PriceOutdataType
    {
        public double PriceTP {
            get;
            set;
        }

        public double PriceBypassTP {
            get;
            set;
        }

        public double DPriceTP {
            get;
            set;
        }

        public double CustomerPriceTP {
            get;
            set;
        }

        public double CustBPriceTP {
            get;
            set;
        }

        public double CustDPriceTP {
            get;
            set;
        }

        public double TotalBypassTP {
            get;
            set;
        }

        public double AntalModulerTP {
            get;
            set;
        }

        public double WeightInPriceTP {
            get;
            set;
        }

        public double DamperWeightInPriceTP {
            get;
            set;
        }

        /// <summary>
        /// COM clients need this public parameterless constructor to create instances, and since it
        /// sets nothing every property starts at 0.0.
        /// </summary>
        public PriceOutdataType()
        {
        }
    }
}
