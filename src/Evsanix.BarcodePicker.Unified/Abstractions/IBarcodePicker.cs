/*
 * Contract that a picker implements: settings are applied and scanning is started asynchronously,
 * default settings are returned synchronously, and results arrive through the DidScan event.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Evsanix.BarcodePicker.Unified.Abstractions
{
  public interface IBarcodePicker
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    Task ApplySettingsAsync(ScanSettings settings);

    [MethodImpl(MethodImplOptions.NoInlining)]
    Task StartScanningAsync(bool startInPausedState = false);

    [MethodImpl(MethodImplOptions.NoInlining)]
    ScanSettings GetDefaultScanSettings();

    event DidScanDelegate DidScan;
  }
}
