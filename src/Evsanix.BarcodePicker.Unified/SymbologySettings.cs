/*
 * Per-symbology options stored in ScanSettings.Symbologies: an enabled switch, inverted-colour
 * decoding, a combined Checksum mask, allowed symbol counts and named extensions. The extension
 * dictionary is created with the object, so it is never null, while ActiveSymbolCounts stays null
 * until it is set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Evsanix.BarcodePicker.Unified
{
  public sealed class SymbologySettings
  {
    private Dictionary<string, bool> _extensions = new Dictionary<string, bool>();
    private bool _enabled;
    private bool _colorInvertedEnabled;
    private Checksum _checksums;
    private IReadOnlyList<UInt16> _activeSymbolCounts;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SymbologySettings()
    {
    }

    public bool Enabled
    {
      get { return _enabled; }
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { _enabled = value; }
    }

    public bool ColorInvertedEnabled
    {
      get { return _colorInvertedEnabled; }
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { _colorInvertedEnabled = value; }
    }

    public Checksum Checksums
    {
      get { return _checksums; }
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { _checksums = value; }
    }

    #region Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetExtensionEnabled(string extension, bool enabled)
    {
      // Indexer assignment adds a new name or overwrites an existing one, so calling twice for the
      // same extension keeps the last value.
      _extensions[extension] = enabled;
    }

    public IReadOnlyList<UInt16> ActiveSymbolCounts
    {
      get { return _activeSymbolCounts; }
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { _activeSymbolCounts = value; }
    }

    /// <summary>
    /// Hands out the internal dictionary itself, so SetExtensionEnabled changes are visible through
    /// it.
    /// </summary>
    internal Dictionary<string, bool> Extensions
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _extensions; }
    }
    #endregion
  }
}
