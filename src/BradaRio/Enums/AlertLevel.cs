/*
 * Alert severity levels for a cow, each tied to a translation key through LocalizedDescription so
 * its label can be shown localized.
 */
using BradaRio.Utilities;
using BradaRio.Translations;

namespace BradaRio.Enums
{
	public enum AlertLevel
	{
		/// <summary>
		/// Only Normal is numbered, so the rest count up from it: Upcoming is 1, InHeat 3 and
		/// NoMovement 6.
		/// </summary>
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "None")]
		Normal = 0,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Potential")]
		Upcoming,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Suspect")]
		Suspect,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "CowEvent_Heat")]
		InHeat,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Sick")]
		Ill,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "VerySick")]
		VeryIll,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "NoMovement")]
		NoMovement,
	}
}
