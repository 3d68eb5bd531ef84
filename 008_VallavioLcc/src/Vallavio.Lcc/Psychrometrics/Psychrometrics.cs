/*
 * Provides moist-air conversions at a fixed pressure of 101325 Pa. It derives saturation vapour
 * pressure from temperature, uses that for moisture content, relative humidity and dew point, and
 * computes enthalpy from temperature and moisture content. Relative humidity is a fraction, not a
 * percentage.
 */
using System;

namespace Vallavio.Lcc.Psychrometrics
{
    public static class Psychrometrics
    {
        public const double RhoS = 1.2;
        public const double Cp = 1.006;
        public const double Cm = 1.86;
        public const double R = 2501.0;
        public const double Patm = 101325.0;

        private const double C1 = -5674.5359;
        private const double C2 = 6.3925247;
        private const double C3 = -0.009677843;
        private const double C4 = 0.00000062215701;
        private const double C5 = 0.0000000020747825;
        private const double C6 = -0.0000000000009484024;
        private const double C7 = 4.1635019;
        private const double C8 = -5800.2206;
        private const double C9 = 1.3914993;
        private const double C10 = -0.048640239;
        private const double C11 = 0.000041764768;
        private const double C12 = -0.000000014452093;
        private const double C13 = 6.5459673;

        /// <summary>
        /// Temperature is in °C and converted to kelvin; at or below 0 °C the coefficients C1–C7
        /// apply, and above it C8–C13.
        /// </summary>
        public static double SaturationPressure(double t)
        {
            double Tk = t + 273.15;
            if (t <= 0.0)
            {
                return Math.Exp(C1 / Tk + C2 + C3 * Tk + C4 * Tk * Tk +
                       C5 * Tk * Tk * Tk + C6 * Tk * Tk * Tk * Tk + C7 * Math.Log(Tk));
            }
            return Math.Exp(C8 / Tk + C9 + C10 * Tk + C11 * Tk * Tk +
                   C12 * Tk * Tk * Tk + C13 * Math.Log(Tk));
        }

        public static double MoistureContent(double phi, double t)
        {
            double pws = SaturationPressure(t);
            return 0.62198 * (phi * pws) / (Patm - phi * pws);
        }

        public static double RelativeHumidity(double x, double t)
        {
            double pws = SaturationPressure(t);
            // Inverts MoistureContent: solving x = 0.62198·pw/(Patm − pw) for pw gives
            // x·Patm/(0.62198 + x), and dividing by pws turns that into the fraction.
            return x * Patm / ((0.62198 + x) * pws);
        }

        public static double Enthalpy(double t, double x)
        {
            // At t = 20 and x = 0.01: 1.006·20 + 0.01·(2501 + 1.86·20) = 20.12 + 25.38 = 45.50.
            return Cp * t + x * (R + Cm * t);
        }

        public static double DewPointA(double phi, double t)
        {
            return Math.Pow(phi, 0.125) * (112.0 + 0.9 * t) + 0.1 * t - 112.0;
        }

        public static double DewPointB(double phi, double t)
        {
            double pws = SaturationPressure(t);
            // phi must be above zero, because the log of 0 is negative infinity and the division
            // below then yields NaN.
            double x = Math.Log(phi * pws / 610.78);
            return 241.88 * x / (17.558 - x);
        }

        public static double DewPoint(double phi, double t)
        {
            // DewPointA plays no part here; only the pressure-based formula sets the returned dew
            // point.
            return DewPointB(phi, t);
        }
    }
}
