/*
 * Holds one annual result set: a flat group of double totals, a YearlyCosts array of
 * AnnualCostBreakdown, a TraceOutput string and an integer TraceHour. It has no logic, so each
 * value is whatever the caller assigns; the doubles default to 0, and the array and string default
 * to null.
 */
namespace Vallavio.Lcc.Models
{
    public class AnnualResults
    {
        public double EEL { get; set; }
        public double EEF { get; set; }
        public double EEH { get; set; }
        public double EEpH { get; set; }
        public double EEAUX { get; set; }
        public double EEAUX_AC { get; set; }
        public double EEHU { get; set; }
        public double ETHU { get; set; }
        public double EH { get; set; }
        public double ETH { get; set; }
        public double ETpH { get; set; }
        public double ETHUs { get; set; }
        public double EC { get; set; }
        public double W { get; set; }
        public double AWc { get; set; }
        public double AWcAC { get; set; }
        public double ERH { get; set; }
        public double ERc { get; set; }
        public double MoistureRecovery { get; set; }
        public double EAC { get; set; }
        public double LCC { get; set; }

        public AnnualCostBreakdown[] YearlyCosts { get; set; }

        public string TraceOutput { get; set; }
        public int TraceHour { get; set; }
    }
}
