/*
 * Holds a flat set of numeric values for a calculation: scalar doubles, integer counters and
 * double arrays, all as settable auto-properties with no logic of their own. The ComVisible
 * attribute exposes the class and its public properties to COM. Any code that fills or reads the
 * values must agree on their meaning and array sizes, because nothing here checks them.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
	/// <summary>
	/// With no declared constructor, the compiler's public parameterless one is the only way to
	/// create an instance, so every scalar starts at zero and every array at null.
	/// </summary>
	[ComVisible(true)]
	public class CalculationProperties
	{
		public double AbsFuktInVarm { get; set; }

		public double AbsFuktInKall { get; set; }

		/// <summary>
		/// Array properties store and return the same array reference, so changing an element
		/// through the getter changes this object's data. Code that reads an array before assigning
		/// it gets null.
		/// </summary>
		public double[] NorvotecIn { get; set; }

		public double[] Condmass { get; set; }

		public double Entalpit1 { get; set; }

		public double Totentalpit { get; set; }

		/// <summary>
		/// StepCount and Channels are long, while OneRound further down is int, so values copied
		/// between them can need a cast.
		/// </summary>
		public long StepCount { get; set; }

		public double MCp { get; set; }

		public double TEST { get; set; }

		public double Stag_Typ { get; set; }

		public double HFENA { get; set; }

		public double Nedbojningskonstant { get; set; }

		public long Channels { get; set; }

		public double[] PressureProfile { get; set; }

		public double[] HeatFlows { get; set; }

		public double Ar2 { get; set; }

		public double Ar1 { get; set; }

		public double LFENA2 { get; set; }

		public double LFENA1 { get; set; }

		public double[] Temperatures { get; set; }

		public double[] Diameters { get; set; }

		public double[] Resistances { get; set; }

		public double[] Positions { get; set; }

		public double[] Capacities { get; set; }

		public double[] Breadths { get; set; }

		public double[] Conductances { get; set; }

		public double[] Lengths { get; set; }

		public double[] Masses { get; set; }

		public double[] Heights { get; set; }

		public double[] Velocities { get; set; }

		public double[] Surfaces { get; set; }

		public double[] Widths { get; set; }

		public double[] Areas { get; set; }

		public double[] Energies { get; set; }

		public double THELP { get; set; }

		public double KUBIK { get; set; }

		public double Flflow { get; set; }

		public double FlowRate { get; set; }

		public double Exhaustlength { get; set; }

		public double Supplylength { get; set; }

		public double Densityexhaust1 { get; set; }

		public double Densitysupply1 { get; set; }

		public double redeffsned { get; set; }

		public double Entalpif1 { get; set; }

		public double Pressuredropsupply1 { get; set; }

		public double Pressuredrop1 { get; set; }

		public double Pressuredrop2 { get; set; }

		public double Pressuredrop22 { get; set; }

		public double Pressuredrop23 { get; set; }

		public double Pressuredrop12 { get; set; }

		public double Pressuredrop13 { get; set; }

		public double Supplyvolume { get; set; }

		public double Exhaustvolume { get; set; }

		public double Transfer1 { get; set; }

		public double Transfer2 { get; set; }

		public double Transfer3 { get; set; }

		public double lAirPressure { get; set; }

		public double PrimaryFlow { get; set; }

		public double SecondaryFlow { get; set; }

		public double XutNew { get; set; }

		public double exchangerWidth { get; set; }

		public double Deltatbase { get; set; }

		public double MyOldtestValue3 { get; set; }

		public double MyOldtestValue2 { get; set; }

		public double MyOldtestValue { get; set; }

		/// <summary>
		/// A plain int counter; nothing here limits its range or ties it to any array's length.
		/// </summary>
		public int OneRound { get; set; }

		public double SnedValue { get; set; }

		/// <summary>
		/// Like the other arrays, Effectf has no length set here and stays null until assigned.
		/// </summary>
		public double[] Effectf { get; set; }

		public double hNTUhot { get; set; }

		public double hNTUcold { get; set; }

		public double ConductivityWall { get; set; }
	}
}
