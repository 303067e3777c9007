/*
 * Exposes only a write-only AppKey, so an implementer accepts the key but offers no getter.
 */
using System.Runtime.CompilerServices;

namespace Evsanix.BarcodePicker.Unified.Abstractions
{
  public interface IEvsanixLicense
  {
    string AppKey
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }
  }
}
