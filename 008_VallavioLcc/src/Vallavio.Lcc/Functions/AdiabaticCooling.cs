/*
 * Models indirect adiabatic cooling: the exhaust air is humidified towards saturation at constant
 * enthalpy, and a wrapped heat-recovery function then cools the outdoor air with that colder
 * exhaust. The heat-recovery function runs twice on the same HourlyState. The first run uses the
 * untouched exhaust to get a baseline t22, and the second uses the humidified exhaust. Both runs
 * read tETA_j and xETA_j and write t22_j. If the baseline already meets the target, the component
 * reports zero load. Otherwise it derives cooling power, water use and pump power, and overwrites
 * t22_j and x22_j with its own results.
 */
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;
using System;

namespace Vallavio.Lcc.Functions
{
    public class AdiabaticCooling : IComponentFunction
    {
        /// <summary>
        /// Run twice per Execute. It must read the exhaust state from tETA_j/xETA_j and leave its
        /// outlet temperature in state.t22_j.
        /// </summary>
        private readonly IComponentFunction _heatRecoveryFunction;

        public AdiabaticCooling(IComponentFunction heatRecoveryFunction)
        {
            _heatRecoveryFunction = heatRecoveryFunction ?? throw new ArgumentNullException(nameof(heatRecoveryFunction));
        }

        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double savedTETA = state.tETA_j;
            double savedXETA = state.xETA_j;
            double x1 = state.xETA_j;
            // With the exhaust fan before heat recovery, the fan rise dtFAN1_j is added to get the
            // air entering the humidifier. t1 feeds only the enthalpy and the saturation search.
            double t1 = ahu.ExhaustFanPosition == ExhaustFanPosition.BeforeHeatRecovery
                ? state.tETA_j + state.dtFAN1_j
                : state.tETA_j;
            double toda = state.tODA_j;
            double xoda = state.xODA_j;
            double hh = ahu.EtaHNom;

            state.Trace?.AppendLine(string.Format("[ADC] Inputs: t1={0:F2} °C, x1={1:F6} kg/kg, tODA={2:F2} °C, hh={3:F2}, EFP={4}  {{Annex 4.8, p.78}}",
                t1, x1, state.tODA_j, hh, ahu.ExhaustFanPosition));

            state.tETA_j = savedTETA;
            state.xETA_j = savedXETA;
            // Baseline run without humidification. Its t22_j decides below whether cooling is
            // needed at all.
            _heatRecoveryFunction.Execute(state, ahu);
            double t22_base = state.t22_j;
            state.Trace?.AppendLine(string.Format("[ADC] HR baseline: t22={0:F2} °C", t22_base));

            double tTarget = state.tSUP_j - state.dtFAN2_j;
            // Cooling is needed only when both outdoor air and the baseline outlet are warmer than
            // tTarget. For example, tSUP=18 and dtFAN2=1 give tTarget=17, so tODA=16 skips.
            if (!(state.tODA_j > tTarget && t22_base > tTarget))
            {
                state.Trace?.AppendLine(string.Format("[ADC] SKIP: HR alone sufficient — t22={0:F2} °C <= tTarget={1:F2} °C", t22_base, tTarget));
                state.Trace?.AppendLine(string.Format("[ADC] → Output: t22={0:F2} °C, x22={1:F6} kg/kg, PAC=0 kW, Wc=0 kg/h (SKIP)", state.t22_j, state.x22_j));
                // The skip path passes the baseline heat-recovery outlet through unchanged.
                state.tADC_out_j = state.t22_j;
                state.xADC_out_j = state.x22_j;
                state.PAC_j = 0;
                state.Wc_adc_j = 0;
                state.Pel_pump_adc_j = 0;
                return;
            }

            double h1 = Psychrometrics.Psychrometrics.Enthalpy(t1, x1);
            // Adiabatic humidification keeps enthalpy h1 fixed, so the saturation point is the
            // temperature whose saturated air has enthalpy h1.
            double tSat = FindSaturationTemperature(h1, t1);
            double xSat = Psychrometrics.Psychrometrics.MoistureContent(1.0, tSat);

            state.Trace?.AppendLine(string.Format("[ADC] Saturation: h1={0:F2} kJ/kg, t_sat={1:F2} °C, x_sat={2:F6} kg/kg  {{Annex 4.8, p.80}}", h1, tSat, xSat));

            // EtaHNom sets how far the exhaust moves towards saturation: 1 reaches xSat and 0
            // leaves x1. The uncorrected value is kept for pump scaling.
            double xEHA = hh * (xSat - x1) + x1;
            double xEHA_orig = xEHA;
            // Solves h1 = Cp·t + x·(R + Cm·t) for t at the new moisture content.
            double tEHA = (h1 - xEHA * R) / (Cp + xEHA * Cm);

