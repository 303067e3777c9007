/*
 * Reads typed values from Akavache's secure blob cache, where each is stored as a string, and
 * removes entries from it. A missing key and a string that does not parse both give null, so
 * callers cannot tell the two apart. The synchronous members block until the cache answers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;

namespace BradaRio.Services
{
    // The app's keychain settings (the legacy notification settings), kept in BlobCache.Secure.
    public static class SecureStorage
    {
        public static async Task<bool?> LoadBoolAsync(string key)
        {
            try
            {
                // bool.TryParse ignores case and surrounding spaces, so "true" and " False "
                // parse. Any other text gives null.
                return bool.TryParse(await BlobCache.Secure.GetObject<string>(key), out var value) ? value : (bool?)null;
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        public static async Task<TimeSpan?> LoadTimeSpanAsync(string key)
        {
            try
            {
                // Parsing uses the invariant culture, so "07:30:00" gives 7 h 30 min on every
                // device culture.
                return TimeSpan.TryParse(await BlobCache.Secure.GetObject<string>(key), CultureInfo.InvariantCulture, out var value) ? value : (TimeSpan?)null;
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Blocks the calling thread on the async load until it finishes.
        /// </summary>
        public static bool? LoadBool(string key) => LoadBoolAsync(key).GetAwaiter().GetResult();

        /// <summary>
        /// Wait blocks until the invalidation observable completes.
        /// </summary>
        public static void Remove(string key) => BlobCache.Secure.Invalidate(key).Wait();
    }
}
