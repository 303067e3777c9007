/*
 * Sortable columns, each paired with a translation key for its heading; the values are explicit
 * and run from 0 to 11 without gaps.
 */
using BradaRio.Utilities;
using BradaRio.Translations;

namespace BradaRio.Enums
{
	/// <summary>
	/// Column orders for coworklists
	/// </summary>
	public enum OrderColumn
	{
		/// <summary>
		/// Key names differ from member names in places, for example InseminationDate uses
		/// Label_LastInseminationDate and DaysInMilk uses DaysInMilkingAbbreviation.
		/// </summary>
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Label_AnimalNumber")]
		AnimalNr = 0x00,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Group")]
		Group = 1,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "LastAlertDate")]
		LastAlertDate = 0x02,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "FertilityStatus")]
		FertilityStatus = 0x03,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "DaysInMilkingAbbreviation")]
		DaysInMilk = 0x04,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Label_DateOfBirth")]
		DateOfBirth = 0x05,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Label_DateLastFertilityEvent")]
		DateLastFertilityEvent = 0x06,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Label_LastHeatDate")]
		LastHeatDate = 0x07,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Label_LastCalvingDate")]
		LastCalvingDate = 0x08,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Label_PregnancyDate")]
		PregnancyDate = 0x09,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Label_LastInseminationDate")]
		InseminationDate = 0x0A,
		/// <summary>
		/// Intensity, at 11, is the last column; a new column would take 12 to keep the sequence
		/// contiguous.
		/// </summary>
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Intensity")]
		Intensity = 0x0B
	}

}
