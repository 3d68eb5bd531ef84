// Stand-in for Ekocoil_Coils, the COM class of the coil maker's ActiveX DLL (Ekocoil_Coils_ActiveX_DLL), which cannot be had here.
// It holds the 68 values its caller sets and reads; Laske_Lamellipatterit ("calculate finned coils") reads, for coil i = 1, 2:
//   ILTVIRi air volume flow m3/s, TULITi air inlet C, TULIKi air inlet relative humidity %, TULNTi / LAHNTi fluid in / out C,
//   NETVIRi fluid flow l/s, OTKOi / OTPIi finned height / length mm, RIVISYYSi rows, KIERROTi circuits, LAJAi fin spacing mm,
//   MaxNEPAHi fluid pressure drop limit kPa (0: none); siirtoaine the fluid (0 water, 1 ethylene, 2 propylene glycol) with
//   LIUPI its glycol content %; TOIMINTA the mode: 0 each coil with air flow alone, 1 a run-around pair (coil 1 in the
//   extract air, coil 2 in the supply air, one fluid loop of NETVIR1).
// It computes a plain dry heat balance: air-side NTU = 30 W/m2K * sqrt(face velocity) * fin surface / air capacity rate, counterflow
//   effectiveness; alone, the coil runs at the mean fluid temperature: TEHOi capacity kW, LAHITi air outlet, and the fluid flow
//   from the fluid temperature difference (NETVIRi l/s, NEMVIR1 kg/s) or, where fluid in and out are equal, the missing fluid
//   outlet LAHNTi from NETVIRi; LAHIKi outlet humidity; ILNOPi face velocity m/s, NENOPi tube velocity (10 mm tubes, 25 mm pitch),
//   ILPAHi Pa and NEPAHi kPa growing with velocity, NESTETILAVUUSi l and PAINOi kg from the geometry.
//   In a pair the loop is solved for both coils and HYOTYSUHDE is the supply air temperature efficiency.
// VIRHEKOODI: 0, or 1 no air flow, 2 missing geometry, 3 no fluid flow nor fluid temperature difference, 4 fluid pressure drop
//   over MaxNEPAH. Every other value is kept as it was set.
using System;

namespace Ekocoil_Coils_ActiveX_DLL
{
    public class Ekocoil_Coils
    {
        public float ALIJAAHTYMINEN1 { get; set; }
        public float dPK1 { get; set; }
        public float HOYLA1 { get; set; }
        public float HYOTYSUHDE { get; set; }
        public float ILNOP1 { get; set; }
        public float ILNOP2 { get; set; }
        public float ILPAH1 { get; set; }
        public float ILPAH2 { get; set; }
        public float ILTVIR1 { get; set; }
        public float ILTVIR2 { get; set; }
        public short KATISYYS1 { get; set; }
        public float KIERROT1 { get; set; }
        public float KIERROT2 { get; set; }
        public float LAHIJ1 { get; set; }
        public float LAHIJ2 { get; set; }
        public float LAHIK1 { get; set; }
        public float LAHIK2 { get; set; }
        public float LAHIT1 { get; set; }
        public float LAHIT2 { get; set; }
        public float LAHNT1 { get; set; }
        public float LAHNT2 { get; set; }
        public float LAJA1 { get; set; }
        public float LAJA2 { get; set; }
        public float LAMELLITYYPPI1 { get; set; }
        public float LAMELLITYYPPI2 { get; set; }
        public float LAULA1 { get; set; }
        public float LIUPI { get; set; }
        public short LTORYHMANRO { get; set; }
        public float MaxNEPAH1 { get; set; }
        public float MaxNEPAH2 { get; set; }
        public float NEMVIR1 { get; set; }
        public float NENOP1 { get; set; }
        public float NENOP2 { get; set; }
        public float NEPAH1 { get; set; }
        public float NEPAH2 { get; set; }
        public float NESTETILAVUUS1 { get; set; }
        public float NESTETILAVUUS2 { get; set; }
        public float NETVIR1 { get; set; }
        public float NETVIR2 { get; set; }
        public float OTKO1 { get; set; }
        public float OTKO2 { get; set; }
        public float OTPI1 { get; set; }
        public float OTPI2 { get; set; }
        public float PAINO1 { get; set; }
        public float PAINO2 { get; set; }
        public short PINNOITUS1 { get; set; }
        public float PUTYH1 { get; set; }
        public float PUTYH2 { get; set; }
        public short PUTYH_TYYPPI1 { get; set; }
        public float RIVISYYS1 { get; set; }
        public float RIVISYYS2 { get; set; }
        public short siirtoaine { get; set; }
        public float TEHO1 { get; set; }
        public float TEHO2 { get; set; }
        public float TKAASU1 { get; set; }
        public float TLAUHDE1 { get; set; }
        public short TOIMINTA { get; set; }
        public float TULIJ1 { get; set; }
        public float TULIJ2 { get; set; }
        public float TULIK1 { get; set; }
        public float TULIK2 { get; set; }
        public float TULISTUS1 { get; set; }
        public float TULIT1 { get; set; }
        public float TULIT2 { get; set; }
        public float TULNT1 { get; set; }
        public float TULNT2 { get; set; }
        public float Versionumero { get; set; }
        public float VIRHEKOODI { get; set; }

