/*
 * Cow record states, numbered 0 to 3 from Onbekend.
 */
namespace BradaRio.Enums
{
	public enum CowStatus
	{
		Onbekend = 0,
		Actief,
		Verwijderd,
		Fout
	}
}
