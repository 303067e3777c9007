// Stand-in for FFImageLoading (not served here): the image caches that logout clears, written from the app's callers.
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace FFImageLoading
{
    public interface IImageService
    {
        void InvalidateMemoryCache();
        Task InvalidateDiskCacheAsync();
    }

    public sealed class ImageService : IImageService
    {
        public static IImageService Instance { get; } = new ImageService();

        public static ConcurrentDictionary<string, byte[]> MemoryCache { get; } = new ConcurrentDictionary<string, byte[]>();

        /// <summary>The disk cache: "ffimageloading" in the Akavache data folder (BRADARIO_DATA_DIR).</summary>
        public static string DiskCacheDirectory => Path.Combine(Akavache.BlobCache.DataDirectory, "ffimageloading");

        public void InvalidateMemoryCache() => MemoryCache.Clear();

        public Task InvalidateDiskCacheAsync() => Task.Run(() =>
        {
            if (Directory.Exists(DiskCacheDirectory)) Directory.Delete(DiskCacheDirectory, true);
        });
    }
}
