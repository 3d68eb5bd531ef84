using System;
using Vallavio.Lcc.Models;
using Vallavio.Lcc.Psychrometrics;

namespace Vallavio.Lcc.Functions
{
    /// <summary>
    /// SHRS+MIX (Supply Heat Recovery and Mixing chamber) — Annex 4.9. Execution order 4.
    /// Upstream efficiency wiring group 4.
    /// Computes mixing chamber conditions (tmix, xmix) after heat recovery exchanger.
    /// </summary>
    public class HeatRecoveryMixing : IComponentFunction
    {
        private readonly PlateHeatExchanger _pheFunction;

        public HeatRecoveryMixing(PlateHeatExchanger pheFunction)
        {
            _pheFunction = pheFunction ?? throw new ArgumentNullException(nameof(pheFunction));
        }

        /// <summary>
        /// Every exit path writes both state.tmix_j and state.xmix_j, including the neutral
        /// fallback.
        /// </summary>
        public void Execute(HourlyState state, AhuSpecification ahu)
        {
            double tODA = state.tODA_j;      // ODA temperature
            double tETA = state.tETA_j;      // ETA temperature
            double xODA = state.xODA_j;
            double xETA = state.xETA_j;
            // The mix target excludes the supply-fan rise. With tSUP 20 °C and dtFAN2 1.5 °C, the
            // mix must reach 18.5 °C.
            double tTarget = state.tSUP_j - state.dtFAN2_j;  // Required supply temp
            double qv2nom = ahu.Qv2Nom;
            double qvODAmin = ahu.QvOdaMin;

            state.Trace?.AppendLine(string.Format(
                "[HRS+MIX] Inputs: tODA={0:F2} °C, tETA={1:F2} °C, tTarget={2:F2} °C, qv2nom={3:F3} m³/s, qvODAmin={4:F3} m³/s  {{Annex 4.9, p.84}}",
                tODA, tETA, tTarget, qv2nom, qvODAmin));

            // Check if PHE efficiency calculation is possible (tmix != tODA)
            if (Math.Abs(tTarget - tODA) < 1e-10 || Math.Abs(tETA - tODA) < 1e-10)
            {
                // Division by zero in efficiency — cannot calculate heat recovery
                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (NEUTRAL)",
                    tODA, xODA));
                // When tTarget or tETA equals tODA, there is no temperature difference to recover
                // across, and the solver's (tODA - tETA) divisor would be zero. Outdoor air passes
                // through unchanged.
                state.tmix_j = tODA;
                state.xmix_j = xODA;
                return;
            }

