/*
 * Looks up each translation text by its property name through one shared ResourceManager at every
 * read. The text therefore follows the current UI culture, and a key missing from the table gives
 * null.
 */
using System.Resources;

namespace BradaRio.Helpers.Translations
{
    // Strongly typed access to TranslationConstants.resx (English).
    public static class TranslationConstants
    {
        /// <summary>
        /// The resource table is found by this class's full name within its own assembly.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(TranslationConstants).FullName, typeof(TranslationConstants).Assembly);

        public static string CurrentByMax => ResourceManager.GetString(nameof(CurrentByMax));
        public static string GroupChanged => ResourceManager.GetString(nameof(GroupChanged));
        public static string Occurred => ResourceManager.GetString(nameof(Occurred));
        public static string Duration => ResourceManager.GetString(nameof(Duration));
        public static string TemperatureWarning => ResourceManager.GetString(nameof(TemperatureWarning));
    }
}
