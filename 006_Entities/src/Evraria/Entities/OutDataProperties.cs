/*
 * Holds a flat set of double results and performs no computation, validation or unit conversion.
 * Every property reads 0 until a caller assigns it.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
    /// <summary>
    /// ComVisible(true) exposes the public parameterless constructor and the properties to COM
    /// clients, which need that constructor to create instances.
    /// </summary>
    [ComVisible(true)]
    public class OutDataProperties
    {
        public OutDataProperties()
        {
        }

        public double Toc { get; set; }
        public double RHoc { get; set; }
        public double dPoc { get; set; }
        public double Tow { get; set; }
        public double RHow { get; set; }
        public double dPow { get; set; }
        public double EtW { get; set; }
        public double c { get; set; }
        public double Power { get; set; }
        public double PowerSense { get; set; }
        public double EtC { get; set; }
        public double ByPassWidth { get; set; }
        public double TCond { get; set; }
        /// <summary>
        /// errorCode is stored as a double, not an integer type, and nothing here checks or
        /// interprets its value.
        /// </summary>
        public double errorCode { get; set; }
        public double Weight { get; set; }
        public double VarmHastighet { get; set; }
        public double KallHastighet { get; set; }
        public double VarmHastighetFront { get; set; }
        public double KallHastighetFront { get; set; }
        public double dPocNorm { get; set; }
        public double dpowNorm { get; set; }
    }
}
