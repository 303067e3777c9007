// Stand-in for the native scanner SDK types the ObtaVel.iOS binding uses but lacks: a camera that delivers the codes its caller hands it.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Foundation;
using UIKit;

namespace ObtaVel.iOS
{
    public class Barcode : NSObject
    {
        public Barcode()
        {
        }

        // A code as the camera would read it: its text and the symbology's name (e.g. "ean13").
        public Barcode(string data, string symbologyName)
        {
            Data = data;
            SymbologyName = symbologyName;
        }

        protected Barcode(NSObjectFlag t) : base(t)
        {
        }

        protected internal Barcode(IntPtr handle) : base(handle)
        {
        }

        public string Data { get; }

        public byte[] RawData => Data == null ? null : Encoding.UTF8.GetBytes(Data);

        public string SymbologyName { get; }

        public bool IsRecognized => Data != null;
    }

    public interface IScanSession
    {
        Barcode[] NewlyRecognizedCodes { get; }

        Barcode[] AllRecognizedCodes { get; }
    }

    sealed class ScanSession : NSObject, IScanSession
    {
        public Barcode[] NewlyRecognizedCodes { get; set; }

        public Barcode[] AllRecognizedCodes { get; set; }
    }

    public sealed class BarcodePickerDidScanEventArgs : EventArgs
    {
        public BarcodePickerDidScanEventArgs(IScanSession session)
        {
            Session = session;
        }

        public IScanSession Session { get; }
    }

    public class BarcodePicker : UIViewController
    {
        readonly List<Barcode> _allRecognized = new List<Barcode>();

        // Any key, or none, is valid here.
        public static void SetLicenseKey(string licenseKey)
        {
        }

        // The picker that holds the camera: the last one created and not yet disposed.
        public static BarcodePicker Current { get; private set; }

        public BarcodePicker()
        {
            Current = this;
        }

        public event EventHandler<BarcodePickerDidScanEventArgs> DidScan;

        public NSObject ScanSettings { get; set; }

        public UIViewController OverlayController { get; set; }

        public string CancelButtonText { get; set; }

        public float RelativeZoom { get; set; }

        public bool TorchEnabled { get; set; }

        // Scanning on or off.
        public bool Active { get; set; }

        // The camera sees these codes: while active, DidScan gets a session holding them. Returns whether they were delivered.
        public bool Capture(params Barcode[] codes)
        {
            if (!Active || Current != this)
            {
                return false;
            }
            _allRecognized.AddRange(codes);
            DidScan?.Invoke(this, new BarcodePickerDidScanEventArgs(new ScanSession { NewlyRecognizedCodes = codes, AllRecognizedCodes = _allRecognized.ToArray() }));
            return true;
        }

        public Task FinishVideoCaptureAsync()
        {
            Active = false;
            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)
        {
            Active = false;
            if (Current == this)
            {
                Current = null;
            }
            base.Dispose(disposing);
        }
    }
}
