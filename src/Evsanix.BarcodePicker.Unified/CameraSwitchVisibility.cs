/*
 * Three choices for when a camera-switch control is shown; Never is zero.
 */
namespace Evsanix.BarcodePicker.Unified
{
  public enum CameraSwitchVisibility
  {
    Never = 0,
    OnTablets,
    Always,
  }
}
