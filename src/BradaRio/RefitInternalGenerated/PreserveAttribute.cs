/*
 * Declares a Preserve attribute that is internal to this namespace, with AllMembers and
 * Conditional flags. It applies to classes, structs, enums, constructors, methods, properties,
 * fields, events, interfaces and delegates, and it is excluded from code coverage.
 */
#pragma warning restore
namespace BradaRio.RefitInternalGenerated
{
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PreserveAttribute()
        {
        }

        /// <summary>
        /// Public fields that attribute usages set with named arguments, such as
        /// [Preserve(AllMembers = true)]; both default to false.
        /// </summary>
        public bool AllMembers;

        public bool Conditional;
    }
}
