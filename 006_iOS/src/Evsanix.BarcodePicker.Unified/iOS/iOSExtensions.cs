using System.Linq;
using System.Runtime.CompilerServices;

using Evsanix.BarcodePicker.Unified.Abstractions;
using Foundation;

namespace Evsanix
{
    /// <summary>
    /// Extensions methods used to convert unified objects types into native types between the two platforms.
    /// </summary>
    public static class iOSExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToNativeSymbologySettings(this Evsanix.BarcodePicker.Unified.SymbologySettings symbologySettings, ObtaVel.iOS.SymbologySettings nativeSymbologySettings)
        {
            nativeSymbologySettings.ActiveSymbologies = symbologySettings.ActiveSymbologies.Select(x => (ushort)((NSNumber)x).UInt32Value).ToArray();
            nativeSymbologySettings.ColorInvertedEnabled = symbologySettings.ColorInvertedEnabled;
            nativeSymbologySettings.EnabledSymbologiesWithColorInvertedEnabled = symbologySettings.EnabledSymbologiesWithColorInvertedEnabled.Select(x => (ushort)((NSNumber)x).UInt32Value).ToArray();
            nativeSymbologySettings.CheckSumValidationEnabledSymbologies = symbologySettings.CheckSumValidationEnabledSymbologies.Select(x => (ushort)((NSNumber)x).UInt32Value).ToArray();
            nativeSymbologySettings.SetSymbologyEnbaled = symbologySettings.SetSymbologyEnbaled;
        }
    }
}
