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
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    public bool ColorInvertedEnabled
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    public Checksum Checksums
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    #region Methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetExtensionEnabled(string extension, bool enabled)
    {
    }

    public IReadOnlyList<UInt16> ActiveSymbolCounts
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    internal Dictionary<string, bool> Extensions
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _extensions; }
    }
    #endregion
  }
}
