/*
 * Names the two camera sides a scan can prefer, front or back.
 */
namespace Evsanix.BarcodePicker.Unified.Abstractions
{
  public enum CameraPosition
  {
    Front,
    Back
  }
}
