/*
 * Holds one year's costs as plain settable values: the total alongside investment, energy,
 * electricity, heating, cooling, water and end-of-life parts, with no computation here.
 */
namespace Vallavio.Lcc.Models
{
    public class AnnualCostBreakdown
    {
        public int Year { get; set; }
        public double TotalCost { get; set; }
        public double InvestmentCost { get; set; }
        public double EnergyCost { get; set; }
        public double ElectricityCost { get; set; }
        public double HeatingCost { get; set; }
        public double CoolingCost { get; set; }
        public double WaterCost { get; set; }
        public double EndOfLifeCost { get; set; }
    }
}
