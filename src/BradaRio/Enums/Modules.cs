/*
 * Feature modules as explicit codes 0 to 9, the argument type of IAuthorizationService.HasModule.
 */
namespace BradaRio.Enums
{
	public enum Modules
	{
		Vruchtbaarheid = 0x00,
		Gezondheid = 0x01,
		Voeding = 0x02,
		Invoer = 0x03,
		Koppelen = 0x04,
		App = 0x05,
		SysteemInfo = 0x06,
		FindMyCow = 0x07,
		Analyse = 0x08,
		BradaRioApi = 0x09
	}
}
