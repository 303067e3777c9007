using System.Resources;

namespace BradaRio.Translations
{
    // Strongly typed access to WeekdayAbbr.resx (English).
    public static class WeekdayAbbr
    {
        /// <summary>
        /// No typed properties. Its strings are reached by key through this manager.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(WeekdayAbbr).FullName, typeof(WeekdayAbbr).Assembly);
    }
}
