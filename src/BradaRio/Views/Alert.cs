/*
 * Icon image names for alerts: heat, health, and any alert.
 */
namespace BradaRio.Views
{
    public static class Alert
    {
        public const string HeatIcon = "alert_heat.svg";
        public const string HealthIcon = "alert_health.svg";
        public const string AnyIcon = "cow_probable_alert.svg";
    }
}
