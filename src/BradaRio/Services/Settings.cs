/*
 * Persists the sync's own state as a JSON file in Akavache's data directory. The single Current
 * instance is read from that file on first use, or created with defaults when the file is absent.
 * Every property setter first assigns its field and then writes the whole object back, so the file
 * always holds the latest values.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace BradaRio.Services
{
    // The sync's own settings, kept in a file beside the database.
    public class Settings
    {
        static readonly string FilePath = Path.Combine(Akavache.BlobCache.DataDirectory, "sync-settings.json");
        public static Settings Current { get; } = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Settings>(File.ReadAllText(FilePath)) : new Settings();

        /// <summary>
        /// These fields default to DateTime.MinValue, null, 0 and false when the file is absent or
        /// leaves them out.
        /// </summary>
        DateTime _nextSync, _dataSync;
        DateTime? _pauseSyncTime;
        /// <summary>
        /// The sync frequency defaults to 5 unless the file holds another value.
        /// </summary>
        int _syncFrequency = 5, _animalTotal;
        bool _hasChanged, _isDemoUser;

        public DateTime NextSync { get => _nextSync; set => Save(_nextSync = value); }
        public DateTime DataSync { get => _dataSync; set => Save(_dataSync = value); }
        public DateTime? PauseSyncTime { get => _pauseSyncTime; set => Save(_pauseSyncTime = value); }
        public int SyncFrequency { get => _syncFrequency; set => Save(_syncFrequency = value); }
        public int AnimalTotal { get => _animalTotal; set => Save(_animalTotal = value); }
        public bool HasChanged { get => _hasChanged; set => Save(_hasChanged = value); }
        public bool IsDemoUser { get => _isDemoUser; set => Save(_isDemoUser = value); }

        /// <summary>
        /// The argument lets each setter assign and save in one expression. Its value is not read.
        /// </summary>
        void Save(object _)
        {
            // Locking on the static path string serializes writes from threads in this process, so
            // two setters cannot write the file at the same time.
            lock (FilePath) File.WriteAllText(FilePath, JsonConvert.SerializeObject(this));
        }
    }
}
