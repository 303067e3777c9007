/*
 * Setting identifiers with explicit, sparse numeric codes; one block of them also carries
 * translation keys for localized display.
 */
using BradaRio.Translations;
using BradaRio.Utilities;

namespace BradaRio.Enums
{
	public enum SettingsTypes
	{
		/// <summary>
		/// Only the first member here is numbered; the next two follow implicitly as 2 and 3 before
		/// the explicit jump to 20.
		/// </summary>
		SF2CM_LastModifiedDate = 1,
		SF2EOL_LastModifiedDate,
		EOL2SF_LastModifiedDate,
		TijdsInterval = 20,
		/// <summary>
		/// From here on every value is explicit; the gaps between codes, such as 33 to 41 or 54 to
		/// 100, are unassigned, so a new setting can take one without moving any existing code.
		/// </summary>
		TochtDetectieEnabled = 31,
		ZiekNietActiefRelatiefDetectieEnabled = 32,
		ZiekNietActiefAbsoluutDetectieEnabled = 33,
		AantalRefDagenTocht = 41,
		AantalRefDagenZiekNietActiefRelatief = 42,
		AantalUrenTocht = 51,
		AantalUrenZiekNietActiefRelatief = 52,
		AantalUrenZiekNietActiefAbsoluut = 54,
		HerhaalPeriodeAttTocht = 100,
		HerhaalPeriodeAttZiek = 110,
		GrensTochtMelk = 203,
		GrensTochtVerdachtMelk = 204,
		GrensTochtJong = 205,
		GrensTochtVerdachtJong = 206,
		GrensZiekNietActiefRelatief = 211,
		GrensZiekNietActiefRelatiefVerdacht = 212,
		GrensZiekNietActiefAbsoluut = 213,
		GrensZiekNietActiefAbsoluutVerdacht = 214,
		CorrectieReferentieWaardeTochtLaag = 300,
		CorrectieReferentieWaardeTochtHoog = 301,
		GrensTeWeinigData = 510,
		/// <summary>
		/// ExpirationPeriod and DelayTime are 600 and 700, the same numbers as SettingsCategories
		/// Monitor and NoHealthAlert; the enums are separate types, so equal numbers do not make
		/// them interchangeable without a cast.
		/// </summary>
		ExpirationPeriod = 600,
		ExpirationLatestAttention = 601,
		DelayTime = 700,
		GrensAantalMetingen = 710,
		/// <summary>
		/// Each limit pair uses a lower code N and an upper code N plus 10: DiffAcc at 1000 and
		/// 1010, IqrAcc at 1200 and 1210, Temp at 1500 and 1510.
		/// </summary>
		DiffAcc_Ondergrens = 1000,
		DiffAcc_Bovengrens = 1010,
		IqrAcc_Ondergrens = 1200,
		IqrAcc_Bovengrens = 1210,
		Temp_Ondergrens = 1500,
		Temp_Bovengrens = 1510,
		MaxOverdueProcessor = 3000,
		MaxDurationJob = 3010,
		MaxOverdueWCFDataSaving = 3020,
		MaxOverdueSynchronization = 4000,
		MaxOverdueSynchroPc = 4005,
		MaxOverdueSynchroSensOor = 4010,
		BehaviorPermissibleDeviationPercentage = 5000,
		/// <summary>
		/// Only the settings from here through GroupChangeAffectsAlertPeriod carry
		/// LocalizedDescription keys, and the key often differs from the member name, for example
		/// VerseKoeienMaxDil uses Setting_FreshMaxDim.
		/// </summary>
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_FreshMaxDim")]
		VerseKoeienMaxDil = 6000,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_OpenYoungMinAgeInMonths")]
		OpenJongveeMinLeeftijd = 6005,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_OpenMinDim")]
		OpenKoeienMinDil = 6010,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_OpenMaxDim")]
		OpenKoeienMaxDil = 6011,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_CloseUpDaysSinceLastBreeding")]
		CloseUpKoeienMinDagenDrachtig = 6015,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtAlsBewustGust")]
		GeenTochtAlsBewustGust = 6020,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeAfkalvenKoe")]
		GeenTochtBinnenWachtperiodeAfkalvenKoe = 6021,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeAfkalvenVaars")]
		GeenTochtBinnenWachtperiodeAfkalvenVaars = 6022,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtNaVervalPeriodeDrachtigMelkvee")]
		GeenTochtNaVervalPeriodeDrachtigMelkvee = 6023,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtNaVervalPeriodeDrachtigJongvee")]
		GeenTochtNaVervalPeriodeDrachtigJongvee = 6024,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeInseminatieMelkvee")]
		GeenTochtBinnenWachtperiodeInseminatieMelkvee = 6025,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeInseminatieJongvee")]
		GeenTochtBinnenWachtperiodeInseminatieJongvee = 6026,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtAlsJongerDanJongvee")]
		GeenTochtAlsJongerDanJongvee = 6027,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeKoppelen")]
		GeenTochtBinnenWachtperiodeKoppelen = 6028,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtOpkomend")]
		GeenTochtOpkomend = 6029,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenTochtVerdacht")]
		GeenTochtVerdacht = 6030,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_NoHealthAlertInsideWaitingPeriodLinking")]
		NoHealthAlertInsideWaitingPeriodLinking = 6500,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GeenGezondheidVerdacht")]
		GeenGezondheidVerdacht = 6501,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_MinSuspiciousHealthDuration")]
		MinSuspiciousHealthDuration = 6502,
		/// <summary>
		/// GroupChangeAffectsAlertPeriod is declared before the 6600 chart settings but has code
		/// 7000; declaration order has no effect on the values, and the three members after it
		/// carry no translation key.
		/// </summary>
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "Setting_GroupChangeAffectsAlertPeriod")]
		GroupChangeAffectsAlertPeriod = 7000,
		ChartRuminationOffset = 6600,
		ChartRuminationMultiplier = 6601,
		EnableOtap = 8000
	}
}
