/*
 * Converts unified settings into native scanner objects. NativeScanSettings copies the scalar
 * options and, for each symbology entry, enables it and fills its native settings through
 * ToNativeSymbologySettings. GetOverlayController builds a native overlay with the chosen style,
 * beep, vibration and camera-switch visibility. The extension blocks make both read as properties
 * on the unified types.
 */
using System.Linq;
using System.Runtime.CompilerServices;

using Evsanix.BarcodePicker.Unified.Abstractions;
using Evsanix.BarcodePicker.Unified;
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
            // A null count list becomes an empty set. Otherwise each ushort is boxed as an
            // NSNumber, so counts [8, 13] become the set {8, 13}.
            nativeSymbologySettings.ActiveSymbolCounts = new NSSet((symbologySettings.ActiveSymbolCounts ?? new ushort[0]).Select(x => new NSNumber(x)).ToArray());
            nativeSymbologySettings.ColorInvertedEnabled = symbologySettings.ColorInvertedEnabled;
            // Expands the flags value into one NSNumber per set flag. None is excluded explicitly
            // because HasFlag on a zero flag is always true.
            nativeSymbologySettings.Checksums = new NSSet(System.Enum.GetValues<Checksum>().Where(x => x != Checksum.None && symbologySettings.Checksums.HasFlag(x)).Select(x => new NSNumber((int)x)).ToArray());
            nativeSymbologySettings.Enabled = symbologySettings.Enabled;
        }

        extension(ScanSettings settings)
        {
            // Builds a new native object on every read, so callers never share one instance.
            internal ObtaVel.iOS.ScanSettings NativeScanSettings
            {
                get
                {
                    var native = new ObtaVel.iOS.ScanSettings
                    {
                        CodeCachingDuration = settings.CodeCachingDuration,
                        CodeDuplicateFilter = settings.CodeDuplicateFilter,
                        MaxNumberOfCodesPerFrame = (int)settings.MaxNumberOfCodesPerFrame,
                        RestrictedAreaScanningEnabled = settings.RestrictedAreaScanningEnabled,
                        CodeRejectionEnabled = settings.CodeRejectionEnabled,
                        DeviceName = settings.DeviceName,
                    };
                    foreach (var symbology in settings.Symbologies)
                    {
                        // Keys are cast straight to the native enum, so the unified Symbology
                        // values must use the same numbering as the native ones.
                        native.SetSymbologyEnabled((ObtaVel.iOS.Symbology)symbology.Key, symbology.Value.Enabled);
                        symbology.Value.ToNativeSymbologySettings(native.SettingsForSymbology((ObtaVel.iOS.Symbology)symbology.Key));
                    }
                    return native;
                }
            }
        }

        extension(ScanOverlay overlay)
        {
            internal ObtaVel.iOS.ScanOverlay GetOverlayController
            {
                get
                {
                    var native = new ObtaVel.iOS.ScanOverlay { GuiStyle = (ObtaVel.iOS.GuiStyle)overlay.GuiStyle };
                    native.SetBeepEnabled(overlay.BeepEnabled);
                    native.SetVibrateEnabled(overlay.VibrateEnabled);
                    native.SetCameraSwitchVisibility((ObtaVel.iOS.CameraSwitchVisibility)overlay.CameraSwitchVisibility);
                    return native;
                }
            }
        }
    }
}
