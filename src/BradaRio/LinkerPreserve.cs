using System;

namespace BradaRio
{
    /// <summary>
    /// Indication to the linker that specific classes should not be removed.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : System.Attribute
    {
        /// <summary>
        /// Set these fields with named arguments, e.g. [Preserve(AllMembers = true)], so the value
        /// is recorded in attribute metadata.
        /// </summary>
        public bool AllMembers;

        public bool Conditional;

        //
        // Summary:
        //     Instantiate a new PreserveAttribute.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PreserveAttribute(bool allMembers, bool conditional)
        {
        }

        //
        // Summary:
        //     Instantiate a new PreserveAttribute.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PreserveAttribute()
        {
        }
    }

    /// <summary>
    /// Linker preserve.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        /// <summary>
        /// Empty on purpose: the class carries only the [Preserve] marker.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static LinkerPreserve()
        {
        }
    }
}
