/*
 * Two resolution preferences; Medium is zero and so is the ScanSettings default.
 */
namespace Evsanix.BarcodePicker.Unified
{
  public enum VideoResolution
  {
    Medium,
    High,
  }
}
