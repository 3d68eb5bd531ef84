/*
 * Turns the annual energy and water totals into a per-year cost table over the life span and a
 * single discounted life cycle cost, both stored on the results.
 */
using Vallavio.Lcc.Models;

namespace Vallavio.Lcc.Engine
{
    public static class LccEconomicCalculation
    {
        public static void CalculateLcc(AnnualResults annual, EconomicParameters econ)
        {
            int lifeSpan = econ.LifeSpanYears;
            annual.YearlyCosts = new AnnualCostBreakdown[lifeSpan];
            double totalDiscounted = 0.0;

            for (int k = 1; k <= lifeSpan; k++)
            {
                var cost = new AnnualCostBreakdown { Year = k };

                if (k == 1) cost.InvestmentCost = econ.InvestmentCost;

                // Years start at 1, so year 1 prices are already escalated once. With a 2% energy
                // rate, year 1 energy costs 1.02 times the base prices.
                double energyInflation = System.Math.Pow(1.0 + econ.PriceDevelopmentRateEnergy, k);
                cost.ElectricityCost = annual.EEL * econ.ElectricityPrice * energyInflation;
                // ETHUs is part of EH, so it is taken out of the heating-price term and priced at
                // the steam price instead.
                cost.HeatingCost = (annual.EH - annual.ETHUs) * econ.HeatingPrice * energyInflation
                                  + annual.ETHUs * econ.SteamPrice * energyInflation;
                cost.CoolingCost = annual.EC * econ.CoolingPrice * energyInflation;
                cost.WaterCost = annual.W * econ.WaterPrice * energyInflation;
                cost.EnergyCost = cost.ElectricityCost + cost.HeatingCost + cost.CoolingCost + cost.WaterCost;

                // The residual value is credited against the disposal cost only in the final year.
                // A life span of 1 puts investment, energy and end-of-life costs all in year 1. A
                // life span of 0 gives an empty table and an LCC of 0.
                if (k == lifeSpan)
                    cost.EndOfLifeCost = econ.DisposalCost - econ.ResidualValueFraction * econ.InvestmentCost;

                cost.TotalCost = cost.InvestmentCost + cost.EnergyCost + cost.EndOfLifeCost;

                // For example, a total of 1000 in year 2 at a 5% rate adds 1000 / 1.1025, about
                // 907.03.
                double discountFactor = System.Math.Pow(1.0 + econ.DiscountRate, k);
                totalDiscounted += cost.TotalCost / discountFactor;

                annual.YearlyCosts[k - 1] = cost;
            }

            annual.LCC = totalDiscounted;
        }
    }
}
