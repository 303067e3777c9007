/*
 * Looks a key up in five resource tables in a fixed order and returns the first text found. When
 * no table has the key, the key itself comes back. A null key throws from the first lookup.
 */
using System.Linq;

namespace BradaRio.Translations
{
    public static class TranslationExtension
    {
        static readonly System.Resources.ResourceManager[] Tables =
            { AppResources.ResourceManager, Translations.ResourceManager, Strings.ResourceManager, Word.ResourceManager, TranslationKeys.ResourceManager };

        public static string Translate(this string key) =>
            Tables.Select(t => t.GetString(key)).FirstOrDefault(s => s != null) ?? key;
    }
}
