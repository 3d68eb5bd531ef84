/*
 * Bundles piecewise-linear curves for supply temperature, extract temperature and supply moisture,
 * plus a constant internal moisture load.
 */
using Vallavio.Lcc.Utilities;

namespace Vallavio.Lcc.Models
{
    public class ScenarioDefinition
    {
        public PiecewiseLinear SupplyTemperature { get; set; }
        public PiecewiseLinear ExtractTemperature { get; set; }
        public PiecewiseLinear SupplyMoisture { get; set; }
        public double InternalMoistureLoad { get; set; }
    }
}
