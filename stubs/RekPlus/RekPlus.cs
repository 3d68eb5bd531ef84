// Stand-in for RekPlus, the plate heat exchanger maker's calculation library, which cannot be had here.
// RekCalculator.process computes a plain plate exchanger from the Recuperator's inputs; RekCalculatorCombi.process two
// packages in series (counterflow connection), with twice the pressure drop.
// Inputs: type (0, 1 crossflow, 3.0 mm plate gap; 2 counterflow, 2.5 mm), airPressure Pa (0: from altitude m),
//   packageWidth mm, temperature_ C, relHumidity_ %, airVolume_ m3/s at inlet or stdAirVolume_ m3/s at 1.2 kg/m3.
// It computes: air density, both volumes and the mass flows (kg/h); packageHeight (mm, for 2.5 m/s face velocity, whole 50 mm, 200 to 1500),
//   packageLength (crossflow: the height; counterflow: twice it), packageD its diagonal, packageF the frame (diagonal + 60 mm);
//   face velocities; dry efficiency from NTU = 0.045 * length / (velocity * gap) on the side with the smaller flow;
//   outlet temperatures; condensation of the warm side where it falls below its dew point (then the heat follows its enthalpy
//   drop: wet efficiency and recovered power kW); humidities (g/kg, %), enthalpies (kJ/kg); pressure drops Pa of laminar channels.
// solve_bypassWidth: bypass width (mm, whole 10 mm) carrying the supply flow at the package pressure drop, written into
//   bypassCode "BP<width>-<height>-S<blinded site>-E<mounting edge>".
// Message ids: errors 1 no supply flow, 2 no exhaust flow, 3 no package width, 4 unknown type; warnings 101 / 102 supply /
//   exhaust face velocity over 3.5 m/s, 103 exhaust may freeze. status: 0 ok, 1 warnings, 2 errors (no results).
using System;
using System.Collections.Generic;

namespace RekPlus
{
    public class Message
    {
        public int id;

        public Message(int id)
        {
            this.id = id;
        }
    }

    public class Recuperator
    {
        public int type;
        public double airPressure, altitude, packageWidth;
        public byte bypassBlindedSite, bypassMountingEdgeSize;
        public double temperature_supplyIn, temperature_exhaustIn;
        public double stdAirVolume_supplyIn, airVolume_supplyIn, stdAirVolume_exhaustIn, airVolume_exhaustIn;
        public double relHumidity_supplyIn, relHumidity_exhaustIn;

        public int status;
        public List<Message> errors = new List<Message>();
        public List<Message> warnings = new List<Message>();
        public double packageHeight, packageLength, packageD, packageF;
        public string bypassCode = "";
        public double absHumidity_supplyIn, absHumidity_exhaustIn, enthalpy_supplyIn, enthalpy_exhaustIn;
        public double faceAirVelocity_supplyIn, faceAirVelocity_exhaustIn, st_faceAirVelocity_supplyIn, st_faceAirVelocity_exhaustIn;
        public double faceAirVelocity_supplyOut, faceAirVelocity_exhaustOut;
        public double pressureDrop_supplyOut, pressureDrop_exhaustOut, st_pressureDrop_supplyOut, st_pressureDrop_exhaustOut;
        public double exchangeEfficiencyWet_supply, exchangeEfficiencyWet_exhaust, exchangeEfficiencyDry_supply, exchangeEfficiencyDry_exhaust;
        public double temperature_supplyOut, temperature_exhaustOut, temperatureCond_exhaustIn, temperatureCond_supplyIn;
        public double absHumidity_supplyOut, relHumidity_supplyOut, absHumidity_exhaustOut, relHumidity_exhaustOut;
        public double enthalpy_supplyOut, enthalpy_exhaustOut, heatRecoveryWet_supply, heatRecoveryWet_exhaust;
        public double condensation_supplyOut, condensation_exhaustOut, condensation_supplyOut_gkg, condensation_exhaustOut_gkg;
        public double airVolume_supplyOut, airVolume_exhaustOut, airVolume_supplyIn_kgh, airVolume_exhaustIn_kgh;

        private static readonly string[] Inputs = { "airPressure", "altitude", "packageWidth", "temperature_supplyIn", "temperature_exhaustIn",
            "stdAirVolume_supplyIn", "airVolume_supplyIn", "stdAirVolume_exhaustIn", "airVolume_exhaustIn", "relHumidity_supplyIn", "relHumidity_exhaustIn" };

