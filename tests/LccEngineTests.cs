using System;
using System.Linq;
using Vallavio.Lcc.Engine;
using Vallavio.Lcc.Functions;
using Vallavio.Lcc.Models;
using Vallavio.Lcc.Utilities;
using Xunit;

namespace Program.Tests
{
    public class LccEngineTests
    {
        /// <summary>
        /// The fixed test unit. The PHE and fan assertions below reuse its numbers: EtaTNom 0.78,
        /// nominal flows of 2.0, Pext2Nom + Pint2Nom = 500 and DeltaPc = 60.
        /// </summary>
        private static AhuSpecification Ahu() => new AhuSpecification
        {
            Qv1Nom = 2.0, Qv2Nom = 2.0, EtaTNom = 0.78, UhrNom = 1.0, XETA_DW = 0.006, TETA_DW = 22.0, F = 1.0,
            HeatingSource = HeatingSourceType.Water, ReheaterSource = HeatingSourceType.Water, PreheaterType = PreheaterType.None,
            PmotRated1 = 3.0, PmotRated2 = 3.0, Pext1Nom = 200, Pint1Nom = 250, Pext2Nom = 200, Pint2Nom = 300, DeltaPc = 60,
            PelFan1Nom = 1.6, PelFan2Nom = 1.8, PelFan2WNom = 1.9, QvOdaMin = 0.5, EtaHNom = 0.85, PelPumpNom = 0.3,
            CoolingCoilMode = CoolingCoilMode.Temperature, ExhaustFanPosition = ExhaustFanPosition.AfterHeatRecovery
        };

        /// <summary>
        /// A synthetic year: t = 6 - 14 cos(year) - 4 cos(day). Hour 0 gives -12 °C and x = 0.002,
        /// and midsummer gives 24 °C and x = 0.009. The default length of 8760 hours is what the
        /// engine accepts.
        /// </summary>
        private static ClimateData Climate(int hours = 8760) => new ClimateData
        {
            Hours = Enumerable.Range(0, hours).Select(h => new ClimateHour(
                6 - 14 * Math.Cos(2 * Math.PI * h / 8760) - 4 * Math.Cos(2 * Math.PI * h / 24),
                0.0055 - 0.0035 * Math.Cos(2 * Math.PI * h / 8760))).ToArray()
        };

        /// <summary>
        /// Weekdays 0 to 4 run at the given fraction and days 5 and 6 are off. Supply and exhaust
        /// share one array.
        /// </summary>
        private static OperatingSchedule Schedule(double fraction = 1.0, int[] holidays = null)
        {
            double[][] week = Enumerable.Range(0, 7).Select(d => Enumerable.Repeat(d < 5 ? fraction : 0.0, 24).ToArray()).ToArray();
            return new OperatingSchedule { ExhaustFlowFraction = week, SupplyFlowFraction = week, HolidayDays = holidays };
        }

        /// <summary>
        /// Supply set point 20 °C at -20 °C outdoor, 18 °C at 15 °C and 16 °C at 25 °C. The supply
        /// moisture map passes 0 to 0.02 through unchanged.
        /// </summary>
        private static ScenarioDefinition Scenarios() => new ScenarioDefinition
        {
            SupplyTemperature = new PiecewiseLinear(new[] { -20.0, 15, 25 }, new[] { 20.0, 18, 16 }),
            ExtractTemperature = new PiecewiseLinear(new[] { -20.0, 25 }, new[] { 22.0, 24 }),
            SupplyMoisture = new PiecewiseLinear(new[] { 0.0, 0.02 }, new[] { 0.0, 0.02 }),
            InternalMoistureLoad = 1.0
        };

        private static EconomicParameters Economics() => new EconomicParameters
        {
            DiscountRate = 0.04, LifeSpanYears = 10, ElectricityPrice = 0.15, HeatingPrice = 0.08, CoolingPrice = 0.05,
            InvestmentCost = 40000, DisposalCost = 3000
        };

