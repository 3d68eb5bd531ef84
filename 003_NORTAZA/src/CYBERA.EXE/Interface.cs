using System;
using System.Collections.Generic;
using CYBERA.Helper;
using ERIREC;
using Newtonsoft.Json;
using ERIREC.Entities.Public.Input;
using ERIREC.Enums;
using ERIREC.Abstracts;
using ERIREC.Entities.Public;
using ERIREC.Entities;
using ERIREC.Entities.Public.Result;

namespace CYBERA.EXE
{
    public static class Interface
    {
        public static string Process(string input)
        {
            string[] commands = input.Split(new string[] { "@@@" }, System.StringSplitOptions.None);

            if (commands.Length < 1) { return "#ERROR:NO COMMANDS!"; }

            string[] mainCommand = commands[0].Split('|');

            if (mainCommand.Length < 1) { return "#ERROR:NO MAIN COMMAND!"; }
            else if (mainCommand[0] == "CALC")
            {
                if (mainCommand.Length < 2) { return "#ERROR:NO MAIN COMMAND PARAMETER!"; }
                else if (mainCommand[1] == "1.0.0")
                {
                    return Calc.V_1_0_0(commands);
                }
                else { return "#ERROR:MAIN COMMAND PARAMETER 'CALC' UNKNOWN VERSION!"; }
            }

            return "#ERROR:UNKNOWN COMMAND!";
        }

