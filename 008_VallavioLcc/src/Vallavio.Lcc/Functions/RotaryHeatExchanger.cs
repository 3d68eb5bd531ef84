/*
 * Models a rotary heat exchanger for one hour. It first derives temperature and humidity
 * efficiencies, adjusted for part-load airflow and rotor type. It then chooses skip, summer or
 * winter mode from the rotor's extract inlet temperature, the outdoor temperature and the supply
 * target. Results go into the shared state for later steps and the accumulator: supply outlet t22
 * and x22, recovered heating or cooling power, drive power, and moisture recovery in winter. In
 * winter mode a rotor-type minimum exhaust outlet temperature limits recovery when the preliminary
 * outlet would fall below it.
 */
using System;
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;

namespace Vallavio.Lcc.Functions
{
    public class RotaryHeatExchanger : IComponentFunction
    {
        /// <summary>
        /// Gives the part-load slope C1 for each rotor type, with C2 fixed at 1. Unknown types use
        /// the Condensation value.
        /// </summary>
        private static void GetTemperatureCFactors(RotorType type, out double C1, out double C2)
        {
            C2 = 1.0;
            switch (type)
            {
                case RotorType.Condensation: C1 = -0.0643; break;
                case RotorType.Hygroscopic: C1 = -0.0684; break;
                case RotorType.Sorption: C1 = -0.0665; break;
                default: C1 = -0.0643; break;
            }
        }

        /// <summary>
        /// C11 is always 1. Unknown rotor types use the Condensation coefficients.
        /// </summary>
        private static void GetHumidityCFactors(RotorType type, out double C6, out double C7, out double C8, out double C10, out double C11)
        {
            C11 = 1.0;
            switch (type)
            {
                case RotorType.Condensation:
                    C6 = 248; C7 = -0.24; C8 = 0; C10 = -0.2;
                    break;
                case RotorType.Hygroscopic:
                    C6 = 129; C7 = 0.357; C8 = 23.8; C10 = -0.152;
                    break;
                case RotorType.Sorption:
                    C6 = 16.4; C7 = 0.918; C8 = 0.0; C10 = -0.098;
                    break;
                default:
                    C6 = 248; C7 = -0.24; C8 = 0; C10 = -0.2;
                    break;
            }
        }

        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double xETA = state.xETA_j;
            double xODA = state.xODA_j;
            double tODA = state.tODA_j;

            // Extract temperature at exhaust side of rotor
            double t11 = ahu.ExhaustFanPosition == ExhaustFanPosition.BeforeHeatRecovery ? state.tETA_j + state.dtFAN1_j : state.tETA_j;

            double C1, C2;
            GetTemperatureCFactors(ahu.RotorType, out C1, out C2);
            // At nominal supply flow flowRatio is 1 and fv is exactly 1. For a Condensation rotor
            // with UhrNom 1 and flowRatio 0.5, fv = -0.0643 * 1 * (0.5 - 1) + 1 = 1.03215.
            double flowRatio = state.qv2_j / ahu.Qv2Nom;
            double fv = C1 * ahu.UhrNom * (flowRatio - 1.0) + C2;
            double etaT = ahu.EtaTNom * fv;

            state.Trace?.AppendLine($"[ROT] Inputs: t11={t11:F2} °C, t21(ODA)={tODA:F2} °C, x11={xETA:F6} kg/kg, x21={xODA:F6} kg/kg, EFP={ahu.ExhaustFanPosition}, type={ahu.RotorType}  {{Annex 4.2, p.50}}");
            state.Trace?.AppendLine($"[ROT] Temp efficiency: fv={fv:F4}, eta_t={etaT:F4}  {{Annex 4.2, p.51}}");

            double C6, C7, C8, C10, C11;
            GetHumidityCFactors(ahu.RotorType, out C6, out C7, out C8, out C10, out C11);

            // Saturation vapor pressure at ODA temp (Pa), Magnus formula
            double pws = 611.2 * Math.Exp(17.62 * state.tODA_j / (243.12 + state.tODA_j));
            double xwsODA = 0.622 * pws / (Patm - pws);
            double condensationPot = xETA - xwsODA;

            double fxX;
            // Hygroscopic rotors use a separate slope C8 when the potential is not positive, and
            // are not clamped when it is positive. Other types use the C6 line clamped at zero. At
            // zero potential a Sorption rotor gets fxX = 0.918, while a Condensation rotor gets
            // max(0, -0.24) = 0, meaning no moisture transfer.
            if (ahu.RotorType == RotorType.Hygroscopic)
            {
                if (condensationPot > 0)
                    fxX = C6 * condensationPot + C7;
                else
                    fxX = Math.Max(0.0, C8 * condensationPot + C7);
            }
            else
            {
                fxX = Math.Max(0.0, C6 * condensationPot + C7);
            }

            double fv_x = C10 * ahu.UhrNom * (flowRatio - 1.0) + C11;
            double etaX = ahu.EtaXNom * fxX * fv_x;

            state.Trace?.AppendLine($"[ROT] Humidity efficiency: eta_x={etaX:F4}, condensationPot={condensationPot:F6} kg/kg, fx_x={fxX:F4}, fv_x={fv_x:F4}  {{Annex 4.2, p.52}}");

            // SKIP conditions check (Annex 4.2, p.53)
            bool skip = (t11 < state.tODA_j && state.tSUP_j >= state.tODA_j) ||
                        (Math.Abs(t11 - state.tODA_j) < 1e-10) ||
                        (t11 > state.tODA_j && (state.tSUP_j - state.dtFAN2_j <= state.tODA_j));