        private static AnnualResults Run(AhuConfiguration config, HeatRecoveryType hr, OperatingSchedule schedule = null, int traceHour = 0) =>
            new LccCalculationEngine().Calculate(Ahu(), config, hr, Climate(), schedule ?? Schedule(), Scenarios(), Economics(), 0, traceHour);

        [Fact]
        public void AnnualEnergyAndLccOfAnAhuWithPlateHeatExchanger()
        {
            AnnualResults withHr = Run(AhuConfiguration.PHE_2_HR_H_C, HeatRecoveryType.PHE, traceHour: 30);
            AnnualResults withoutHr = Run(AhuConfiguration.SUP_19_H_C, HeatRecoveryType.None);

            Assert.True(withHr.EEF > 0 && withHr.ERH > 0 && withHr.EC > 0);
            // The plate exchanger must at least halve the heating energy of the same unit without
            // recovery.
            Assert.True(withHr.EH < withoutHr.EH / 2, "heat recovery must cut the heating energy");
            // EEL must be the exact sum of its six electric parts.
            Assert.Equal(withHr.EEF + withHr.EEH + withHr.EEpH + withHr.EEAUX + withHr.EEAUX_AC + withHr.EEHU, withHr.EEL, 6);
            Assert.Equal(10, withHr.YearlyCosts.Length);
            // LCC is the sum of every year's total cost discounted by 1.04^Year.
            Assert.Equal(withHr.YearlyCosts.Select(c => c.TotalCost / Math.Pow(1.04, c.Year)).Sum(), withHr.LCC, 6);
            Assert.True(withHr.LCC < withoutHr.LCC);
            // The requested trace hour is echoed back, and the trace names the heat recovery
            // block.
            Assert.Equal(30, withHr.TraceHour);
            Assert.Contains("[PHE]", withHr.TraceOutput);
        }

        [Fact]
        public void InvalidInputsAreRefused()
        {
            var engine = new LccCalculationEngine();
            // A climate one hour short of 8760 is refused.
            Assert.Throws<ArgumentException>(() => engine.Calculate(Ahu(), AhuConfiguration.SUP_16_H, HeatRecoveryType.None,
                Climate(8759), Schedule(), Scenarios(), Economics()));
            // Adiabatic cooling works with PHE, ROTc and RAC, never with a plain rotor.
            Assert.Throws<ArgumentException>(() => Run(AhuConfiguration.PHE_7_AC_HR_H_C, HeatRecoveryType.ROT));
            Assert.True(Run(AhuConfiguration.PHE_7_AC_HR_H_C, HeatRecoveryType.ROTc).EAC > 0);
            // A heat recovery configuration needs a heat recovery type.
            Assert.Throws<ArgumentException>(() => Run(AhuConfiguration.PHE_1_HR_H, HeatRecoveryType.None));
        }

        [Fact]
        public void LccDiscountsEveryYearOfTheLifeSpan()
        {
            var annual = new AnnualResults { EEL = 1000, EH = 2000, ETHUs = 500, EC = 300, W = 100 };
            var econ = new EconomicParameters
            {
                PriceDevelopmentRateEnergy = 0.02, DiscountRate = 0.05, LifeSpanYears = 3, ElectricityPrice = 0.2, HeatingPrice = 0.1,
                SteamPrice = 0.3, CoolingPrice = 0.1, WaterPrice = 0.01, InvestmentCost = 10000, DisposalCost = 1000, ResidualValueFraction = 0.1
            };

            LccEconomicCalculation.CalculateLcc(annual, econ);

            // Heating is billed on EH less ETHUs (2000 - 500 = 1500), and ETHUs at the steam
            // price, so energy = 200 + 150 + 150 + 30 + 1 = 531 per year before price growth.
            double energy = 1000 * 0.2 + 1500 * 0.1 + 500 * 0.3 + 300 * 0.1 + 100 * 0.01;
            // Years count from 1, so year 1 is discounted once. Year 3 adds the disposal cost of
            // 1000 and takes off a residual value of 0.1 * 10000 = 1000, and the two cancel.
            double expected = (10000 + energy * 1.02) / 1.05 + energy * Math.Pow(1.02, 2) / Math.Pow(1.05, 2)
                            + (energy * Math.Pow(1.02, 3) + 1000 - 1000) / Math.Pow(1.05, 3);
            Assert.Equal(expected, annual.LCC, 6);
            // Investment falls in the first year only, at index 0.
            Assert.Equal(10000, annual.YearlyCosts[0].InvestmentCost);
            Assert.Equal(0, annual.YearlyCosts[1].InvestmentCost);
            // The end-of-life cost is disposal less residual value, which is 1000 - 1000 = 0 here.
            Assert.Equal(0, annual.YearlyCosts[2].EndOfLifeCost);
        }

