/*
 * Computes the cooling coil's outlet state and cooling power from the coil inlet (t1_j, x1_j).
 * Execute dispatches on CoolingCoilMode. Temperature control cools to the supply target, running
 * dry or wet depending on the inlet dew point. Temperature-and-moisture control dehumidifies to
 * saturation at the moisture setpoint and adds a reheat demand; it falls back to temperature
 * control or a skip when the air is not too humid. Every path writes tCC_out_j, xCC_out_j, Pc_j,
 * PRH_Sr_j and DWO. DWO is 1 for dry or skipped operation and 2 for wet or dehumidifying
 * operation.
 */
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;
using System;

namespace Vallavio.Lcc.Functions
{
    public class CoolingCoil : IComponentFunction
    {
        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double t1 = state.t1_j;
            double x1 = state.x1_j;

            state.Trace?.AppendLine(string.Format("[CC] Inputs: t1={0:F2} °C, x1={1:F6} kg/kg, qv2={2:F3} m³/s, mode={3}  {{Annex 4.5, p.67}}",
                t1, x1, state.qv2_j, ahu.CoolingCoilMode));

            if (ahu.CoolingCoilMode == CoolingCoilMode.TemperatureAndMoisture)
            {
                state.Trace?.AppendLine("[CC] Dispatching: MoistureControl mode");
                ExecuteMoistureControl(state, ahu, t1, x1);
                return;
            }

            state.Trace?.AppendLine("[CC] Dispatching: TemperatureControl mode");
            ExecuteTemperatureControl(state, ahu, t1, x1);
        }

        private void ExecuteTemperatureControl(HourlyState state, AhuSpecification ahu, double t1_j, double x1_j)
        {
            // Subtracting dtFAN2_j means that adding the supply-fan rise afterwards reaches
            // tSUP_j.
            double tSupTarget = state.tSUP_j - state.dtFAN2_j;
            state.Trace?.AppendLine(string.Format("[CC] TempControl: t1={0:F2} °C, x1={1:F6} kg/kg, t2_target={2:F2} °C  {{Annex 4.5, p.68}}", t1_j, x1_j, tSupTarget));

            // No cooling when either the outdoor air or the coil inlet is already below the
            // target; the inlet passes through unchanged.
            if (state.tODA_j < tSupTarget || t1_j < tSupTarget)
            {
                state.Trace?.AppendLine(string.Format("[CC] SKIP: tODA={0:F2} °C, t1={1:F2} °C < target={2:F2} °C", state.tODA_j, t1_j, tSupTarget));
                state.Trace?.AppendLine(string.Format("[CC] → Output: t2={0:F2} °C, x2={1:F6} kg/kg, Pc=0 kW, DWO=1 (SKIP)", t1_j, x1_j));
                state.tCC_out_j = t1_j;
                state.xCC_out_j = x1_j;
                state.Pc_j = 0;
                state.PRH_Sr_j = 0;
                state.DWO = 1;
                return;
            }

            double t2Target = tSupTarget;

            double pw1 = Psychrometrics.Psychrometrics.RelativeHumidity(x1_j, t1_j);
            double tD1 = Psychrometrics.Psychrometrics.DewPoint(pw1, t1_j);

            state.Trace?.AppendLine(string.Format("[CC]   Dew point: td1={0:F2} °C, t2={1:F2} °C → {2} operation", tD1, t2Target, (t2Target > tD1 ? "DRY" : "WET")));

            double x22;
            // For example, td1=12 °C with a target of 17 °C stays dry and keeps x1. A target of 10
            // °C is wet, and the outlet is saturated at 10 °C.
            if (t2Target > tD1)
            {
                x22 = x1_j;
                state.DWO = 1;
            }
            else
            {
                x22 = Psychrometrics.Psychrometrics.MoistureContent(1.0, t2Target);
                state.DWO = 2;
            }

            double h1 = Psychrometrics.Psychrometrics.Enthalpy(t1_j, x1_j);
            double h22 = Psychrometrics.Psychrometrics.Enthalpy(t2Target, x22);

            // Mass flow times the enthalpy drop, so wet operation also counts the removed
            // moisture's enthalpy.
            state.Pc_j = RhoS * state.qv2_j * (h1 - h22);
            state.tCC_out_j = t2Target;
            state.xCC_out_j = x22;
            state.PRH_Sr_j = 0;

            state.Trace?.AppendLine(string.Format("[CC] → Output: t2={0:F2} °C, x2={1:F6} kg/kg, Pc={2:F2} kW, DWO={3} ({4})",
                t2Target, x22, state.Pc_j, state.DWO, state.DWO == 1 ? "DRY" : "WET"));
        }