            state.Trace?.AppendLine(string.Format("[ADC]   Humidified exhaust: x2={0:F6} kg/kg, t2={1:F2} °C", xEHA, tEHA));

            // Removes the fan rise again so the heat-recovery function sees tETA_j in its expected
            // form. These humidified values stay in state after Execute returns.
            if (ahu.ExhaustFanPosition == ExhaustFanPosition.BeforeHeatRecovery)
            {
                state.tETA_j = tEHA - state.dtFAN1_j;
            }
            else
            {
                state.tETA_j = tEHA;
            }
            state.xETA_j = xEHA;

            _heatRecoveryFunction.Execute(state, ahu);
            double t22_ac = state.t22_j;
            state.Trace?.AppendLine(string.Format("[ADC]   HR with ADC: t22={0:F2} °C", t22_ac));

            // On overshoot, the exhaust temperature is raised so the outlet lands on tTarget,
            // assuming the same effectiveness. Heat recovery is not re-run.
            if (t22_ac < tTarget)
            {
                double etaT = 0;
                if (Math.Abs(tEHA - toda) > 1e-10)
                {
                    etaT = (t22_ac - toda) / (tEHA - toda);
                }
                if (etaT > 1e-10)
                {
                    // For example, toda=30, tEHA=20 and t22_ac=22 give etaT=0.8. With tTarget=24,
                    // tEHA becomes 30+(24−30)/0.8=22.5.
                    tEHA = toda + (tTarget - toda) / etaT;
                    t22_ac = tTarget;
                    // Moisture content with enthalpy h1 at the corrected temperature, which means
                    // less humidification.
                    xEHA = (h1 - Cp * tEHA) / (R + Cm * tEHA);
                    state.Trace?.AppendLine(string.Format("[ADC]   Over-cooling correction: eta_t={0:F4}, t2 corrected={1:F2} °C, t22={2:F2} °C", etaT, tEHA, t22_ac));
                }
            }

            // The outlet moisture is reported as the outdoor moisture content xODA_j.
            double xOutCorrected = xoda;

            double PAC = 1.2072 * state.qv2_j * (toda - t22_ac);
            // Water use follows the exhaust flow qv1_j and the possibly corrected humidification.
            // It is clamped at zero when stored.
            double Wc_adc = RhoS * state.qv1_j * (xEHA - x1) * ahu.F * 3600.0;

            double deltaHumidAdc = xEHA_orig - x1;
            double PelPumpAdc = 0;
            if (Math.Abs(deltaHumidAdc) > 1e-10)
            {
                // Pump power scales with the share of full humidification still used, so a
                // correction that halves xEHA−x1 halves PelPumpNom.
                PelPumpAdc = ahu.PelPumpNom * (xEHA - x1) / deltaHumidAdc;
            }

            state.tADC_out_j = t22_ac;
            state.xADC_out_j = xOutCorrected;
            state.t22_j = t22_ac;
            state.x22_j = xOutCorrected;
            state.PAC_j = PAC;
            state.Wc_adc_j = Math.Max(0, Wc_adc);
            state.Pel_pump_adc_j = PelPumpAdc;

            state.Trace?.AppendLine(string.Format("[ADC] → Output: t22={0:F2} °C, x22={1:F6} kg/kg, PAC={2:F2} kW, Wc={3:F2} kg/h, Pel_pump={4:F2} kW (ACTIVE)",
                t22_ac, xOutCorrected, PAC, Math.Max(0, Wc_adc), PelPumpAdc));
        }

        /// <summary>
        /// Bisects between −20 °C and the inlet temperature, relying on saturated enthalpy rising
        /// with temperature. It stops within 0.01 kJ/kg or after 100 halvings, and targets outside
        /// the bracket converge to the nearer bound.
        /// </summary>
        private static double FindSaturationTemperature(double hTarget, double tInitial)
        {
            double tLow = -20.0;
            double tHigh = tInitial;

            for (int iter = 0; iter < 100; iter++)
            {
                double tMid = (tLow + tHigh) / 2.0;
                double xMid = Psychrometrics.Psychrometrics.MoistureContent(1.0, tMid);
                double hMid = Psychrometrics.Psychrometrics.Enthalpy(tMid, xMid);

                if (Math.Abs(hMid - hTarget) < 0.01)
                    return tMid;

                if (hMid < hTarget)
                    tLow = tMid;
                else
                    tHigh = tMid;
            }

            return (tLow + tHigh) / 2.0;
        }
    }
}
