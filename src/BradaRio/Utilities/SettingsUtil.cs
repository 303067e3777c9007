/*
 * Holds a static settings table keyed by a pair of strings and mapping to doubles, so every caller
 * shares one table.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BradaRio.Infrastructure;
using BradaRio.Models;

namespace BradaRio.Utilities
{
	public class SettingsUtil
	{
		private static Dictionary<System.Tuple<string, string>, double> _allSettings;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void PreloadAllSettings(bool force = true)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SettingsUtil()
		{
		}
	}
}
