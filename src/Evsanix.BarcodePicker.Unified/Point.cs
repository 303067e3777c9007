/*
 * Immutable pair of double coordinates; its readonly fields are set only by the constructor.
 */
using System.Runtime.CompilerServices;


namespace Evsanix.BarcodePicker.Unified
{
  public struct Point
  {
    public readonly double X;
    public readonly double Y;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Point(double x, double y)
    {
      this = default(Point);
      X = x;
      Y = y;
    }
  }
}
