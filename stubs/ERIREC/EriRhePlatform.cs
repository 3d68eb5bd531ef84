// Stand-in for the ERIREC calculation platform (EriRhePlatformBuilder and its calculator), which cannot be had here.
// Calculate computes a plain rotary wheel model from EriRheInputData:
// - pressure: BarometricPressure (Pa) when given, else from HeightAboveSeaLevel by the standard atmosphere;
// - air flows (m3/h) or, without them, mass flows (kg/h); UseStandardAirflow takes the flows at 1.2 kg/m3;
// - face velocity: actual flow through half the wheel face, less a 10 % hub (WheelDiameter mm);
// - temperature efficiency: counterflow regenerator, NTU = 0.07 * width / (velocity * wave height) on the side with the smaller
//   capacity rate (WheelWidth 200 / 250 mm, WheelWaveHeight 1.4 / 1.6 / 1.9 / 2.5 mm); EN308 efficiency at balanced flows;
// - humidity efficiency: temperature efficiency times 0.6 (hygroscopic) or 0.9 (sorption) surface; a condensation wheel moves
//   moisture (0.15) only where the extract air's dew point lies above the supply inlet temperature;
// - outlet moisture above saturation condenses; enthalpies and relative humidities by standard psychrometrics;
// - pressure drop of laminar channels, growing with velocity; recovered powers from the mass flows;
// - EATR and OACF from PressureDifference (supply side after the wheel less extract side after it): a leakage of
//   12 * D * sqrt(|dp|) m3/h plus 0.5 % carry-over;
// - IsError with DescriptionCode E001 (no air flow), E002 (no wheel diameter), E003 (face velocity over 5.5 m/s unless
//   AllowTheoreticalCalculation).
using System;
using ERIREC.Abstracts;
using ERIREC.Entities;
using ERIREC.Entities.Public.Input;
using ERIREC.Entities.Public.Result;
using ERIREC.Enums;

namespace ERIREC.Abstracts
{
    public interface IEriRheCalculator
    {
        EriRheMResultData Calculate(EriRheInputData data);
    }
}

namespace ERIREC
{
    public class EriRhePlatformBuilder : IDisposable
    {
        public IEriRheCalculator Build() => new EriRheCalculator();

        public void Dispose()
        {
        }

        private class EriRheCalculator : IEriRheCalculator
        {
            private static readonly double[] Widths = { 200, 250 };
            private static readonly double[] WaveHeights = { 1.4, 1.6, 1.9, 2.5 };