        // Inputs the calculation filled in itself; deleteResults empties them again, as the results they are.
        internal readonly List<string> derived = new List<string>();

        public void deleteResults()
        {
            foreach (var field in typeof(Recuperator).GetFields())
                if (field.FieldType == typeof(double) && (Array.IndexOf(Inputs, field.Name) < 0 || derived.Contains(field.Name)))
                    field.SetValue(this, 0.0);
            derived.Clear();
            status = 0;
            errors = new List<Message>();
            warnings = new List<Message>();
            bypassCode = "";
        }

        public void solve_bypassWidth()
        {
            if (status == 2)
                return;
            double density = Air.Density(airPressure, temperature_supplyIn);
            double velocity = 0.6 * Math.Sqrt(2.0 * pressureDrop_supplyOut / density);
            double width = Math.Ceiling(airVolume_supplyIn / (velocity * packageHeight / 1000.0) * 1000.0 / 10.0) * 10.0;
            bypassCode = "BP" + width + "-" + packageHeight + "-S" + bypassBlindedSite + "-E" + bypassMountingEdgeSize;
        }
    }

    public class RekCalculator
    {
        public void process(Recuperator r) => Air.Process(r, 1);
    }

    public class RekCalculatorCombi
    {
        public void process(Recuperator r) => Air.Process(r, 2);
    }

    internal static class Air
    {
        public static double Density(double p, double t) => p / (287.05 * (t + 273.15));

        private static double SaturationPressure(double t) =>
            t >= 0 ? 611.2 * Math.Exp(17.62 * t / (243.12 + t)) : 611.2 * Math.Exp(22.46 * t / (272.62 + t));

        private static double Moisture(double p, double t, double phi) => 0.622 * phi * SaturationPressure(t) / (p - phi * SaturationPressure(t));

        private static double RelativeHumidity(double p, double t, double x) => x * p / ((0.622 + x) * SaturationPressure(t)) * 100.0;

        private static double Enthalpy(double t, double x) => 1.006 * t + x * (2501.0 + 1.86 * t);

        private static double DewPoint(double p, double x)
        {
            double ln = Math.Log(x * p / (0.622 + x) / 611.2);
            return 243.12 * ln / (17.62 - ln);
        }

        private static double PressureDrop(double velocity, double length, double gap, int packages) =>
            packages * 0.72 * velocity * length / (gap * gap) * (1 + 0.05 * velocity);

        // Temperature efficiency of the side with the smaller flow: counterflow (type 2) or crossflow, packages in series.
        private static double Efficiency(int type, double ntu, double ratio, int packages)
        {
            bool balanced = Math.Abs(1 - ratio) < 1e-9;
            double eff = type == 2
                ? (balanced ? ntu / (1 + ntu) : (1 - Math.Exp(-ntu * (1 - ratio))) / (1 - ratio * Math.Exp(-ntu * (1 - ratio))))
                : 1 - Math.Exp(Math.Pow(ntu, 0.22) / ratio * (Math.Exp(-ratio * Math.Pow(ntu, 0.78)) - 1));
            if (packages == 1)
                return eff;
            double f = Math.Pow((1 - eff * ratio) / (1 - eff), 2);
            return balanced ? 2 * eff / (1 + eff) : (f - 1) / (f - ratio);
        }

        private static double Derive(Recuperator r, string input, double value)
        {
            r.derived.Add(input);
            return value;
        }

