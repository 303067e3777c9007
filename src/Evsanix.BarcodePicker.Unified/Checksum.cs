/*
 * Bit flags, so several checksum kinds combine in one value; for example, Mod10|Mod11 is 3.
 */
using System;


namespace Evsanix.BarcodePicker.Unified
{
  [Flags]
  public enum Checksum
  {
    None    = 0,
    Mod10   = (1 << 0),
    Mod11   = (1 << 1),
    Mod47   = (1 << 2),
    Mod103  = (1 << 4),
    Mod1010 = (1 << 5),
    Mod1110 = (1 << 6),
    Mod43   = (1 << 8),
  }
}
