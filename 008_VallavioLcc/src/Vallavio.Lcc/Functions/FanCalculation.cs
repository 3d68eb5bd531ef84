/*
 * Computes each hour's electrical power for the exhaust fan (FAN1) and the supply fan (FAN2), and
 * the air temperature rise each one causes. It writes Pel_FAN1_j, Pel_FAN2_j, dtFAN1_j and
 * dtFAN2_j into the shared HourlyState. Execute zeroes all four when both flows are zero.
 * Otherwise it takes one of two paths: the nominal path reads the rated powers directly, and the
 * reduced path derives power at the current flow through CalculateSecondaryPoint and its
 * coefficient helpers. In both paths the FAN2 power is then corrected when the hour's dry/wet
 * state differs from the condition the spec was rated at. Each step is appended to state.Trace
 * when it is not null.
 */
using System;
using System.Text;
using Vallavio.Lcc.Models;
using static Vallavio.Lcc.Psychrometrics.Psychrometrics;

namespace Vallavio.Lcc.Functions
{
    /// <summary>
    /// Implements FAN calculation per Vallavio Annex 4.10.
    /// Algorithm 1: compute power from flow and pressure.
    /// Algorithm 2: add heat dissipation to air stream.
    /// </summary>
    public class FanCalculation : IComponentFunction
    {
        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            // Skip if no airflow
            if (state.qv1_j == 0 && state.qv2_j == 0)
            {
                // Both flows are exactly zero, so all four outputs are reset and no value from an
                // earlier hour is carried over. If only one flow is zero, execution continues into
                // a calculation path.
                state.Pel_FAN1_j = 0;
                state.Pel_FAN2_j = 0;
                state.dtFAN1_j = 0;
                state.dtFAN2_j = 0;
                state.Trace?.AppendLine(string.Format(
                    "[FAN] SKIP: zero flow (qv1={0:F3} m³/s, qv2={1:F3} m³/s)", state.qv1_j, state.qv2_j));
                state.Trace?.AppendLine(
                    "[FAN] → Output: Pel_FAN1=0 kW, Pel_FAN2=0 kW, dtFAN1=0 °C, dtFAN2=0 °C (SKIP)");
                return;
            }

            // The nominal path is chosen only when both flows match their nominal values within
            // 1e-10. Any other pair, including one flow at nominal and the other reduced, takes
            // the reduced path.
            bool isNominalFlow = Math.Abs(state.qv1_j - ahu.Qv1Nom) < 1e-10
                                 && Math.Abs(state.qv2_j - ahu.Qv2Nom) < 1e-10;
            // Only DWO equal to 1 counts as dry; every other value is handled as wet.
            bool isDry = state.DWO == 1;
            bool isWpcDry = ahu.WorkingPointCondition == WorkingPointCondition.Dry;

            state.Trace?.AppendLine(string.Format(
                "[FAN] Inputs: qv1={0:F3} m³/s, qv2={1:F3} m³/s, DWO={2}, WPC={3}  {{Annex 4.10, p.89}}",
                state.qv1_j, state.qv2_j, state.DWO, ahu.WorkingPointCondition));

            if (isNominalFlow)
            {
                state.Trace?.AppendLine("[FAN] Nominal flow path  {Annex 4.10, p.90}");
                CalculateNominal(state, ahu, isDry, isWpcDry);
            }
            else
            {
                state.Trace?.AppendLine("[FAN] Reduced flow path  {Annex 4.10, p.91}");
                CalculateReduced(state, ahu, isDry, isWpcDry);
            }
        }

