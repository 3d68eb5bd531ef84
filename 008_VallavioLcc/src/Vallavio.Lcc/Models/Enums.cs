/*
 * Enumerations for the unit model: numbered unit configurations and the choices of heat recovery,
 * fan position, heating and preheating, exchanger, rotor, coil mode, cooling source, humidifier,
 * motor and working-point condition.
 */
namespace Vallavio.Lcc.Models
{
    /// <summary>
    /// Members carry explicit values 1 to 22, so stored or serialized numbers keep their meaning if
    /// members are reordered. 0, the value of an unset field, is not a member.
    /// </summary>
    public enum AhuConfiguration
    {
        PHE_1_HR_H = 1,
        PHE_2_HR_H_C = 2,
        PHE_3_HR_H_SH = 3,
        PHE_4_HR_H_C_SH = 4,
        PHE_5_HR_H_AH = 5,
        PHE_6_HR_H_C_AH = 6,
        PHE_7_AC_HR_H_C = 7,
        PHE_8_AC_HR_H_C_SH = 8,
        PHE_9_AC_HR_H_C_AH = 9,
        PHE_10_HR_MIX_H = 10,
        PHE_11_HR_MIX_H_C = 11,
        PHE_12_HR_MIX_H_SH = 12,
        PHE_13_HR_MIX_H_C_SH = 13,
        PHE_14_HR_MIX_H_AH = 14,
        PHE_15_HR_MIX_H_C_AH = 15,
        SUP_16_H = 16,
        SUP_17_H_SH = 17,
        SUP_18_H_AH = 18,
        SUP_19_H_C = 19,
        SUP_20_H_C_SH = 20,
        SUP_21_H_C_AH = 21,
        EHA_22_FAN = 22
    }

    /// <summary>
    /// None comes first and so is the value 0 that an unset field holds; PreheaterType below works
    /// the same way.
    /// </summary>
    public enum HeatRecoveryType { None, PHE, ROT, ROTc, RAC }

    public enum ExhaustFanPosition { BeforeHeatRecovery, AfterHeatRecovery }

    public enum HeatingSourceType { Electric, Water }

    public enum PreheaterType { None, Electric, Water }

    public enum PlateHeatExchangerType { Counterflow, Crossflow }

    public enum RotorType { Condensation, Hygroscopic, Sorption }

    public enum CoolingCoilMode { TemperatureAndMoisture, Temperature }

    // No component reads the cooling source yet.
    public enum CoolingSourceType { }

    public enum HumidifierType { Electric, GasFired, CentralSteam }

    public enum MotorType { PermanentMagnet, Induction }

    public enum WorkingPointCondition { Dry, Wet }
}
