/*
 * Process-wide static state shared by views: the kind of the last scan.
 */
namespace BradaRio.Views
{
    public static class AppFlagsAndData
    {
        public static ScanType LastScanType { get; set; }
    }
}