        private void CalculateNominal(HourlyState state, AhuSpecification ahu,
                                       bool isDry, bool isWpcDry)
        {
            // Ps_tot sums only the supply-side nominal external and internal pressures and is the
            // base of the FAN2 wet-coil correction. Example: in CASE 2 with PelFan2Nom 2 kW,
            // Ps_tot 500 Pa and DeltaPc 100 Pa, the result is 2 × 600 / 500 = 2.4 kW. In CASE 3
            // with PelFan2WNom 2.4 kW, the result is 2.4 × 500 / 600 = 2.0 kW.
            double Ps_tot = ahu.Pext2Nom + ahu.Pint2Nom;

            // At nominal flow FAN1 takes its rated power unchanged; the dry/wet cases apply to
            // FAN2 only.
            state.Pel_FAN1_j = ahu.PelFan1Nom;

            // Per Annex 4.10 p.89 — nominal FAN2, 4 cases using Ps_tot
            if (isDry && isWpcDry)
            {
                state.Pel_FAN2_j = ahu.PelFan2Nom;
                state.Trace?.AppendLine("[FAN]   CASE 1 (DWO=dry, WPC=dry)");
            }
            else if (!isDry && isWpcDry)
            {
                // The spec is rated dry but the hour is wet, so power grows in proportion to total
                // pressure plus DeltaPc.
                state.Pel_FAN2_j = ahu.PelFan2Nom * (Ps_tot + ahu.DeltaPc) / Ps_tot;
                state.Trace?.AppendLine("[FAN]   CASE 2 (DWO=wet, WPC=dry)");
            }
            else if (isDry && !isWpcDry)
            {
                // The spec is rated wet but the hour is dry, so the ratio is inverted to take
                // DeltaPc back out.
                state.Pel_FAN2_j = ahu.PelFan2WNom * Ps_tot / (Ps_tot + ahu.DeltaPc);
                state.Trace?.AppendLine("[FAN]   CASE 3 (DWO=dry, WPC=wet)");
            }
            else
            {
                state.Pel_FAN2_j = ahu.PelFan2WNom;
                state.Trace?.AppendLine("[FAN]   CASE 4 (DWO=wet, WPC=wet)");
            }

            if (state.qv2_j > 0)
            {
                // Fan heat is spread over the air stream as Pel / (qv · RhoS · Cp). It is computed
                // only for positive flow, which also avoids dividing by zero.
                state.dtFAN2_j = state.Pel_FAN2_j / (state.qv2_j * RhoS * Cp);
            }
            if (state.qv1_j > 0)
            {
                state.dtFAN1_j = state.Pel_FAN1_j / (state.qv1_j * RhoS * Cp);
            }

            state.Trace?.AppendLine(string.Format(
                "[FAN] → Output: Pel_FAN1={0:F2} kW, Pel_FAN2={1:F2} kW, dtFAN1={2:F2} °C, dtFAN2={3:F2} °C (NOMINAL)",
                state.Pel_FAN1_j, state.Pel_FAN2_j, state.dtFAN1_j, state.dtFAN2_j));
        }

