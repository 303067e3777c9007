/*
 * Overlay drawing styles; Default is an alias that shares Rectangle's value, 1.
 */
namespace Evsanix.BarcodePicker.Unified
{
  public enum GuiStyle
  {
    Rectangle = 1,
    Default = Rectangle,
    Laser = 2,
    None = 0,
    LocationsOnly = 3,
  }
}
