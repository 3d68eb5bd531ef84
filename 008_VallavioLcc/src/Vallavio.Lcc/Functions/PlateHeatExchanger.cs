using System;
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;

namespace Vallavio.Lcc.Functions
{
    /// <summary>
    /// HRS (Heat Recovery System) — Plate Heat Exchanger — Annex 4.1.
    /// Execution order 5. Upstream efficiency wiring group 2.
    /// Sets t22, x22, PHRS_H or PHRS_C, PPH(S).
    /// </summary>
    public class PlateHeatExchanger : IComponentFunction
    {
        // Eq 4.1: efficiency at partial flow
        // fv = C1 * UHR * (flowRatio - 1) + C2
        private const double C1_PHE = -0.0201;
        private const double C2_PHE = 1.0;

        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            // The supply-side inlet is always outdoor air, and moisture passes through unchanged.
            double t21 = state.tODA_j;

            // W=const: PHE does not change moisture (condensation not modelled)
            state.x22_j = state.xODA_j;

            // Determine t11: temperature of air entering PHE primary
            double t11;
            if (ahu.ExhaustFanPosition == ExhaustFanPosition.BeforeHeatRecovery)
            {
                // Exhaust FAN before HRS: ETA is heated by FAN1 inside the AHU
                t11 = state.tETA_j + state.dtFAN1_j;
            }
            else
            {
                // Exhaust FAN after HRS: PHE sees raw ETA temperature
                t11 = state.tETA_j;
            }

            double flowRatio = state.qv2_j / ahu.Qv2Nom;
            // Lower flow raises efficiency. For example, UhrNom 10 at ratio 0.5 gives fv =
            // -0.0201·10·(-0.5) + 1 = 1.1005.
            double fv = C1_PHE * ahu.UhrNom * (flowRatio - 1.0) + C2_PHE;

            // eta_t = eta_t,nom * fv — Eq 4.1
            double eta_t = ahu.EtaTNom * fv;

            state.Trace?.AppendLine(string.Format(
                "[PHE] Inputs: t11={0:F2} °C, t21(ODA)={1:F2} °C, tSUP={2:F2} °C, EFP={3}, type={4}  {{Annex 4.1, p.44}}",
                t11, t21, state.tSUP_j, ahu.ExhaustFanPosition, ahu.PlateHeatExchangerType));
            state.Trace?.AppendLine(string.Format(
                "[PHE] Efficiency: fv={0:F4} (flowRatio={1:F4}), eta_t={2:F4}  {{Annex 4.1, p.45}}",
                fv, flowRatio, eta_t));

            // Skip heat recovery when t11 cannot (or should not) recover heat from ODA
            // SKIP conditions: t11 < t21(ODA), BUT tSUP >= t21(ODA)
            // OR t11 == t21, OR (t11 > t21 AND tSUP - tFAN2 <= t21)
            if ((t11 < state.tODA_j && state.tSUP_j >= state.tODA_j) ||
                (Math.Abs(t11 - state.tODA_j) < 1e-10) ||
                (t11 > state.tODA_j && state.tSUP_j - state.dtFAN2_j <= state.tODA_j))
            {
                state.Trace?.AppendLine(
                    "[PHE] SKIP: conditions not met for heat recovery");
                state.Trace?.AppendLine(string.Format(
                    "[PHE] → Output: t22={0:F2} °C, x22={1:F6} kg/kg, PHRS_H=0 kW, PHRS_C=0 kW (SKIP)",
                    t21, state.xODA_j));
                state.t22_j = t21;
                state.PHRS_C_j = 0;
                state.PHRS_H_j = 0;
                state.PPH_s_j = 0;
                return;
            }

            // Summer mode: t11 < t21(ODA) AND tSUP < t21(ODA)
            // ODA is to be cooled by PHE
            if (t11 < state.tODA_j && state.tSUP_j < state.tODA_j)
            {
                // Cooling example: t21 30 °C, t11 24 °C, eta_t 0.6 gives t22 = 30 + 0.6·(-6) =
                // 26.4 °C.
                state.t22_j = t21 + eta_t * (t11 - t21);
                state.PHRS_C_j = RhoS * Cp * state.qv2_j * (t21 - state.t22_j);
                state.PHRS_H_j = 0;
                state.PPH_s_j = 0;

                state.Trace?.AppendLine(
                    "[PHE] SUMMER mode  {Annex 4.1, p.46}");
                state.Trace?.AppendLine(string.Format(
                    "[PHE] → Output: t22={0:F2} °C, x22={1:F6} kg/kg, PHRS_C={2:F2} kW (SUMMER)",
                    state.t22_j, state.x22_j, state.PHRS_C_j));

                return;
            }

