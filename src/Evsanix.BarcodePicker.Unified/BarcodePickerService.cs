/*
 * Shows a full-screen scanning screen and coordinates it with the native picker. Start waits until
 * no earlier scan is running or stopping, records the settings, builds a ScanController on the
 * main thread, presents it over the topmost controller, and returns the result of the controller's
 * WaitViewAppeared. Pause and Resume switch the native picker's Active flag, saving zoom and torch
 * on pause and restoring them on resume. Stop hands off to the controller. The controller reports
 * scans and stops back through InvokeDidScan and InvokeDidStop. The IsRunning and IsStopping flags
 * are the shared state that decides when the next Start may proceed.
 */
using Evsanix.BarcodePicker.Unified.Abstractions;
using ObtaVel.iOS;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UIKit;

namespace Evsanix.BarcodePicker.Unified
{
    public sealed partial class BarcodePickerService : IBarcodePicker
    {
        ScanSettings _scanSettings;
        public ScanSettings ScanSettings
        {
            get
            {
                return _scanSettings;
            }
            private set
            {
                _scanSettings = value;
            }
        }

        ScanController _scanController;

        private static readonly object Locker = new object();

        public BarcodePickerService()
        {
        }

        public async Task<bool> Start(ScanOptions settings, bool startInPausedState = false)
        {
            await Task.Run(() =>
            {
                lock (Locker)
                {
                    // Monitor.Wait with a 10 ms timeout releases the lock and polls again, so a
                    // second Start blocks its background thread until InvokeDidStop clears
                    // IsRunning and IsStopping is false. IsRunning is set inside the same lock, so
                    // two concurrent Starts cannot both pass.
                    while (IsRunning || IsStopping)
                    {
                        System.Threading.Monitor.Wait(Locker, 10);
                    }
                    IsRunning = true;
                }

                ScanSettings = settings.ScanSettings;
// InvokeOnMainThread runs synchronously, so _scanController is assigned before the awaited
// Task.Run completes and before the code below uses it.
UIApplication.SharedApplication.InvokeOnMainThread(() => _scanController = new ScanController(this)
{
                    ModalPresentationStyle = UIModalPresentationStyle.FullScreen,
                });
            });


            var topMostViewController = GetTopMostController();

            FixCameraDeviceTimeout(5000);

            UIApplication.SharedApplication.InvokeOnMainThread(() =>
            {
                topMostViewController.PresentViewController(_scanController, true, () => { });
            });

            // startInPausedState is passed to the controller, whose answer becomes Start's result
            // once the view has appeared.
            return await _scanController.WaitViewAppeared(startInPausedState);

        }


        private float _relativeZoom;
        private bool _isTorchOn;
        /// <summary>
        /// Restores the zoom and torch captured by the last Pause. Before any Pause, zoom 0 and
        /// torch off are applied. Throws if no controller or native picker exists yet.
        /// </summary>
        public void Resume()
        {
            var picker = _scanController?.NativePicker;
            if (picker != null)
            {
                picker.Active = true;
                picker.RelativeZoom = _relativeZoom;
                picker.TorchEnabled = _isTorchOn;
                return;
            }

            throw new EvsanixInvalidOperationException("Unable to resume scanning because the scanner has not been initialized.");
        }

        public void Pause()
        {
            var picker = _scanController?.NativePicker;
            if (picker != null)
            {
                picker.Active = false;
                _relativeZoom = picker.RelativeZoom;
                _isTorchOn = picker.TorchEnabled;
                return;
            }

            throw new EvsanixInvalidOperationException("Unable to pause scanning because the scanner has not been initialized.");
        }

        /// <summary>
        /// Polls every 10 ms and returns at once when nothing is stopping.
        /// </summary>
        public async Task WaitPickerStopped()
        {
            while (IsStopping)
            {
                await Task.Delay(10);
            }
        }

        public ScanOverlay ScanOverlay {
            get
            {
                return _scanController?.ScanOverlay;
            }
        }

        private ScanOverlay _scanOverlay;

        /// <summary>
        /// Returns false when Start has never created a controller.
        /// </summary>
        public async Task<bool> Stop(bool dismissViewController)
        {
            if (_scanController == null)
            {
                return false;
            }
            return await _scanController.StopScanning(dismissViewController, DidStopReason.Programmatic);
        }

        private Evsanix.BarcodePicker.Unified.Abstractions.DidScanDelegate _didScan;
        public event Evsanix.BarcodePicker.Unified.Abstractions.DidStopDelegate DidStop;
        public event Evsanix.BarcodePicker.Unified.Abstractions.DidScanDelegate DidScan
        {
            add
            {
                // Removing before combining keeps each handler registered once. Adding the same
                // handler twice still gives one call per scan.
                _didScan = (Evsanix.BarcodePicker.Unified.Abstractions.DidScanDelegate)Delegate.Remove(_didScan, value);
                _didScan = (Evsanix.BarcodePicker.Unified.Abstractions.DidScanDelegate)Delegate.Combine(_didScan, value);  
            }
            remove 
            {
                _didScan = (Evsanix.BarcodePicker.Unified.Abstractions.DidScanDelegate)Delegate.Remove(_didScan, value);
            }
        }

        public bool AutoFocusOnTapEnabled { get; }
        public bool PinchToZoomEnabled { get; }
        public Orientation AllowedOrientations { get; }
        public bool AlwaysShowModally { get; }

        internal void InvokeDidScan(ScanSession currentSession)
        {
            _didScan?.Invoke(currentSession);
        }

        internal void InvokeDidStop(DidStopReason reason)
        {
            // IsRunning is cleared before DidStop is raised, so handlers see the service as
            // stopped, and a Start they issue is held only by IsStopping.
            IsRunning = false;
            DidStop?.Invoke(reason);
        }

        public string ScanPageTitle { get; }

        public string CancelButtonText { get; }

        private bool _isRunning;
        private bool _isStopping;

        internal bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            private set
            {
                _isRunning = value;
            }
        }

        internal bool IsStopping
        {
            get
            {
                return _isStopping;
            }
            set
            {
                _isStopping = value;
            }
        }

    }
}
