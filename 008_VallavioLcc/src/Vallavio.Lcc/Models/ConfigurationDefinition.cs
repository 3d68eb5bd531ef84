/*
 * Groups a numbered, named configuration with its heat-recovery type and an ordered array of
 * steps.
 */
namespace Vallavio.Lcc.Models
{
    public class ConfigurationDefinition
    {
        public int ConfigNumber { get; set; }
        public string Name { get; set; }
        public HeatRecoveryType HeatRecoveryType { get; set; }
        public ConfigurationStep[] Steps { get; set; }
    }
}
