// Stand-in for Akavache (not served here): BlobCache and its object calls, stored as JSON files under BRADARIO_DATA_DIR, written from the app's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);
        IObservable<T> GetObject<T>(string key);
        IObservable<IEnumerable<T>> GetAllObjects<T>();
        IObservable<IEnumerable<string>> GetAllKeys();
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateObject<T>(string key);
        IObservable<Unit> InvalidateAll();
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    public static class BlobCache
    {
        private static readonly Lazy<ISecureBlobCache> _local = new Lazy<ISecureBlobCache>(() => new FileBlobCache("LocalMachine"));
        private static readonly Lazy<ISecureBlobCache> _user = new Lazy<ISecureBlobCache>(() => new FileBlobCache("UserAccount"));
        private static readonly Lazy<ISecureBlobCache> _secure = new Lazy<ISecureBlobCache>(() => new FileBlobCache("Secure"));

        public static IBlobCache LocalMachine => _local.Value;
        public static IBlobCache UserAccount => _user.Value;
        public static ISecureBlobCache Secure => _secure.Value;

        public static string DataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("BRADARIO_DATA_DIR");
                if (!string.IsNullOrEmpty(dir)) return dir;
                var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "BradaRio");
            }
        }
    }

    public static class BlobCacheExtensions
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, TimeSpan expiration)
            => cache.InsertObject(key, value, DateTimeOffset.Now + expiration);

        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
            => cache.GetObject<T>(key).Catch<T, KeyNotFoundException>(_ => Observable.FromAsync(fetchFunc)
                .SelectMany(value => cache.InsertObject(key, value, absoluteExpiration).Select(__ => value)));
    }

    internal sealed class FileBlobCache : ISecureBlobCache
    {
        private sealed class Entry
        {
            public string Type { get; set; }
            public string Json { get; set; }
            public DateTimeOffset? Expires { get; set; }
        }

        private readonly string _name;
        private Dictionary<string, Entry> _entries;
        private string _loadedFrom;

        public FileBlobCache(string name) => _name = name;

        private string FilePath => Path.Combine(BlobCache.DataDirectory, "akavache-" + _name + ".json");

        private T Locked<T>(Func<Dictionary<string, Entry>, T> action, bool save = false)
        {
            lock (this)
            {
                if (_entries == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _entries = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, Entry>()
                        : new Dictionary<string, Entry>();
                }
                foreach (var key in _entries.Where(p => p.Value.Expires <= DateTimeOffset.Now).Select(p => p.Key).ToList())
                {
                    _entries.Remove(key);
                    save = true;
                }
                var result = action(_entries);
                if (save)
                {
                    Directory.CreateDirectory(BlobCache.DataDirectory);
                    var tmp = FilePath + ".tmp";
                    File.WriteAllText(tmp, JsonConvert.SerializeObject(_entries));
                    File.Move(tmp, FilePath, true);
                }
                return result;
            }
        }

        private IObservable<Unit> Change(Action<Dictionary<string, Entry>> action)
            => Observable.Return(Locked(d => { action(d); return Unit.Default; }, true));

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
            => Change(d => d[key] = new Entry { Type = typeof(T).FullName, Json = JsonConvert.SerializeObject(value), Expires = absoluteExpiration });

        public IObservable<T> GetObject<T>(string key)
        {
            var json = Locked(d => d.TryGetValue(key, out var e) ? e.Json : null);
            return json == null
                ? Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."))
                : Observable.Return(JsonConvert.DeserializeObject<T>(json));
        }

        public IObservable<IEnumerable<T>> GetAllObjects<T>()
            => Observable.Return(Locked(d => d.Values.Where(e => e.Type == typeof(T).FullName).Select(e => e.Json).ToList())
                .Select(JsonConvert.DeserializeObject<T>).ToList().AsEnumerable());

        public IObservable<IEnumerable<string>> GetAllKeys() => Observable.Return(Locked(d => d.Keys.ToList().AsEnumerable()));

        public IObservable<Unit> Invalidate(string key) => Change(d => d.Remove(key));

        public IObservable<Unit> InvalidateObject<T>(string key) => Invalidate(key);

        public IObservable<Unit> InvalidateAll() => Change(d => d.Clear());

        /// <summary>
        /// Does nothing here, so the cache keeps working after disposal; in Akavache a disposed
        /// cache flushes pending writes, and later calls fail with ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
