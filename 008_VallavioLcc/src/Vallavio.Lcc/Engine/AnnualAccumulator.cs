/*
 * Sums per-hour results from HourlyState into running yearly totals and then builds an
 * AnnualResults object from them. The engine calls AccumulateHour once for every simulated hour,
 * including hours when the unit is off, and calls BuildResults once at the end. The totals only
 * ever grow, so each run needs a fresh instance. Humidifier thermal energy is kept in two totals
 * so that BuildResults can place each part in the right grouped total.
 */
using Vallavio.Lcc.Models;

namespace Vallavio.Lcc.Engine
{
    public class AnnualAccumulator
    {
        public double EEF { get; private set; }
        public double EEH { get; private set; }
        public double EEpH { get; private set; }
        public double EEAUX { get; private set; }
        public double EEAUX_AC { get; private set; }
        public double EEHU { get; private set; }
        /// <summary>
        /// Humidifier thermal energy is held in two totals, chosen by the heating source.
        /// BuildResults adds both into ETHU, but adds only ETHU_E to EEL and only ETHU_W to EH.
        /// </summary>
        public double ETHU_E { get; private set; }
        public double ETH { get; private set; }
        public double ETpH { get; private set; }
        public double ETHU_W { get; private set; }
        public double ETHUs { get; private set; }
        public double EC { get; private set; }
        public double AWc { get; private set; }
        public double AWcAC { get; private set; }
        public double ERH { get; private set; }
        public double ERc { get; private set; }
        public double MRHU_total { get; private set; }
        public double EAC { get; private set; }

        public void AccumulateHour(HourlyState state, AhuSpecification ahu)
        {
            EEF += state.Pel_FAN1_j + state.Pel_FAN2_j;

            // Heater and reheater output goes to EEH when the source is Electric. Any other source
            // counts as thermal and goes to ETH.
            if (ahu.HeatingSource == HeatingSourceType.Electric)
                EEH += state.Ph_s_j;
            else
                ETH += state.Ph_s_j;

            if (ahu.ReheaterSource == HeatingSourceType.Electric)
                EEH += state.PRH_Sr_j;
            else
                ETH += state.PRH_Sr_j;

            // Preheater output is not counted when the type is neither Electric nor Water.
            if (ahu.PreheaterType == PreheaterType.Electric)
                EEpH += state.PPH_s_j;
            else if (ahu.PreheaterType == PreheaterType.Water)
                ETpH += state.PPH_s_j;

            EEAUX += state.Pe_drv_j + state.Ppump_j + state.Pel_pump_humAd_j;
            EEAUX_AC += state.Pel_pump_adc_j;

            EEHU += state.Pe_hu_j;
            if (ahu.HeatingSource == HeatingSourceType.Electric)
                ETHU_E += state.Pt_hu_j;
            else
                ETHU_W += state.Pt_hu_j;
            ETHUs += state.Pt_hu_st_j;

            EC += state.Pc_j;

            AWc += state.Wc_humAd_j + state.Wc_humSt_j;
            AWcAC += state.Wc_adc_j;

            ERH += state.PHRS_H_j;
            ERc += state.PHRS_C_j;

            MRHU_total += state.MRHU;

            EAC += state.PAC_j;
        }

        /// <summary>
        /// The grouped totals are plain sums. For example, EEF = 10, EEH = 5 and ETHU_E = 2 with
        /// the other electric terms at zero gives EEL = 17.
        /// </summary>
        public AnnualResults BuildResults()
        {
            return new AnnualResults
            {
                EEF = EEF,
                EEH = EEH,
                EEpH = EEpH,
                EEAUX = EEAUX,
                EEAUX_AC = EEAUX_AC,
                EEHU = EEHU,
                ETHU = ETHU_E + ETHU_W,
                ETH = ETH,
                ETpH = ETpH,
                ETHUs = ETHUs,
                EC = EC,
                AWc = AWc,
                AWcAC = AWcAC,
                ERH = ERH,
                ERc = ERc,
                MoistureRecovery = MRHU_total,
                EAC = EAC,
                EEL = EEF + EEH + EEpH + EEAUX + EEAUX_AC + EEHU + ETHU_E,
                EH = ETH + ETpH + ETHU_W + ETHUs,
                W = AWc + AWcAC,
            };
        }
    }
}
