/*
 * Immutable rectangle given by an origin X, Y plus a Width and Height in doubles; ScanSettings
 * uses it for its portrait and landscape scanning areas.
 */
using System.Runtime.CompilerServices;


namespace Evsanix.BarcodePicker.Unified
{
  public struct Rect
  {
    public readonly double X;
    public readonly double Y;
    public readonly double Width;
    public readonly double Height;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Rect(double x, double y, double width, double height)
    {
      this = default(Rect);
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }
  }
}
