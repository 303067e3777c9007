/*
 * Saves, loads and compares JSON snapshots by key, one file per key, in a json folder in
 * Akavache's data directory.
 */
using System.IO;
using Newtonsoft.Json;

namespace BradaRio.ViewModels
{
    // Keeps the last answer of a call as a JSON file, so charts show it while offline.
    public class JsonFileService
    {
        readonly string _folder = Path.Combine(Akavache.BlobCache.DataDirectory, "json");

        /// <summary>
        /// Invalid file-name characters are dropped, so "chart/12" becomes "chart12.json" and
        /// different keys can end up in the same file.
        /// </summary>
        string PathOf(string key) => Path.Combine(_folder, string.Concat(key.Split(Path.GetInvalidFileNameChars())) + ".json");

        public T Load<T>(string key, out bool found)
        {
            // When no file exists, found is false and the result is default(T).
            found = File.Exists(PathOf(key));
            return found ? JsonConvert.DeserializeObject<T>(File.ReadAllText(PathOf(key))) : default;
        }

        /// <summary>
        /// Compares the stored text with a fresh serialization, so equal data with other formatting
        /// or property order counts as different. A missing file gives false.
        /// </summary>
        public bool Compare(string key, object value) =>
            File.Exists(PathOf(key)) && File.ReadAllText(PathOf(key)) == JsonConvert.SerializeObject(value);

        public void Save(string key, object value)
        {
            // Creates the folder on demand. Load and Compare only check for the file.
            Directory.CreateDirectory(_folder);
            File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(value));
        }
    }
}
