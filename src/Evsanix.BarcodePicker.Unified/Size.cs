/*
 * Immutable width and height in floats, unlike Rect's doubles; ScanOverlay uses it for view-finder
 * sizes.
 */
using System.Runtime.CompilerServices;


namespace Evsanix.BarcodePicker.Unified
{
  public struct Size
  {
    public readonly float Width;
    public readonly float Height;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Size(float width, float height)
    {
      this = default(Size);
      Width = width;
      Height = height;
    }
  }
}
