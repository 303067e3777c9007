/*
 * Hands out the barcode picker exposed by the scanning library's service property.
 */
using Evsanix.BarcodePicker.Unified;
using Evsanix.BarcodePicker.Unified.Abstractions;

namespace BradaRio.Utilities
{
    public static class EvsanixUtil
    {
        public static IBarcodePicker CreateBarcodePicker() => EvsanixService.BarcodePicker;
    }
}