        [Fact]
        public void ScheduleFollowsWeekdaysAndHolidays()
        {
            // Holiday numbers count days from 1, and the hour argument runs from 1 with 24 hours a
            // day, so hour 25 lies on day 2 and hour 49 on day 3.
            OperatingSchedule schedule = Schedule(0.8, new[] { 2 });
            Assert.Equal(0.8, schedule.GetSupplyFlowFraction(1, 0));      // day 1 is the first day of the week
            Assert.Equal(0.0, schedule.GetSupplyFlowFraction(1, 5));      // the same day falls on the sixth
            Assert.Equal(0.0, schedule.GetExhaustFlowFraction(25, 0));    // day 2 is a holiday
            Assert.Equal(0.8, schedule.GetExhaustFlowFraction(49, 0));

            // Hours with the unit off cost no energy: a half-week schedule needs less fan energy than a full one.
            AnnualResults full = Run(AhuConfiguration.EHA_22_FAN, HeatRecoveryType.None);
            // Days 1 to 182 are holidays, so about half the year runs. The bound sits above 0.5 to
            // allow for how the weekdays fall.
            AnnualResults holidays = Run(AhuConfiguration.EHA_22_FAN, HeatRecoveryType.None, Schedule(1.0, Enumerable.Range(1, 182).ToArray()));
            Assert.True(holidays.EEF < 0.6 * full.EEF);
        }

        private static HourlyState Hour(double tOda, double tSup, double tEta) => new HourlyState
        {
            qv1_j = 2.0, qv2_j = 2.0, tODA_j = tOda, xODA_j = 0.002, tSUP_j = tSup, tETA_j = tEta, xETA_j = 0.006, DWO = 1
        };

        [Fact]
        public void PlateHeatExchangerBranches()
        {
            var phe = new PlateHeatExchanger();
            AhuSpecification ahu = Ahu();

            // Outdoor 20 °C already meets the 18 °C target, so t22 stays at the outdoor value.
            HourlyState skip = Hour(20, 18, 22);           // outdoor air warm enough: no recovery
            phe.Execute(skip, ahu);
            Assert.Equal(20, skip.t22_j);
            Assert.Equal(0, skip.PHRS_H_j + skip.PHRS_C_j);

            HourlyState summer = Hour(30, 18, 24);         // outdoor air cooled by the extract air
            phe.Execute(summer, ahu);
            // With the nominal efficiency 0.78: 30 + 0.78 * (24 - 30) = 25.32 °C.
            Assert.Equal(30 + 0.78 * (24 - 30), summer.t22_j, 9);
            Assert.True(summer.PHRS_C_j > 0);

            // Full recovery would give 0 + 0.78 * 22 = 17.16 °C, which is above the 15 °C target.
            HourlyState winter = Hour(0, 15, 22);          // full recovery would overshoot: capped at the supply target
            phe.Execute(winter, ahu);
            Assert.Equal(15, winter.t22_j, 9);
            // The recovered power is density * cp * flow * rise: 1.2 * 1.006 * 2.0 * (15 - 0) =
            // 36.216.
            Assert.Equal(1.2 * 1.006 * 2.0 * 15, winter.PHRS_H_j, 9);

            HourlyState freeze = Hour(-15, 20, 22);        // exhaust outlet below its minimum: recovery limited
            phe.Execute(freeze, ahu);
            // Unlimited recovery would reach -15 + 0.78 * 37 = 13.86 °C.
            Assert.True(freeze.t22_j < -15 + 0.78 * 37);
            Assert.Equal(0, freeze.PPH_s_j);

            // This changes the shared specification, so it has to come after the freeze case,
            // which relies on PreheaterType.None.
            ahu.PreheaterType = PreheaterType.Electric;    // with a preheater the outdoor air is warmed instead
            HourlyState preheated = Hour(-15, 20, 22);
            phe.Execute(preheated, ahu);
            Assert.True(preheated.PPH_s_j > 0);
            // The preheater adds its own heat, while the recovered heat stays at the limited
            // amount.
            Assert.Equal(freeze.PHRS_H_j, preheated.PHRS_H_j, 9);
        }

