/*
 * Outcome of a cow event, read from JSON as strings by TolerantStringEnumConverter with Unknown
 * named as the fallback; each value also carries a translation key.
 */
using BradaRio.JsonConverters;
using BradaRio.Utilities;
using BradaRio.Translations;
using Newtonsoft.Json;

namespace BradaRio.Enums
{
	[TolerantStringEnumConvertDefaultValue(CowEventResult.Unknown)]
	[JsonConverter(typeof(TolerantStringEnumConverter))]
	public enum CowEventResult
	{
		/// <summary>
		/// Unknown is 0, so an unset field of this type holds it.
		/// </summary>
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "CowEventResult_Unknown")]
		Unknown = 0,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "CowEventResult_None")]
		None = 1,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "CowEventResult_Negative")]
		Negative = 2,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "CowEventResult_Positive")]
		Positive = 3,
		[LocalizedDescription(typeof(BradaRio.Translations.Translations), "CowEventResult_Doubt")]
		Doubt = 4
	}
}
