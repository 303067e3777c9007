/*
 * Signature of the picker's DidScan event, which receives the current ScanSession.
 */
namespace Evsanix.BarcodePicker.Unified.Abstractions
{
  public delegate void DidScanDelegate(ScanSession session);
}