        [Fact]
        public void CoolingCoilRunsDryOrWet()
        {
            var coil = new CoolingCoil();
            AhuSpecification ahu = Ahu();

            // At x = 0.006 and a 20 °C target the coil stays dry, so DWO stays 1 and the moisture
            // is unchanged.
            HourlyState dry = Hour(28, 20, 24);
            dry.t1_j = 28; dry.x1_j = 0.006;
            coil.Execute(dry, ahu);
            Assert.Equal(1, dry.DWO);
            Assert.Equal(0.006, dry.xCC_out_j);

            // The 12 °C target lies below the dew point of x = 0.014, so the coil has to run wet
            // (DWO 2).
            HourlyState wet = Hour(28, 12, 24);
            wet.t1_j = 28; wet.x1_j = 0.014;
            coil.Execute(wet, ahu);
            Assert.Equal(2, wet.DWO);
            Assert.True(wet.xCC_out_j < 0.014);
            // 1.2 * 1.006 * 2.0 * 16 ≈ 38.6 is the sensible load alone, so a larger value shows
            // the latent load of condensing.
            Assert.True(wet.Pc_j > 1.2 * 1.006 * 2.0 * 16);
        }

        [Fact]
        public void FanPowerFollowsFlowAndCoilCondition()
        {
            var fan = new FanCalculation();
            AhuSpecification ahu = Ahu();

            HourlyState nominal = Hour(0, 18, 22);
            fan.Execute(nominal, ahu);
            Assert.Equal(1.6, nominal.Pel_FAN1_j);
            Assert.Equal(1.8, nominal.Pel_FAN2_j);
            // The supply fan heat raises the air by power / (flow * density * cp), here 1.8 /
            // 2.414 ≈ 0.746 K.
            Assert.Equal(1.8 / (2.0 * 1.2 * 1.006), nominal.dtFAN2_j, 9);

            HourlyState wet = Hour(0, 18, 22);
            wet.DWO = 2;                                   // a wet cooling coil adds its pressure drop to the supply fan
            fan.Execute(wet, ahu);
            // The nominal supply pressure is Pext2Nom + Pint2Nom = 200 + 300 = 500 Pa, and the wet
            // coil adds DeltaPc = 60, giving 1.8 * 560 / 500 = 2.016.
            Assert.Equal(1.8 * (500 + 60) / 500.0, wet.Pel_FAN2_j, 9);

            HourlyState half = Hour(0, 18, 22);
            half.qv1_j = half.qv2_j = 1.0;
            fan.Execute(half, ahu);
            // At half flow the power must fall to at most half the nominal value, but it stays
            // above 0.1.
            Assert.InRange(half.Pel_FAN2_j, 0.1, 0.5 * 1.8);

            HourlyState supplyOff = Hour(0, 18, 22);
            supplyOff.qv2_j = 0;
            // Even with a wet coil, a stopped supply fan draws nothing.
            supplyOff.DWO = 2;
            fan.Execute(supplyOff, ahu);
            Assert.True(supplyOff.Pel_FAN1_j > 0);                // the exhaust fan runs on alone
            Assert.Equal(0, supplyOff.Pel_FAN2_j);
        }
    }
}
