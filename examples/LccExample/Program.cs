/*
 * Reads a JSON input and an hourly climate CSV, runs one LccCalculationEngine calculation and
 * prints the AnnualResults. The members of LccInput go to Calculate together with a ClimateData
 * built from the CSV. The printout covers the double-valued totals, the LCC, one row per
 * YearlyCosts entry and any trace.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Vallavio.Lcc.Engine;
using Vallavio.Lcc.Models;

namespace LccExample
{
    /// <summary>
    /// Json.NET matches these properties by name without regard to case. Members absent from the
    /// JSON stay null or 0, and a Configuration of 0 names no member.
    /// </summary>
    public class LccInput
    {
        public AhuSpecification Ahu { get; set; }
        public OperatingSchedule Schedule { get; set; }
        public ScenarioDefinition Scenarios { get; set; }
        public EconomicParameters Economics { get; set; }
        public AhuConfiguration Configuration { get; set; }
        public HeatRecoveryType HeatRecoveryType { get; set; }
        public int StartDayOfWeek { get; set; }
        public int TraceHour { get; set; }
    }

    public static class Program
    {
        // Usage: LccExample <input.json> <climate.csv>
        // climate.csv: 8760 lines "outdoor temperature °C,moisture content kg/kg".
        public static int Main(string[] args)
        {
            // Exit code 2 marks a usage error and 0 a completed run.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: LccExample <input.json> <climate.csv>");
                return 2;
            }

            var input = JsonConvert.DeserializeObject<LccInput>(File.ReadAllText(args[0]));
            // Blank lines are dropped, and every other line needs two invariant-format numbers:
            // "-3.2,0.0021" gives ClimateHour(-3.2, 0.0021). A short or non-numeric line throws.
            var climate = new ClimateData
            {
                DatabaseSource = args[1],
                Location = Path.GetFileNameWithoutExtension(args[1]),
                Hours = File.ReadLines(args[1])
                    .Where(line => line.Trim() != "")
                    .Select(line => line.Split(','))
                    .Select(f => new ClimateHour(
                        double.Parse(f[0], CultureInfo.InvariantCulture),
                        double.Parse(f[1], CultureInfo.InvariantCulture)))
                    .ToArray()
            };

            AnnualResults results = new LccCalculationEngine().Calculate(
                input.Ahu, input.Configuration, input.HeatRecoveryType, climate, input.Schedule,
                input.Scenarios, input.Economics, input.StartDayOfWeek, input.TraceHour);

            Console.WriteLine($"Configuration {input.Configuration}, heat recovery {input.HeatRecoveryType}, {climate.Hours.Length} hours of {climate.Location}");
            Console.WriteLine("Annual energies (kWh; water kg):");
            // Reflection prints every public double property except LCC, so a new double on
            // AnnualResults appears here without changes.
            foreach (var property in typeof(AnnualResults).GetProperties().Where(p => p.PropertyType == typeof(double) && p.Name != "LCC"))
                Console.WriteLine($"  {property.Name,-16} {(double)property.GetValue(results),14:F1}");
            Console.WriteLine($"LCC (present value over {input.Economics.LifeSpanYears} years): {results.LCC:F0}");
            Console.WriteLine("Year  Investment  Electricity  Heating  Cooling  Water  EndOfLife  Total");
            // Widths 4, 11, 12, 8, 8, 6, 10 and 6 align the values under the header above.
            foreach (var c in results.YearlyCosts)
                Console.WriteLine($"{c.Year,4} {c.InvestmentCost,11:F0} {c.ElectricityCost,12:F0} {c.HeatingCost,8:F0} {c.CoolingCost,8:F0} {c.WaterCost,6:F0} {c.EndOfLifeCost,10:F0} {c.TotalCost,6:F0}");
            // Write adds no newline after the trace text.
            if (results.TraceOutput != null)
            {
                Console.WriteLine($"Trace of hour {results.TraceHour}:");
                Console.Write(results.TraceOutput);
            }
            return 0;
        }
    }
}
