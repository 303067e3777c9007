// Stand-in for FFImageLoading (not served here): the image caches that logout clears, written from the app's callers.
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

        /// <summary>The disk cache: "ffimageloading" in the Akavache data folder (BRADARIO_DATA_DIR).</summary>
        public static string DiskCacheDirectory => Path.Combine(Akavache.BlobCache.DataDirectory, "ffimageloading");

        // Nothing here loads images into memory.
        public void InvalidateMemoryCache()
        {
        }

        public Task InvalidateDiskCacheAsync() => Task.Run(() =>
        {
            if (Directory.Exists(DiskCacheDirectory)) Directory.Delete(DiskCacheDirectory, true);
        });
    }
}
