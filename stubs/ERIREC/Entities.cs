// Stand-in for the data types of ERIREC, the rotary heat exchanger maker's calculation platform, which cannot be had here:
// the input, configuration, enum and result types its caller sets and reads. EriRhePlatform.cs says how they are calculated.
using System.Globalization;

namespace ERIREC.Enums
{
    public enum EriRheSeason { Winter, Summer }
    public enum EriRheCasingType { Standard, Compact }
    public enum EriRheArrangementType { Horizontal, Vertical }
    public enum EriRheWheelType { Standard, Segmented }
    public enum EriRheWheelWidth { W200, W250 }
    public enum EriRheWheelWaveHeight { H1_4, H1_6, H1_9, H2_5 }
    public enum EriRheWheelSurfaceType { Condensation, Hygroscopic, Sorption }
    public enum EriRheMotorDriveType { ConstantSpeed, VariableSpeed }
    public enum EriRheMotorDriveMountingSide { Left, Right }
    public enum EriRheRotaryConfigurationType { Automatic, Manual }
}

namespace ERIREC.Entities
{
    public class ERIRotaryProjectInfo
    {
        public string Name { get; set; }
        public string Customer { get; set; }
    }

    // The wheel that was calculated: diameter and wave height in mm.
    public class EriRotaryWheel
    {
        public double WheelDiameter { get; set; }
        public double WheelWaveHeightValue { get; set; }
    }
}

namespace ERIREC.Entities.Public
{
    public class EriRheInputPriceConfiguration
    {
        public CultureInfo CurrencyCultureInfo { get; set; }
        public double EuroToCurrencyCoefficient { get; set; }
    }
}

namespace ERIREC.Entities.Public.Input
{
    using ERIREC.Entities;
    using ERIREC.Enums;

    // Temperatures C, relative humidities %, air flows m3/h, mass flows kg/h, pressures Pa, height m.
    public class EriRheInputData
    {
        public EriRheSeason Season { get; set; }
        public EriRheInputPriceConfiguration PriceConfiguration { get; set; }
        public bool AllowTheoreticalCalculation { get; set; }
        public bool UseStandardAirflow { get; set; }
        public double HeightAboveSeaLevel { get; set; }
        public double BarometricPressure { get; set; }
        public bool IsEN308 { get; set; }
        public ERIRotaryProjectInfo ProjectInfo { get; set; }
        public double E_Temperature { get; set; }
        public double E_RelativeHumidity { get; set; }
        public double E_Massflow { get; set; }
        public double E_Airflow { get; set; }
        public double S_Temperature { get; set; }
        public double S_RelativeHumidity { get; set; }
        public double S_Massflow { get; set; }
        public double S_Airflow { get; set; }
        public double PressureDifference { get; set; }
        public EriRotaryInputConfiguration InputConfiguration { get; set; }
    }

    public class EriRotaryInputConfiguration
    {
        public EriRotaryInputCasingConfiguration Casing { get; set; }
        public EriRotaryInputWheelConfiguration Wheel { get; set; }
        public EriRotaryInputMotorDriveConfiguration MotorDrive { get; set; }
        public EriRheRotaryConfigurationType ConfigurationType { get; set; }
        public EriRotaryWheel WheelObject { get; set; }
    }

    public class EriRotaryInputCasingConfiguration
    {
        public EriRheCasingType CasingType { get; set; }
        public bool IsCasingManual { get; set; }
        public double CasingLength { get; set; }
        public double CasingWidth { get; set; }
        public double CasingHeight { get; set; }
        public EriRheArrangementType ArrangementType { get; set; }
        public bool ForDuctMounting { get; set; }
        public bool WithDoubleSeal { get; set; }
        public bool WithLargerPurge { get; set; }
        public bool WithStainlessSteelDrainTray { get; set; }
        public bool IsUnassembled { get; set; }
        public bool IsPaintedCasing { get; set; }
        public bool WithInsulation { get; set; }
    }

    public class EriRotaryInputWheelConfiguration
    {
        public EriRheWheelType WheelType { get; set; }
        public double WheelDiameter { get; set; }
        public EriRheWheelWidth WheelWidth { get; set; }
        public EriRheWheelWaveHeight WheelWaveHeight { get; set; }
        public EriRheWheelSurfaceType WheelSurfaceType { get; set; }
        public bool IsSectorized { get; set; }
        public bool IsStainlessSteelBearing { get; set; }
        public bool WheelWithAntibacterialTreatment { get; set; }
    }

    public class EriRotaryInputMotorDriveConfiguration
    {
        public EriRheMotorDriveType MotorDriveType { get; set; }
        public EriRheMotorDriveMountingSide EriRheMotorDriveMountingSide { get; set; }
    }
}

namespace ERIREC.Entities.Public.Result
{
    // S_ supply side (outdoor air in), E_ extract side; BE before, AE after the exchanger. Water contents g/kg,
    // enthalpies kJ/kg, powers kW (positive: heat to the supply air), condensation kg/h, efficiencies 0..1, weight kg.
    public class EriRheMResultData
    {
        public bool IsError { get; set; }
        public string DescriptionCode { get; set; } = "";
        public bool IsPosibilityOfFreezing { get; set; }
        public double BarometricPressure { get; set; }
        public double HeightAboveSeaLevel { get; set; }
        public double S_ActualAirflow { get; set; }
        public double S_BE_WaterContent { get; set; }
        public double S_BE_Enthalpy { get; set; }
        public double S_AE_ActualAirflow { get; set; }
        public double S_AE_Massflow { get; set; }
        public double S_AE_Temperature { get; set; }
        public double S_AE_WaterContent { get; set; }
        public double S_AE_RelativeHumidity { get; set; }
        public double S_AE_Enthalpy { get; set; }
        public double S_VelocityFace { get; set; }
        public double? S_PressureDrop { get; set; }
        public double S_PressureDropActualAirflow { get; set; }
        public double S_Condensation { get; set; }
        public double S_TemperatureEfficiency { get; set; }
        public double S_HumidityEfficiency { get; set; }
        public double S_EnthalpyEfficiency { get; set; }
        public double S_HR_Sensible { get; set; }
        public double S_HR_Latent { get; set; }
        public double S_HR_Total { get; set; }
        public double E_ActualAirflow { get; set; }
        public double E_BE_WaterContent { get; set; }
        public double E_BE_Enthalpy { get; set; }
        public double E_AE_ActualAirflow { get; set; }
        public double E_AE_Massflow { get; set; }
        public double E_AE_Temperature { get; set; }
        public double E_AE_WaterContent { get; set; }
        public double E_AE_RelativeHumidity { get; set; }
        public double E_AE_Enthalpy { get; set; }
        public double E_VelocityFace { get; set; }
        public double E_PressureDrop { get; set; }
        public double E_PressureDropActualAirflow { get; set; }
        public double E_Condensation { get; set; }
        public double E_TemperatureEfficiency { get; set; }
        public double E_HumidityEfficiency { get; set; }
        public double E_EnthalpyEfficiency { get; set; }
        public double E_HR_Sensible { get; set; }
        public double E_HR_Latent { get; set; }
        public double E_HR_Total { get; set; }
        public double EN308TemperatureEfficiency { get; set; }
        public double EnergyEfficiency { get; set; }
        public string EnergyEfficiencyClass { get; set; } = "";
        public bool CompliesWithErP2018 { get; set; }
        public double TotalWeight { get; set; }
        public double EATR { get; set; }
        public double OACF { get; set; }
        public object ResultConfigurationObject { get; set; }
    }
}
