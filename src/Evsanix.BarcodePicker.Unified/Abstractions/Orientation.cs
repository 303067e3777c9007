/*
 * Bit-flag set of device orientations; All is the union of the four single bits, 1+2+4+8 = 15.
 */
using System;


namespace Evsanix.BarcodePicker.Unified.Abstractions
{
  [Flags]
  public enum Orientation
  {
    Portrait = (1 << 0),
    LandscapeLeft = (1 << 1),
    LandscapeRight = (1 << 2),
    PortraitUpsideDown = (1 << 3),
    All = (Portrait | LandscapeLeft | LandscapeRight | PortraitUpsideDown)
  }
}