        public static void Process(Recuperator r, int packages)
        {
            if (r.airPressure <= 0)
                r.airPressure = Derive(r, "airPressure", 101325.0 * Math.Pow(1 - 2.25577e-5 * r.altitude, 5.2559));
            double p = r.airPressure;
            double rhoS = Density(p, r.temperature_supplyIn), rhoE = Density(p, r.temperature_exhaustIn);
            if (r.airVolume_supplyIn > 0) r.stdAirVolume_supplyIn = Derive(r, "stdAirVolume_supplyIn", r.airVolume_supplyIn * rhoS / 1.2);
            else r.airVolume_supplyIn = Derive(r, "airVolume_supplyIn", r.stdAirVolume_supplyIn * 1.2 / rhoS);
            if (r.airVolume_exhaustIn > 0) r.stdAirVolume_exhaustIn = Derive(r, "stdAirVolume_exhaustIn", r.airVolume_exhaustIn * rhoE / 1.2);
            else r.airVolume_exhaustIn = Derive(r, "airVolume_exhaustIn", r.stdAirVolume_exhaustIn * 1.2 / rhoE);
            if (!(r.airVolume_supplyIn > 0)) r.errors.Add(new Message(1));
            if (!(r.airVolume_exhaustIn > 0)) r.errors.Add(new Message(2));
            if (!(r.packageWidth > 0)) r.errors.Add(new Message(3));
            if (r.type < 0 || r.type > 2) r.errors.Add(new Message(4));
            if (r.errors.Count > 0)
            {
                r.status = 2;
                return;
            }

            double gap = r.type == 2 ? 2.5 : 3.0;
            double mS = r.airVolume_supplyIn * rhoS * 3600.0, mE = r.airVolume_exhaustIn * rhoE * 3600.0;   // kg/h
            r.airVolume_supplyIn_kgh = mS;
            r.airVolume_exhaustIn_kgh = mE;
            r.packageHeight = Math.Min(1500.0, Math.Max(200.0, Math.Ceiling(Math.Max(r.airVolume_supplyIn, r.airVolume_exhaustIn) / 2.5 / (r.packageWidth / 1000.0) * 1000.0 / 50.0) * 50.0));
            r.packageLength = r.type == 2 ? 2 * r.packageHeight : r.packageHeight;
            r.packageD = Math.Round(Math.Sqrt(r.packageHeight * r.packageHeight + r.packageLength * r.packageLength), 1);
            r.packageF = r.packageD + 60.0;
            double face = r.packageWidth * r.packageHeight / 1e6;
            r.faceAirVelocity_supplyIn = r.airVolume_supplyIn / face;
            r.faceAirVelocity_exhaustIn = r.airVolume_exhaustIn / face;
            r.st_faceAirVelocity_supplyIn = r.stdAirVolume_supplyIn / face;
            r.st_faceAirVelocity_exhaustIn = r.stdAirVolume_exhaustIn / face;

            double ratio = Math.Min(mS, mE) / Math.Max(mS, mE);
            double ntu = 0.045 * r.packageLength / ((mS <= mE ? r.faceAirVelocity_supplyIn : r.faceAirVelocity_exhaustIn) * gap);
            double eff = Efficiency(r.type, ntu, ratio, packages);
            double minFlow = Math.Min(mS, mE);
            r.exchangeEfficiencyDry_supply = eff * minFlow / mS * 100.0;
            r.exchangeEfficiencyDry_exhaust = eff * minFlow / mE * 100.0;

            double xS = Moisture(p, r.temperature_supplyIn, r.relHumidity_supplyIn / 100.0), xE = Moisture(p, r.temperature_exhaustIn, r.relHumidity_exhaustIn / 100.0);
            r.absHumidity_supplyIn = xS * 1000.0;
            r.absHumidity_exhaustIn = xE * 1000.0;
            r.enthalpy_supplyIn = Enthalpy(r.temperature_supplyIn, xS);
            r.enthalpy_exhaustIn = Enthalpy(r.temperature_exhaustIn, xE);
            r.temperatureCond_supplyIn = DewPoint(p, xS);
            r.temperatureCond_exhaustIn = DewPoint(p, xE);

            // The warm side gives heat and may condense; the cold side only warms up.
            bool exhaustWarm = r.temperature_exhaustIn >= r.temperature_supplyIn;
            double tHot = exhaustWarm ? r.temperature_exhaustIn : r.temperature_supplyIn, tCold = exhaustWarm ? r.temperature_supplyIn : r.temperature_exhaustIn;
            double xHot = exhaustWarm ? xE : xS, xCold = exhaustWarm ? xS : xE, mHot = exhaustWarm ? mE : mS, mCold = exhaustWarm ? mS : mE;
            double effHot = eff * minFlow / mHot, effCold = eff * minFlow / mCold;
            double q = effCold * mCold / 3600.0 * 1.006 * (tHot - tCold);        // dry heat, kW
            double tHotOut = tHot - effHot * (tHot - tCold), xHotOut = xHot;
            if (tHotOut < DewPoint(p, xHot))
            {
                // Wet: the warm side's heat transfer grows by its enthalpy drop over its sensible drop (half the NTU on each side);
                // it leaves saturated at the temperature that gives off that heat.
                double hHot = Enthalpy(tHot, xHot);
                double wetFactor = (hHot - Enthalpy(tHotOut, Moisture(p, tHotOut, 1.0))) / (1.006 * (tHot - tHotOut));
                q = Efficiency(r.type, ntu * 2 / (1 + 1 / Math.Max(1.0, wetFactor)), ratio, packages) * minFlow / 3600.0 * 1.006 * (tHot - tCold);
                double low = tCold, high = tHot;
                for (int i = 0; i < 60; i++)
                {
                    double mid = (low + high) / 2;
                    double hOut = Enthalpy(mid, Math.Min(xHot, Moisture(p, mid, 1.0)));
                    if (mHot / 3600.0 * (hHot - hOut) > q) low = mid; else high = mid;
                }
                tHotOut = (low + high) / 2;
                xHotOut = Math.Min(xHot, Moisture(p, tHotOut, 1.0));
            }
            double tColdOut = tCold + q / (mCold / 3600.0 * 1.006);
            double condensation = (xHot - xHotOut) * mHot;                           // kg/h

            r.temperature_supplyOut = exhaustWarm ? tColdOut : tHotOut;
            r.temperature_exhaustOut = exhaustWarm ? tHotOut : tColdOut;
            double xSOut = exhaustWarm ? xCold : xHotOut, xEOut = exhaustWarm ? xHotOut : xCold;
            r.absHumidity_supplyOut = xSOut * 1000.0;
            r.absHumidity_exhaustOut = xEOut * 1000.0;
            r.relHumidity_supplyOut = RelativeHumidity(p, r.temperature_supplyOut, xSOut);
            r.relHumidity_exhaustOut = RelativeHumidity(p, r.temperature_exhaustOut, xEOut);
            r.enthalpy_supplyOut = Enthalpy(r.temperature_supplyOut, xSOut);
            r.enthalpy_exhaustOut = Enthalpy(r.temperature_exhaustOut, xEOut);
            double span = r.temperature_exhaustIn - r.temperature_supplyIn;
            r.exchangeEfficiencyWet_supply = Math.Abs(span) > 1e-9 ? (r.temperature_supplyOut - r.temperature_supplyIn) / span * 100.0 : 0;
            r.exchangeEfficiencyWet_exhaust = Math.Abs(span) > 1e-9 ? (r.temperature_exhaustIn - r.temperature_exhaustOut) / span * 100.0 : 0;
            r.heatRecoveryWet_supply = mS / 3600.0 * (r.enthalpy_supplyOut - r.enthalpy_supplyIn);
            r.heatRecoveryWet_exhaust = mE / 3600.0 * (r.enthalpy_exhaustIn - r.enthalpy_exhaustOut);
            r.condensation_supplyOut = exhaustWarm ? 0 : condensation;
            r.condensation_exhaustOut = exhaustWarm ? condensation : 0;
            r.condensation_supplyOut_gkg = r.condensation_supplyOut / mS * 1000.0;
            r.condensation_exhaustOut_gkg = r.condensation_exhaustOut / mE * 1000.0;

            r.airVolume_supplyOut = mS / 3600.0 / Density(p, r.temperature_supplyOut);
            r.airVolume_exhaustOut = mE / 3600.0 / Density(p, r.temperature_exhaustOut);
            r.faceAirVelocity_supplyOut = r.airVolume_supplyOut / face;
            r.faceAirVelocity_exhaustOut = r.airVolume_exhaustOut / face;
            double meanS = (r.faceAirVelocity_supplyIn + r.faceAirVelocity_supplyOut) / 2, meanE = (r.faceAirVelocity_exhaustIn + r.faceAirVelocity_exhaustOut) / 2;
            r.pressureDrop_supplyOut = PressureDrop(meanS, r.packageLength, gap, packages);
            r.pressureDrop_exhaustOut = PressureDrop(meanE, r.packageLength, gap, packages);
            r.st_pressureDrop_supplyOut = PressureDrop(r.st_faceAirVelocity_supplyIn, r.packageLength, gap, packages);
            r.st_pressureDrop_exhaustOut = PressureDrop(r.st_faceAirVelocity_exhaustIn, r.packageLength, gap, packages);

            if (r.faceAirVelocity_supplyIn > 3.5) r.warnings.Add(new Message(101));
            if (r.faceAirVelocity_exhaustIn > 3.5) r.warnings.Add(new Message(102));
            if (r.temperature_exhaustOut < 0 && r.condensation_exhaustOut > 0) r.warnings.Add(new Message(103));
            r.status = r.warnings.Count > 0 ? 1 : 0;
        }
    }
}
