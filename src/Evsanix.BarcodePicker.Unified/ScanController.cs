/*
 * Full-screen view controller that hosts the native picker. Each native scan is wrapped in a
 * ScanSession and forwarded to the service. The controller stops scanning when the back button is
 * tapped or a session asks to stop. ApplySettings and ApplyOverlay copy the service's
 * configuration onto NativePicker. When the view disappears, video capture is finished and the
 * native picker is disposed.
 */
using System;

using UIKit;

using ObtaVel.iOS;
using System.Runtime.CompilerServices;
using Foundation;
using Evsanix.BarcodePicker.Unified.Abstractions;

namespace Evsanix.BarcodePicker.Unified
{
    internal sealed partial class ScanController : UIViewController
    {

        UIButton _backButton;
        bool _isNavigationController;

        readonly BarcodePickerService _pickerService;

        UINavigationController _navigationController;
        ObtaVel.iOS.BarcodePicker _nativePicker;

        internal ScanController(BarcodePickerService pickerService)
        {
            _pickerService = pickerService;

        }

        /// <summary>
        /// Back-button handler: reports CancelledInUserInterface and uses _isNavigationController
        /// as the dismiss flag.
        /// </summary>
        async void StopScanning(object sender, EventArgs e)
        {
            await StopScanning(_isNavigationController, DidStopReason.CancelledInUserInterface);
        }

        void OnSessionCodeRejected(Barcode barCode)
        {

        }

        /// <summary>
        /// A stop requested from a session is reported as Programmatic, the same reason as the
        /// service's Stop.
        /// </summary>
        async void OnSessionScanStopped()
        {
            await StopScanning(_isNavigationController, DidStopReason.Programmatic);
        }

        void OnSessionScanPaused()
        {

        }

        /// <summary>
        /// Pins the back button to the top-leading layout margins. _backButton must already exist,
        /// normally from CreateBackButton.
        /// </summary>
        void SetupConstraints()
        {
            View.AddSubview(_backButton);
            NSLayoutConstraint.ActivateConstraints(new[]
            {
                _backButton.TopAnchor.ConstraintEqualTo(View.LayoutMarginsGuide.TopAnchor),
                _backButton.LeadingAnchor.ConstraintEqualTo(View.LayoutMarginsGuide.LeadingAnchor),
            });
        }

        private ScanSession _currentSession;

        private ObtaVel.iOS.IScanSession _lastNativeSession;

        void DidScan(object sender, BarcodePickerDidScanEventArgs e)
        {
            // Every native scan gets a fresh wrapper, and the native session is kept in
            // _lastNativeSession. Handlers are attached before the service raises DidScan, so a
            // subscriber that stops the session inside its callback reaches OnSessionScanStopped.
            _currentSession = new ScanSession(_lastNativeSession = e.Session);
            _currentSession.ScanStopped += OnSessionScanStopped;
            _currentSession.ScanPaused += OnSessionScanPaused;
            _currentSession.CodeRejected += OnSessionCodeRejected;
            _pickerService.InvokeDidScan(_currentSession);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplySettings()
        {
            NativePicker.ScanSettings = _pickerService.ScanSettings.NativeScanSettings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyOverlay()
        {
            // GetOverlayController builds a new native overlay from the service's ScanOverlay on
            // every call.
            NativePicker.OverlayController = _pickerService.ScanOverlay.GetOverlayController;

            _navigationController = new UINavigationController(NativePicker.OverlayController);

            // This flag later decides whether StopScanning dismisses the controller.
            _isNavigationController = _pickerService.AlwaysShowModally;

            ModalPresentationStyle = UIModalPresentationStyle.FullScreen;

            NativePicker.Title = _pickerService.ScanPageTitle;
            NavigationItem.Title = _pickerService.ScanPageTitle;
            NativePicker.CancelButtonText = _pickerService.CancelButtonText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override async void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);

            // Capture is awaited to completion before Dispose, so the picker is not disposed while
            // video capture is still finishing.
            await NativePicker.FinishVideoCaptureAsync();

            NativePicker.Dispose();
        }

        private UIButton CreateBackButton()
        {
            UIButton backButton = UIButton.FromType(UIButtonType.RoundedRect);
            backButton.SetTitle(NSBundle.MainBundle.LocalizedString("Back", "Evsanix_BarcodePicker_LibraryTitle"), UIControlState.Normal);

            backButton.TouchUpInside += StopScanning;

            // Autoresizing is turned off so the anchors activated in SetupConstraints decide the
            // button's position.
            backButton.TranslatesAutoresizingMaskIntoConstraints = false;
            return backButton;
        }

        public ObtaVel.iOS.BarcodePicker NativePicker => _nativePicker;
    }
}
