/*
 * Collects scan configuration that only this assembly can construct, because the constructor is
 * internal. Scalar options are plain fields behind get/set properties. Per-symbology options sit
 * in a dictionary that EnableSymbology fills lazily and Symbologies exposes read-only. A second
 * string-to-int dictionary is visible only internally, through CustomProperties.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Evsanix.BarcodePicker.Unified.Abstractions;

namespace Evsanix.BarcodePicker.Unified
{
  public sealed class ScanSettings
  {
    /// <summary>
    /// Custom integer settings keyed by name, exposed only inside the assembly through
    /// CustomProperties.
    /// </summary>
    private readonly Dictionary<string, int> _properties;
    /// <summary>
    /// Keyed by Symbology, so each symbology has at most one SymbologySettings.
    /// </summary>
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
      // Creating both dictionaries here means Symbologies and CustomProperties are never null.
      // Other fields keep their defaults: numbers zero, CameraPositionPreference Front,
      // ResolutionPreference Medium, and DeviceName null.
      _properties = new Dictionary<string, int>();
      _symbologies = new Dictionary<Symbology, SymbologySettings>();
    }

    public int CodeCachingDuration
    {
      get { return _codeCachingDuration; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _codeCachingDuration = value; }
    }

    public int CodeDuplicateFilter
    {
      get { return _codeDuplicateFilter; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _codeDuplicateFilter = value; }
    }

    public uint MaxNumberOfCodesPerFrame
    {
      get { return _maxNumberOfCodesPerFrame; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _maxNumberOfCodesPerFrame = value; }
    }

    public bool RestrictedAreaScanningEnabled
    {
      get { return _restrictedAreaScanningEnabled; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _restrictedAreaScanningEnabled = value; }
    }


    /// <summary>
    /// Has no setter, and nothing in this class assigns it, so it reads Front, the enum's zero
    /// value.
    /// </summary>
    public CameraPosition CameraPositionPreference
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _cameraPositionPreference; }
    }

    public Point ScanningHotSpot
    {
      get { return _scanningHotSpot; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _scanningHotSpot = value; }
    }

    public IReadOnlyDictionary<Symbology, SymbologySettings> Symbologies
    {
      // Returns the live dictionary typed as read-only, so callers see entries that
      // EnableSymbology adds later.
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _symbologies; }
    }

    public VideoResolution ResolutionPreference
    {
      get { return _resolutionPreference; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _resolutionPreference = value; }
    }

    public Rect ActiveScanningAreaPortrait
    {
      get { return _activeScanningAreaPortrait; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _activeScanningAreaPortrait = value; }
    }

    public Rect ActiveScanningAreaLandscape
    {
      get { return _activeScanningAreaLandscape; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _activeScanningAreaLandscape = value; }
    }

    public bool CodeRejectionEnabled
    {
      get { return _codeRejectionEnabled; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _codeRejectionEnabled = value; }
    }

    public string DeviceName
    {
      get { return _deviceName; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { _deviceName = value; }
    }

    #region Methodss

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnableSymbology(Symbology symbology, bool enabled = true)
    {
      // Creates settings lazily. On an empty dictionary, EnableSymbology(Qr) adds a new Qr entry
      // and sets Enabled to true. A later EnableSymbology(Qr, false) changes that same object,
      // keeping its checksums and extensions. Passing false for an absent symbology still creates
      // an entry, marked disabled.
      if (!_symbologies.TryGetValue(symbology, out var symbologySettings))
      {
        // The assignment inside the argument ensures symbologySettings is non-null by the time
        // Enabled is set below.
        AddSymbology(symbology, symbologySettings = new SymbologySettings());
      }
      symbologySettings.Enabled = enabled;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void AddSymbology(Symbology symbology, SymbologySettings symbologySettings)
    {
      // Indexer assignment replaces an existing entry for the same symbology instead of throwing,
      // as Add would.
      _symbologies[symbology] = symbologySettings;
    }

    internal IReadOnlyDictionary<string, int> CustomProperties
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _properties; }
    }
    #endregion
  }
}
