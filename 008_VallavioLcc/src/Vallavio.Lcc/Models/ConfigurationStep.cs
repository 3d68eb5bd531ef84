/*
 * Describes one step: a component function, a label, a preliminary flag and a callback that takes
 * the hourly state, which is null unless set.
 */
using System;
using Vallavio.Lcc.Functions;

namespace Vallavio.Lcc.Models
{
    public class ConfigurationStep
    {
        public IComponentFunction Function { get; set; }
        public string Label { get; set; }
        public bool IsPreliminary { get; set; }
        public Action<HourlyState> PreWire { get; set; }
    }
}
