/*
 * Managed bindings for a native barcode-scanning library: each class maps through Register onto an
 * Objective-C class, and Export ties its members to native selectors. A few setters in
 * ScanSettings and SymbologySettings pass values to the native object by key-value coding under
 * fixed string keys. ScanSettings.SettingsForSymbology fetches or creates the SymbologySettings
 * for one symbology and stores it back, so later calls share that object. The scan overlay and the
 * two matrix-scan overlays take strong or weak delegates, and tap and cancel notifications also
 * have event forms whose argument types carry the same values.
 */
using System;
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace ObtaVel.iOS
{
	/// <summary>
	/// Carries the status dictionary passed with a cancel; the constructor sends it through the
	/// Status setter.
	/// </summary>
	public sealed class ScanOverlayDidCancelEventArgs : EventArgs
	{
		/// <summary>
		/// NoInlining keeps each marked member as its own call frame instead of being merged into
		/// its callers; most members in this document carry it.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public ScanOverlayDidCancelEventArgs (NSDictionary status)
		{
			Status = status;
		}

		public NSDictionary Status { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}

	/// <summary>
	/// The true argument marks this type as a wrapper over the existing native class
	/// SBSOverlayController rather than a new class that managed code exports.
	/// </summary>
	[Register ("SBSOverlayController", true)]
	public sealed class ScanOverlay : UIViewController
	{
		/// <summary>
		/// Export binds the method to the selector named in it; a selector with no colon takes no
		/// arguments.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("resetUI")]
		public void ResetUI ()
		{
		}

		/// <summary>
		/// Only a setter is declared, so the property is write-only, and Export on the accessor
		/// binds just the setter selector.
		/// </summary>
		public GuiStyle GuiStyle { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setGuiStyle:")]
			set {
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setBeepEnabled:")]
		public void SetBeepEnabled (bool enabled)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setCameraSwitchButtonBackAccessibilityLabel:hint:")]
		public void SetCameraSwitchButtonBackAccessibilityLabel (string label, string hint)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setCameraSwitchButtonFrontAccessibilityLabel:hint:")]
		public void SetCameraSwitchButtonFrontAccessibilityLabel (string label, string hint)
		{
		}

		/// <summary>
		/// Arguments go to the selector by position, so this order (rightMargin, topMargin, width,
		/// height) must match the selector's parts; reordering the parameters would swap values on
		/// the native side.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setCameraSwitchButtonRightMargin:topMargin:width:height:")]
		public void SetCameraSwitchButtonMarginsAndSize (float rightMargin, float topMargin, float width, float height)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setCameraSwitchVisibility:")]
		public void SetCameraSwitchVisibility (CameraSwitchVisibility visibility)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setMatrixScanHighlightingColor:forState:")]
		public void SetMatrixScanHighlightingColor (MatrixScanHighlightingState state, int color)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setMissingCameraPermissionInfoText:")]
		public void SetMissingCameraPermissionInfoText (string infoText)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setTextRecognitionSwitchVisible:")]
		public void SetTextRecognitionSwitchVisible (bool visible)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setToolBarButtonCaption:")]
		public void SetToolBarButtonCaption (string caption)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setTorchButtonLeftMargin:topMargin:width:height:")]
		public void SetTorchButtonMarginsAndSize (float leftMargin, float topMargin, float width, float height)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setTorchEnabled:")]
		public void SetTorchEnabled (bool enabled)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setTorchOffButtonAccessibilityLabel:hint:")]
		public void SetTorchOffAccessibilityLabel (string label, string hint)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setTorchOnButtonAccessibilityLabel:hint:")]
		public void SetTorchOnButtonAccessibilityLabel (string label, string hint)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setVibrateEnabled:")]
		public void SetVibrateEnabled (bool enabled)
		{
		}

		/// <summary>
		/// Each colon in the selector takes one argument in order, so red, green and blue fill the
		/// three parts in that sequence.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setViewfinderColor:green:blue:")]
		public void SetViewfinderColor (float red, float green, float blue)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setViewfinderDecodedColor:green:blue:")]
		public void SetViewfinderDecodedColor (float red, float green, float blue)
		{
		}

		/// <summary>
		/// Height comes before width here for both orientations, while the separate landscape and
		/// portrait setters below take width first; callers moving between them must swap the
		/// arguments.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setViewfinderHeight:width:landscapeHeight:landscapeWidth:")]
		public void SetViewfinderDimension (float height, float width, float landscapeHeight, float landscapeWidth)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setViewfinderLandscapeWidth:height:")]
		public void SetViewfinderLandscapeDimension (float width, float height)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setViewfinderPortraitWidth:height:")]
		public void SetViewfinderPortraitDimension (float width, float height)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("showToolBar:")]
		public void ShowToolBar (bool show)
		{
		}

		/// <summary>
		/// Typed form of the cancel delegate; WeakCancelDelegate below accepts any NSObject that
		/// answers the same protocol.
		/// </summary>
		public CancelDelegate CancelDelegate { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// Bare Register lets the runtime derive the Objective-C name for this nested delegate
		/// subclass; its DidCancel receives the overlay and the status dictionary that
		/// ScanOverlayDidCancelEventArgs also carries.
		/// </summary>
		[Register]
		sealed class _CancelDelegate : CancelDelegate
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			public _CancelDelegate ()
			{
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public sealed override void DidCancel (ScanOverlay overlay, NSDictionary status)
			{
			}
		}

		public event EventHandler<ScanOverlayDidCancelEventArgs> DidCancel {
			[MethodImpl (MethodImplOptions.NoInlining)]
			add {
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			remove {
			}
		}

		/// <summary>
		/// Assign semantics means the native side does not retain the delegate, so the managed
		/// caller must keep its own reference for as long as callbacks are expected.
		/// </summary>
		public NSObject WeakCancelDelegate { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setCancelDelegate:", ArgumentSemantic.Assign)]
			set {
			}
		}

		/// <summary>
		/// Calling base.Dispose keeps NSObject's release of the native handle; leaving it out would
		/// leave the native object alive.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected sealed override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}
	}

	/// <summary>
	/// Wraps the native SBSScanSettings; some setters below write through key-value coding instead
	/// of through their exported selector.
	/// </summary>
	[Register ("SBSScanSettings", true)]
	public sealed class ScanSettings : NSObject
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("enableSymbologies:")]
		public void EnableSymbologies (NSSet symbologies)
		{
		}

		public CGRect ActiveScanningAreaLandscape {
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setActiveScanningAreaLandscape:")]
			set {
			}
		}

		public CGRect ActiveScanningAreaPortrait {
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setActiveScanningAreaPortrait:")]
			set {
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setActiveScanningArea:")]
		public void SetActiveScanningArea (CGRect area)
		{
		}

		public CameraFacingDirection CameraFacingDirection { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setCameraFacingPreference:")]
			set {
			}
		}

		/// <summary>
		/// The int is boxed into an NSNumber and written with setValue:forKey:; the key must spell
		/// the native property exactly, since key-value coding raises for a key the object does not
		/// define. Setting 3 stores NSNumber 3 under codeCachingDuration.
		/// </summary>
		public int CodeCachingDuration { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setCodeCachingDuration:")]
			set {
				SetValueForKey (new NSNumber (value), new NSString ("codeCachingDuration"));
			}
		}

		public int CodeDuplicateFilter { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setCodeDuplicateFilter:")]
			set {
				SetValueForKey (new NSNumber (value), new NSString ("codeDuplicateFilter"));
			}
		}

		/// <summary>
		/// A C# bool boxed in NSNumber is read by the native side as a BOOL, so true arrives as
		/// YES.
		/// </summary>
		public bool CodeRejectionEnabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setCodeRejectionEnabled:")]
			set {
				SetValueForKey (new NSNumber (value), new NSString ("codeRejectionEnabled"));
			}
		}

		/// <summary>
		/// The string is converted to an NSString before it is stored under deviceName.
		/// </summary>
		public string DeviceName { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setDeviceName:")]
			set {
				SetValueForKey (new NSString (value), new NSString ("deviceName"));
			}
		}

		public bool Force2dRecognition { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setForce2dRecognition:")]
			set {
			}
		}

		public bool HighDensityModeEnabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setHighDensityModeEnabled:")]
			set {
			}
		}

		public bool MatrixScanEnabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setMatrixScanEnabled:")]
			set {
			}
		}

		/// <summary>
		/// Same key-value pattern as CodeCachingDuration, stored under maxNumberOfCodesPerFrame.
		/// </summary>
		public int MaxNumberOfCodesPerFrame { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setMaxNumberOfCodesPerFrame:")]
			set {
				SetValueForKey (new NSNumber (value), new NSString ("maxNumberOfCodesPerFrame"));
			}
		}

		public bool MotionCompensationEnabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setMotionCompensationEnabled:")]
			set {
			}
		}

		public RecognitionMode RecognitionMode { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setRecognitionMode:")]
			set {
			}
		}

		public float RelativeZoom { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setRelativeZoom:")]
			set {
			}
		}

		/// <summary>
		/// Stored by key-value coding under restrictedAreaScanningEnabled, the same way as the
		/// other boolean flags.
		/// </summary>
		public bool RestrictedAreaScanningEnabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setRestrictedAreaScanningEnabled:")]
			set {
				SetValueForKey (new NSNumber (value), new NSString ("restrictedAreaScanningEnabled"));
			}
		}

		public CGPoint ScanningHotSpot { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setScanningHotSpot:")]
			set {
			}
		}

		/// <summary>
		/// Generic escape hatch: one named property and an int value, sent through the
		/// setProperty:toValue: selector.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setProperty:toValue:")]
		public void SetProperty (string property, int value)
		{
		}

		/// <summary>
		/// The key is "symbology" followed by the enum's numeric value, not its name, because of
		/// the uint cast; a symbology whose value is 5 writes to key symbology5. These keys are
		/// separate from the symbologySettings keys used below.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setSymbology:enabled:")]
		public void SetSymbologyEnabled (Symbology symbology, bool enabled)
		{
			SetValueForKey (new NSNumber (enabled), new NSString ("symbology" + (uint) symbology));
		}

		/// <summary>
		/// Get-or-create: a missing value, or one that is not a SymbologySettings, gives null from
		/// the as cast, and a new object takes its place. Storing the object back makes later calls
		/// return the same instance, so edits to the returned settings stay attached. For value 7
		/// the first call creates and stores under symbologySettings7, and the second call finds
		/// that object.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("settingsForSymbology:")]
		public SymbologySettings SettingsForSymbology (Symbology symbology)
		{
			var key = new NSString ("symbologySettings" + (uint) symbology);
			var settings = ValueForKey (key) as SymbologySettings ?? new SymbologySettings ();
			SetValueForKey (settings, key);
			return settings;
		}

		public TextRecognitionSettings TextRecognitionSettings { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setTextRecognitionSettings:")]
			set {
			}
		}

		public WorkingRange WorkingRange { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setWorkingRange:")]
			set {
			}
		}
	}

	/// <summary>
	/// The per-code calls (add, update, color, remove) each take an NSNumber identifier, and
	/// reusing the same identifier is what ties those calls to one code.
	/// </summary>
	[Register ("SBSSimpleMatrixScanOverlay", true)]
	public sealed class SimpleMatrixScanOverlay : UIView, IMatrixScanOverlay
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("addCode:withIdentifier:")]
		public void AddBarcode (TrackedBarcode trackedBarcode, NSNumber identifier)
		{
		}

		public SimpleMatrixScanOverlayDelegate Delegate { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// Delegate subclass whose OverlayDidTap gets the overlay, the tapped barcode and its
		/// identifier, the same values OverlayTappedEventArgs holds.
		/// </summary>
		[Register]
		sealed class _SimpleMatrixScanOverlayDelegate : SimpleMatrixScanOverlayDelegate
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			public _SimpleMatrixScanOverlayDelegate ()
			{
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public sealed override void OverlayDidTap (SimpleMatrixScanOverlay overlay, TrackedBarcode barcode, NSNumber identifier)
			{
			}
		}

		public event EventHandler<OverlayTappedEventArgs> OverlayDidTap {
			[MethodImpl (MethodImplOptions.NoInlining)]
			add {
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			remove {
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("removeAllAugmentations")]
		public void RemoveAllAugmentations ()
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("removeCodeWithIdentifier:")]
		public void RemoveCode (NSNumber identifier)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setAllAugmentationColors:")]
		public void SetAllAugmentationColors (UIColor color)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setColor:forCodeWithIdentifier:")]
		public void SetColor (UIColor color, NSNumber identifier)
		{
		}

		public ColorForOverlay ColorForOverlay { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// Weak semantics: the overlay does not keep the picker alive, and the native reference
		/// becomes nil once the picker is freed.
		/// </summary>
		public BarcodePicker Picker { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setPicker:", ArgumentSemantic.Weak)]
			set {
			}
		}

		/// <summary>
		/// Also weak, so the caller must hold the delegate object itself or callbacks stop once it
		/// is collected.
		/// </summary>
		public NSObject WeakDelegate { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setDelegate:", ArgumentSemantic.Weak)]
			set {
			}
		}

		public bool UserTapEnabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setUserTapEnabled:")]
			set {
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("updateCode:withIdentifier:")]
		public void UpdateCode (TrackedBarcode trackedBarcode, NSNumber identifier)
		{
		}

		/// <summary>
		/// Passes disposal on to UIView so the native handle is still released.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected sealed override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}
	}

	/// <summary>
	/// The constructor passes the barcode and identifier through their setters in that order.
	/// </summary>
	public sealed class OverlayTappedEventArgs : EventArgs
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		public OverlayTappedEventArgs (TrackedBarcode barcode, NSNumber identifier)
		{
			Barcode = barcode;
			Identifier = identifier;
		}

		public TrackedBarcode Barcode { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		public NSNumber Identifier { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}
	}

	/// <summary>
	/// Instances are usually obtained through ScanSettings.SettingsForSymbology, which keeps one
	/// per symbology; several setters here write by key-value coding.
	/// </summary>
	[Register ("SBSSymbologySettings", true)]
	public sealed class SymbologySettings : NSObject
	{
		/// <summary>
		/// The NSSet itself goes to setValue:forKey: under activeSymbolCounts, with no conversion.
		/// </summary>
		public NSSet ActiveSymbolCounts { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setActiveSymbolCounts:")]
			set {
				SetValueForKey (value, new NSString ("activeSymbolCounts"));
			}
		}

		public NSSet Checksums { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setChecksums:")]
			set {
				SetValueForKey (value, new NSString ("checksums"));
			}
		}

		/// <summary>
		/// Boxed as NSNumber and stored under colorInvertedEnabled, like the boolean setters in
		/// ScanSettings.
		/// </summary>
		public bool ColorInvertedEnabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setColorInvertedEnabled:")]
			set {
				SetValueForKey (new NSNumber (value), new NSString ("colorInvertedEnabled"));
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setExtension:enabled:")]
		public void SetExtensionEnabled (string extension, bool enabled)
		{
		}

		/// <summary>
		/// Stored under the key enabled on this settings object, separate from the symbologyN key
		/// written by ScanSettings.SetSymbologyEnabled.
		/// </summary>
		public bool Enabled { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setEnabled:")]
			set {
				SetValueForKey (new NSNumber (value), new NSString ("enabled"));
			}
		}

		public Symbology Symbology { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setSymbology:")]
			set {
			}
		}
	}

	/// <summary>
	/// Wraps SBSTextRecognitionSettings; assigned to ScanSettings through its
	/// TextRecognitionSettings setter.
	/// </summary>
	[Register ("SBSTextRecognitionSettings", true)]
	public sealed class TextRecognitionSettings : NSObject
	{
		public CGRect AreaLandscape { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setAreaLandscape:")]
			set {
			}
		}

		public CGRect AreaPortrait { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setAreaPortrait:")]
			set {
			}
		}

		public CharacterSet CharacterWhitelist { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setCharacterWhitelist:")]
			set {
			}
		}

		public NSRegularExpression Regex { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setRegex:")]
			set {
			}
		}
	}

	/// <summary>
	/// Managed face of SBSTrackedCode, derived from Barcode so it can be used wherever a Barcode is
	/// expected.
	/// </summary>
	[Register ("SBSTrackedCode", true)]
	public sealed class TrackedBarcode : Barcode
	{
		/// <summary>
		/// Bound to the native init selector, so constructing it from C# creates a fresh native
		/// object.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("init")]
		public TrackedBarcode ()
		{
		}

		/// <summary>
		/// NSObjectFlag constructor lets a subclass skip the default native init and run its own.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected TrackedBarcode (NSObjectFlag t) : base (t)
		{
		}

		/// <summary>
		/// Used to wrap a native instance that already exists, such as a code handed back from the
		/// native side.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		protected internal TrackedBarcode (IntPtr handle) : base (handle)
		{
		}
	}

	/// <summary>
	/// Unlike SimpleMatrixScanOverlay, each code here is shown by a caller-supplied UIView placed
	/// at a UIOffset, both set per identifier or through ViewForOverlay and OffsetForOverlay.
	/// </summary>
	[Register ("SBSViewBasedMatrixScanOverlay", true)]
	public sealed class ViewBasedMatrixScanOverlay : UIView, IMatrixScanOverlay
	{
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("addCode:withIdentifier:")]
		public void AddBarcode (TrackedBarcode trackedBarcode, NSNumber identifier)
		{
		}

		public ViewBasedMatrixScanOverlayDelegate Delegate { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		[Register]
		sealed class _ViewBasedMatrixScanOverlayDelegate : ViewBasedMatrixScanOverlayDelegate
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			public _ViewBasedMatrixScanOverlayDelegate ()
			{
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("removeAllAugmentations")]
		public void RemoveAllAugmentations ()
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("removeCodeWithIdentifier:")]
		public void RemoveCode (NSNumber identifier)
		{
		}

		public OffsetForOverlay OffsetForOverlay { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		public ViewForOverlay ViewForOverlay { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			set {
			}
		}

		/// <summary>
		/// Weak, as in SimpleMatrixScanOverlay, so the overlay does not keep the picker alive.
		/// </summary>
		public BarcodePicker Picker { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setPicker:", ArgumentSemantic.Weak)]
			set {
			}
		}

		/// <summary>
		/// Offset for the view of the code with this identifier, the same identifier passed to
		/// AddBarcode.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setOffset:forCodeWithIdentifier:")]
		public void SetOffset (UIOffset offset, NSNumber identifier)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("setView:forCodeWithIdentifier:")]
		public void SetView (UIView view, NSNumber identifier)
		{
		}

		public NSObject WeakDelegate { 
			[MethodImpl (MethodImplOptions.NoInlining)]
			[Export ("setDelegate:", ArgumentSemantic.Weak)]
			set {
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("updateCode:withIdentifier:")]
		public void UpdateCode (TrackedBarcode trackedBarcode, NSNumber identifier)
		{
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		protected sealed override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}
	}

	/// <summary>
	/// Lets a native object that implements the overlay delegate protocol be used as
	/// ISimpleMatrixScanOverlayDelegate without a managed subclass; owns tells BaseWrapper whether
	/// the wrapper takes over a reference already held on the handle.
	/// </summary>
	internal sealed class SimpleMatrixScanOverlayDelegateWrapper : BaseWrapper, ISimpleMatrixScanOverlayDelegate
	{
		public SimpleMatrixScanOverlayDelegateWrapper (IntPtr handle, bool owns) : base (handle, owns)
		{
		}

		/// <summary>
		/// The three-part selector maps in order to overlay, tapped code and identifier, matching
		/// the typed delegate's OverlayDidTap.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		[Export ("simpleMatrixScanOverlay:didTapCode:withIdentifier:")]
		public void OverlayDidTap (SimpleMatrixScanOverlay overlay, TrackedBarcode barcode, NSNumber identifier)
		{
		}
	}
}
