/*
 * Registers the native scanner license once. The static constructor runs before the type is first
 * used, reads the evsanix_app_key entry from a bundle's Info dictionary looked up by identifier,
 * and passes it to the native picker. The AppKey setter ignores its value.
 */
using System.Runtime.CompilerServices;
using Foundation;
using Evsanix.BarcodePicker.Unified.Abstractions;
using ObtaVel.iOS;

namespace Evsanix
{
    public sealed class EvsanixLicense : IEvsanixLicense
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EvsanixLicense()
        {
        }

        private string _innerAppKeyValue;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EvsanixLicense()
        {
            ObtaVel.iOS.BarcodePicker.SetLicenseKey(NSBundle.FromIdentifier("com.evsanix.barcode-picker").InfoDictionary["evsanix_app_key"].ToString());
        }

        public string AppKey {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {}
        }
    }
}