        private void CalculateReduced(HourlyState state, AhuSpecification ahu,
                                       bool isDry, bool isWpcDry)
        {
            // Exhaust FAN1
            double flowRatio1 = state.qv1_j / ahu.Qv1Nom;
            // The system pressure at reduced flow scales its external part with the square of the
            // flow ratio and its internal part with the power 1.4. Example: flowRatio 0.5,
            // Pext1Nom 300 Pa and Pint1Nom 200 Pa give 75 + 200 × 0.379 ≈ 150.8 Pa.
            double ps_fan1 = ahu.Pext1Nom * Math.Pow(flowRatio1, 2.0)
                           + ahu.Pint1Nom * Math.Pow(flowRatio1, 1.4);

            // The primary point is the nominal flow, total pressure and power.
            // CalculateSecondaryPoint returns 0 when any input is not positive, so a zero exhaust
            // flow yields Pel_FAN1 = 0.
            state.Pel_FAN1_j = CalculateSecondaryPoint(
                ahu.Qv1Nom, ahu.Pext1Nom + ahu.Pint1Nom, ahu.PelFan1Nom, ahu.PmotRated1,
                state.qv1_j, ps_fan1,
                ahu.MotorType1 == MotorType.PermanentMagnet, state.Trace);

            state.Trace?.AppendLine(string.Format(
                "[FAN]   Exhaust: flowRatio={0:F4}, ps_FAN1={1:F0} Pa, Pel_FAN1={2:F2} kW",
                flowRatio1, ps_fan1, state.Pel_FAN1_j));

            if (state.qv1_j > 0)
            {
                state.dtFAN1_j = state.Pel_FAN1_j / (state.qv1_j * RhoS * Cp);
            }

            // Supply FAN2
            double flowRatio2 = state.qv2_j / ahu.Qv2Nom;
            double ps_fan2 = ahu.Pext2Nom * Math.Pow(flowRatio2, 2.0)
                           + ahu.Pint2Nom * Math.Pow(flowRatio2, 1.4);

            // The FAN2 reference power follows the rated working-point condition, so a wet-rated
            // spec starts from PelFan2WNom and a dry-rated one from PelFan2Nom.
            double PelTotSpecNom2 = isWpcDry ? ahu.PelFan2Nom : ahu.PelFan2WNom;

            double Pel2_sec = CalculateSecondaryPoint(
                ahu.Qv2Nom, ahu.Pext2Nom + ahu.Pint2Nom, PelTotSpecNom2, ahu.PmotRated2,
                state.qv2_j, ps_fan2,
                ahu.MotorType2 == MotorType.PermanentMagnet, state.Trace);

            state.Trace?.AppendLine(string.Format(
                "[FAN]   Supply: flowRatio={0:F4}, ps_FAN2={1:F0} Pa, Pel2_sec={2:F2} kW",
                flowRatio2, ps_fan2, Pel2_sec));

            // Per Annex 4.10 p.91 — reduced FAN2, 4 cases using PS_FAN2
            double DeltaPcw = ahu.DeltaPc * Math.Pow(flowRatio2, 1.4);
            // DeltaPcw scales the coil's wet pressure drop with flowRatio^1.4, like the internal
            // pressure. CASE 2 and CASE 3 apply the same ratio corrections as the nominal path but
            // around ps_fan2, and return 0 when ps_fan2 is not positive. CASE 1 and CASE 4 need no
            // correction because the reference power already matches the hour's condition.
            if (isDry && isWpcDry)
            {
                state.Pel_FAN2_j = Pel2_sec;
                state.Trace?.AppendLine("[FAN]   CASE 1 (DWO=dry, WPC=dry)");
            }
            else if (!isDry && isWpcDry)
            {
                state.Pel_FAN2_j = ps_fan2 > 0 ? Pel2_sec * (ps_fan2 + DeltaPcw) / ps_fan2 : 0;
                state.Trace?.AppendLine("[FAN]   CASE 2 (DWO=wet, WPC=dry)");
            }
            else if (isDry && !isWpcDry)
            {
                state.Pel_FAN2_j = ps_fan2 > 0 ? Pel2_sec * ps_fan2 / (ps_fan2 + DeltaPcw) : 0;
                state.Trace?.AppendLine("[FAN]   CASE 3 (DWO=dry, WPC=wet)");
            }
            else
            {
                state.Pel_FAN2_j = Pel2_sec;
                state.Trace?.AppendLine("[FAN]   CASE 4 (DWO=wet, WPC=wet)");
            }

            if (state.qv2_j > 0)
            {
                state.dtFAN2_j = state.Pel_FAN2_j / (state.qv2_j * RhoS * Cp);
            }

            state.Trace?.AppendLine(string.Format(
                "[FAN] → Output: Pel_FAN1={0:F2} kW, Pel_FAN2={1:F2} kW, dtFAN1={2:F2} °C, dtFAN2={3:F2} °C (REDUCED)",
                state.Pel_FAN1_j, state.Pel_FAN2_j, state.dtFAN1_j, state.dtFAN2_j));
        }

