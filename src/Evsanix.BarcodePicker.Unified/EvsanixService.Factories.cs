/*
 * Factories for the iOS picker and license implementations; each call makes a new instance.
 */
using Evsanix.BarcodePicker.Unified.Abstractions;

namespace Evsanix.BarcodePicker.Unified
{
    public sealed partial class EvsanixService
    {
        static IBarcodePicker CreateIOSPicker() => new BarcodePickerService();

        static IEvsanixLicense CreateLicenseImplementation() => new EvsanixLicense();
    }
}
