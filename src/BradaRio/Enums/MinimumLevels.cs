/*
 * Defines the two notification level scales, each starting at ManagementSettings as zero, plus
 * delinking targets and group loading states.
 */
namespace BradaRio.Enums
{
	public enum MinimumHeatLevels
	{
		ManagementSettings = 0,
		High,
		AutoHigh,
		AutoLow
	}

	public enum MinimumHealthLevels
	{
		ManagementSettings = 0,
		Alarm,
		AutoHigh,
		AutoLow
	}

	public enum DelinkingType
	{
		Cow,
		Sensor
	}

	public enum GroupState
	{
		Empty,
		Loading,
		Ready
	}
}
