/*
 * Immutable four-corner shape built from Points, so a region need not be axis-aligned as a Rect
 * is; the corners are fixed once in the constructor.
 */
using System.Runtime.CompilerServices;


namespace Evsanix.BarcodePicker.Unified
{
  public sealed class Quad
  {
    public readonly Point TopLeft;
    public readonly Point TopRight;
    public readonly Point BottomLeft;
    public readonly Point BottomRight;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Quad(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight)
    {
      TopLeft = topLeft;
      TopRight = topRight;
      BottomLeft = bottomLeft;
      BottomRight = bottomRight;
    }
  }
}
