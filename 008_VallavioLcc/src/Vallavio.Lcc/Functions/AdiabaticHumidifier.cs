/*
 * Raises the supply air's moisture content from x1_j exactly to the setpoint xSUP_j when it is too
 * dry. Otherwise it reports zero thermal power, water and pump power. Only moisture outputs are
 * written; no outlet temperature is set here.
 */
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;
using System;

namespace Vallavio.Lcc.Functions
{
    public class AdiabaticHumidifier : IComponentFunction
    {
        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double x1 = state.x1_j;
            double xSup = state.xSUP_j;

            state.Trace?.AppendLine(string.Format("[HUM-AD] Inputs: x1={0:F6} kg/kg, xSUP={1:F6} kg/kg, qv2={2:F3} m³/s  {{Annex 4.6, p.72}}", x1, xSup, state.qv2_j));

            // Air that is equally moist or wetter needs no humidification, so the outlet moisture
            // equals x1.
            if (x1 >= xSup)
            {
                state.Trace?.AppendLine(string.Format("[HUM-AD] SKIP: x1={0:F6} kg/kg >= xSUP={1:F6} kg/kg → no humidification", x1, xSup));
                state.Trace?.AppendLine(string.Format("[HUM-AD] → Output: x2={0:F6} kg/kg, Pt_hu=0 kW, Wc=0 kg/h, Pel_pump=0 kW (SKIP)", x1));
                state.xHumAd_out_j = x1;
                state.Pt_hu_j = 0;
                state.Wc_humAd_j = 0;
                state.Pel_pump_humAd_j = 0;
                return;
            }

            double xRequired = xSup;
            state.xHumAd_out_j = xRequired;

            double deltaX = xRequired - x1;
            state.Trace?.AppendLine(string.Format("[HUM-AD] ACTIVE: deltaX = {0:F6}-{1:F6} = {2:F6} kg/kg  {{Annex 4.6, p.73}}", xRequired, x1, deltaX));

            // Thermal power and water both scale with the mass flow RhoS·qv2_j times deltaX. Water
            // is multiplied by F and 3600 to give the per-hour figure traced in kg/h.
            state.Pt_hu_j = RhoS * state.qv2_j * deltaX * 2450.0;
            double Wc = RhoS * state.qv2_j * deltaX;
            state.Wc_humAd_j = Wc * ahu.F * 3600.0;

            // Pump power is PelPumpNom·deltaX divided by the span from XODA_DW to the setpoint.
            // For example, xSUP=0.008, x1=0.005 and XODA_DW=0.002 give 0.003/0.006, half the
            // nominal power. A near-zero span uses full nominal power.
            double denominator = xRequired - ahu.XODA_DW;
            if (Math.Abs(denominator) > 1e-10)
            {
                state.Pel_pump_humAd_j = ahu.PelPumpNom * deltaX / denominator;
            }
            else
            {
                state.Pel_pump_humAd_j = ahu.PelPumpNom;
            }

            state.Trace?.AppendLine(string.Format("[HUM-AD] → Output: x2={0:F6} kg/kg, Pt_hu={1:F2} kW, Wc={2:F2} kg/h, Pel_pump={3:F3} kW (ACTIVE)",
                xRequired, state.Pt_hu_j, state.Wc_humAd_j, state.Pel_pump_humAd_j));
        }
    }
}
