/*
 * Turns an AhuConfiguration value, plus a heat recovery type for the configurations that need one,
 * into a ConfigurationDefinition: a number, a name, a recorded HeatRecoveryType and an ordered
 * array of steps. Each step pairs a component function with a label, an optional pre-wire delegate
 * and a preliminary flag. Build dispatches to a private builder per configuration. The heat
 * recovery builders pick their recovery and adiabatic cooling components through GetHrFunction and
 * GetAdcFunction, which reject unsupported types with ArgumentException. Component objects are
 * created once per factory and reused in every definition it returns. The pre-wire delegates copy
 * one stage's temperature and humidity fields of HourlyState into t1_j/x1_j, taking a step's input
 * from heat recovery, mixing, adiabatic cooling or outdoor air.
 */
using Vallavio.Lcc.Functions;
using Vallavio.Lcc.Models;
using System;

namespace Vallavio.Lcc.Configurations
{
    /// <summary>
    /// Builds ConfigurationDefinition instances for each of the 22 configurations.
    /// Encapsulates the step sequences and pre-wiring rules.
    /// Supports one heat recovery type per configuration (PHE, ROT, ROTc, or RAC).
    /// </summary>
    public class ConfigurationFactory
    {
        // Heat recovery instances
        private readonly PlateHeatExchanger _phe = new PlateHeatExchanger();
        /// <summary>
        /// _rot serves both ROT and ROTc; only the definition's HeatRecoveryType field keeps the
        /// two apart.
        /// </summary>
        private readonly RotaryHeatExchanger _rot = new RotaryHeatExchanger();
        private readonly RunAroundCoils _rac = new RunAroundCoils();
        /// <summary>
        /// Built in the constructor around _phe, so the mixing step holds the same plate exchanger
        /// object that PHE-based definitions from this factory use.
        /// </summary>
        private readonly HeatRecoveryMixing _hrsMix;

        // ADC instances (share same underlying HR — already computed values by this point)
        private readonly AdiabaticCooling _adcPhe;
        /// <summary>
        /// _adcRot is handed out for ROTc only; GetAdcFunction rejects plain ROT even though this
        /// object wraps the rotary exchanger.
        /// </summary>
        private readonly AdiabaticCooling _adcRot;
        private readonly AdiabaticCooling _adcRac;

        // Shared component instances
        private readonly HeatingCoil _h = new HeatingCoil();
        /// <summary>
        /// One instance of each component is kept and reused: every definition this factory returns
        /// refers to these same objects. Where a definition lists the fan twice, both steps hold
        /// the same _fan object.
        /// </summary>
        private readonly CoolingCoil _cc = new CoolingCoil();
        private readonly AdiabaticHumidifier _humAd = new AdiabaticHumidifier();
        private readonly SteamHumidifier _humSt = new SteamHumidifier();
        private readonly FanCalculation _fan = new FanCalculation();

        /// <summary>
        /// Field initializers run before this body, so _phe, _rot and _rac already exist when the
        /// mixing and adiabatic cooling components are constructed around them.
        /// </summary>
        public ConfigurationFactory()
        {
            _hrsMix = new HeatRecoveryMixing(_phe);
            _adcPhe = new AdiabaticCooling(_phe);
            _adcRot = new AdiabaticCooling(_rot);
            _adcRac = new AdiabaticCooling(_rac);
        }