            if (skip)
            {
                state.Trace?.AppendLine($"[ROT] SKIP: t11={t11:F2} °C, tODA={state.tODA_j:F2} °C, tSUP={state.tSUP_j:F2} °C");
                state.Trace?.AppendLine($"[ROT] → Output: t22={tODA:F2} °C, x22={xODA:F6} kg/kg, PHRS_H=0 kW, PHRS_C=0 kW, Pe_drv=0 kW (SKIP)");
                state.t22_j = tODA;
                state.x22_j = xODA;
                state.PHRS_C_j = 0.0;
                state.PHRS_H_j = 0.0;
                state.Pe_drv_j = 0.0;
                return;
            }

            // Summer mode applies when extract is colder than outdoor and the target is below
            // outdoor. PHRS_C comes from an enthalpy difference, so latent cooling is included.
            // MRHU is not written in this mode.
            if (t11 < state.tODA_j && state.tSUP_j < state.tODA_j)
            {
                // SUMMER mode
                state.t22_j = tODA + etaT * (t11 - tODA);
                state.x22_j = xODA + etaX * (xETA - xODA);

                double h21 = Psychrometrics.Psychrometrics.Enthalpy(tODA, xODA);
                double h22 = Psychrometrics.Psychrometrics.Enthalpy(state.t22_j, state.x22_j);
                state.PHRS_C_j = RhoS * state.qv2_j * (h21 - h22);

                state.Trace?.AppendLine("[ROT] SUMMER mode  {Annex 4.2, p.53}");
                state.Pe_drv_j = ahu.PeDrv;
                state.Trace?.AppendLine($"[ROT] → Output: t22={state.t22_j:F2} °C, x22={state.x22_j:F6} kg/kg, PHRS_C={state.PHRS_C_j:F2} kW, Pe_drv={state.Pe_drv_j:F2} kW (SUMMER)");
                state.PHRS_H_j = 0.0;
                return;
            }

            // WINTER mode with freeze protection (Annex 4.2, p.53-54)
            double XETA_DW = ahu.XETA_DW * 1000.0;
            double t12_min;
            switch (ahu.RotorType)
            {
                case RotorType.Condensation:
                    t12_min = Math.Max(-1.0, 0.3394 * XETA_DW * XETA_DW * XETA_DW - 4.2987 * XETA_DW * XETA_DW + 20.107 * XETA_DW - 36.99);
                    break;
                case RotorType.Hygroscopic:
                    t12_min = Math.Max(-2.0, -0.3844 * XETA_DW * XETA_DW + 7.6132 * XETA_DW - 30.606);
                    break;
                case RotorType.Sorption:
                    t12_min = 0.3333 * XETA_DW * XETA_DW - 0.6762 * XETA_DW - 18.95;
                    break;
                default:
                    t12_min = -1.0;
                    break;
            }

            // Preliminary outlet temp calculation (Annex 4.2, p.54)
            double t12 = t11 - (state.qv2_j * etaT * (t11 - tODA)) / state.qv1_j;

            state.Trace?.AppendLine($"[ROT] WINTER mode: t12_MIN={t12_min:F2} °C, t12={t12:F2} °C, tODA={state.tODA_j:F2} °C  {{Annex 4.2, p.54}}");

            state.PHRS_C_j = 0.0;

            // Full recovery is used when t12 stays above the limit or the outdoor air is warmer
            // than -4 °C. Otherwise capacity is limited.
            if (t12 > t12_min || state.tODA_j > -4.0)
            {
                double t22 = tODA + etaT * (t11 - tODA);
                // Capping t22 at tSUP - dtFAN2 lets the supply fan's rise bring the air to target
                // instead of past it.
                if (t22 >= state.tSUP_j - state.dtFAN2_j)
                    state.t22_j = state.tSUP_j - state.dtFAN2_j;
                else
                    state.t22_j = t22;

                state.x22_j = xODA + etaX * (xETA - xODA);

                double h22 = Psychrometrics.Psychrometrics.Enthalpy(state.t22_j, state.x22_j);
                double h21 = Psychrometrics.Psychrometrics.Enthalpy(tODA, xODA);
                state.PHRS_H_j = RhoS * state.qv2_j * (h22 - h21);
                state.Trace?.AppendLine($"[ROT]   No-freeze: t22={state.t22_j:F2} °C, x22={state.x22_j:F6} kg/kg, PHRS_H={state.PHRS_H_j:F2} kW");
            }
            else
            {
                // The freeze case fixes heating at the power that cools exhaust from t11 down to
                // t12_min, then back-calculates t22 from the supply flow. Moisture transfer is
                // off.
                double phrsMin = 1.2072 * state.qv1_j * (t11 - t12_min);
                state.PHRS_H_j = phrsMin;
                state.t22_j = tODA + phrsMin / (1.2072 * state.qv2_j);
                state.x22_j = xODA;

                state.Trace?.AppendLine("[ROT]   → FREEZE RISK: capacity locked, x22=x21 (no moisture transfer)");
                state.Trace?.AppendLine($"[ROT]   PHRS_H={state.PHRS_H_j:F2} kW, t22={state.t22_j:F2} °C, t12_MIN={t12_min:F2} °C");
            }

            state.Pe_drv_j = ahu.PeDrv;
            // Moisture recovery is in kg/h and is zero in the freeze case, because x22 equals xODA
            // there.
            state.MRHU = RhoS * state.qv2_j * (state.x22_j - xODA) * 3600.0;
            state.Trace?.AppendLine($"[ROT] → Output: t22={state.t22_j:F2} °C, x22={state.x22_j:F6} kg/kg, PHRS_H={state.PHRS_H_j:F2} kW, Pe_drv={state.Pe_drv_j:F2} kW, MRHU={state.MRHU:F2} kg/h (WINTER)");
        }
    }
}
