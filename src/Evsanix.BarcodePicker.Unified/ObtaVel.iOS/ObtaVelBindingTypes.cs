/*
 * Binding types for the native scanner: enums declared without members, overlay callback
 * delegates, and Objective-C delegate classes exported under native names. Each exported method
 * has an empty body, so a subclass overrides it to handle that native callback.
 */
using Foundation;
using UIKit;

namespace ObtaVel.iOS
{
	public enum GuiStyle { }

	public enum CameraSwitchVisibility { }

	public enum Symbology : uint { }

	public enum MatrixScanHighlightingState { }

	public enum CameraFacingDirection { }

	public enum RecognitionMode { }

	public enum WorkingRange { }

	public sealed class CharacterSet : NSObject { }

	public delegate UIColor ColorForOverlay (TrackedBarcode barcode, NSNumber identifier);

	public delegate UIOffset OffsetForOverlay (TrackedBarcode barcode, NSNumber identifier);

	public delegate UIView ViewForOverlay (TrackedBarcode barcode, NSNumber identifier);

	public interface IMatrixScanOverlay { }

	public interface ISimpleMatrixScanOverlayDelegate { }

	/// <summary>
	/// isWrapper false: the registrar makes an Objective-C class of this name for the managed type
	/// instead of wrapping an existing one.
	/// </summary>
	[Register ("SBSOverlayControllerDidCancelDelegate", false)]
	public class CancelDelegate : NSObject
	{
		[Export ("overlayController:didCancelWithStatus:")]
		public virtual void DidCancel (ScanOverlay overlay, NSDictionary status)
		{
		}
	}

	[Register ("SBSSimpleMatrixScanOverlayDelegate", false)]
	public class SimpleMatrixScanOverlayDelegate : NSObject, ISimpleMatrixScanOverlayDelegate
	{
		[Export ("simpleMatrixScanOverlay:didTapCode:withIdentifier:")]
		public virtual void OverlayDidTap (SimpleMatrixScanOverlay overlay, TrackedBarcode barcode, NSNumber identifier)
		{
		}
	}

	[Register ("SBSViewBasedMatrixScanOverlayDelegate", false)]
	public class ViewBasedMatrixScanOverlayDelegate : NSObject
	{
	}
}