        /// <summary>
        /// Build a configuration with a specific heat recovery type.
        /// </summary>
        public ConfigurationDefinition Build(AhuConfiguration config, HeatRecoveryType hrType = HeatRecoveryType.None)
        {
            // Builders that receive hrType call GetHrFunction, so using them with the default None
            // throws. For example, Build(PHE_1_HR_H) reaches GetHrFunction(None) and throws
            // "Invalid HR type for this config: None". The mixing, supply-only and exhaust
            // builders are not given hrType, so any value passed for them is ignored.
            switch (config)
            {
                case AhuConfiguration.PHE_1_HR_H: return BuildConfig1_HR_H(config, hrType);
                case AhuConfiguration.PHE_2_HR_H_C: return BuildConfig2_HR_H_C(config, hrType);
                case AhuConfiguration.PHE_3_HR_H_SH: return BuildConfig3_HR_H_SH(config, hrType);
                case AhuConfiguration.PHE_4_HR_H_C_SH: return BuildConfig4_HR_H_C_SH(config, hrType);
                case AhuConfiguration.PHE_5_HR_H_AH: return BuildConfig5_HR_H_AH(config, hrType);
                case AhuConfiguration.PHE_6_HR_H_C_AH: return BuildConfig6_HR_H_C_AH(config, hrType);
                // Configurations 7 to 9 also need an adiabatic cooling component. ROT passes
                // GetHrFunction but then fails in GetAdcFunction, so only PHE, ROTc and RAC
                // succeed here.
                case AhuConfiguration.PHE_7_AC_HR_H_C: return BuildConfig7_AC_HR_H_C(config, hrType);
                case AhuConfiguration.PHE_8_AC_HR_H_C_SH: return BuildConfig8_AC_HR_H_C_SH(config, hrType);
                case AhuConfiguration.PHE_9_AC_HR_H_C_AH: return BuildConfig9_AC_HR_H_C_AH(config, hrType);
                // hrType is not forwarded; the mixing builders fix HeatRecoveryType to PHE, so
                // Build(PHE_10_HR_MIX_H, HeatRecoveryType.RAC) still yields a PHE definition.
                case AhuConfiguration.PHE_10_HR_MIX_H: return BuildConfig10_HR_MIX_H(config);
                case AhuConfiguration.PHE_11_HR_MIX_H_C: return BuildConfig11_HR_MIX_H_C(config);
                case AhuConfiguration.PHE_12_HR_MIX_H_SH: return BuildConfig12_HR_MIX_H_SH(config);
                case AhuConfiguration.PHE_13_HR_MIX_H_C_SH: return BuildConfig13_HR_MIX_H_C_SH(config);
                case AhuConfiguration.PHE_14_HR_MIX_H_AH: return BuildConfig14_HR_MIX_H_AH(config);
                case AhuConfiguration.PHE_15_HR_MIX_H_C_AH: return BuildConfig15_HR_MIX_H_C_AH(config);
                // Supply-only builders record HeatRecoveryType.None and take every component input
                // from the outdoor fields.
                case AhuConfiguration.SUP_16_H: return BuildConfig16_H(config);
                case AhuConfiguration.SUP_17_H_SH: return BuildConfig17_H_SH(config);
                case AhuConfiguration.SUP_18_H_AH: return BuildConfig18_H_AH(config);
                case AhuConfiguration.SUP_19_H_C: return BuildConfig19_H_C(config);
                case AhuConfiguration.SUP_20_H_C_SH: return BuildConfig20_H_C_SH(config);
                case AhuConfiguration.SUP_21_H_C_AH: return BuildConfig21_H_C_AH(config);
                case AhuConfiguration.EHA_22_FAN: return BuildConfig22_EHA(config);
                // Reached for an enum value with no case above, including an integer cast to
                // AhuConfiguration that matches no named member.
                default: throw new ArgumentException($"Unknown configuration: {config}");
            }
        }

        /// <summary>
        /// Convenience: get the HR function for the given type.
        /// </summary>
        private IComponentFunction GetHrFunction(HeatRecoveryType hrType)
        {
            // Maps the type to one of the three shared heat recovery instances. None and any other
            // value throw, so no definition is built without a recovery component.
            switch (hrType)
            {
                case HeatRecoveryType.PHE: return _phe;
                // ROT and ROTc fall through to the same rotary object; the function returned here
                // cannot tell them apart.
                case HeatRecoveryType.ROT:
                case HeatRecoveryType.ROTc: return _rot;
                case HeatRecoveryType.RAC: return _rac;
                default: throw new ArgumentException($"Invalid HR type for this config: {hrType}");
            }
        }