        /// <summary>
        /// Calculate the FAN power at the secondary point per Annex 4.10.
        /// Returns Pel = Pmo(S) / (eta_m * eta_mc * Reff).
        /// </summary>
        private static double CalculateSecondaryPoint(
            double q1, double p1, double Pel1, double Pmotor,
            double q2, double p2,
            bool isPM, StringBuilder trace = null)
        {
            // Per Annex 4.10 — zero-flow or invalid conditions
            if (q1 <= 0 || p1 <= 0 || Pel1 <= 0 || Pmotor <= 0 || q2 <= 0 || p2 <= 0)
            {
                // Any non-positive input returns 0. This covers zero flow and unset spec values,
                // and it guards the later divisions by q1, p1 and Pmotor.
                return 0;
            }

            // Step 1: motor efficiency at primary point  [Annex 4.10, p.93 Eq.4.9, p.98 Eq.4.14]
            double etaMreg = CalculateEtaMreg(Pmotor);
            // etaMreg is the full-load motor efficiency derived from the rated motor power alone;
            // see CalculateEtaMreg.
            trace?.AppendLine(string.Format(
                "[FAN]     SecPt Step 1: eta_mreg={0:F4}  {{Annex 4.10, p.93}}", etaMreg));

            // Step 2: motor output power at primary point  [Annex 4.10, p.96]
            double Pmo1 = etaMreg * Pel1;

            // Step 3: motor output power at secondary point
            double Pmo2 = (q2 * p2) / (q1 * p1) * Pmo1;

            // Step 4: motor load
            double Lm = Pmo2 / Pmotor;
            // Pmo2 scales Pmo1 by the ratio of air powers q·p; for example, half flow at 30 %
            // pressure gives 0.15 × Pmo1. Lm is that output relative to rated motor power.
            trace?.AppendLine(string.Format(
                "[FAN]     SecPt Steps 2-4: Pmo1={0:F2} kW, Pmo2={1:F2} kW, Lm={2:F4}", Pmo1, Pmo2, Lm));

            // Step 5: voltage-torque coefficient A  [Annex 4.10, p.99]
            double A = CalculateCoefficientA(Pmotor);

            // Step 6: characteristic coefficient B  [Annex 4.10, p.100]
            double B = CalculateCoefficientB(Pmotor);

            // Step 7: flux coefficient C  [Annex 4.10, p.100]
            double C = (1.0 - A) / (B + 1.0);

            // Step 8: eta_m  [Annex 4.10, p.101]
            double denom = B + Lm + C * Lm * Lm;
            // Part-load motor efficiency uses A, B and C, which come from the motor rating only.
            // When the denominator is near zero, it falls back to the full-load efficiency.
            double etaM = denom > 1e-15 ? etaMreg * (A * Lm) / denom : etaMreg;
            trace?.AppendLine(string.Format(
                "[FAN]     SecPt Step 8: eta_m={0:F4}", etaM));

            // Step 9: eta_c  [Annex 4.10, p.111]
            double etac = etaMreg > 1e-15 ? 1.02 * Pmotor / etaMreg : 1.02 * Pmotor;

            // Step 10: Pel_Cmax  [Annex 4.10, p.97]
            double PelCmax = etaM * etac;
            // LCmax is the secondary output relative to PelCmax, and is set to 0 when PelCmax
            // vanishes so no division occurs.
            double LCmax = PelCmax > 1e-15 ? Pmo2 / PelCmax : 0;

            double ktem = 0.982;

            // Step 11-12: overall characteristic coefficient D  [Annex 4.10, p.101]
            double D = CalculateCoefficientE(etac) + LCmax;

            // Step 13: eta_mc  [Annex 4.10, p.100]
            double etaMC = D > 1e-15 ? etaM * (ktem * LCmax) / D : etaM;
            trace?.AppendLine(string.Format(
                "[FAN]     SecPt Step 13: eta_mc={0:F4}", etaMC));

            // PM motor EC correction per Annex 4.10 p.94
            if (isPM)
            {
                // For permanent magnet motors, the combined efficiency is moved halfway between
                // the computed value and 0.98.
                etaMC = (etaMC + 0.98) / 2.0;
            }

            // Step 14-15: relative working limit at secondary point  [Annex 4.10, p.114]
            double RWL = 0;
            if (p2 > 0)
            {
                // RWL is zero when p2 falls with the square of the flow ratio, because then
                // sqrt(p1/p2) = q1/q2. Internal pressure falls only with the power 1.4, so reduced
                // flow leaves p2 above that curve and gives a positive RWL. Example: q2/q1 = 0.5,
                // p1 = 500 Pa and p2 = 150.8 Pa give 1 − 0.5 × 1.821 ≈ 0.09, so Reff ≈ 0.992.
                RWL = 1.0 - (q2 / q1) * Math.Sqrt(p1 / p2);
            }

            // Step 16: effectiveness  [Annex 4.10, p.114]
            double Reff = CalculateReff(RWL);
            trace?.AppendLine(string.Format(
                "[FAN]     SecPt Steps 15-16: RWL={0:F4}, Reff={1:F4}", RWL, Reff));

            // Step 17: Pel(S)  [Annex 4.10, p.96]
            double denom17 = etaMC * Reff;
            // Pel2 = Pmo2 / (etaMC · Reff). It becomes 0 when the denominator is near zero, and
            // the return clamps any negative result to 0.
            double Pel2 = denom17 > 1e-15 ? Pmo2 / denom17 : 0;
            trace?.AppendLine(string.Format(
                "[FAN]     SecPt Step 17: Pel2={0:F2} kW", Pel2));

            return Math.Max(0, Pel2);
        }