            // Winter mode: t11 > t21(ODA) AND tSUP > t21(ODA)
            // Check freeze protection
            double td11 = Psychrometrics.Psychrometrics.DewPoint(
                Psychrometrics.Psychrometrics.RelativeHumidity(ahu.XETA_DW, ahu.TETA_DW),
                ahu.TETA_DW);
            // The margin is 2 K for counterflow exchangers and 4 K for all others.
            double SF = (ahu.PlateHeatExchangerType == PlateHeatExchangerType.Counterflow) ? 2.0 : 4.0;
            // t12_MIN never exceeds SF. For example, with SF 4, td11 -3 °C gives 1 °C and td11 5
            // °C gives 4 °C.
            double t12_MIN = Math.Min(SF, td11 + SF);

            // Calculate working point air temperature (t12)
            double t12 = t11 - state.qv2_j * eta_t * (t11 - t21) / state.qv1_j;
            state.PPH_s_j = 0;
            state.PHRS_C_j = 0;

            state.Trace?.AppendLine(string.Format(
                "[PHE] WINTER mode: td11={0:F2} °C, SF={1:F0}, t12_MIN={2:F2} °C, t12={3:F2} °C  {{Annex 4.1, p.47}}",
                td11, SF, t12_MIN, t12));

            // Freeze protection check
            if (t12 > t12_MIN || state.tODA_j > -4.0)
            {
                // No freeze risk → full or reduced efficiency
                double t22_full = t21 + eta_t * (t11 - t21);

                // Recovery is capped so the exchanger does not heat past what the fan rise still
                // adds.
                if (t22_full >= state.tSUP_j - state.dtFAN2_j)
                {
                    // Cap at target supply temp
                    state.t22_j = state.tSUP_j - state.dtFAN2_j;
                    state.Trace?.AppendLine(string.Format(
                        "[PHE]   No-freeze, reduced: t22={0:F2} °C (capped at tSUP-tFAN2)",
                        state.t22_j));
                }
                else
                {
                    // Full efficiency
                    state.t22_j = t22_full;
                    state.Trace?.AppendLine(string.Format(
                        "[PHE]   No-freeze, full eff: t22={0:F2} °C",
                        state.t22_j));
                }

                state.PHRS_H_j = RhoS * Cp * state.qv2_j * (state.t22_j - t21);

                state.Trace?.AppendLine(string.Format(
                    "[PHE] → Output: t22={0:F2} °C, x22={1:F6} kg/kg, PHRS_H={2:F2} kW (NO-FREEZE)",
                    state.t22_j, state.x22_j, state.PHRS_H_j));
            }
            else
            {
                // Freeze risk → limit recovery
                state.Trace?.AppendLine(string.Format(
                    "[PHE]   → FREEZE RISK: t12={0:F2} °C <= t12_MIN={1:F2} °C, tODA={2:F2} °C <= -4 °C",
                    t12, t12_MIN, state.tODA_j));

                // Recovered power is limited to cooling the exhaust stream (qv1) down to t12_MIN.
                double PHRS_H_limited = RhoS * Cp * state.qv1_j
                                      * (t11 - t12_MIN);
                state.PHRS_H_j = PHRS_H_limited;

                if (ahu.PreheaterType == PreheaterType.None)
                {
                    state.t22_j = t21 + PHRS_H_limited / (RhoS * Cp * state.qv2_j);

                    state.Trace?.AppendLine(string.Format(
                        "[PHE] → Output: t22={0:F2} °C, x22={1:F6} kg/kg, PHRS_H={2:F2} kW, PPH=0 kW (FREEZE, no preheater)",
                        state.t22_j, state.x22_j, PHRS_H_limited));
                }
                else
                {
                    // PPH(S) = rho * Cp * qv2 * (t21_min - t21)
                    double t21_min = t11 - PHRS_H_limited / (eta_t * RhoS * Cp * state.qv2_j);
                    state.t22_j = t21_min + PHRS_H_limited / (RhoS * Cp * state.qv2_j);
                    double PPH_raw = RhoS * Cp * state.qv2_j * (t21_min - state.tODA_j);
                    state.PPH_s_j = Math.Max(0, PPH_raw);

                    state.Trace?.AppendLine(string.Format(
                        "[PHE]   Preheater ({0}): t21_min={1:F2} °C",
                        ahu.PreheaterType, t21_min));
                    state.Trace?.AppendLine(string.Format(
                        "[PHE] → Output: t22={0:F2} °C, x22={1:F6} kg/kg, PHRS_H={2:F2} kW, PPH={3:F2} kW (FREEZE)",
                        state.t22_j, state.x22_j, PHRS_H_limited, state.PPH_s_j));
                }
            }
        }
    }
}
