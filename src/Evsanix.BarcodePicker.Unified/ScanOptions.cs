/*
 * Options for starting a scan: just the scan settings to use.
 */
namespace Evsanix.BarcodePicker.Unified
{
    public sealed class ScanOptions
    {
        public ScanSettings ScanSettings { get; set; }
    }
}
