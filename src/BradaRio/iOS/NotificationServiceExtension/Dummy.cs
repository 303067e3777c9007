/*
 * Defines a sealed NotificationService subclass that adds only an empty, non-inlined constructor.
 */
using System.Runtime.CompilerServices;
using BradaRio.iOS.NotificationServiceExtension.Native;

namespace BradaRio.iOS.NotificationServiceExtension
{
    public sealed class Dummy : NotificationService
    {
        /// <summary>
        /// NoInlining keeps this constructor a separate method call instead of being inlined into
        /// callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dummy()
        {
        }
    }
}
