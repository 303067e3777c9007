/*
 * Holds one decoded code in a form callers can read but not change. The internal constructor fills
 * recognition state, raw bytes, text and symbology from a native ObtaVel.iOS.Barcode. The setters
 * are internal, so only this assembly assigns values.
 */
using System.Runtime.CompilerServices;


namespace Evsanix.BarcodePicker.Unified
{
  public sealed class Barcode
  {
    private bool _isRecognized;
    private Symbology _symbology;
    private Quad _location;
    private byte[] _rawData;
    private string _data;
    private bool _isGs1DataCarrier;
    private CompositeFlag _compositeFlag;
    private string _symbologyString;

    #region Constructor

    /// <summary>
    /// Leaves every field at its default: IsRecognized false, Symbology Unknown (zero), and
    /// RawData, Data and SymbologyString null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Barcode()
    {
    }

    internal Barcode(ObtaVel.iOS.Barcode code)
    {
      IsRecognized = code.IsRecognized;
      // Parses the native symbology name against this library's Symbology member names, ignoring
      // case, so "ean13" becomes Ean13. A name that matches no member falls back to Unknown rather
      // than throwing.
      Symbology = System.Enum.TryParse(code.SymbologyName, true, out Symbology symbology) ? symbology : Symbology.Unknown;
      RawData = code.RawData;
      Data = code.Data;
      // Keeps the native name as text, so a code whose Symbology fell back to Unknown can still be
      // told apart.
      SymbologyString = code.SymbologyName;
    }
    #endregion

    #region Input
    public bool IsRecognized
    {
      get { return _isRecognized; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal set { _isRecognized = value; }
    }

    public Symbology Symbology
    {
      get { return _symbology; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal set { _symbology = value; }
    }

    internal Quad Location
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    public byte[] RawData
    {
      get { return _rawData; }
      [MethodImpl(MethodImplOptions.NoInlining)] 
      internal set { _rawData = value; }
    }

    public string Data
    {
      get { return _data; }
      [MethodImpl(MethodImplOptions.NoInlining)] 
      internal set { _data = value; }
    }

    internal bool IsGs1DataCarrier
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    internal CompositeFlag CompositeFlag
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    public string SymbologyString
    {
      get { return _symbologyString; }
      [MethodImpl(MethodImplOptions.NoInlining)] 
      internal set { _symbologyString = value; }
    }
    #endregion
  }
}