            public EriRheMResultData Calculate(EriRheInputData data)
            {
                var result = new EriRheMResultData();
                EriRotaryInputConfiguration config = data.InputConfiguration;
                double diameter = config.Wheel.WheelDiameter;
                double width = Widths[(int)config.Wheel.WheelWidth];
                double wave = WaveHeights[(int)config.Wheel.WheelWaveHeight];

                double p = data.BarometricPressure > 0 ? data.BarometricPressure : 101325.0 * Math.Pow(1 - 2.25577e-5 * data.HeightAboveSeaLevel, 5.2559);
                result.BarometricPressure = p;
                result.HeightAboveSeaLevel = data.BarometricPressure > 0 && data.HeightAboveSeaLevel == 0
                    ? (1 - Math.Pow(p / 101325.0, 1 / 5.2559)) / 2.25577e-5 : data.HeightAboveSeaLevel;
                result.ResultConfigurationObject = new EriRotaryInputConfiguration
                {
                    Casing = config.Casing, Wheel = config.Wheel, MotorDrive = config.MotorDrive, ConfigurationType = config.ConfigurationType,
                    WheelObject = new EriRotaryWheel { WheelDiameter = diameter, WheelWaveHeightValue = wave }
                };

                double tS = data.S_Temperature, tE = data.E_Temperature;
                double rhoS = Density(p, tS), rhoE = Density(p, tE);
                double rhoFlow = data.UseStandardAirflow ? 1.2 : 0;
                double mS = data.S_Airflow > 0 ? data.S_Airflow * (rhoFlow > 0 ? rhoFlow : rhoS) : data.S_Massflow;   // kg/h
                double mE = data.E_Airflow > 0 ? data.E_Airflow * (rhoFlow > 0 ? rhoFlow : rhoE) : data.E_Massflow;
                if (mS <= 0 || mE <= 0)
                    return Error(result, "E001");
                if (diameter <= 0)
                    return Error(result, "E002");

                double faceArea = 0.5 * Math.PI * Math.Pow(diameter / 1000.0, 2) / 4.0 * 0.9;
                result.S_ActualAirflow = mS / rhoS;
                result.E_ActualAirflow = mE / rhoE;
                result.S_VelocityFace = result.S_ActualAirflow / 3600.0 / faceArea;
                result.E_VelocityFace = result.E_ActualAirflow / 3600.0 / faceArea;
                if (Math.Max(result.S_VelocityFace, result.E_VelocityFace) > 5.5 && !data.AllowTheoreticalCalculation)
                    return Error(result, "E003");

                // Temperature efficiency (capacity rates in kg/h, cp alike on both sides).
                double mMin = Math.Min(mS, mE), ratio = mMin / Math.Max(mS, mE);
                double ntu = 0.07 * width / ((mS <= mE ? result.S_VelocityFace : result.E_VelocityFace) * wave);
                double eff = Math.Abs(1 - ratio) < 1e-9 ? ntu / (1 + ntu)
                    : (1 - Math.Exp(-ntu * (1 - ratio))) / (1 - ratio * Math.Exp(-ntu * (1 - ratio)));
                double ntu308 = 0.07 * width / (result.S_VelocityFace * wave);
                result.EN308TemperatureEfficiency = ntu308 / (1 + ntu308);
                result.S_TemperatureEfficiency = eff * mMin / mS;
                result.E_TemperatureEfficiency = eff * mMin / mE;

                double xS = Moisture(p, tS, data.S_RelativeHumidity / 100.0), xE = Moisture(p, tE, data.E_RelativeHumidity / 100.0);
                double factor;
                switch (config.Wheel.WheelSurfaceType)
                {
                    case EriRheWheelSurfaceType.Hygroscopic: factor = 0.6; break;
                    case EriRheWheelSurfaceType.Sorption: factor = 0.9; break;
                    default: factor = DewPoint(p, xE) > tS ? 0.15 : 0.0; break;
                }
                result.S_HumidityEfficiency = result.S_TemperatureEfficiency * factor;
                result.E_HumidityEfficiency = result.S_HumidityEfficiency * mS / mE;

                result.S_AE_Temperature = tS + result.S_TemperatureEfficiency * (tE - tS);
                result.E_AE_Temperature = tE - result.E_TemperatureEfficiency * (tE - tS);
                double xSOut = xS + result.S_HumidityEfficiency * (xE - xS);
                double xEOut = xE - result.E_HumidityEfficiency * (xE - xS);
                double xSMax = Moisture(p, result.S_AE_Temperature, 1.0), xEMax = Moisture(p, result.E_AE_Temperature, 1.0);
                result.S_Condensation = Math.Max(0, xSOut - xSMax) * mS;
                result.E_Condensation = Math.Max(0, xEOut - xEMax) * mE;
                xSOut = Math.Min(xSOut, xSMax);
                xEOut = Math.Min(xEOut, xEMax);
                result.IsPosibilityOfFreezing = result.E_AE_Temperature < 0 && xEOut >= xEMax;

                double hS = Enthalpy(tS, xS), hE = Enthalpy(tE, xE);
                double hSOut = Enthalpy(result.S_AE_Temperature, xSOut), hEOut = Enthalpy(result.E_AE_Temperature, xEOut);
                result.S_BE_WaterContent = xS * 1000;
                result.E_BE_WaterContent = xE * 1000;
                result.S_AE_WaterContent = xSOut * 1000;
                result.E_AE_WaterContent = xEOut * 1000;
                result.S_BE_Enthalpy = hS;
                result.E_BE_Enthalpy = hE;
                result.S_AE_Enthalpy = hSOut;
                result.E_AE_Enthalpy = hEOut;
                result.S_EnthalpyEfficiency = Math.Abs(hE - hS) > 1e-9 ? (hSOut - hS) / (hE - hS) : 0;
                result.E_EnthalpyEfficiency = Math.Abs(hE - hS) > 1e-9 ? (hE - hEOut) / (hE - hS) : 0;
                result.S_AE_RelativeHumidity = RelativeHumidity(p, result.S_AE_Temperature, xSOut) * 100;
                result.E_AE_RelativeHumidity = RelativeHumidity(p, result.E_AE_Temperature, xEOut) * 100;
                result.S_AE_Massflow = mS;
                result.E_AE_Massflow = mE;
                result.S_AE_ActualAirflow = mS / Density(p, result.S_AE_Temperature);
                result.E_AE_ActualAirflow = mE / Density(p, result.E_AE_Temperature);

                result.S_PressureDrop = PressureDrop(mS / 1.2 / 3600.0 / faceArea, width, wave);
                result.E_PressureDrop = PressureDrop(mE / 1.2 / 3600.0 / faceArea, width, wave);
                result.S_PressureDropActualAirflow = PressureDrop(result.S_VelocityFace, width, wave);
                result.E_PressureDropActualAirflow = PressureDrop(result.E_VelocityFace, width, wave);

                result.S_HR_Sensible = mS / 3600.0 * 1.006 * (result.S_AE_Temperature - tS);
                result.S_HR_Total = mS / 3600.0 * (hSOut - hS);
                result.S_HR_Latent = result.S_HR_Total - result.S_HR_Sensible;
                result.E_HR_Sensible = mE / 3600.0 * 1.006 * (tE - result.E_AE_Temperature);
                result.E_HR_Total = mE / 3600.0 * (hE - hEOut);
                result.E_HR_Latent = result.E_HR_Total - result.E_HR_Sensible;

                // EN 13053 style: efficiency less the fan power (fan efficiency 0.6) the pressure drops cost.
                double fanPower = (result.S_PressureDropActualAirflow * result.S_ActualAirflow + result.E_PressureDropActualAirflow * result.E_ActualAirflow) / 3600.0 / 0.6 / 1000.0;
                double recovery = Math.Abs(result.S_HR_Sensible);
                result.EnergyEfficiency = recovery > 0 ? result.S_TemperatureEfficiency * (1 - fanPower / recovery) : 0;
                double[] classLimits = { 0.71, 0.64, 0.55, 0.45, 0.36 };
                int energyClass = Array.FindIndex(classLimits, limit => result.EnergyEfficiency >= limit);
                result.EnergyEfficiencyClass = "H" + (energyClass < 0 ? 6 : energyClass + 1);
                result.CompliesWithErP2018 = result.EN308TemperatureEfficiency >= 0.73;

                double casingArea = config.Casing.CasingWidth > 0 && config.Casing.CasingHeight > 0
                    ? config.Casing.CasingWidth * config.Casing.CasingHeight / 1e6 : Math.Pow(diameter / 1000.0 + 0.1, 2);
                result.TotalWeight = Math.PI * Math.Pow(diameter / 1000.0, 2) / 4.0 * width / 1000.0 * 80.0 + casingArea * 25.0 + 10.0;

                double leakage = 12.0 * diameter / 1000.0 * Math.Sqrt(Math.Abs(data.PressureDifference));   // m3/h
                double carryOver = 0.005;
                result.EATR = carryOver + (data.PressureDifference < 0 ? leakage / result.S_ActualAirflow : 0);
                result.OACF = data.PressureDifference > 0 ? (result.S_ActualAirflow + leakage) / result.S_ActualAirflow : 1 - result.EATR + carryOver;
                return result;
            }

            private static EriRheMResultData Error(EriRheMResultData result, string code)
            {
                result.IsError = true;
                result.DescriptionCode = code;
                return result;
            }

            private static double PressureDrop(double velocity, double width, double wave) => 0.6656 * velocity * width / (wave * wave) * (1 + 0.05 * velocity);

            private static double Density(double p, double t) => p / (287.05 * (t + 273.15));

            private static double SaturationPressure(double t) =>
                t >= 0 ? 611.2 * Math.Exp(17.62 * t / (243.12 + t)) : 611.2 * Math.Exp(22.46 * t / (272.62 + t));

            private static double Moisture(double p, double t, double phi) => 0.622 * phi * SaturationPressure(t) / (p - phi * SaturationPressure(t));

            private static double RelativeHumidity(double p, double t, double x) => x * p / ((0.622 + x) * SaturationPressure(t));

            private static double Enthalpy(double t, double x) => 1.006 * t + x * (2501.0 + 1.86 * t);

            private static double DewPoint(double p, double x)
            {
                double pw = x * p / (0.622 + x);
                double ln = Math.Log(pw / 611.2);
                return 243.12 * ln / (17.62 - ln);
            }
        }
    }
}