            // Check if free cooling is active
            bool isFreeCooling = (tTarget < tODA && tETA > tODA);
            // The target is below outdoor while the extract is warmer, so recovery could only
            // heat. Outdoor air is used as is.
            if (isFreeCooling)
            {
                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (FREE-COOLING)",
                    tODA, xODA));
                state.tmix_j = tODA;
                state.xmix_j = xODA;
                return;
            }

            // Determine heating/cooling mode
            bool isHeating = (tTarget > tODA);

            // Recovery helps only when the extract lies on the target's side of outdoor: warmer
            // for heating, colder for cooling. Every other combination falls to the neutral
            // branch, which writes no trace line.
            if (isHeating && tETA > tODA)
            {
                ExecuteHeatingMode(state, ahu, tODA, tETA, xODA, xETA, tTarget, qv2nom, qvODAmin);
            }
            else if (!isHeating && tETA < tODA)
            {
                ExecuteCoolingMode(state, ahu, tODA, tETA, xODA, xETA, tTarget, qv2nom, qvODAmin);
            }
            else
            {
                // Neutral fallback
                state.tmix_j = tODA;
                state.xmix_j = xODA;
            }
        }

        /// <summary>
        /// Execute heat recovery + mixing in heating mode.
        /// </summary>
        private void ExecuteHeatingMode(HourlyState state, AhuSpecification ahu,
            double tODA, double tETA, double xODA, double xETA, double tTarget,
            double qv2nom, double qvODAmin)
        {
            // Call PHE with full flow (qvODA = qv2nom)
            double tout_full = CallPheWithFlow(state, ahu, qv2nom, qv2nom);
            // The efficiency depends only on the flow passed in and not on the PHE run. The
            // minimum-flow run comes last, so the state ends up holding the PHE outputs for
            // qvODAmin.
            double fv_full = GetEfficiencyFromResult(state, ahu, qv2nom);

            // Call PHE with minimum flow (qvODA = qvODAmin)
            double tout_min = CallPheWithFlow(state, ahu, qvODAmin, qvODAmin);
            double fv_min = GetEfficiencyFromResult(state, ahu, qvODAmin);

            // Calculate mixing temperature at minimum flow
            double tmix_min = (tout_min * qvODAmin + tETA * (qv2nom - qvODAmin)) / qv2nom;

            state.Trace?.AppendLine("[HRS+MIX] HEATING mode  {Annex 4.9, p.85}");
            state.Trace?.AppendLine(string.Format(
                "[HRS+MIX]   PHE results: t22@full={0:F2} °C, t22@min={1:F2} °C, tmix@min={2:F2} °C",
                tout_full, tout_min, tmix_min));

            // tmix_min is the flow-weighted mix. With tout_min 10, qvODAmin 0.5, tETA 20 and
            // qv2nom 2, it is (5 + 30) / 2 = 17.5. Case 3 also catches tmix_min below target while
            // tout_full is at or above it.
            if (tmix_min >= tTarget && tout_full >= tTarget)
            {
                // Case 1: Full heat recovery sufficient
                state.tmix_j = tTarget;
                // Case 1 uses outdoor humidity alone, with no extract share in the mix.
                state.xmix_j = xODA;
                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (HEAT CASE 1: HRS sufficient)",
                    state.tmix_j, state.xmix_j));
            }
            else if (tmix_min >= tTarget && tout_full < tTarget)
            {
                // Case 2: Reduced recirculation
                state.tmix_j = tTarget;

                // Solve for qVODA needed
                double qVODA_solution = SolveOdaFlowRate(fv_full, fv_min, qvODAmin, qv2nom,
                    tTarget, tETA, tODA);

                // Calculate xmix with solved qVODA
                state.xmix_j = (xODA * qVODA_solution + xETA * (qv2nom - qVODA_solution)) / qv2nom;

                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX]   Solved qVODA={0:F3} m³/s", qVODA_solution));
                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (HEAT CASE 2: reduced recirculation)",
                    state.tmix_j, state.xmix_j));
            }
            else
            {
                // Case 3: Max recirculation, but tmix still below target
                state.tmix_j = tmix_min;
                state.xmix_j = (xODA * qvODAmin + xETA * (qv2nom - qvODAmin)) / qv2nom;

                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (HEAT CASE 3: max recirculation insufficient)",
                    state.tmix_j, state.xmix_j));
            }
        }

        /// <summary>
        /// Execute heat recovery + mixing in cooling mode.
        /// </summary>
        private void ExecuteCoolingMode(HourlyState state, AhuSpecification ahu,
            double tODA, double tETA, double xODA, double xETA, double tTarget,
            double qv2nom, double qvODAmin)
        {
            // Call PHE with full flow
            double tout_full = CallPheWithFlow(state, ahu, qv2nom, qv2nom);
            double fv_full = GetEfficiencyFromResult(state, ahu, qv2nom);

            // Call PHE with minimum flow
            double tout_min = CallPheWithFlow(state, ahu, qvODAmin, qvODAmin);
            double fv_min = GetEfficiencyFromResult(state, ahu, qvODAmin);

            // Calculate mixing temperature at minimum flow
            double tmix_min = (tout_min * qvODAmin + tETA * (qv2nom - qvODAmin)) / qv2nom;

            state.Trace?.AppendLine("[HRS+MIX] COOLING mode  {Annex 4.9, p.87}");
            state.Trace?.AppendLine(string.Format(
                "[HRS+MIX]   PHE results: t22@full={0:F2} °C, t22@min={1:F2} °C, tmix@min={2:F2} °C",
                tout_full, tout_min, tmix_min));

            // This mirrors heating with the comparisons reversed. It is reached only when tETA <
            // tODA.
            if (tmix_min <= tTarget && tout_full <= tTarget)
            {
                // Case 1: Full HRS sufficient
                state.tmix_j = tTarget;
                state.xmix_j = xODA;
                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (COOL CASE 1: HRS sufficient)",
                    state.tmix_j, state.xmix_j));
            }
            else if (tmix_min <= tTarget && tout_full > tTarget)
            {
                // Case 2: Need to reduce recirculation
                state.tmix_j = tTarget;
                double qVODA_solution = SolveOdaFlowRate(fv_full, fv_min, qvODAmin, qv2nom,
                    tTarget, tETA, tODA);
                // A solved flow of qv2nom gives xODA, and qvODAmin gives the same mix as case 3.
                state.xmix_j = (xODA * qVODA_solution + xETA * (qv2nom - qVODA_solution)) / qv2nom;

                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX]   Solved qVODA={0:F3} m³/s", qVODA_solution));
                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (COOL CASE 2: reduced recirculation)",
                    state.tmix_j, state.xmix_j));
            }
            else
            {
                // Case 3: Max recirculation, tmix still above target
                state.tmix_j = tmix_min;
                state.xmix_j = (xODA * qvODAmin + xETA * (qv2nom - qvODAmin)) / qv2nom;

                state.Trace?.AppendLine(string.Format(
                    "[HRS+MIX] → Output: tmix={0:F2} °C, xmix={1:F6} kg/kg (COOL CASE 3: max recirculation insufficient)",
                    state.tmix_j, state.xmix_j));
            }
        }

        /// <summary>
        /// Temporarily set the state flows, call PHE, and extract t22.
        /// </summary>
        private double CallPheWithFlow(HourlyState state, AhuSpecification ahu, double qv1, double qv2)
        {
            // Save original flows
            double origQv1 = state.qv1_j;
            // The PHE reads its flows from the shared state, so the caller's qv1_j and qv2_j are
            // saved here to be put back after the run.
            double origQv2 = state.qv2_j;

            // Temporarily modify state flows
            state.qv1_j = qv1;
            state.qv2_j = qv2;

            // Call PHE
            _pheFunction.Execute(state, ahu);
            // Read t22_j before the flows are put back. Only qv1_j and qv2_j are restored, so
            // t22_j and any other field the PHE writes keep the values from this call.
            double t22 = state.t22_j;

            // Restore original flows
            state.qv1_j = origQv1;
            state.qv2_j = origQv2;

            return t22;
        }

        /// <summary>
        /// Calculate PHE efficiency for the given supply flow.
        /// </summary>
        private double GetEfficiencyFromResult(HourlyState state, AhuSpecification ahu, double qv2)
        {
            // Calculate efficiency based on flow ratio and UHR
            double flowRatio = qv2 / ahu.Qv2Nom;

            // fv = C1 * UHR * (flowRatio - 1) + C2
            // C1 = -0.0201, C2 = 1.0
            double C1_PHE = -0.0201;
            double C2_PHE = 1.0;
            // At nominal flow the ratio is 1, so eta_flow is exactly 1 and eta_t equals EtaTNom.
            // With UhrNom 4 and ratio 0.5, eta_flow is -0.0201*4*(-0.5)+1 = 1.0402. Qv2Nom must be
            // non-zero.
            double eta_flow = C1_PHE * ahu.UhrNom * (flowRatio - 1.0) + C2_PHE;

            double eta_t = ahu.EtaTNom * eta_flow;
            return eta_t;
        }

        /// <summary>
        /// Solve quadratic equation for qVODA (ODA flow rate through mixing chamber).
        /// </summary>
        private double SolveOdaFlowRate(double eta_v2nom, double eta_ODAmin,
            double qvODAmin, double qv2nom, double tmix, double tETA, double tODA)
        {
            // Quadratic equation coefficients
            double a = eta_v2nom - eta_ODAmin;
            // The quadratic is a·q² + b·q + c = 0 in the outdoor flow q.
            double b = qvODAmin * (1.0 - eta_v2nom) + qv2nom * (eta_ODAmin - 1.0);
            double c_const = tODA - tETA;

            double c = 0;
            if (Math.Abs(c_const) > 1e-10)
            {
                // c stays 0 when tODA equals tETA, but Execute has already returned in that case.
                c = qv2nom * (tmix - tETA) * (qv2nom - qvODAmin) / c_const;
            }

            // a is zero when both efficiencies match. For example, UhrNom 0 makes eta_flow 1 at
            // every flow.
            if (Math.Abs(a) < 1e-15)
            {
                // Degenerate case: a ≈ 0, solve linear equation b*x + c = 0
                if (Math.Abs(b) > 1e-15)
                {
                    return -c / b;
                }
                else
                {
                    return qvODAmin;  // Fallback
                }
            }

            // Quadratic formula
            double discriminant = b * b - 4.0 * a * c;
            if (discriminant < 0)
            {
                // qvODAmin is the maximum-recirculation flow, the same one case 3 uses.
                return qvODAmin;  // Fallback on complex roots
            }

            double sqrtDisc = Math.Sqrt(discriminant);
            // Only the + root is used.
            double root = (-b + sqrtDisc) / (2.0 * a);

            // Clamp to valid range [qvODAmin, qv2nom]
            root = Math.Max(qvODAmin, Math.Min(qv2nom, root));

            return root;
        }
    }
}