        private const double Tube = 0.010, Pitch = 0.025;

        public void Laske_Lamellipatterit()
        {
            VIRHEKOODI = 0;
            if (TOIMINTA == 1)
            {
                CalculatePair();
                return;
            }
            CalculateAlone(1);
            if (ILTVIR2 > 0)
                CalculateAlone(2);
        }

        private void CalculateAlone(int i)
        {
            if (!Geometry(i, out double airRate, out double ntu))
                return;
            FluidProperties(out double cp, out double density);
            double tAir = Get("TULIT", i), tIn = Get("TULNT", i), tOut = Get("LAHNT", i);
            bool givenFlow = Math.Abs(tIn - tOut) < 0.1;
            if (givenFlow && Get("NETVIR", i) <= 0)
            {
                VIRHEKOODI = 3;
                return;
            }
            double capacity, fluidMass;
            if (givenFlow)
            {
                fluidMass = Get("NETVIR", i) * density / 1000.0;
                capacity = Exchange(ntu, airRate, fluidMass * cp) * (tIn - tAir);
                Set("LAHNT", i, tIn - capacity / (fluidMass * cp));
            }
            else
            {
                capacity = Effectiveness(ntu, 0) * airRate * ((tIn + tOut) / 2.0 - tAir);
                fluidMass = Math.Abs(capacity) / (cp * Math.Abs(tIn - tOut));
            }
            Results(i, capacity, airRate, fluidMass, density);
        }

        private void CalculatePair()
        {
            if (!Geometry(1, out double airRate1, out double ntu1) || !Geometry(2, out double airRate2, out double ntu2))
                return;
            FluidProperties(out double cp, out double density);
            double fluidMass = NETVIR1 * density / 1000.0;
            if (fluidMass <= 0)
            {
                VIRHEKOODI = 3;
                return;
            }
            double fluidRate = fluidMass * cp;
            double exchange1 = Exchange(ntu1, airRate1, fluidRate), exchange2 = Exchange(ntu2, airRate2, fluidRate);
            double toExtract = (TULIT1 + TULIT2) / 2.0, q1 = 0, q2 = 0;
            for (int n = 0; n < 200; n++)
            {
                q1 = exchange1 * (TULIT1 - toExtract);       // extract air to the loop
                double toSupply = toExtract + q1 / fluidRate;
                q2 = exchange2 * (toSupply - TULIT2);        // loop to the supply air
                toExtract = toSupply - q2 / fluidRate;
            }
            TULNT1 = (float)toExtract;
            TULNT2 = LAHNT1 = (float)(toExtract + q1 / fluidRate);
            LAHNT2 = (float)toExtract;
            NETVIR2 = NETVIR1;
            Results(1, -q1, airRate1, fluidMass, density);
            Results(2, q2, airRate2, fluidMass, density);
            HYOTYSUHDE = Math.Abs(TULIT1 - TULIT2) > 1e-6 ? (LAHIT2 - TULIT2) / (TULIT1 - TULIT2) : 0;
        }

