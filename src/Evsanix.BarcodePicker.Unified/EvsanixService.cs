/*
 * Exposes one shared picker and one shared license object per process, each created lazily by its
 * factory on first access.
 */
using Evsanix.BarcodePicker.Unified.Abstractions;
using System;
using System.Runtime.CompilerServices;

namespace Evsanix.BarcodePicker.Unified
{
    /// <summary>
    /// Implementation of the iOS platform
    /// </summary>
    public sealed partial class EvsanixService
    {
        /// <summary>
        /// With PublicationOnly, concurrent first accesses may each run the factory, but every
        /// caller receives the single instance that was published first.
        /// </summary>
        private static Lazy<IBarcodePicker> Implementation = new Lazy<IBarcodePicker>(CreateIOSPicker, System.Threading.LazyThreadSafetyMode.PublicationOnly);

        private static Lazy<IEvsanixLicense> LicenseImplementation = new Lazy<IEvsanixLicense>(CreateLicenseImplementation, System.Threading.LazyThreadSafetyMode.PublicationOnly); 


        public static IBarcodePicker BarcodePicker
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Implementation.Value;
            }
        }

        /// <summary>
        /// Reading this property triggers EvsanixLicense's static constructor, which registers the
        /// license key before scanning is used.
        /// </summary>
        public static IEvsanixLicense EvsanixLicense
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LicenseImplementation.Value;
            }
        }

    }
}
