/*
 * Exercises BarcodePickerService against the native picker that NativePicker.Current exposes. Each
 * test starts scanning, acts on the native side (capturing codes, zoom, torch, pressing Back),
 * checks the DidScan and DidStop events or native settings, and ends with Stop(true) so the next
 * test can start again. The picker is one process-wide instance, so handlers added to it are
 * removed before a test ends.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evsanix.BarcodePicker.Unified;
using Foundation;
using UIKit;
using Xunit;
using NativePicker = ObtaVel.iOS.BarcodePicker;

namespace BradaRio.Tests.Barcode
{
    // One picker serves the process (EvsanixService.BarcodePicker), so these tests run one after another in this class.
    public class BarcodePickerTests
    {
        /// <summary>
        /// Same instance as EvsanixService.BarcodePicker, seen as the concrete service type.
        /// </summary>
        readonly BarcodePickerService _picker = (BarcodePickerService)EvsanixService.BarcodePicker;
        readonly UIViewController _top = new UIViewController();

        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets a fresh key window
        /// with _top presented over its root, the controller the scanner should present on.
        /// </summary>
        public BarcodePickerTests()
        {
            var root = new UIViewController();
            new UIWindow { RootViewController = root }.MakeKeyAndVisible();
            root.PresentViewController(_top, false, null);
        }

        /// <summary>
        /// Casts the stored value to NSNumber, so it suits only numeric settings; booleans come
        /// back as 1 or 0.
        /// </summary>
        static int Native(string key) => ((NSNumber)NativePicker.Current.ScanSettings.ValueForKey(new NSString(key))).Int32Value;

        [Fact]
        public async Task ScanSettingsReachTheNativePicker()
        {
            var settings = _picker.GetDefaultScanSettings();
            settings.EnableSymbology(Symbology.Ean13);
            settings.CodeDuplicateFilter = 500;
            settings.Symbologies[Symbology.Ean13].ColorInvertedEnabled = true;
            Assert.True(settings.Symbologies[Symbology.Ean13].Enabled);
            await _picker.StartScanningAsync();
            // Settings are applied after the scan starts, so they must reach the running native
            // picker.
            await _picker.ApplySettingsAsync(settings);
            Assert.Equal(500, Native("codeDuplicateFilter"));
            // Native keys append the symbology's numeric enum value to a prefix.
            Assert.Equal(1, Native("symbology" + (uint)Symbology.Ean13));
            var ean13 = NativePicker.Current.ScanSettings.ValueForKey(new NSString("symbologySettings" + (uint)Symbology.Ean13));
            // A missing EAN-13 entry turns into null and fails against 1.
            Assert.Equal(1, ((NSNumber)ean13?.ValueForKey(new NSString("colorInvertedEnabled")))?.Int32Value);
            await _picker.Stop(true);
        }

        [Fact]
        public async Task StartPresentsTheScannerOnTheTopMostController()
        {
            await _picker.StartScanningAsync();
            Assert.Equal(UIModalPresentationStyle.FullScreen, _top.PresentedViewController.ModalPresentationStyle);
            Assert.True(NativePicker.Current.Active);
            await _picker.Stop(true);
        }

        [Fact]
        public async Task HandedCodeReachesDidScan()
        {
            var data = new TaskCompletionSource<string>();
            // TrySetResult lets later scans pass without throwing.
            void OnScan(ScanSession session) => data.TrySetResult(session.NewlyRecognizedCodes.LastOrDefault()?.Data);
            EvsanixService.BarcodePicker.DidScan += OnScan;
            await EvsanixService.BarcodePicker.StartScanningAsync();
            Assert.True(NativePicker.Current.Capture(new ObtaVel.iOS.Barcode("528000123456", "ean13")));
            Assert.Equal("528000123456", await data.Task);
            // Unsubscribing keeps this handler from firing in later tests.
            EvsanixService.BarcodePicker.DidScan -= OnScan;
            await _picker.Stop(true);
        }

        [Fact]
        public async Task PauseAndResumeKeepZoomAndTorch()
        {
            await _picker.StartScanningAsync();
            var native = NativePicker.Current;
            native.RelativeZoom = 0.5f;
            native.TorchEnabled = true;
            _picker.Pause();
            // A paused picker refuses captures.
            Assert.False(native.Capture(new ObtaVel.iOS.Barcode("1", "qr")));
            native.RelativeZoom = 1;
            native.TorchEnabled = false;
            // Resume restores the zoom and torch from the moment of pausing, overriding the
            // changes made while paused.
            _picker.Resume();
            Assert.Equal((0.5f, true, true), (native.RelativeZoom, native.TorchEnabled, native.Active));
            await _picker.Stop(true);
        }

        [Fact]
        public async Task StopDismissesReportsAndAllowsANewStart()
        {
            DidStopReason? reason = null;
            _picker.DidStop += r => reason = r;
            await _picker.StartScanningAsync();
            Assert.True(await _picker.Stop(true));
            Assert.Equal(DidStopReason.Programmatic, reason);
            Assert.Null(_top.PresentedViewController);
            Assert.Null(NativePicker.Current);
            var restart = _picker.StartScanningAsync();
            // Racing against a 5-second delay turns a hung restart into a failed assertion.
            Assert.Same(restart, await Task.WhenAny(restart, Task.Delay(5000)));
            await _picker.Stop(true);
        }

        [Fact]
        public async Task SessionStopScanningStopsTheCamera()
        {
            var reason = new TaskCompletionSource<DidStopReason>();
            void OnStop(DidStopReason r) => reason.TrySetResult(r);
            // Stopping from inside the scan callback must still report a programmatic stop.
            void OnScan(ScanSession session) => session.StopScanning();
            _picker.DidStop += OnStop;
            EvsanixService.BarcodePicker.DidScan += OnScan;
            await EvsanixService.BarcodePicker.StartScanningAsync();
            var native = NativePicker.Current;
            Assert.True(native.Capture(new ObtaVel.iOS.Barcode("528000123456", "ean13")));
            Assert.Equal(DidStopReason.Programmatic, await reason.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(native.Active);
            // Once the camera has stopped, further codes are refused.
            Assert.False(native.Capture(new ObtaVel.iOS.Barcode("528000654321", "ean13")));
            EvsanixService.BarcodePicker.DidScan -= OnScan;
            _picker.DidStop -= OnStop;
            await _picker.Stop(true);
        }

        [Fact]
        public async Task BackButtonStopsTheScan()
        {
            var reason = new TaskCompletionSource<DidStopReason>();
            void OnStop(DidStopReason r) => reason.TrySetResult(r);
            _picker.DidStop += OnStop;
            await _picker.StartScanningAsync();
            // Presses the scanner's own Back button, as a user would.
            var back = _top.PresentedViewController.View.Subviews.OfType<UIButton>().Single(b => b.CurrentTitle == "Back");
            back.SendActionForControlEvents(UIControlEvent.TouchUpInside);
            Assert.Equal(DidStopReason.CancelledInUserInterface, await reason.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(NativePicker.Current.Active);
            _picker.DidStop -= OnStop;
            await _picker.Stop(true);
        }

        [Fact]
        public async Task ClosingTheScannerWithoutAScanGivesNoEarTag()
        {
            // This call starts the scanner itself, so the test polls for up to 5000 ms until the
            // native picker is active.
            var tag = global::BradaRio.Utilities.BarcodeScanUtil.GetEarTagFromBarcodeAsync();
            Assert.True(System.Threading.SpinWait.SpinUntil(() => NativePicker.Current?.Active == true, 5000));
            _top.PresentedViewController.View.Subviews.OfType<UIButton>().Single(b => b.CurrentTitle == "Back").SendActionForControlEvents(UIControlEvent.TouchUpInside);
            Assert.Same(tag, await Task.WhenAny(tag, Task.Delay(5000)));
            // Closing without a scan completes the task with null.
            Assert.Null(await tag);
            await _picker.Stop(true);
        }

        [Fact]
        public async Task LicenceNeedsTheMissingKeyYetScanningWorks()
        {
            // Reading the licence fails during type initialization, yet the picker still starts
            // and captures.
            Assert.Throws<TypeInitializationException>(() => EvsanixService.EvsanixLicense);
            await _picker.StartScanningAsync();
            Assert.True(NativePicker.Current.Capture(new ObtaVel.iOS.Barcode("1", "qr")));
            await _picker.Stop(true);
        }

        [Fact]
        public void GeometryKeepsItsArguments()
        {
            // Each constructor argument must reach the matching property, for example Rect(1, 4,
            // 5, 6).Y giving 4.
            Assert.Equal((3d, 4d, 5d, 6d, 7f), (new Point(3, 4).X, new Rect(1, 4, 5, 6).Y, new Rect(1, 2, 5, 6).Width, new Rect(1, 2, 3, 6).Height, new Size(7, 8).Width));
        }
    }
}
