using System;
using System.Runtime.CompilerServices;

namespace BradaRio.Utilities
{
	/// <summary>
	/// Years, Months and Days together express one age. Months excludes whole years and Days
	/// excludes whole months, e.g. 2 years, 3 months, 5 days.
	/// </summary>
	public class Age
	{
		/// <summary>
		/// Age in years. 
		/// </summary>
		public int Years;

		/// <summary>
		/// Age from months (only partial, see years).
		/// </summary>
		public int Months;

		/// <summary>
		/// Age from days (only partial, see months).
		/// </summary>
		public int Days;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Age(DateTime Bday)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Age(DateTime Bday, DateTime Cday)
		{
		}
	}
}
