/*
 * Collects prices, discount and price-development rates, lifespan, investment, disposal and
 * residual-value inputs for the cost calculation. Only DiscountRate (0.03) and LifeSpanYears (15)
 * have non-zero defaults.
 */
namespace Vallavio.Lcc.Models
{
    public class EconomicParameters
    {
        public double PriceDevelopmentRateEnergy { get; set; }
        public double DiscountRate { get; set; } = 0.03;
        public int LifeSpanYears { get; set; } = 15;
        public double ElectricityPrice { get; set; }
        public double HeatingPrice { get; set; }
        public double SteamPrice { get; set; }
        public double CoolingPrice { get; set; }
        public double WaterPrice { get; set; }
        public double InvestmentCost { get; set; }
        public double DisposalCost { get; set; }
        public double ResidualValueFraction { get; set; }
    }
}
