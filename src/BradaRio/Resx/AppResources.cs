/*
 * Reads localized strings through a ResourceManager keyed by this class's full name; each property
 * asks for the resource named exactly like itself, so renaming a property changes the key it
 * reads.
 */
using System.Resources;

namespace BradaRio.Resx
{
    // Strongly typed access to AppResources.resx (English).
    public static class AppResources
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(AppResources).FullName, typeof(AppResources).Assembly);

        public static string ChartActivity_Title => ResourceManager.GetString(nameof(ChartActivity_Title));
        public static string Global_Loading => ResourceManager.GetString(nameof(Global_Loading));
        public static string AnimalGrid_Title => ResourceManager.GetString(nameof(AnimalGrid_Title));
    }
}
