/*
 * Defines one shared throttle constant with the value 300.
 */
namespace BradaRio.ViewModels
{
    public static class Constants
    {
        public const int WHEN_ANY_VALUE_THROTTLE_TIME = 300;
    }
}
