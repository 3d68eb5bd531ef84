/*
 * Holds a flat set of double values as public auto-properties with no logic of its own, so the
 * code that fills it and the code that reads it share state only through these getters and
 * setters. No property is validated or derived from another, and each reads 0 until set.
 */
using System.Runtime.InteropServices;

namespace Evraria.Entities
{
	/// <summary>
	/// Marking the class visible to COM works because it is public and has the implicit public
	/// parameterless constructor, which COM clients need to create it.
	/// </summary>
	[ComVisible(true)]
	public class Found_3280Properties
	{
		/// <summary>
		/// Each property is independent, so a numbered series such as eff_fl1 to eff_fl3 stays
		/// consistent only if callers set every member of it.
		/// </summary>
		public double eff_fl1 { get; set; }

		public double Twarmaverage { get; set; }

		public double Tcoldaverage { get; set; }

		public double ColdDensityAverage { get; set; }

		public double WarmDensityAverage { get; set; }

		public double Pressuredropsupply2 { get; set; }

		public double a_koff { get; set; }

		public double b_koff { get; set; }

		public double Pressuredropsupply3 { get; set; }

		public double eff_tl1 { get; set; }

		public double effny { get; set; }

		public double Tsat { get; set; }

		public double PressureAdjust { get; set; }

		public double D1_koff { get; set; }

		public double D2H_koff { get; set; }

		public double D2P_koff { get; set; }

		public double eff_fl2 { get; set; }

		public double eff_tl2 { get; set; }

		public double eff_fl3 { get; set; }

		public double eff_tl3 { get; set; }

		public double Dryeff_tl2 { get; set; }

		public double Dryeff_tl3 { get; set; }

		public double deltaabs { get; set; }

		public double effFirstWarm { get; set; }

		public double effFirstCold { get; set; }

		public double fut { get; set; }

		public double tut { get; set; }

		public double condtemp { get; set; }

		public double WaterinVarm { get; set; }

		public double TransferFirst { get; set; }

		public double CondmassFirst { get; set; }

		public double partinvarm { get; set; }

		public double partinkall { get; set; }

		public double localPressure { get; set; }

		public double MyTemp { get; set; }

		public double Phelp { get; set; }

		public double SensibelTransfer { get; set; }

		public double LatentSensibelTransfer { get; set; }

		public double EntalpiUt { get; set; }

		public double Pressuredropexhaust1 { get; set; }

		public double Pressuredropexhaust2 { get; set; }

		/// <summary>
		/// No member sums or checks the three exhaust values, so any combined figure must be
		/// computed by the code that reads them.
		/// </summary>
		public double Pressuredropexhaust3 { get; set; }
	}
}
