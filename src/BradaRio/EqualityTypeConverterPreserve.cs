/*
 * Marked with the app's Preserve attribute so the linker keeps this class; its static constructor
 * is empty.
 */
using ReactiveUI;

namespace BradaRio
{
    /// <summary>
    /// Linker preserve.
    /// </summary>
    [Preserve]
    public static class EqualityTypeConverterPreserve
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static EqualityTypeConverterPreserve()
        {
        }
    }
}
