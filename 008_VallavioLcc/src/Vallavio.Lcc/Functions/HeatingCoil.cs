/*
 * Sets the heating coil outlet state and its heat demand for one hour. When heating is needed, the
 * coil lifts the air from t1 to the supply target minus the downstream rises and leaves moisture
 * unchanged; otherwise the air passes through untouched. It reads t1_j, x1_j, tODA_j, qv2_j,
 * tSUP_j, dtFAN2_j and dtSH_j from state, so the fan and dtSH values must be set beforehand. It
 * writes tH_out_j, xH_out_j and Ph_s_j.
 */
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;

namespace Vallavio.Lcc.Functions
{
    /// <summary>
    /// HC (Heating Coil) — Annex 4.4. Execution order 1. Upstream efficiency wiring group 5.
    /// Sets t2 (HC outlet temperature) and Ph(S).
    /// </summary>
    public class HeatingCoil : IComponentFunction
    {
        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double t1 = state.t1_j;
            double x1 = state.x1_j;
            // The target leaves room for the rise added later by the supply fan and by dtSH.
            // Example: tSUP 20 °C, dtFAN2 1.0 and dtSH 0.5 give 18.5 °C.
            double tTarget = state.tSUP_j - state.dtFAN2_j - state.dtSH_j;

            state.Trace?.AppendLine(string.Format(
                "[H] Inputs: t1={0:F2} °C, x1={1:F6} kg/kg, qv2={2:F3} m³/s  {{Annex 4.4, p.64}}",
                t1, x1, state.qv2_j));
            state.Trace?.AppendLine(string.Format(
                "[H] Target: tSUP-tFAN2-tSH = {0:F2}-{1:F2}-{2:F2} = {3:F2} °C",
                state.tSUP_j, state.dtFAN2_j, state.dtSH_j, tTarget));

            // The coil is off when either the outdoor air or the inlet air is already above the
            // target. Equality still takes the active path, with Ph = 0.
            if (state.tODA_j > tTarget || t1 > tTarget)
            {
                // HC is off — pass through unchanged
                state.Trace?.AppendLine(string.Format(
                    "[H] SKIP: tODA={0:F2} °C > {1:F2} °C or t1={2:F2} °C > {3:F2} °C → no heating",
                    state.tODA_j, tTarget, t1, tTarget));
                state.Trace?.AppendLine(string.Format(
                    "[H] → Output: t2={0:F2} °C, x2={1:F6} kg/kg, Ph=0 kW (SKIP)",
                    t1, x1));
                state.tH_out_j = t1;
                state.xH_out_j = x1;
                state.Ph_s_j = 0;
                return;
            }

            // HC active — heat air to target temperature
            state.tH_out_j = tTarget;
            state.xH_out_j = x1;  // W=const: moisture unchanged in HC

            // Ph(S) = rho * Cp * qv2 * (t2 - t1) — Annex 4.4
            state.Ph_s_j = RhoS * Cp
                         * state.qv2_j * (state.tH_out_j - t1);

            // On the active path t1 is at most the target, so Ph_s_j is never negative. For
            // example, t1 12 °C with a target of 18.5 °C gives RhoS · Cp · qv2 · 6.5.
            state.Trace?.AppendLine(string.Format(
                "[H] ACTIVE: Ph(S) = ρ·Cp·qv2·(t2-t1) = {0:F1}·{1:F3}·{2:F3}·({3:F2}-{4:F2}) = {5:F2} kW [{6}]  {{Annex 4.4, p.65}}",
                RhoS, Cp,
                state.qv2_j, state.tH_out_j, t1, state.Ph_s_j,
                ahu.HeatingSource));
            state.Trace?.AppendLine(string.Format(
                "[H] → Output: t2={0:F2} °C, x2={1:F6} kg/kg, Ph={2:F2} kW (ACTIVE)",
                state.tH_out_j, state.xH_out_j, state.Ph_s_j));
        }
    }
}