        public static class Calc
        {
            /// <summary>
            /// input[1] is a flat JSON object read as string values. Keys match case-sensitively,
            /// and an absent key takes the default written beside it. The calculation runs a second
            /// time only when pressure inputs are given.
            /// </summary>
            public static string V_1_0_0(string[] input)
            {
                if (input.Length < 2 || input[1] == "") { return "#ERROR:NO INPUT DATA!"; }
                Dictionary<string, string> dict_input = JsonConvert.DeserializeObject<Dictionary<string, string>>(input[1]);

                // Both calculations run inside this block, before the builder is disposed.
                using (var eriRheCalculatorBuilder = new EriRhePlatformBuilder())
                {
                    var eriRheCalculator = eriRheCalculatorBuilder.Build();

                    // Flags are true only for an integer above 0. "1" is true, while "0", "-1",
                    // "yes" or an absent key are false, and "yes" also logs a conversion error.
                    // Enum fields take the integer cast as-is, with no check that the value is
                    // defined. Numbers accept comma decimals, so "1,5" is 1.5. PressureDifference
                    // is 0 for the first pass and is set further down.
                    var data = new EriRheInputData()
                    {
                        Season = (EriRheSeason)(dict_input.ContainsKey("Season") ? TypeConverter.ToInt(dict_input["Season"]) : 0),
                        PriceConfiguration = new EriRheInputPriceConfiguration()
                        {
                            CurrencyCultureInfo = new System.Globalization.CultureInfo("en-US"),
                            EuroToCurrencyCoefficient = 1.0,
                        },
                        AllowTheoreticalCalculation = dict_input.ContainsKey("AllowTheoreticalCalculation") ? TypeConverter.ToInt(dict_input["AllowTheoreticalCalculation"]) > 0 : false,
                        UseStandardAirflow = dict_input.ContainsKey("UseStandardAirflow") ? TypeConverter.ToInt(dict_input["UseStandardAirflow"]) > 0 : false,
                        HeightAboveSeaLevel = dict_input.ContainsKey("HeightAboveSeaLevel") ? TypeConverter.ToDouble(dict_input["HeightAboveSeaLevel"]) : 0.0,
                        BarometricPressure = dict_input.ContainsKey("BarometricPressure") ? TypeConverter.ToDouble(dict_input["BarometricPressure"]) : 0.0,
                        IsEN308 = dict_input.ContainsKey("IsEN308") ? TypeConverter.ToInt(dict_input["IsEN308"]) > 0 : false,
                        ProjectInfo = new ERIRotaryProjectInfo()
                        {
                            Name = "",
                            Customer = "",
                        },
                        E_Temperature = dict_input.ContainsKey("E_Temperature") ? TypeConverter.ToDouble(dict_input["E_Temperature"]) : 0.0,
                        E_Massflow = dict_input.ContainsKey("E_Massflow") ? TypeConverter.ToDouble(dict_input["E_Massflow"]) : 0.0,
                        E_Airflow = dict_input.ContainsKey("E_Airflow") ? TypeConverter.ToDouble(dict_input["E_Airflow"]) : 0.0,
                        S_Temperature = dict_input.ContainsKey("S_Temperature") ? TypeConverter.ToDouble(dict_input["S_Temperature"]) : 0.0,
                        S_RelativeHumidity = dict_input.ContainsKey("S_RelativeHumidity") ? TypeConverter.ToDouble(dict_input["S_RelativeHumidity"]) : 0.0,
                        S_Massflow = dict_input.ContainsKey("S_Massflow") ? TypeConverter.ToDouble(dict_input["S_Massflow"]) : 0.0,
                        S_Airflow = dict_input.ContainsKey("S_Airflow") ? TypeConverter.ToDouble(dict_input["S_Airflow"]) : 0.0,
                        E_RelativeHumidity = dict_input.ContainsKey("E_RelativeHumidity") ? TypeConverter.ToDouble(dict_input["E_RelativeHumidity"]) : 0.0,
                        PressureDifference = 0,
                        InputConfiguration = new EriRotaryInputConfiguration()
                        {
                            Casing = new EriRotaryInputCasingConfiguration()
                            {
                                CasingType = (EriRheCasingType)(dict_input.ContainsKey("CasingType") ? TypeConverter.ToInt(dict_input["CasingType"]) : 0),
                                IsCasingManual = dict_input.ContainsKey("IsCasingManual") ? TypeConverter.ToInt(dict_input["IsCasingManual"]) > 0 : false,
                                CasingLength = dict_input.ContainsKey("CasingLength") ? TypeConverter.ToDouble(dict_input["CasingLength"]) : 0.0,
                                CasingWidth = dict_input.ContainsKey("CasingWidth") ? TypeConverter.ToDouble(dict_input["CasingWidth"]) : 0.0,
                                CasingHeight = dict_input.ContainsKey("CasingHeight") ? TypeConverter.ToDouble(dict_input["CasingHeight"]) : 0.0,
                                ArrangementType = (EriRheArrangementType)(dict_input.ContainsKey("ArrangementType") ? TypeConverter.ToInt(dict_input["ArrangementType"]) : 0),
                                ForDuctMounting = dict_input.ContainsKey("ForDuctMounting") ? TypeConverter.ToInt(dict_input["ForDuctMounting"]) > 0 : false,
                                WithDoubleSeal = dict_input.ContainsKey("WithDoubleSeal") ? TypeConverter.ToInt(dict_input["WithDoubleSeal"]) > 0 : false,
                                WithLargerPurge = dict_input.ContainsKey("WithLargerPurge") ? TypeConverter.ToInt(dict_input["WithLargerPurge"]) > 0 : false,
                                WithStainlessSteelDrainTray = dict_input.ContainsKey("WithStainlessSteelDrainTray") ? TypeConverter.ToInt(dict_input["WithStainlessSteelDrainTray"]) > 0 : false,
                                IsUnassembled = dict_input.ContainsKey("IsUnassembled") ? TypeConverter.ToInt(dict_input["IsUnassembled"]) > 0 : false,
                                IsPaintedCasing = dict_input.ContainsKey("IsPaintedCasing") ? TypeConverter.ToInt(dict_input["IsPaintedCasing"]) > 0 : false,
                                WithInsulation = dict_input.ContainsKey("WithInsulation") ? TypeConverter.ToInt(dict_input["WithInsulation"]) > 0 : false,
                            },
                            Wheel = new EriRotaryInputWheelConfiguration()
                            {
                                WheelType = (EriRheWheelType)(dict_input.ContainsKey("WheelType") ? TypeConverter.ToInt(dict_input["WheelType"]) : 0),
                                WheelDiameter = dict_input.ContainsKey("WheelDiameter") ? TypeConverter.ToDouble(dict_input["WheelDiameter"]) : 0.0,
                                WheelWidth = (EriRheWheelWidth)(dict_input.ContainsKey("WheelWidth") ? TypeConverter.ToInt(dict_input["WheelWidth"]) : 0),
                                WheelWaveHeight = (EriRheWheelWaveHeight)(dict_input.ContainsKey("WheelWaveHeight") ? TypeConverter.ToInt(dict_input["WheelWaveHeight"]) : 0),
                                WheelSurfaceType = (EriRheWheelSurfaceType)(dict_input.ContainsKey("WheelSurfaceType") ? TypeConverter.ToInt(dict_input["WheelSurfaceType"]) : 0),
                                IsSectorized = dict_input.ContainsKey("IsSectorized") ? TypeConverter.ToInt(dict_input["IsSectorized"]) > 0 : false,
                                IsStainlessSteelBearing = dict_input.ContainsKey("IsStainlessSteelBearing") ? TypeConverter.ToInt(dict_input["IsStainlessSteelBearing"]) > 0 : false,
                                WheelWithAntibacterialTreatment = dict_input.ContainsKey("WheelWithAntibacterialTreatment") ? TypeConverter.ToInt(dict_input["WheelWithAntibacterialTreatment"]) > 0 : false,
                            },
                            MotorDrive = new EriRotaryInputMotorDriveConfiguration()
                            {
                                MotorDriveType = (EriRheMotorDriveType)(dict_input.ContainsKey("MotorDriveType") ? TypeConverter.ToInt(dict_input["MotorDriveType"]) : 0),
                                EriRheMotorDriveMountingSide = (EriRheMotorDriveMountingSide)(dict_input.ContainsKey("EriRheMotorDriveMountingSide") ? TypeConverter.ToInt(dict_input["EriRheMotorDriveMountingSide"]) : 0),
                            },
                            ConfigurationType = EriRheRotaryConfigurationType.Manual,
                        },
                    };

                    // First pass, always run with PressureDifference 0.
                    EriRheMResultData result = eriRheCalculator.Calculate(data);
                    Dictionary<string, string> dict_output = new Dictionary<string, string>();
                    // Add throws on a repeated key, so each name may appear only once. Booleans
                    // are sent as "1" or "0". Plain ToString here uses the current culture, while
                    // the TypeConverter.ToString values below always use a comma decimal
                    // separator.
                    dict_output.Add("IsError", result.IsError ? "1" : "0");
                    dict_output.Add("S_AE_Massflow", result.S_AE_Massflow.ToString());
                    dict_output.Add("S_AE_RelativeHumidity", result.S_AE_RelativeHumidity.ToString());
                    dict_output.Add("S_AE_Enthalpy", result.S_AE_Enthalpy.ToString());
                    dict_output.Add("S_VelocityFace", result.S_VelocityFace.ToString());
                    dict_output.Add("S_PressureDrop", result.S_PressureDrop.ToString());
                    dict_output.Add("S_PressureDropActualAirflow", result.S_PressureDropActualAirflow.ToString());
                    dict_output.Add("S_Condensation", result.S_Condensation.ToString());
                    dict_output.Add("S_HumidityEfficiency", result.S_HumidityEfficiency.ToString());
                    dict_output.Add("S_EnthalpyEfficiency", result.S_EnthalpyEfficiency.ToString());
                    dict_output.Add("S_TemperatureEfficiency", result.S_TemperatureEfficiency.ToString());
                    dict_output.Add("S_HR_Latent", result.S_HR_Latent.ToString());
                    dict_output.Add("S_HR_Sensible", result.S_HR_Sensible.ToString());
                    dict_output.Add("S_HR_Total", result.S_HR_Total.ToString());
                    dict_output.Add("E_AE_ActualAirflow", result.E_AE_ActualAirflow.ToString());
                    dict_output.Add("E_AE_Massflow", result.E_AE_Massflow.ToString());
                    dict_output.Add("E_AE_Temperature", result.E_AE_Temperature.ToString());
                    dict_output.Add("E_AE_WaterContent", result.E_AE_WaterContent.ToString());
                    dict_output.Add("E_AE_RelativeHumidity", result.E_AE_RelativeHumidity.ToString());
                    dict_output.Add("E_AE_Enthalpy", result.E_AE_Enthalpy.ToString());
                    dict_output.Add("E_VelocityFace", result.E_VelocityFace.ToString());
                    dict_output.Add("E_PressureDrop", result.E_PressureDrop.ToString());
                    dict_output.Add("E_PressureDropActualAirflow", result.E_PressureDropActualAirflow.ToString());
                    dict_output.Add("E_Condensation", result.E_Condensation.ToString());
                    dict_output.Add("E_HumidityEfficiency", result.E_HumidityEfficiency.ToString());
                    dict_output.Add("E_EnthalpyEfficiency", result.E_EnthalpyEfficiency.ToString());
                    dict_output.Add("E_TemperatureEfficiency", result.E_TemperatureEfficiency.ToString());
                    dict_output.Add("E_HR_Latent", result.E_HR_Latent.ToString());
                    dict_output.Add("S_AE_WaterContent", result.S_AE_WaterContent.ToString());
                    dict_output.Add("S_AE_Temperature", result.S_AE_Temperature.ToString());
                    dict_output.Add("E_HR_Total", result.E_HR_Total.ToString());
                    dict_output.Add("S_AE_ActualAirflow", result.S_AE_ActualAirflow.ToString());
                    // DescriptionCode goes in unconverted, so a null becomes JSON null.
                    dict_output.Add("DescriptionCode", result.DescriptionCode);
                    dict_output.Add("IsPosibilityOfFreezing", result.IsPosibilityOfFreezing ? "1" : "0");
                    dict_output.Add("BarometricPressure", result.BarometricPressure.ToString());
                    dict_output.Add("E_HR_Sensible", result.E_HR_Sensible.ToString());
                    dict_output.Add("HeightAboveSeaLevel", result.HeightAboveSeaLevel.ToString());
                    dict_output.Add("EnergyEfficiency", result.EnergyEfficiency.ToString());
                    dict_output.Add("TotalWeight", result.TotalWeight.ToString());
                    dict_output.Add("EN308TemperatureEfficiency", result.EN308TemperatureEfficiency.ToString());
                    dict_output.Add("CompliesWithErP2018", result.CompliesWithErP2018 ? "1" : "0");
                    dict_output.Add("S_ActualAirflow", result.S_ActualAirflow.ToString());
                    dict_output.Add("S_BE_WaterContent", result.S_BE_WaterContent.ToString());
                    dict_output.Add("S_BE_Enthalpy", result.S_BE_Enthalpy.ToString());
                    dict_output.Add("E_ActualAirflow", result.E_ActualAirflow.ToString());
                    dict_output.Add("E_BE_WaterContent", result.E_BE_WaterContent.ToString());
                    dict_output.Add("E_BE_Enthalpy", result.E_BE_Enthalpy.ToString());
                    dict_output.Add("EnergyEfficiencyClass", result.EnergyEfficiencyClass.ToString());

                    // Both wheel keys are present only when the result carries a wheel object. A
                    // configuration object of another type makes the cast throw. Values have two
                    // decimals, so 500 gives "500,00".
                    if (result.ResultConfigurationObject != null && ((EriRotaryInputConfiguration)result.ResultConfigurationObject).WheelObject != null)
                    {
                        dict_output.Add("WheelDiameter", TypeConverter.ToString(((EriRotaryInputConfiguration)result.ResultConfigurationObject).WheelObject.WheelDiameter, 2));
                        dict_output.Add("WheelWaveHeightValue", TypeConverter.ToString(((EriRotaryInputConfiguration)result.ResultConfigurationObject).WheelObject.WheelWaveHeightValue, 2));
                    }

                    // These pressures are read only here and are not part of data, so they affect
                    // just the second pass.
                    double PressureBeforeSupply = dict_input.ContainsKey("PressureBeforeSupply_Pa") ? TypeConverter.ToDouble(dict_input["PressureBeforeSupply_Pa"]) : 0.0;
                    double PressureBeforeExtract = dict_input.ContainsKey("PressureBeforeExtract_Pa") ? TypeConverter.ToDouble(dict_input["PressureBeforeExtract_Pa"]) : 0.0;

                    // The second pass runs only when either pressure has an absolute value above
                    // 0.5. For example, 0.4 and -0.3 skip it, and EATR and OACF are then left out.
                    if (Math.Abs(PressureBeforeSupply) > 0.5 || Math.Abs(PressureBeforeExtract) > 0.5)
                    {
                        // Only the supply side subtracts its first-pass drop. Supply 300 with drop
                        // 120 and extract 200 gives 180 - 200 = -20.
                        double PressureAfterSupply = PressureBeforeSupply - result.S_PressureDrop.Value;
                        double PressureAfterExtract = PressureBeforeExtract;
                        // data is reused, so every other input matches the first pass.
                        data.PressureDifference = PressureAfterSupply - PressureAfterExtract;
                        // Only EATR and OACF come from this result. The values already added
                        // remain those of the first pass.
                        result = eriRheCalculator.Calculate(data);

                        // Five decimals, so 0.0123 gives "0,01230".
                        dict_output.Add("EATR", TypeConverter.ToString(result.EATR, 5));
                        dict_output.Add("OACF", TypeConverter.ToString(result.OACF, 5));
                    }

                    // The reply is a single-line JSON object of string values.
                    return JsonConvert.SerializeObject(dict_output, Formatting.None);
                }
            }
        }
    }
}
