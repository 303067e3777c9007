/*
 * Presents overlay options as read-only properties over private fields, with no setters. A newly
 * constructed overlay therefore reports the defaults: beep, vibrate and torch button false,
 * GuiStyle None (zero), CameraSwitchVisibility Never, and zero-sized view finders.
 */
using System.Runtime.CompilerServices;


namespace Evsanix.BarcodePicker.Unified
{
  public sealed class ScanOverlay
  {
    private bool _beepEnabled;
    private CameraSwitchVisibility _cameraSwitchVisibility;
    private GuiStyle _guiStyle;
    private bool _torchButtonVisible;
    private bool _vibrateEnabled;
    private bool _reservedFlag;
    private Size _viewFinderSizePortrait;
    private Size _viewFinderSizeLandscape;

    /// <summary>
    /// Performs no initialisation, so every option keeps its field default.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ScanOverlay()
    {
    }

    public bool BeepEnabled
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      get { return _beepEnabled; }
    }

    public CameraSwitchVisibility CameraSwitchVisibility
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      get { return _cameraSwitchVisibility; }
    }

    public GuiStyle GuiStyle
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      get { return _guiStyle; }
    }

    public bool TorchButtonVisible
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      get { return _torchButtonVisible; }
    }

    public bool VibrateEnabled
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      get { return _vibrateEnabled; }
    }

    /// <summary>
    /// Portrait and landscape view-finder sizes are held separately, each as a float Size.
    /// </summary>
    public Size ViewFinderSizePortrait
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _viewFinderSizePortrait; }
    }

    public Size ViewFinderSizeLandscape
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _viewFinderSizeLandscape; }
    }
  }
}