        /// <summary>
        /// Get the ADC function matching the given HR type.
        /// ADC can only pair with PHE, ROTc, or RAC (not plain ROT).
        /// </summary>
        private IComponentFunction GetAdcFunction(HeatRecoveryType hrType)
        {
            // Each case returns the adiabatic cooling object built around the matching heat
            // recovery instance. The ADC step therefore wraps the same exchanger object that the
            // HR step of the definition uses.
            switch (hrType)
            {
                case HeatRecoveryType.PHE: return _adcPhe;
                case HeatRecoveryType.ROTc: return _adcRot;
                case HeatRecoveryType.RAC: return _adcRac;
                // ROT, None and any other value land here.
                default: throw new ArgumentException($"ADC requires PHE, ROTc, or RAC. Got: {hrType}");
            }
        }

        /// <summary>
        /// Get the pre-wire for after HR: the same for all HR types.
        /// WireFromHr copies t22_j/x22_j to t1_j/x1_j for the next component.
        /// </summary>
        private static Action<HourlyState> GetHrWire(HeatRecoveryType hrType)
        {
            // hrType is never read; every call returns a delegate for WireFromHr. All heat
            // recovery types therefore hand their output on through t22_j/x22_j.
            return WireFromHr;
        }

        // --- Build methods per configuration ---

