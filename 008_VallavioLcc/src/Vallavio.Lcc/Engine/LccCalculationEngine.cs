/*
 * Simulates one year of an air handling unit hour by hour and then prices the result. Calculate
 * builds the component chain for the chosen configuration and heat recovery type. For each of the
 * 8760 hours it resets one shared HourlyState, sets airflows from the schedule, sets climate and
 * scenario targets, runs every chain step in order on that state, and passes the state to
 * AnnualAccumulator. After the loop the totals become AnnualResults, and LccEconomicCalculation
 * adds the yearly costs and the discounted LCC. Tracing can capture the details of one chosen
 * hour.
 */
using System;
using System.Text;
using Vallavio.Lcc.Configurations;
using Vallavio.Lcc.Models;

namespace Vallavio.Lcc.Engine
{
    public class LccCalculationEngine
    {
        private readonly ConfigurationFactory _configFactory;

        public LccCalculationEngine()
        {
            _configFactory = new ConfigurationFactory();
        }

        public AnnualResults Calculate(
            AhuSpecification ahu,
            AhuConfiguration config,
            HeatRecoveryType hrType,
            ClimateData climate,
            OperatingSchedule schedule,
            ScenarioDefinition scenarios,
            EconomicParameters economics,
            int startDayOfWeek = 0,
            int traceHour = 0)
        {
            // The loop runs j from 1 to 8760 and reads Hours[j - 1], so any other length is
            // rejected before work starts.
            if (climate == null || climate.Hours == null || climate.Hours.Length != 8760)
                throw new ArgumentException("Climate data must contain exactly 8760 hourly records.");

            var configDef = _configFactory.Build(config, hrType);
            var accumulator = new AnnualAccumulator();
            // One HourlyState is reused for every hour. The Reset at the top of each hour stops
            // values from the previous hour leaking into the next.
            var state = new HourlyState();

            string traceOutput = null;

            for (int j = 1; j <= 8760; j++)
            {
                state.Reset();
                state.j = j;
                // A traceHour of 0 or below turns tracing off. A value above 8760 never matches j,
                // so no trace is produced.
                bool isTraceHour = traceHour > 0 && j == traceHour;
                if (isTraceHour) state.Trace = new StringBuilder(); else state.Trace = null;

                double exhaustFraction = schedule.GetExhaustFlowFraction(j, startDayOfWeek);
                double supplyFraction = schedule.GetSupplyFlowFraction(j, startDayOfWeek);

                // Calculate actual airflows for this hour
                state.qv1_j = ahu.Qv1Nom * exhaustFraction;
                state.qv2_j = ahu.Qv2Nom * supplyFraction;

                state.Trace?.AppendLine($"[ENGINE] Hour {j}: exhaustFraction={exhaustFraction * 100:F0}%, supplyFraction={supplyFraction * 100:F0}%, qv1={state.qv1_j:F3}m³/s, qv2={state.qv2_j:F3}m³/s");

                // Skip hour if AHU is OFF (both fractions are 0)
                if (exhaustFraction == 0 && supplyFraction == 0)
                {
                    // An off hour still passes through AccumulateHour, so whatever state Reset
                    // left is added. Climate data and the component chain are not used for that
                    // hour.
                    state.Trace?.AppendLine("[ENGINE] AHU OFF this hour — skipping all functions");
                    accumulator.AccumulateHour(state, ahu);
                    if (isTraceHour) traceOutput = state.Trace.ToString();
                    continue;
                }

                var climateHour = climate.Hours[j - 1];
                state.tODA_j = climateHour.Temperature;
                state.xODA_j = climateHour.MoistureContent;

                // Scenario targets
                state.tSUP_j = scenarios.SupplyTemperature.Evaluate(state.tODA_j);
                state.tETA_j = scenarios.ExtractTemperature.Evaluate(state.tODA_j);
                state.xSUP_j = scenarios.SupplyMoisture.Evaluate(state.xODA_j);
                // InternalMoistureLoad is divided by 1000 before it is added. For example, a load
                // of 2 puts xETA 0.002 kg/kg above xSUP.
                state.xETA_j = state.xSUP_j + (scenarios.InternalMoistureLoad / 1000.0);

                state.Trace?.AppendLine($"[ENGINE] Climate: tODA={state.tODA_j:F2}°C, xODA={state.xODA_j:F6}kg/kg");
                state.Trace?.AppendLine($"[ENGINE] Scenario: tSUP={state.tSUP_j:F2}°C, tETA={state.tETA_j:F2}°C, xSUP={state.xSUP_j:F6}kg/kg, xETA={state.xETA_j:F6}kg/kg");
                state.Trace?.AppendLine("[ENGINE] --- Component chain start ---");

                // Steps run in configuration order on the same state, so each component reads what
                // earlier ones wrote. Changing the order changes the results.
                foreach (var step in configDef.Steps)
                {
                    // PreWire, when set, adjusts the state before its step runs. A preliminary
                    // step also gets DWO set to 1 before its function executes.
                    step.PreWire?.Invoke(state);

                    if (step.IsPreliminary)
                        state.DWO = 1;

                    step.Function.Execute(state, ahu);
                }

                accumulator.AccumulateHour(state, ahu);
                // Only the traced hour has a non-null Trace, so traceOutput ends up holding that
                // hour's text.
                if (state.Trace != null) traceOutput = state.Trace.ToString();
            }

            var annual = accumulator.BuildResults();

            // TraceOutput and TraceHour stay unset when no hour was traced.
            if (traceOutput != null)
            {
                annual.TraceOutput = traceOutput;
                annual.TraceHour = traceHour;
            }

            // This call changes annual in place, filling YearlyCosts and LCC before it is
            // returned.
            LccEconomicCalculation.CalculateLcc(annual, economics);

            return annual;
        }
    }
}
