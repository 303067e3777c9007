/*
 * Gives typed access to localized strings: one ResourceManager bound to this class's full name,
 * and each property reads the resource whose name matches its own.
 */
using System.Resources;

namespace BradaRio.Resources.Languages
{
    // Strongly typed access to Text.resx (English).
    public static class Text
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(Text).FullName, typeof(Text).Assembly);

        public static string UnableToAuthenticate => ResourceManager.GetString(nameof(UnableToAuthenticate));
        public static string ErrorDuringPerfAnlyUpdatInfo => ResourceManager.GetString(nameof(ErrorDuringPerfAnlyUpdatInfo));
    }
}
