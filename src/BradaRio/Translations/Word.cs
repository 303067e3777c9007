/*
 * Gives typed access to connection-loss words from the Word resource, by property name. Translate
 * searches this table fourth, after Strings.
 */
using System.Resources;

namespace BradaRio.Translations
{
    // Strongly typed access to Word.resx (English).
    public static class Word
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(Word).FullName, typeof(Word).Assembly);

        public static string NoInternet => ResourceManager.GetString(nameof(NoInternet));
        public static string DataConnectionDisconnected => ResourceManager.GetString(nameof(DataConnectionDisconnected));
    }
}
