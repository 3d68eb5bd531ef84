/*
 * Holds the air-handling unit's design data as settable properties with no logic of their own; the
 * component functions read it alongside the hourly HourlyState. Of the members read above,
 * ExhaustFanPosition and CoolingCoilMode select code paths, while EtaHNom, F, PelPumpNom and
 * XODA_DW enter formulas.
 */
namespace Vallavio.Lcc.Models
{
    public class AhuSpecification
    {
        public double Qv1Nom { get; set; }
        public double Qv2Nom { get; set; }
        public double EtaTNom { get; set; }
        public ExhaustFanPosition ExhaustFanPosition { get; set; }
        public double UhrNom { get; set; }
        public double XETA_DW { get; set; }
        /// <summary>
        /// Multiplies water use, together with 3600, in both adiabatic components.
        /// </summary>
        public double F { get; set; }
        public double TETA_DW { get; set; }
        public HeatingSourceType HeatingSource { get; set; }
        /// <summary>
        /// Nominal pump power, which both adiabatic components scale by their humidification share.
        /// </summary>
        public double PelPumpNom { get; set; }
        public PreheaterType PreheaterType { get; set; }
        public PlateHeatExchangerType PlateHeatExchangerType { get; set; }
        public double EtaXNom { get; set; }
        public double PeDrv { get; set; }
        public RotorType RotorType { get; set; }
        public double PelPumpRac { get; set; }
        public CoolingCoilMode CoolingCoilMode { get; set; }
        public HeatingSourceType ReheaterSource { get; set; }
        public CoolingSourceType CoolingSource { get; set; }
        /// <summary>
        /// Reference moisture content for the adiabatic humidifier's pump scaling.
        /// </summary>
        public double XODA_DW { get; set; }
        public HumidifierType HumidifierType { get; set; }
        /// <summary>
        /// In adiabatic cooling, the fraction of the way from inlet moisture to saturation that the
        /// exhaust is humidified.
        /// </summary>
        public double EtaHNom { get; set; }
        public double PmotRated1 { get; set; }
        public double PmotRated2 { get; set; }
        public MotorType MotorType1 { get; set; }
        public MotorType MotorType2 { get; set; }
        public WorkingPointCondition WorkingPointCondition { get; set; }
        public double Pext1Nom { get; set; }
        public double Pint1Nom { get; set; }
        public double Pext2Nom { get; set; }
        public double Pint2Nom { get; set; }
        public double DeltaPc { get; set; }
        public double PelFan1Nom { get; set; }
        public double PelFan2Nom { get; set; }
        public double PelFan2WNom { get; set; }
        public double QvOdaMin { get; set; }
    }
}
