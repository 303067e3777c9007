/*
 * Lifecycle of the scan controller: ViewDidLoad creates the native picker, hooks DidScan and
 * applies settings and overlay; ViewDidAppear completes a one-shot signal that WaitViewAppeared
 * awaits before activating or pausing the picker. StopScanning deactivates the picker on the main
 * thread, optionally dismisses the controller, and only then reports DidStop through the service,
 * with IsStopping set meanwhile.
 */
using System.Threading.Tasks;
using Evsanix.BarcodePicker.Unified.Abstractions;

namespace Evsanix.BarcodePicker.Unified
{
    internal sealed partial class ScanController
    {
        /// <summary>
        /// Completes at the first appearance only; later awaits return at once, and continuations
        /// never run inline inside ViewDidAppear.
        /// </summary>
        readonly TaskCompletionSource<bool> _appeared = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal ScanOverlay ScanOverlay { get; } = new ScanOverlay();

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            _nativePicker = new ObtaVel.iOS.BarcodePicker();
            _nativePicker.DidScan += DidScan;
            ApplySettings();
            ApplyOverlay();
            _backButton = CreateBackButton();
            SetupConstraints();
        }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            _appeared.TrySetResult(true);
        }

        internal async Task<bool> WaitViewAppeared(bool startInPausedState)
        {
            await _appeared.Task;
            // startInPausedState true leaves the picker inactive.
            InvokeOnMainThread(() => NativePicker.Active = !startInPausedState);
            return true;
        }

        internal void ReapplySettings()
        {
            if (NativePicker != null)
            {
                ApplySettings();
            }
        }

        internal async Task<bool> StopScanning(bool dismiss, DidStopReason reason)
        {
            _pickerService.IsStopping = true;
            var dismissed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            InvokeOnMainThread(() =>
            {
                NativePicker.Active = false;
                if (dismiss)
                {
                    // Completes when the dismiss animation ends, so DidStop is raised only after
                    // the controller is gone.
                    DismissViewController(true, () => dismissed.TrySetResult(true));
                }
                else
                {
                    dismissed.TrySetResult(false);
                }
            });
            await dismissed.Task;
            _pickerService.IsStopping = false;
            _pickerService.InvokeDidStop(reason);
            return true;
        }
    }
}
