/*
 * Device kinds numbered 1 to 7; Emitter, SmartReceiver and Ruminact have no Description text.
 */
using BradaRio.Translations;
using System.ComponentModel;

namespace BradaRio.Enums
{
	public enum DeviceType
	{
		[Description("Sensor")]
		SensOor = 1,
		[Description("Router")]
		Router,
		[Description("Coordinator")]
		Coordinator,
		[Description("PC")]
		PC,
		Emitter,
		SmartReceiver,
		Ruminact
	}
}
