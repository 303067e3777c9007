using ReactiveUI;

namespace BradaRio
{
    /// <summary>
    /// Used to avoid Linker problems, ensure all classes are included.
    /// </summary>
    [Preserve]
    public class LinkerPleaseInclude
    {
        /// <summary>
        /// The EqualityTypeConverter parameter references that ReactiveUI type so the linker keeps
        /// it; the empty body is enough.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Include(EqualityTypeConverter obj)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LinkerPleaseInclude()
        {
        }
    }
}
