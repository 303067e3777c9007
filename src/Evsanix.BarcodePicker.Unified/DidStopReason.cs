/*
 * Tells DidStop listeners whether scanning ended from the UI or from code.
 */
namespace Evsanix.BarcodePicker.Unified
{
  public enum DidStopReason
  {
    CancelledInUserInterface,
    Programmatic,
  }
}
