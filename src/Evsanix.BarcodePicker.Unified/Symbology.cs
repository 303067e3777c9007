/*
 * Maps each symbology to one bit of a uint, with Unknown as zero so that unmatched names land
 * there. Members are listed out of bit order: MaxiCode takes bit 18, Code11 bit 19 and
 * Gs1DatabarLimited bit 20. Each bit from 0 to 28 is still used exactly once. Barcode matches
 * native names to these member names ignoring case, so renaming a member changes which codes
 * parse.
 */
namespace Evsanix.BarcodePicker.Unified
{
  public enum Symbology : uint
  {
    Unknown                 = 0,
    Ean13                   = 1 << 0,
    Ean8                    = 1 << 1,
    Upca                    = 1 << 2,
    Upce                    = 1 << 3,
    Code128                 = 1 << 4,
    Code39                  = 1 << 5,
    Code93                  = 1 << 6,
    Interleaved2Of5         = 1 << 7,
    Qr                      = 1 << 8,
    DataMatrix              = 1 << 9,
    Pdf417                  = 1 << 10,
    MsiPlessey              = 1 << 11,
    Gs1Databar              = 1 << 12,
    Gs1DatabarExpanded      = 1 << 13,
    Gs1DatabarLimited       = 1 << 20,
    Codabar                 = 1 << 14,
    Aztec                   = 1 << 15,
    TwoDigitAddOn           = 1 << 16,
    FiveDigitAddOn          = 1 << 17,
    Code11                  = 1 << 19,
    MaxiCode                = 1 << 18,
    Code25                  = 1 << 21,
    MicroPdf417             = 1 << 22,
    Rm4scc                  = 1 << 23,
    Kix                     = 1 << 24,
    DotCode                 = 1 << 25,
    MicroQr                 = 1 << 26,
    Code32                  = 1 << 27,
    LAPA4SC                 = 1 << 28
  }
}
