/*
 * Callback signature carrying a DidStopReason, either a user-interface cancel or programmatic.
 */
namespace Evsanix.BarcodePicker.Unified.Abstractions
{
  public delegate void DidStopDelegate(DidStopReason reason);
}
