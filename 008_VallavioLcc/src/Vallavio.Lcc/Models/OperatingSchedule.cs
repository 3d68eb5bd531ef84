/*
 * Looks up supply and exhaust flow fractions for a 1-based hour of the year from week-by-hour
 * tables, and returns 0 for any day listed in HolidayDays.
 */
using System;

namespace Vallavio.Lcc.Models
{
    public class OperatingSchedule
    {
        public double[][] ExhaustFlowFraction { get; set; }
        public double[][] SupplyFlowFraction { get; set; }
        public int[] HolidayDays { get; set; }

        public double GetExhaustFlowFraction(int hourOfYear, int startDayOfWeek)
        {
            int dayOfYear = ((hourOfYear - 1) / 24) + 1;
            if (HolidayDays != null && Array.IndexOf(HolidayDays, dayOfYear) >= 0)
                return 0.0;

            // For hour 25 with startDayOfWeek 3, the day of year is 2 and the lookup uses table
            // row (1 + 3) % 7 = 4, column 0, so each table needs 7 rows of 24 entries.
            int dayOfWeekIndex = ((hourOfYear - 1) / 24 + startDayOfWeek) % 7;
            int hourOfDay = (hourOfYear - 1) % 24;
            return ExhaustFlowFraction[dayOfWeekIndex][hourOfDay];
        }

        public double GetSupplyFlowFraction(int hourOfYear, int startDayOfWeek)
        {
            int dayOfYear = ((hourOfYear - 1) / 24) + 1;
            if (HolidayDays != null && Array.IndexOf(HolidayDays, dayOfYear) >= 0)
                return 0.0;

            int dayOfWeekIndex = ((hourOfYear - 1) / 24 + startDayOfWeek) % 7;
            int hourOfDay = (hourOfYear - 1) % 24;
            return SupplyFlowFraction[dayOfWeekIndex][hourOfDay];
        }
    }
}