        // Air capacity rate kW/K and air-side NTU of coil i; false (with VIRHEKOODI) where it can't be calculated.
        private bool Geometry(int i, out double airRate, out double ntu)
        {
            double air = Get("ILTVIR", i), face = Get("OTKO", i) * Get("OTPI", i) / 1e6;
            airRate = 1.2 * air * 1.006;
            ntu = 0;
            if (air <= 0)
                VIRHEKOODI = 1;
            else if (face <= 0 || Get("RIVISYYS", i) <= 0 || Get("KIERROT", i) <= 0 || Get("LAJA", i) <= 0)
                VIRHEKOODI = 2;
            else
                ntu = Surface(i) * 30.0 * Math.Sqrt(air / face) / 1000.0 / airRate;
            return VIRHEKOODI == 0;
        }

        private double Surface(int i) => Get("OTKO", i) * Get("OTPI", i) / 1e6 * Get("RIVISYYS", i) * Pitch * 2.0 / (Get("LAJA", i) / 1000.0);

        // Heat per kelvin of inlet difference (kW/K) between the air and a fluid of the given capacity rate.
        private static double Exchange(double ntu, double airRate, double fluidRate)
        {
            double cMin = Math.Min(airRate, fluidRate);
            return Effectiveness(ntu * airRate / cMin, cMin / Math.Max(airRate, fluidRate)) * cMin;
        }

        private static double Effectiveness(double ntu, double ratio) =>
            ratio < 1e-9 ? 1 - Math.Exp(-ntu)
            : Math.Abs(1 - ratio) < 1e-9 ? ntu / (1 + ntu)
            : (1 - Math.Exp(-ntu * (1 - ratio))) / (1 - ratio * Math.Exp(-ntu * (1 - ratio)));

        private void FluidProperties(out double cp, out double density)
        {
            double glycol = siirtoaine == 0 ? 0 : LIUPI;
            cp = 4.19 - (siirtoaine == 2 ? 0.012 : 0.0163) * glycol;
            density = 1000.0 + (siirtoaine == 2 ? 0.8 : 1.4) * glycol;
        }

        private void Results(int i, double capacity, double airRate, double fluidMass, double density)
        {
            double height = Get("OTKO", i) / 1000.0, length = Get("OTPI", i) / 1000.0, rows = Get("RIVISYYS", i);
            double face = height * length, velocity = Get("ILTVIR", i) / face;
            double tubes = rows * height / Pitch, tubeArea = Math.PI * Tube * Tube / 4.0;
            double fluidVelocity = fluidMass / density / (Get("KIERROT", i) * tubeArea);
            double circuitLength = tubes * length / Get("KIERROT", i);
            double tAirIn = Get("TULIT", i), tAirOut = tAirIn + capacity / airRate;
            double glycol = siirtoaine == 0 ? 0 : LIUPI;

            Set("TEHO", i, capacity);
            Set("LAHIT", i, tAirOut);
            Set("LAHIK", i, Math.Min(100.0, Get("TULIK", i) * Saturation(tAirIn) / Saturation(tAirOut)));   // same moisture, dry coil
            Set("NETVIR", i, fluidMass / density * 1000.0);
            if (i == 1)
                NEMVIR1 = (float)fluidMass;
            Set("ILNOP", i, velocity);
            Set("NENOP", i, fluidVelocity);
            Set("ILPAH", i, 12.0 * rows * Math.Pow(velocity, 1.7));
            Set("NEPAH", i, 0.03 * (1 + 0.03 * glycol) * circuitLength / Tube * density * fluidVelocity * fluidVelocity / 2.0 / 1000.0);
            Set("NESTETILAVUUS", i, tubes * length * tubeArea * 1000.0);
            Set("PAINO", i, tubes * length * 0.3 + face * rows * Pitch * 0.00012 / (Get("LAJA", i) / 1000.0) * 2700.0 + 5.0 * 2 * (height + length));
            if (Get("MaxNEPAH", i) > 0 && Get("NEPAH", i) > Get("MaxNEPAH", i))
                VIRHEKOODI = 4;
        }

        private static double Saturation(double t) => 611.2 * Math.Exp(17.62 * t / (243.12 + t));

        private float Get(string name, int i) => (float)GetType().GetProperty(name + i).GetValue(this);

        private void Set(string name, int i, double value) => GetType().GetProperty(name + i).SetValue(this, (float)value);
    }
}
