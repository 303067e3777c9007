/*
 * Kinds of cow events, read from JSON as strings by TolerantStringEnumConverter, with Unknown
 * named as the fallback through the default-value attribute.
 */
using BradaRio.JsonConverters;
using Newtonsoft.Json;

namespace BradaRio.Enums
{
	[JsonConverter(typeof(TolerantStringEnumConverter))]
	[TolerantStringEnumConvertDefaultValue(CowEvent.Unknown)]
	public enum CowEvent
	{
		Unknown = 0x00,
		None = 0x01,
		Calving = 0x02,
		Heat = 0x03,
		Mating = 0x04,
		PregnancyTest = 0x05,
		DryOff = 0x06,
		UterusClearTest = 0x07,
		NoBreed = 0x08,
		EmbryoFlushing = 0x09,
		HormoneTreatment = 0x0a,
		Diagnosis = 0x0b,
		EnteringHerd = 0x0c,
		ExitHerd = 0x0d,
		Birth = 0xe,
		Death = 0x0f,
		Abortion = 0x10,
		EmbryoImplantation = 0x11
	}
}
