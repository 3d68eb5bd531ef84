/*
 * Groups sixteen double values into a COM-visible data object with no computation or checks, so
 * related pairs such as Eff_HotTP and Eff_ColdTP agree only if the code that sets them keeps them
 * so.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
    [ComVisible(true)]
    public class WheelOutdataType
    {
        public double EffTP {
            get;
            set;
        }

        public double Temp_Coldout_TP {
            get;
            set;
        }

        public double Temp_Hotut_TP {
            get;
            set;
        }

        public double CrCmin_TPh {
            get;
            set;
        }

        public double Cmin_Cmax_TP {
            get;
            set;
        }

        public double Wheelmass_TP {
            get;
            set;
        }

        public double Pressure_Drop_HotTP {
            get;
            set;
        }

        public double Pressure_Drop_coldTP {
            get;
            set;
        }

        public double Varm_HastighetTP {
            get;
            set;
        }

        public double Kall_HastighetTP {
            get;
            set;
        }

        public double Effect_TP {
            get;
            set;
        }

        public double Eff_HotTP {
            get;
            set;
        }

        public double Eff_ColdTP {
            get;
            set;
        }

        public double RHtlutTP {
            get;
            set;
        }

        /// <summary>
        /// Weight and Wheelmass_TP are separate properties that nothing here links, so each must be
        /// set on its own.
        /// </summary>
        public double Weight {
            get;
            set;
        }

        /// <summary>
        /// length is lowercase unlike the other properties, so reflection or serialization code
        /// that finds it by name must match that spelling.
        /// </summary>
        public double length {
            get;
            set;
        }

        /// <summary>
        /// COM clients need this public parameterless constructor to create instances, and every
        /// property starts at 0.0.
        /// </summary>
        public WheelOutdataType()
        {
        }
    }
}
