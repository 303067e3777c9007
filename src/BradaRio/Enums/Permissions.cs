/*
 * Permission codes checked through IAuthorizationService.HasPermission; JSON strings go through
 * TolerantStringEnumConverter with UnknownPermission named as the fallback.
 */
using BradaRio.JsonConverters;
using Newtonsoft.Json;

namespace BradaRio.Enums
{
	[TolerantStringEnumConvertDefaultValue(Permissions.UnknownPermission)]
	[JsonConverter(typeof(TolerantStringEnumConverter))]
	public enum Permissions
	{
		/// <summary>
		/// UnknownPermission is 0, the value of any unset Permissions field.
		/// </summary>
		UnknownPermission = 0,
		/// <summary>
		/// Every code from 1 to 43 is given explicitly and they run without gaps, so moving a
		/// member within the list leaves its number unchanged.
		/// </summary>
		KoeOverzichtTochtAttenties = 1,
		KoeOverzichtGezondheidAttenties = 2,
		KoeOverzichtTemperatuur = 3,
		KoeOverzichtHerkauwMinuten = 4,
		KoeDetailsWijzigKoe = 5,
		KoeDetailsTemperatuur = 6,
		KoeDetailsGebeurtenissen = 7,
		KoeDetailsNieuweGebeurtenis = 8,
		KoeDetailsWijzigGebeurtenis = 9,
		KoeDetailsGedrag = 10,
		KoeDetailsActiviteit = 11,
		KoeDetailsBronTemperatuur = 12,
		KoeDetailsBronActiviteit = 13,
		InvoerKoe = 14,
		GroepenBeheer = 15,
		VoedingGroepsoverzicht = 16,
		VoedingGedragRondomGebeurtenis = 17,
		Systeeminformatie = 18,
		GebruikersInstellingenVrienden = 19,
		GebruikersInstellingenStatusKoe = 20,
		GebruikersInstellingenOvernemen = 21,
		Koppelen = 22,
		Ontkoppelen = 23,
		SupportOverzichten = 24,
		ProcessingLog = 25,
		AppWebservice = 26,
		GrafiekenDataInzien = 27,
		WijzigBedrijf = 28,
		BedrijfsInstellingenBeheer = 29,
		GroepGebeurtenissenBeheer = 30,
		GroepGebeurtenissenTonen = 31,
		DealerOverzicht = 32,
		DealerMedewerkerBeheer = 33,
		ResourceOverzicht = 34,
		UserGridSettingsOverzicht = 35,
		Analyse = 36,
		FindMyCow = 37,
		FertilityInsights = 38,
		ApiRead = 39,
		ApiWrite = 40,
		ApiGetCompanies = 41,
		Otap = 42,
		BradaRioBerichtenBeheer = 43
	}
}
