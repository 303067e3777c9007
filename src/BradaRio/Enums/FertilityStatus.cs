/*
 * Fertility states of a cow with fixed numeric codes; every value except Geen maps to a
 * translation key through LocalizedDescription.
 */
using BradaRio.Utilities;
using BradaRio.Translations;
using System.ComponentModel;

namespace BradaRio.Enums
{
	public enum FertilityStatus
	{
		/// <summary>
		/// Geen carries a plain Description of a single space instead of a translation key, so its
		/// description text is blank rather than localized.
		/// </summary>
		[Description(" ")]
		Geen = 0,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Afkalven")]
		Afkalven = 1,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_BaarmoederSchoon")]
		BaarmoederSchoon = 2,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_BewustGust")]
		BewustGust = 3,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Dekking")]
		Dekking = 4,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Drachtigheidstest")]
		Drachtigheidstest = 5,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Droogzetten")]
		Droogzetten = 6,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_EmbryoImplantatie")]
		EmbryoImplantatie = 7,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_EtSpoelen")]
		EtSpoelen = 8,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Tochtig")]
		Tochtig = 9,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Verworpen")]
		Verworpen = 10,
		/// <summary>
		/// The pregnancy test has three result-specific states, 11 to 13, besides the plain
		/// Drachtigheidstest at 5; every value is explicit, so inserting a member does not shift
		/// the others.
		/// </summary>
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Drachtigheidstest_Twijfel")]
		Drachtigheidstest_Twijfel = 11,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Drachtigheidstest_Negatief")]
		Drachtigheidstest_Negatief = 12,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus_Drachtigheidstest_Positief")]
		Drachtigheidstest_Positief = 13,
	}
}
