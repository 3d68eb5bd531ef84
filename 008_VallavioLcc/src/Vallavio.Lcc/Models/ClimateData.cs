/*
 * Carries an array of hourly climate records together with two strings naming the data source and
 * location.
 */
namespace Vallavio.Lcc.Models
{
    public class ClimateData
    {
        public ClimateHour[] Hours { get; set; }
        public string DatabaseSource { get; set; }
        public string Location { get; set; }
    }

    /// <summary>
    /// A struct, so each ClimateHour is copied on assignment, and a default instance has both
    /// values at 0.
    /// </summary>
    public struct ClimateHour
    {
        public double Temperature { get; set; }
        public double MoistureContent { get; set; }

        public ClimateHour(double temperature, double moistureContent)
        {
            Temperature = temperature;
            MoistureContent = moistureContent;
        }
    }
}
