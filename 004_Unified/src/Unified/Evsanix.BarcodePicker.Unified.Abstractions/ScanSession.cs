using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Evsanix.BarcodePicker.Unified.Abstractions;

namespace Evsanix.BarcodePicker.Unified
{
  public sealed class ScanSession
  {
    private List<Barcode> _newlyRecognizedCodes;
    private List<Barcode> _newlyLocalizedCodes;
    private List<Barcode> _allRecognizedCodes;
    private Action _scanPaused;
    private Action _scanStoped;
    private Action<Barcode> _codeRejected;

    internal event Action ScanPaused
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add { }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove { }
    }

    internal event Action ScanStoped
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add { }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove { }
    }

    internal event Action<Barcode> CodeRejected
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add { }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove { }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ScanSession()
    {
    }

    public IEnumerable<Barcode> NewlyRecognizedCodes
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      get { return null; }

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopScanning()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)] 
    internal void SetCodes(List<Barcode> newlyRecognized, List<Barcode> allRecognized, List<Barcode> newlyLocalized)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)] 
    internal void ClearNew()
    {
    }
  }
}