        private ConfigurationDefinition BuildConfig1_HR_H(AhuConfiguration config, HeatRecoveryType hrType)
        {
            // Throws before any definition object is created if hrType has no matching heat
            // recovery instance.
            var hr = GetHrFunction(hrType);
            // Every definition, this one included, opens with a preliminary fan step. The HR step
            // carries no pre-wire, and H takes its input from the HR output via WireFromHr.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+H",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(hr, "HR"),
                    Step(_h, "H", preWire: GetHrWire(hrType))
                }
            };
        }

        private ConfigurationDefinition BuildConfig2_HR_H_C(AhuConfiguration config, HeatRecoveryType hrType)
        {
            // Same selection as configuration 1; an invalid hrType fails here.
            var hr = GetHrFunction(hrType);
            // Definitions containing a cooling coil end with a second fan step flagged
            // non-preliminary and label the first "FANS (preliminary)". Definitions without CC
            // keep a single "FANS" step. Each pre-wire copies from t22_j/x22_j rather than from
            // the preceding component, so H and CC are given the same HR output as t1_j/x1_j.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+H+C",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(hr, "HR"),
                    Step(_h, "H", preWire: GetHrWire(hrType)),
                    Step(_cc, "CC", preWire: GetHrWire(hrType)),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig3_HR_H_SH(AhuConfiguration config, HeatRecoveryType hrType)
        {
            var hr = GetHrFunction(hrType);
            // The steam humidifier comes before the heater here, and both read the HR output
            // through their own WireFromHr.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+H+SH",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(hr, "HR"),
                    Step(_humSt, "HUM-ST", preWire: GetHrWire(hrType)),
                    Step(_h, "H", preWire: GetHrWire(hrType))
                }
            };
        }

        private ConfigurationDefinition BuildConfig4_HR_H_C_SH(AhuConfiguration config, HeatRecoveryType hrType)
        {
            var hr = GetHrFunction(hrType);
            // Combines the configuration 2 chain with the steam humidifier placed first after HR;
            // HUM-ST, H and CC all receive the HR output.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+H+C+SH",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(hr, "HR"),
                    Step(_humSt, "HUM-ST", preWire: GetHrWire(hrType)),
                    Step(_h, "H", preWire: GetHrWire(hrType)),
                    Step(_cc, "CC", preWire: GetHrWire(hrType)),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig5_HR_H_AH(AhuConfiguration config, HeatRecoveryType hrType)
        {
            var hr = GetHrFunction(hrType);
            // Unlike the steam variant, the adiabatic humidifier comes after H; it is still wired
            // from t22_j/x22_j, not from the heater's fields.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+H+AH",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(hr, "HR"),
                    Step(_h, "H", preWire: GetHrWire(hrType)),
                    Step(_humAd, "HUM-AD", preWire: GetHrWire(hrType))
                }
            };
        }

        private ConfigurationDefinition BuildConfig6_HR_H_C_AH(AhuConfiguration config, HeatRecoveryType hrType)
        {
            var hr = GetHrFunction(hrType);
            // Like configuration 2 with HUM-AD inserted after CC and before the final fan step.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+H+C+AH",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(hr, "HR"),
                    Step(_h, "H", preWire: GetHrWire(hrType)),
                    Step(_cc, "CC", preWire: GetHrWire(hrType)),
                    Step(_humAd, "HUM-AD", preWire: GetHrWire(hrType)),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig7_AC_HR_H_C(AhuConfiguration config, HeatRecoveryType hrType)
        {
            var hr = GetHrFunction(hrType);
            // Called after GetHrFunction, so a missing HR type is reported with GetHrFunction's
            // message, and ROT with GetAdcFunction's.
            var adc = GetAdcFunction(hrType);
            // ADC follows HR with no pre-wire. CC reads the ADC output through WireFromAdc. H is
            // wired from t22_j/x22_j, not from the ADC or CC fields, so its input comes from the
            // heat recovery stage.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "AC+HR+H+C",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(hr, "HR"),
                    Step(adc, "ADC"),
                    Step(_cc, "CC", preWire: WireFromAdc),
                    Step(_h, "H", preWire: GetHrWire(hrType)),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig8_AC_HR_H_C_SH(AhuConfiguration config, HeatRecoveryType hrType)
        {
            var hr = GetHrFunction(hrType);
            // Same pairing rule as configuration 7: ROT is rejected here.
            var adc = GetAdcFunction(hrType);
            // Same chain as configuration 7, with the steam humidifier between CC and H. HUM-ST
            // and H are both wired from the HR output.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "AC+HR+H+C+SH",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(hr, "HR"),
                    Step(adc, "ADC"),
                    Step(_cc, "CC", preWire: WireFromAdc),
                    Step(_humSt, "HUM-ST", preWire: GetHrWire(hrType)),
                    Step(_h, "H", preWire: GetHrWire(hrType)),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig9_AC_HR_H_C_AH(AhuConfiguration config, HeatRecoveryType hrType)
        {
            var hr = GetHrFunction(hrType);
            var adc = GetAdcFunction(hrType);
            // Same chain as configuration 7, with HUM-AD after H, also wired from the HR output.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "AC+HR+H+C+AH",
                HeatRecoveryType = hrType,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(hr, "HR"),
                    Step(adc, "ADC"),
                    Step(_cc, "CC", preWire: WireFromAdc),
                    Step(_h, "H", preWire: GetHrWire(hrType)),
                    Step(_humAd, "HUM-AD", preWire: GetHrWire(hrType)),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig10_HR_MIX_H(AhuConfiguration config)
        {
            // HRS+MIX is a single step, with no pre-wire, that runs the mixing component built on
            // _phe. The following steps read tmix_j/xmix_j through WireFromMix instead of
            // t22_j/x22_j.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+MIX+H",
                HeatRecoveryType = HeatRecoveryType.PHE,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(_hrsMix, "HRS+MIX"),
                    Step(_h, "H", preWire: WireFromMix)
                }
            };
        }

        private ConfigurationDefinition BuildConfig11_HR_MIX_H_C(AhuConfiguration config)
        {
            // H and CC each receive the mix output through their own WireFromMix. As in the other
            // CC definitions, a final fan step closes the sequence.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+MIX+H+C",
                HeatRecoveryType = HeatRecoveryType.PHE,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(_hrsMix, "HRS+MIX"),
                    Step(_h, "H", preWire: WireFromMix),
                    Step(_cc, "CC", preWire: WireFromMix),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig12_HR_MIX_H_SH(AhuConfiguration config)
        {
            // Steam humidifier ahead of the heater, both fed from the mix output.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+MIX+H+SH",
                HeatRecoveryType = HeatRecoveryType.PHE,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(_hrsMix, "HRS+MIX"),
                    Step(_humSt, "HUM-ST", preWire: WireFromMix),
                    Step(_h, "H", preWire: WireFromMix)
                }
            };
        }

        private ConfigurationDefinition BuildConfig13_HR_MIX_H_C_SH(AhuConfiguration config)
        {
            // Mixing counterpart of configuration 4: HUM-ST, H and CC in that order, all wired
            // from tmix_j/xmix_j.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+MIX+H+C+SH",
                HeatRecoveryType = HeatRecoveryType.PHE,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(_hrsMix, "HRS+MIX"),
                    Step(_humSt, "HUM-ST", preWire: WireFromMix),
                    Step(_h, "H", preWire: WireFromMix),
                    Step(_cc, "CC", preWire: WireFromMix),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig14_HR_MIX_H_AH(AhuConfiguration config)
        {
            // Adiabatic humidifier after the heater, both fed from the mix output.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+MIX+H+AH",
                HeatRecoveryType = HeatRecoveryType.PHE,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(_hrsMix, "HRS+MIX"),
                    Step(_h, "H", preWire: WireFromMix),
                    Step(_humAd, "HUM-AD", preWire: WireFromMix)
                }
            };
        }

        private ConfigurationDefinition BuildConfig15_HR_MIX_H_C_AH(AhuConfiguration config)
        {
            // Mixing counterpart of configuration 6, with a final fan step because CC is present.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "HR+MIX+H+C+AH",
                HeatRecoveryType = HeatRecoveryType.PHE,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(_hrsMix, "HRS+MIX"),
                    Step(_h, "H", preWire: WireFromMix),
                    Step(_cc, "CC", preWire: WireFromMix),
                    Step(_humAd, "HUM-AD", preWire: WireFromMix),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig16_H(AhuConfiguration config)
        {
            // No heat recovery step exists, so the heater's input is set from outdoor air by
            // WireFromOutdoor.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "H",
                HeatRecoveryType = HeatRecoveryType.None,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(_h, "H", preWire: WireFromOutdoor)
                }
            };
        }

        private ConfigurationDefinition BuildConfig17_H_SH(AhuConfiguration config)
        {
            // Steam humidifier before the heater, both reading tODA_j/xODA_j.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "H+SH",
                HeatRecoveryType = HeatRecoveryType.None,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(_humSt, "HUM-ST", preWire: WireFromOutdoor),
                    Step(_h, "H", preWire: WireFromOutdoor)
                }
            };
        }

        private ConfigurationDefinition BuildConfig18_H_AH(AhuConfiguration config)
        {
            // Adiabatic humidifier after the heater; each is wired from outdoor air, not from the
            // other's fields.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "H+AH",
                HeatRecoveryType = HeatRecoveryType.None,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true),
                    Step(_h, "H", preWire: WireFromOutdoor),
                    Step(_humAd, "HUM-AD", preWire: WireFromOutdoor)
                }
            };
        }

        private ConfigurationDefinition BuildConfig19_H_C(AhuConfiguration config)
        {
            // H and CC both start from outdoor air, followed by the final fan step.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "H+C",
                HeatRecoveryType = HeatRecoveryType.None,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(_h, "H", preWire: WireFromOutdoor),
                    Step(_cc, "CC", preWire: WireFromOutdoor),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig20_H_C_SH(AhuConfiguration config)
        {
            // HUM-ST, H and CC in that order, each wired from outdoor air.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "H+C+SH",
                HeatRecoveryType = HeatRecoveryType.None,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(_humSt, "HUM-ST", preWire: WireFromOutdoor),
                    Step(_h, "H", preWire: WireFromOutdoor),
                    Step(_cc, "CC", preWire: WireFromOutdoor),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig21_H_C_AH(AhuConfiguration config)
        {
            // H, CC and HUM-AD in that order, each wired from outdoor air, ending with the final
            // fan step.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "H+C+AH",
                HeatRecoveryType = HeatRecoveryType.None,
                Steps = new[]
                {
                    Step(_fan, "FANS (preliminary)", preliminary: true),
                    Step(_h, "H", preWire: WireFromOutdoor),
                    Step(_cc, "CC", preWire: WireFromOutdoor),
                    Step(_humAd, "HUM-AD", preWire: WireFromOutdoor),
                    Step(_fan, "FANS (final)", preliminary: false)
                }
            };
        }

        private ConfigurationDefinition BuildConfig22_EHA(AhuConfiguration config)
        {
            // The definition holds only a preliminary fan step with no pre-wire. No heating,
            // cooling or humidifying component is added, and HeatRecoveryType is None.
            return new ConfigurationDefinition
            {
                ConfigNumber = (int)config,
                Name = "EHA",
                HeatRecoveryType = HeatRecoveryType.None,
                Steps = new[]
                {
                    Step(_fan, "FANS", preliminary: true)
                }
            };
        }

        // --- Step creation helper with optional pre-wire ---

        private static ConfigurationStep Step(IComponentFunction function, string label,
            Action<HourlyState> preWire = null, bool preliminary = false)
        {
            // Builds one step. A null preWire means the step carries no input assignment.
            // IsPreliminary defaults to false, which is what HR, ADC and HRS+MIX steps get when
            // called with only a function and a label.
            return new ConfigurationStep
            {
                Function = function,
                Label = label,
                PreWire = preWire,
                IsPreliminary = preliminary
            };
        }

        /// <summary>
        /// Convenience overload for steps without pre-wire.
        /// </summary>
        private static ConfigurationStep Step(IComponentFunction function, string label, bool preliminary)
        {
            // A call with a named preliminary argument and no preWire binds to this overload,
            // because C# prefers the candidate that needs no default filled in. It forwards null,
            // so the resulting step is the same as with the other overload.
            return Step(function, label, null, preliminary);
        }

        // --- Pre-built pre-wire delegates ---

        /// <summary>
        /// After any HR type, intermediate output is at t22_j/x22_j.
        /// For all HR types: t1_j = t22_j, x1_j = x22_j before next component.
        /// </summary>
        private static void WireFromHr(HourlyState s)
        {
            // Temperature and humidity ratio are copied together, so both inputs come from the
            // same stage.
            s.t1_j = s.t22_j;
            s.x1_j = s.x22_j;
        }

        private static void WireFromMix(HourlyState s)
        {
            // Reads the mixing outputs, so it only has meaning after the HRS+MIX step has run in
            // the step order.
            s.t1_j = s.tmix_j;
            s.x1_j = s.xmix_j;
        }

        private static void WireFromAdc(HourlyState s)
        {
            // Used only ahead of CC in configurations 7 to 9, where it is the one pre-wire that
            // reads the adiabatic cooling outputs.
            s.t1_j = s.tADC_out_j;
            s.x1_j = s.xADC_out_j;
        }

        /// <summary>
        /// Wire from outdoor conditions: t1_j = tODA_j, x1_j = xODA_j.
        /// Because some configs have preliminary FANS before the main component,
        /// this hook explicitly sets t1_j/x1_j from the outdoor values.
        /// </summary>
        private static void WireFromOutdoor(HourlyState s)
        {
            // Reads the outdoor fields directly, so the result does not depend on what an earlier
            // step left in t1_j/x1_j.
            s.t1_j = s.tODA_j;
            s.x1_j = s.xODA_j;
        }
    }
}
