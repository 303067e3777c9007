/*
 * Kinds of scan: none, BLL or QR; AppFlagsAndData keeps the last one.
 */
namespace BradaRio.Views
{
    public enum ScanType
    {
        None,
        BLL,
        QR
    }
}