        /// <summary>
        /// Motor efficiency at full load — Annex 4.10, p.94 Eq. 4.9.
        /// </summary>
        private static double CalculateEtaMreg(double Pm)
        {
            if (Pm <= 1.1)
            {
                // Each band's formula ends at the next band's start value, so the curve has no
                // jumps. Pm = 1.1 gives 0.1678 × 0.9 + 0.69 ≈ 0.841, 7.5 gives about 0.904, 45
                // about 0.942 and 200 about 0.960; above 200 the value stays at 0.96.
                return 0.1678 * (Pm - 0.2) + (1.1 - Pm) * (Pm - 0.2) / 6.2308 + 0.69;
            }
            if (Pm <= 7.5)
            {
                return 0.009844 * (Pm - 1.1) + (7.5 - Pm) * (Pm - 1.1) / 620.606 + 0.841;
            }
            if (Pm <= 45)
            {
                return 0.001013 * (Pm - 7.5) + (45 - Pm) * (Pm - 7.5) / 35874.0 + 0.904;
            }
            if (Pm <= 200)
            {
                return 0.00011613 * (Pm - 45) + (200 - Pm) * (Pm - 45) / 1540064.0 + 0.942;
            }
            return 0.96;
        }

        /// <summary>
        /// Voltage-torque coefficient A — Annex 4.10, p.95-99.
        /// </summary>
        private static double CalculateCoefficientA(double Pm)
        {
            if (Pm <= 5.5) return 1.04;
            // Between the thresholds the coefficient is a cubic in 1/Pm written in nested form;
            // outside them it is constant.
            if (Pm < 135.7) return ((2.66125 / Pm - 1.6656) / Pm + 0.3596) / Pm + 1.0137;
            return 1.01626;
        }

        /// <summary>
        /// Characteristic coefficient B — Annex 4.10, p.95-99.
        /// </summary>
        private static double CalculateCoefficientB(double Pm)
        {
            if (Pm <= 0.22) return 1.0;
            if (Pm <= 75.0) return ((0.02072 / Pm - 0.064) / Pm + 0.0727) / Pm + 0.0025;
            // From 75 up to 150 B rises linearly from 0.00269; at 150 and above it is fixed at
            // 0.0336.
            if (Pm < 150.0) return 0.00269 + 8.9e-6 * (Pm - 75.0);
            return 0.0336;
        }

        /// <summary>
        /// Characteristic coefficient E — Annex 4.10, p.95-99.
        /// </summary>
        private static double CalculateCoefficientE(double Pcrat)
        {
            if (Pcrat <= 1.0) return 0.04;
            // The argument here is etac from Step 9, not the motor power; the same nested cubic in
            // 1/x form is used between 1 and 150.
            if (Pcrat <= 150.0) return ((0.06065 / Pcrat - 0.1314) / Pcrat + 0.0993) / Pcrat + 0.0109;
            return 0.0098;
        }

        /// <summary>
        /// Calculate reduced working limit effectiveness correction (Reff) —
        /// Annex 4.10, p.114.
        /// </summary>
        private static double CalculateReff(double RWL)
        {
            // Reff is 1 for non-positive RWL, falls linearly to 0.97794 at RWL = 0.25, and follows
            // the quartic beyond that. The quartic also gives 0.97794 at 0.25, so the two pieces
            // join without a step.
            if (RWL <= 0.0) return 1.0;
            if (RWL <= 0.25) return 1.0 - 0.088252 * RWL;
            return (((-1.88664 * RWL + 4.62522) * RWL - 4.4458) * RWL + 1.328) * RWL + 0.8589;
        }
    }
}
