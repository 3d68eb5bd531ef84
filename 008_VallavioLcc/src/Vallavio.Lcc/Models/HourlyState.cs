/*
 * Holds the working values for one simulated hour plus a StringBuilder for trace text. Reset
 * leaves the first nine properties (j through xETA_j) alone and clears every property from t22_j
 * to x1_j. One instance can therefore be reused across hours with only that first group set anew.
 */
using System.Text;

namespace Vallavio.Lcc.Models
{
    public class HourlyState
    {
        public int j { get; set; }
        public double qv1_j { get; set; }
        public double qv2_j { get; set; }
        public double tODA_j { get; set; }
        public double xODA_j { get; set; }
        public double tSUP_j { get; set; }
        public double xSUP_j { get; set; }
        public double tETA_j { get; set; }
        public double xETA_j { get; set; }
        public double t22_j { get; set; }
        public double x22_j { get; set; }

        public double PHRS_H_j { get; set; }
        public double PHRS_C_j { get; set; }
        public double PPH_s_j { get; set; }
        public double Pe_drv_j { get; set; }
        public double MRHU { get; set; }
        public double Ppump_j { get; set; }

        public double tH_out_j { get; set; }
        public double xH_out_j { get; set; }
        public double Ph_s_j { get; set; }

        public double tCC_out_j { get; set; }
        public double xCC_out_j { get; set; }
        public double Pc_j { get; set; }
        public double PRH_Sr_j { get; set; }
        public int DWO { get; set; }

        public double xHumAd_out_j { get; set; }
        public double Pt_hu_j { get; set; }
        public double Wc_humAd_j { get; set; }
        public double Pel_pump_humAd_j { get; set; }

        public double xHumSt_out_j { get; set; }
        public double dtSH_j { get; set; }
        public double Wc_humSt_j { get; set; }
        public double Pe_hu_j { get; set; }
        public double Pt_hu_st_j { get; set; }

        public double tADC_out_j { get; set; }
        public double xADC_out_j { get; set; }
        public double Wc_adc_j { get; set; }
        public double Pel_pump_adc_j { get; set; }

        public double PAC_j { get; set; }
        public double tmix_j { get; set; }
        public double xmix_j { get; set; }

        public double Pel_FAN1_j { get; set; }
        public double Pel_FAN2_j { get; set; }
        public double dtFAN1_j { get; set; }
        public double dtFAN2_j { get; set; }

        public double t1_j { get; set; }
        public double x1_j { get; set; }

        /// <summary>
        /// Reset never touches Trace, so text appended to it carries over across resets until the
        /// owner replaces or clears it.
        /// </summary>
        public StringBuilder Trace { get; set; }

        /// <summary>
        /// A new per-hour property must be added here too, or the value left from the previous hour
        /// leaks into the next one.
        /// </summary>
        public void Reset()
        {
            t22_j = 0;
            x22_j = 0;
            PHRS_H_j = 0;
            PHRS_C_j = 0;
            PPH_s_j = 0;
            Pe_drv_j = 0;
            MRHU = 0;
            Ppump_j = 0;
            tH_out_j = 0;
            xH_out_j = 0;
            Ph_s_j = 0;
            tCC_out_j = 0;
            xCC_out_j = 0;
            Pc_j = 0;
            PRH_Sr_j = 0;
            // DWO is the only field Reset sets to a nonzero value; a freshly constructed instance
            // has DWO at 0 until Reset is called.
            DWO = 1;
            xHumAd_out_j = 0;
            Pt_hu_j = 0;
            Wc_humAd_j = 0;
            Pel_pump_humAd_j = 0;
            xHumSt_out_j = 0;
            dtSH_j = 0;
            Wc_humSt_j = 0;
            Pe_hu_j = 0;
            Pt_hu_st_j = 0;
            tADC_out_j = 0;
            xADC_out_j = 0;
            Wc_adc_j = 0;
            Pel_pump_adc_j = 0;
            PAC_j = 0;
            tmix_j = 0;
            xmix_j = 0;
            Pel_FAN1_j = 0;
            Pel_FAN2_j = 0;
            dtFAN1_j = 0;
            dtFAN2_j = 0;
            t1_j = 0;
            x1_j = 0;
        }
    }
}
