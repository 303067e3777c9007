using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Evsanix.BarcodePicker.Unified.Abstractions;

namespace Evsanix.BarcodePicker.Unified
{
  public sealed class ScanSettings
  {
    private readonly Dictionary<string, int> _properties;
    private readonly Dictionary<Symbology, SymbologySettings> _symbologies;
    private Rect _activeScanningAreaPortrait;
    private Rect _activeScanningAreaLandscape;
    private int _codeCachingDuration;
    private int _codeDuplicateFilter;
    private uint _maxNumberOfCodesPerFrame;
    private bool _restrictedAreaScanningEnabled;
    private CameraPosition _cameraPositionPreference;
    private Point _scanningHotSpot;
    private VideoResolution _resolutionPreference;
    private bool _codeRejectionEnabled;
    private string _deviceName;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal ScanSettings()
    {
    }

    public int CodeCachingDuration
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public int CodeDuplicateFilter
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public uint MaxNumberOfCodesPerFrame
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public bool RestrictedAreaScanningEnabled
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }


    public CameraPosition CameraPositionPreference
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _cameraPositionPreference; }
    }

    public Point ScanningHotSpot
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public IReadOnlyDictionary<Symbology, SymbologySettings> Symbologies
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _symbologies; }
    }

    public VideoResolution ResolutionPreference
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public Rect ActiveScanningAreaPortrait
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public Rect ActiveScanningAreaLandscape
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public bool CodeRejectionEnabled
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    public string DeviceName
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    #region Methodss

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnableSymbology(Symbology symbology, bool enabled = true)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void AddSymbology(Symbology symbology, SymbologySettings symbologySettings)
    {
    }

    internal IReadOnlyDictionary<string, int> CustomProperties
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return null; }
    }
    #endregion
  }
}
