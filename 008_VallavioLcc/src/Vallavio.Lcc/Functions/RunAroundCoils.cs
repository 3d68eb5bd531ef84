/*
 * Models run-around coils for one hour as sensible-only heat recovery: x22 is set to outdoor
 * moisture at the start and never changed. Efficiency is the nominal value adjusted for part-load
 * supply flow. The same skip, summer and winter tests as the rotor then choose between no
 * recovery, cooling, or heating with a freeze limit taken from the dew point of the design extract
 * state. Results go into t22, PHRS_H or PHRS_C, and pump power Ppump in the shared state.
 */
using System;
using Vallavio.Lcc.Models;
using Vallavio.Lcc.Psychrometrics;

namespace Vallavio.Lcc.Functions
{
    public class RunAroundCoils : IComponentFunction
    {
        private const double C1_RAC = -0.0491;
        private const double C2_RAC = 1.0;
        /// <summary>
        /// SF is added to the extract dew point and also caps t12_MIN from above.
        /// </summary>
        private const double SF = 2.0; // safety factor to freezing

        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double xETA = state.xETA_j;
            double xODA = state.xODA_j;
            double tODA = state.tODA_j;
            // Because x22 is set before any branch, every exit, skip included, leaves supply
            // moisture at the outdoor value.
            state.x22_j = state.xODA_j;

            // Extract temperature at exhaust side of RAC coil
            double t11 = ahu.ExhaustFanPosition == ExhaustFanPosition.BeforeHeatRecovery ? state.tETA_j + state.dtFAN1_j : state.tETA_j;

            double flowRatio = state.qv2_j / ahu.Qv2Nom;  // qv21 / qv21_max
            // For example, UhrNom = 2 and flowRatio = 0.5 give fv = -0.0491 * 2 * (-0.5) + 1 =
            // 1.0491.
            double fv = C1_RAC * ahu.UhrNom * (flowRatio - 1.0) + C2_RAC;
            double etaT = ahu.EtaTNom * fv;

            state.Trace?.AppendLine($"[RAC] Inputs: t11={t11:F2} °C, t21(ODA)={tODA:F2} °C, EFP={ahu.ExhaustFanPosition}  {{Annex 4.3, p.58}}");
            state.Trace?.AppendLine($"[RAC] Efficiency: fv={fv:F4}, eta_t={etaT:F4} (flowRatio={flowRatio:F4})  {{Annex 4.3, p.59}}");

            // SKIP conditions (Annex 4.3, p.59)
            bool skip = (t11 < state.tODA_j && state.tSUP_j >= state.tODA_j) ||
                        (Math.Abs(t11 - state.tODA_j) < 1e-10) ||
                        (t11 > state.tODA_j && (state.tSUP_j - state.dtFAN2_j <= state.tODA_j));

            // Skip returns outdoor temperature unchanged and clears both recovery powers and the
            // pump power.
            if (skip)
            {
                state.Trace?.AppendLine($"[RAC] SKIP: t11={t11:F2} °C, tODA={state.tODA_j:F2} °C, tSUP={state.tSUP_j:F2} °C, tFAN2={state.dtFAN2_j:F2} °C");
                state.Trace?.AppendLine($"[RAC] → Output: t22={tODA:F2} °C, x22={state.xODA_j:F6} kg/kg, PHRS_H=0 kW, PHRS_C=0 kW (SKIP)");
                state.t22_j = tODA;
                state.PHRS_C_j = 0.0;
                state.PHRS_H_j = 0.0;
                state.Ppump_j = 0.0;
                return;
            }

            if (t11 < state.tODA_j && state.tSUP_j < state.tODA_j)
            {
                // SUMMER mode: t22 = t21 + etaT*(t11-t21), no humidity transfer
                state.t22_j = tODA + etaT * (t11 - tODA);
                // Summer cooling power comes only from the temperature drop across the coil, and
                // the pump runs.
                state.PHRS_C_j = 1.2072 * state.qv2_j * (tODA - state.t22_j);
                state.Ppump_j = ahu.PelPumpRac;
                state.PHRS_H_j = 0.0;

                state.Trace?.AppendLine("[RAC] SUMMER mode  {Annex 4.3, p.60}");
                state.Trace?.AppendLine($"[RAC] → Output: t22={state.t22_j:F2} °C, x22={state.x22_j:F6} kg/kg, PHRS_C={state.PHRS_C_j:F2} kW, Ppump={state.Ppump_j:F2} kW (SUMMER)");
                return;
            }

            // WINTER mode (Annex 4.3, p.61)
            double td11 = Psychrometrics.Psychrometrics.DewPoint(
                Psychrometrics.Psychrometrics.RelativeHumidity(ahu.XETA_DW, ahu.TETA_DW),
                ahu.TETA_DW);
            // For example, td11 = 5 gives t12_MIN = min(2, 7) = 2, and td11 = -3 gives min(2, -1)
            // = -1.
            double t12_MIN = Math.Min(SF, td11 + SF);

            // Preliminary outlet temperature
            double t12 = t11 - (state.qv2_j * etaT * (t11 - tODA)) / state.qv1_j;

            state.Trace?.AppendLine($"[RAC] WINTER mode: td11={td11:F2} °C, t12_MIN={t12_MIN:F2} °C, t12={t12:F2} °C, tODA={state.tODA_j:F2} °C  {{Annex 4.3, p.61}}");

            // Full recovery is used when t12 clears the limit or the outdoor air is warmer than -4
            // °C.
            if (t12 > t12_MIN || state.tODA_j > -4.0)
            {
                // No freeze risk
                double t22 = tODA + etaT * (t11 - tODA);
                if (t22 >= state.tSUP_j - state.dtFAN2_j)
                {
                    state.t22_j = state.tSUP_j - state.dtFAN2_j;
                    state.Trace?.AppendLine($"[RAC]   No-freeze, reduced: t22={state.t22_j:F2} °C (capped to tSUP-tFAN2={state.tSUP_j:F2}-{state.dtFAN2_j:F2})");
                }
                else
                {
                    state.t22_j = t22;
                    state.Trace?.AppendLine($"[RAC]   No-freeze, full eff: t22={state.t22_j:F2} °C");
                }
                state.PHRS_H_j = 1.2072 * state.qv2_j * (state.t22_j - tODA);
                state.Trace?.AppendLine($"[RAC] → Output: t22={state.t22_j:F2} °C, x22={state.x22_j:F6} kg/kg, PHRS_H={state.PHRS_H_j:F2} kW, Ppump={ahu.PelPumpRac:F2} kW (NO-FREEZE)");
            }
            else
            {
                // Freeze risk — linear mode
                double PHRS_min = 1.2072 * state.qv1_j * (t11 - t12_MIN);
                state.PHRS_H_j = PHRS_min;
                state.t22_j = tODA + PHRS_min / (1.2072 * state.qv2_j);
                state.Trace?.AppendLine($"[RAC]   → FREEZE RISK: capacity locked at PHRS_min={PHRS_min:F2} kW");
                state.Trace?.AppendLine($"[RAC] → Output: t22={state.t22_j:F2} °C, x22={state.x22_j:F6} kg/kg, PHRS_H={state.PHRS_H_j:F2} kW, Ppump={ahu.PelPumpRac:F2} kW (FREEZE)");
            }

            // Pump power is charged in both winter branches, and cooling power is cleared.
            state.Ppump_j = ahu.PelPumpRac;
            state.PHRS_C_j = 0.0;
        }
    }
}
