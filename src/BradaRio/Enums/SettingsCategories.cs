/*
 * Setting groups with sparse explicit codes, from 1 up to 800.
 */
namespace BradaRio.Enums
{
	public enum SettingsCategories
	{
		DataInterface = 1,
		GDP = 20,
		TBP = 70,
		CowMgr = 100,
		CSDP = 130,
		SaveMeasurements = 500,
		Monitor = 600,
		NoHealthAlert = 700,
		Otap = 800
	}
}