        private void ExecuteMoistureControl(HourlyState state, AhuSpecification ahu, double t1_j, double x1_j)
        {
            double xSupTarget = state.xSUP_j;

            // Only air wetter than the setpoint is dehumidified.
            if (x1_j > xSupTarget)
            {
                state.Trace?.AppendLine(string.Format("[CC] MoistureControl: x1={0:F6} kg/kg > xSUP={1:F6} kg/kg → dehumidifying  {{Annex 4.5, p.69}}", x1_j, xSupTarget));
                ExecuteMoistureControlCore(state, ahu, t1_j, x1_j, xSupTarget);
            }
            else
            {
                double tSupTarget = state.tSUP_j - state.dtFAN2_j;
                // Falls back to temperature control when both outdoor and inlet air are at or
                // above the temperature target; otherwise the coil is idle.
                if (x1_j <= xSupTarget && state.tODA_j >= tSupTarget && t1_j >= tSupTarget)
                {
                    state.Trace?.AppendLine(string.Format("[CC] MoistureControl: x1={0:F6} kg/kg <= target, fallback to TempControl", x1_j));
                    ExecuteTemperatureControl(state, ahu, t1_j, x1_j);
                    return;
                }

                state.Trace?.AppendLine(string.Format("[CC] MoistureControl: SKIP (x1={0:F6} kg/kg <= target={1:F6} kg/kg, no cooling needed)", x1_j, xSupTarget));
                state.Trace?.AppendLine(string.Format("[CC] → Output: t2={0:F2} °C, x2={1:F6} kg/kg, Pc=0 kW, DWO=1 (SKIP)", t1_j, x1_j));
                state.tCC_out_j = t1_j;
                state.xCC_out_j = x1_j;
                state.Pc_j = 0;
                state.PRH_Sr_j = 0;
                state.DWO = 1;
            }
        }

        private void ExecuteMoistureControlCore(HourlyState state, AhuSpecification ahu, double t1_j, double x1_j, double x2_target)
        {
            // The outlet is taken as saturated air at the moisture setpoint, so its temperature
            // follows from x alone.
            double t2Sat = FindSaturationTemperature(x2_target);

            state.Trace?.AppendLine(string.Format("[CC]   Saturation search: t2={0:F2} °C (at x={1:F6} kg/kg)  {{Annex 4.5, p.70}}", t2Sat, x2_target));

            double h1 = Psychrometrics.Psychrometrics.Enthalpy(t1_j, x1_j);
            double h2Sat = Psychrometrics.Psychrometrics.Enthalpy(t2Sat, x2_target);

            state.Pc_j = RhoS * state.qv2_j * (h1 - h2Sat);
            state.Trace?.AppendLine(string.Format("[CC]   Pc={0:F2} kW", state.Pc_j));

            double tTarget = state.tSUP_j - state.dtFAN2_j;
            // Reheat lifts the saturated outlet back to the target temperature, scaled by qv2_j
            // and the constant 1.2072. An outlet already above the target gives zero after
            // clamping.
            double PRH_Sr = 1.2072 * state.qv2_j * (tTarget - t2Sat);
            state.PRH_Sr_j = Math.Max(0.0, PRH_Sr);

            if (state.PRH_Sr_j > 0)
            {
                state.Trace?.AppendLine(string.Format("[CC]   Reheater: PRH_Sr={0:F2} kW", state.PRH_Sr_j));
            }

            state.tCC_out_j = t2Sat;
            state.xCC_out_j = x2_target;
            state.DWO = 2;

            state.Trace?.AppendLine(string.Format("[CC] → Output: t2={0:F2} °C, x2={1:F6} kg/kg, Pc={2:F2} kW, PRH={3:F2} kW, DWO=2 (MOISTURE)",
                t2Sat, x2_target, state.Pc_j, state.PRH_Sr_j));
        }

        /// <summary>
        /// Bisects over −40 to 60 °C for the temperature whose saturated moisture content equals
        /// xTarget. It stops within 1e-8 kg/kg or after 100 halvings, and targets outside the range
        /// converge to the nearer bound.
        /// </summary>
        private static double FindSaturationTemperature(double xTarget)
        {
            double tLow = -40.0;
            double tHigh = 60.0;

            for (int iter = 0; iter < 100; iter++)
            {
                double tMid = (tLow + tHigh) / 2.0;
                double xMid = Psychrometrics.Psychrometrics.MoistureContent(1.0, tMid);

                if (Math.Abs(xMid - xTarget) < 1e-8)
                    return tMid;

                if (xMid < xTarget)
                    tLow = tMid;
                else
                    tHigh = tMid;
            }

            return (tLow + tHigh) / 2.0;
        }
    }
}
