/*
 * Device lifecycle states with explicit codes 0 to 2.
 */
namespace BradaRio.Enums
{
	public enum DeviceStatus
	{
		Unknown = 0,
		Active = 1,
		Removed = 2
	}
}
