/*
 * Holds twelve double values and one double array as a COM-visible data object with no validation,
 * whose members callers set and read independently.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
    [ComVisible(true)]
    public class TestNewProperties
    {
        public double Tflbase {
            get;
            set;
        }

        public double Ttlbase {
            get;
            set;
        }

        public double Thigh {
            get;
            set;
        }

        public double Tlow {
            get;
            set;
        }

        public double Tlow2 {
            get;
            set;
        }

        public double Thigh2 {
            get;
            set;
        }

        public double Entalpit2 {
            get;
            set;
        }

        public double Testning {
            get;
            set;
        }

        public double Totentalpif {
            get;
            set;
        }

        /// <summary>
        /// Xut starts as null, and the setter keeps the reference it receives, so later changes the
        /// caller makes to that array show through this property.
        /// </summary>
        public double[] Xut {
            get;
            set;
        }

        public double Psatf {
            get;
            set;
        }

        public double Entalpif2 {
            get;
            set;
        }

        public double Testning2 {
            get;
            set;
        }

        /// <summary>
        /// COM needs this public parameterless constructor to create instances; it sets nothing, so
        /// the doubles start at 0.0.
        /// </summary>
        public TestNewProperties()
        {
        }
    }
}
