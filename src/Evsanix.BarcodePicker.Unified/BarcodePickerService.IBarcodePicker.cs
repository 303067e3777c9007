/*
 * Picker-service settings and start: ApplySettingsAsync stores settings and reapplies them to any
 * live scan controller on the main thread; starts use the stored settings or defaults.
 */
using System.Threading;
using System.Threading.Tasks;
using UIKit;

namespace Evsanix.BarcodePicker.Unified
{
    public sealed partial class BarcodePickerService
    {
        public ScanSettings GetDefaultScanSettings() => new ScanSettings();

        public Task ApplySettingsAsync(ScanSettings settings)
        {
            ScanSettings = settings;
            // With no controller yet, nothing is reapplied; the stored settings are used at the
            // next start.
            UIApplication.SharedApplication.InvokeOnMainThread(() => _scanController?.ReapplySettings());
            return Task.CompletedTask;
        }

        public Task StartScanningAsync(bool startInPausedState = false) =>
            Start(new ScanOptions { ScanSettings = ScanSettings ?? GetDefaultScanSettings() }, startInPausedState);

        static UIViewController GetTopMostController()
        {
            var controller = UIApplication.SharedApplication.KeyWindow.RootViewController;
            // Walks the presentation chain to its end: root presenting A presenting B gives B.
            while (controller.PresentedViewController != null)
            {
                controller = controller.PresentedViewController;
            }
            return controller;
        }

        // Waits (at most the timeout) until the previous scanner has let go of the camera.
        static void FixCameraDeviceTimeout(int timeout)
        {
            // Milliseconds; on timeout the caller simply goes on, as SpinUntil's result is not
            // checked.
            SpinWait.SpinUntil(() => ObtaVel.iOS.BarcodePicker.Current == null, timeout);
        }
    }
}
