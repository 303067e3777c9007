/*
 * Supplies only the Translations resource manager, which Translate searches second, after
 * AppResources.
 */
using System.Resources;

namespace BradaRio.Translations
{
    // Strongly typed access to Translations.resx (English).
    [StringLocalizer("Translations")]
    public static class Translations
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(Translations).FullName, typeof(Translations).Assembly);
    }
}
