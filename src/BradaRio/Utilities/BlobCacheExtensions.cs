/*
 * Fetches through the Akavache cache and then removes the entry, so each call gets cached or
 * freshly fetched data without keeping it afterwards.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;

namespace BradaRio.Utilities
{
	public static class BlobCacheExtensions
	{	
		public static async Task<T> GetOrFetchObjectWithoutLocalCaching<T>(this IBlobCache blobCache, string key,
			Func<Task<T>> fetchFunc, T defaultValue = default, DateTimeOffset? absoluteExpiration = null)
		{
			var ret = absoluteExpiration != null
                ? await blobCache.GetOrFetchObject(key, fetchFunc, absoluteExpiration.Value)
                : await blobCache.GetOrFetchObject(key, fetchFunc);

			// A null result, whether cached or fetched, is replaced by defaultValue.
			ret ??= defaultValue;
            
            // Invalidation runs even when the value came from the cache, so the next call fetches
            // again.
            await blobCache.InvalidateObject<T>(key);

			return ret;
		}
	}
}
