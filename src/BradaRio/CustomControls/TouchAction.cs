/*
 * Touch phases as small numeric codes: Up 0, Down 1, Move 2, Cancel 3.
 */
namespace BradaRio.CustomControls
{
	public enum TouchAction
	{
		Up = 0x00,
		Down = 0x01,
		Move = 0x02,
		Cancel = 0x03
	}
}
