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

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Barcode()
    {
    }
    #endregion

    #region Input
    internal bool IsRecognized
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    internal Symbology Symbology
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    internal Quad Location
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    internal byte[] RawData
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }

    internal string Data
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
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

    internal string SymbologyString
    {
      [MethodImpl(MethodImplOptions.NoInlining)] 
      set { }
    }
    #endregion
  }
}
