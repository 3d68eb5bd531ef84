/*
 * Brings supply moisture up from the incoming x1 to the target xSUP with steam when the air is
 * drier than the target. It writes the steam rate, the temperature rise dtSH, water use, and the
 * energy, charged as electric or thermal depending on humidifier type, into the shared state. When
 * the air is already at or above the target, every output is zeroed and moisture passes through
 * unchanged.
 */
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;

namespace Vallavio.Lcc.Functions
{
    public class SteamHumidifier : IComponentFunction
    {
        private const double PowerMultiplier_Electric = 2700.0;
        private const double PowerMultiplier_GasFired = 2600.0;
        private const double PowerMultiplier_CentralSteam = 2870.6;

        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double x1 = state.x1_j;
            double xSUP = state.xSUP_j;
            state.Trace?.AppendLine($"[HUM-ST] Inputs: x1={x1:F6} kg/kg, xSUP={xSUP:F6} kg/kg, type={ahu.HumidifierType}  {{Annex 4.7, p.75}}");

            // The test is written as a negation, so a NaN in either value also takes the skip
            // path.
            if (!(x1 < xSUP))
            {
                state.Trace?.AppendLine($"[HUM-ST] SKIP: x1={x1:F6} kg/kg >= xSUP={xSUP:F6} kg/kg → no humidification");
                state.Trace?.AppendLine($"[HUM-ST] → Output: x2={x1:F6} kg/kg, tSH=0 °C, Wc=0 kg/h, Pe_hu=0 kW, Pt_hu=0 kW (SKIP)");
                state.xHumSt_out_j = x1;
                state.dtSH_j = 0.0;
                state.Wc_humSt_j = 0.0;
                state.Pe_hu_j = 0.0;
                state.Pt_hu_st_j = 0.0;
                return;
            }

            state.xHumSt_out_j = xSUP;

            double deltaX = xSUP - x1;
            // qS is steam mass flow. For example, deltaX = 0.002 gives dtSH = 150 * 0.002 + 0.15 =
            // 0.45 °C.
            double qS = RhoS * state.qv2_j * deltaX;

            state.dtSH_j = 150.0 * deltaX + 0.15;
            // Hourly water use is qS scaled by the specification factor F and by 3600.
            state.Wc_humSt_j = qS * ahu.F * 3600.0;

            state.Trace?.AppendLine($"[HUM-ST] ACTIVE: deltaX={deltaX:F6} kg/kg, qS={qS:F6} kg/s, tSH={state.dtSH_j:F3} °C  {{Annex 4.7, p.76}}");

            // Both energy outputs are cleared first, so only the one matching the type is nonzero.
            // A type outside the three cases leaves both at zero while dtSH and water use are
            // still set.
            state.Pe_hu_j = 0.0;
            state.Pt_hu_st_j = 0.0;

            switch (ahu.HumidifierType)
            {
                case HumidifierType.Electric:
                    state.Pe_hu_j = PowerMultiplier_Electric * qS;
                    state.Trace?.AppendLine($"[HUM-ST]   Electric: Pe_hu=2700·{qS:F6} = {state.Pe_hu_j:F2} kW");
                    break;
                case HumidifierType.GasFired:
                    state.Pt_hu_st_j = PowerMultiplier_GasFired * qS;
                    state.Trace?.AppendLine($"[HUM-ST]   GasFired: Pt_hu=2600·{qS:F6} = {state.Pt_hu_st_j:F2} kW");
                    break;
                case HumidifierType.CentralSteam:
                    state.Pt_hu_st_j = PowerMultiplier_CentralSteam * qS;
                    state.Trace?.AppendLine($"[HUM-ST]   CentralSteam: Pt_hu=2870.6·{qS:F6} = {state.Pt_hu_st_j:F2} kW");
                    break;
            }

            state.Trace?.AppendLine($"[HUM-ST] → Output: x2={xSUP:F6} kg/kg, tSH={state.dtSH_j:F3} °C, Wc={state.Wc_humSt_j:F2} kg/h, Pe_hu={state.Pe_hu_j:F2} kW, Pt_hu={state.Pt_hu_st_j:F2} kW (ACTIVE)");
        }
    }
}
