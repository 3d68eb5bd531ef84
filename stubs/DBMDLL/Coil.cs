// Stand-in for DBMDLL.Coil, the coil maker's calculation DLL, which cannot be had here.
// Plain water coil heat balance (dry coil, effectiveness-NTU with the air side as the smaller capacity rate).
// Reads q (100 entries, the rest ignored):
//   q[0] tube type (2 = 12.45 mm tube, else 16.45 mm), q[1] air volume flow m3/h, q[2] air inlet temperature C,
//   q[3] fluid inlet temperature C, q[4] fluid outlet temperature C, q[5] finned height mm, q[6] finned length mm,
//   q[7] rows, q[8] fin spacing mm, q[9] circuits.
// ClCoil returns 0, or 1 without air flow, 2 with a missing geometry, 3 when fluid in and out are equal.
// vRis: [0] capacity kW (negative when cooling), [1] air outlet temperature C, [2] fluid flow l/s, [3] air face velocity m/s,
//   [4] air pressure drop Pa, [5] fluid velocity m/s, [6] fluid pressure drop kPa, [7] outer surface m2, [8] fluid volume l,
//   [9] air mass flow kg/s.
// CoilDesc: tube-rows-height x length-fin spacing-circuits. CollInput / CollOutput: the smallest header size (DN) that carries
// the fluid volume flow at its inlet / outlet temperature at 1.5 m/s at most.
using System;

namespace DBMDLL
{
    public class Coil
    {
        private static readonly int[] HeaderSizes = { 15, 20, 25, 32, 40, 50, 65, 80, 100, 125 };

        public string CoilDesc { get; private set; } = "";
        public string CollInput { get; private set; } = "";
        public string CollOutput { get; private set; } = "";
        public double[] vRis { get; private set; } = new double[10];

        public int ClCoil(double[] q)
        {
            vRis = new double[10];
            CollInput = CollOutput = "";
            double tube = q[0] == 2 ? 12.45 : 16.45;
            double airFlow = q[1] / 3600.0, tAirIn = q[2], tFluidIn = q[3], tFluidOut = q[4];
            double height = q[5] / 1000.0, length = q[6] / 1000.0, rows = q[7], finSpacing = q[8] / 1000.0, circuits = q[9];
            CoilDesc = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}R-{2}x{3}-{4:0.0}-{5}C",
                q[0] == 2 ? 12 : 16, rows, q[5], q[6], q[8], circuits);

            if (airFlow <= 0)
                return 1;
            if (height <= 0 || length <= 0 || rows <= 0 || finSpacing <= 0 || circuits <= 0)
                return 2;
            if (Math.Abs(tFluidIn - tFluidOut) < 0.1)
                return 3;

            double face = height * length;
            double velocity = airFlow / face;
            double surface = face * rows * 0.025 * 2.0 / finSpacing;
            double ua = surface * 30.0 * Math.Sqrt(velocity) / 1000.0;          // kW/K
            double airMass = 1.2 * airFlow;
            double airRate = airMass * 1.006;                                   // kW/K
            double effectiveness = 1.0 - Math.Exp(-ua / airRate);
            double capacity = effectiveness * airRate * ((tFluidIn + tFluidOut) / 2.0 - tAirIn);
            double fluidMass = Math.Abs(capacity) / (4.19 * Math.Abs(tFluidIn - tFluidOut));   // kg/s
            double tubeArea = Math.PI * Math.Pow(tube / 1000.0, 2) / 4.0;
            double fluidVelocity = fluidMass / 1000.0 / (circuits * tubeArea);
            double tubes = rows * height / (tube * 0.0025);                    // tube pitch 2.5 diameters
            double circuitLength = tubes * length / circuits;

            vRis[0] = capacity;
            vRis[1] = tAirIn + capacity / airRate;
            vRis[2] = fluidMass / WaterDensity((tFluidIn + tFluidOut) / 2.0) * 1000.0;
            vRis[3] = velocity;
            vRis[4] = 12.0 * rows * Math.Pow(velocity, 1.7);
            vRis[5] = fluidVelocity;
            vRis[6] = 0.03 * circuitLength / (tube / 1000.0) * 1000.0 * fluidVelocity * fluidVelocity / 2.0 / 1000.0;
            vRis[7] = surface;
            vRis[8] = tubes * length * tubeArea * 1000.0;
            vRis[9] = airMass;

            CollInput = Header(fluidMass / WaterDensity(tFluidIn));
            CollOutput = Header(fluidMass / WaterDensity(tFluidOut));
            return 0;
        }

        private static double WaterDensity(double t) => 1000.0 - 0.0042 * Math.Pow(t - 4.0, 2);

        private static string Header(double volumeFlow)
        {
            foreach (int dn in HeaderSizes)
                if (volumeFlow / (Math.PI * Math.Pow(dn / 1000.0, 2) / 4.0) <= 1.5)
                    return "DN" + dn;
            return "DN" + HeaderSizes[HeaderSizes.Length - 1];
        }
    }
}
