/*
 * Carries one scan's results to DidScan listeners, along with a route back to the scanner. The
 * internal constructor wraps native codes into Barcode lists through SetCodes. StopScanning raises
 * the internal ScanStopped event, and ClearNew empties the newly found lists while the cumulative
 * list is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    private Action _scanStopped;
    private Action<Barcode> _codeRejected;

    /// <summary>
    /// Explicit accessors store handlers in private delegate fields, so this class can invoke them
    /// directly.
    /// </summary>
    internal event Action ScanPaused
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add { _scanPaused += value; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove { _scanPaused -= value; }
    }

    internal event Action ScanStopped
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add { _scanStopped += value; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove { _scanStopped -= value; }
    }

    internal event Action<Barcode> CodeRejected
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add { _codeRejected += value; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove { _codeRejected -= value; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ScanSession()
    {
    }

    internal ScanSession(ObtaVel.iOS.IScanSession session)
    {
      // Builds a new Barcode for every native code at construction and materialises each list with
      // ToList; the newly localized list starts empty.
      SetCodes(session.NewlyRecognizedCodes.Select(c => new Barcode(c)).ToList(), session.AllRecognizedCodes.Select(c => new Barcode(c)).ToList(), new List<Barcode>());
    }

    public IEnumerable<Barcode> NewlyRecognizedCodes
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      get { return _newlyRecognizedCodes; }

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopScanning()
    {
      // With no ScanStopped handler attached, the null-conditional call makes this a no-op.
      _scanStopped?.Invoke();
    }

    [MethodImpl(MethodImplOptions.NoInlining)] 
    internal void SetCodes(List<Barcode> newlyRecognized, List<Barcode> allRecognized, List<Barcode> newlyLocalized)
    {
      _newlyRecognizedCodes = newlyRecognized;
      _allRecognizedCodes = allRecognized;
      _newlyLocalizedCodes = newlyLocalized;
    }

    [MethodImpl(MethodImplOptions.NoInlining)] 
    internal void ClearNew()
    {
      // The null checks cover sessions whose lists were never set; _allRecognizedCodes is left
      // alone, so the running history survives.
      _newlyRecognizedCodes?.Clear();
      _newlyLocalizedCodes?.Clear();
    }
  }
}
