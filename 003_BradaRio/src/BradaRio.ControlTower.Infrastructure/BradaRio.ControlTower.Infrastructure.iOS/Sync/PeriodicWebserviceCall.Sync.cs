using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BradaRio.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Refit;
using Splat;
using SQLite;
using Xamarin.Forms;

namespace BradaRio.Services
{
    // The offline sync: the selected company's data from the REST API into the app's SQLite database.
    public partial class PeriodicWebserviceCall
    {
        async Task SyncPages(OfflineBradaRioApi service, IUserDialogs dialogs, bool fullSync, bool showDialog, bool showScrollingProgress, IAuthorizationService authorizationService, bool inBackground)
        {
            if (showDialog && !inBackground) dialogs.ShowLoading(showScrollingProgress ? "0%" : null);
            try
            {
                await authorizationService.IsLoadedTask.ConfigureAwait(false);
                var db = service.Database;
                var alerts = await service.Api.GetAlerts().ConfigureAwait(false);
                var devices = await service.Api.GetDeviceModels().ConfigureAwait(false);
                var settings = (await service.Api.GetSettings().ConfigureAwait(false)).Categories?
                    .SelectMany(c => c.Settings, (c, s) => new Setting { Category = c.Name, Type = s.Type, Value = s.Value }).ToList() ?? new List<Setting>();
                var physicalGroups = (await service.Api.GetPhysicalGroups().ConfigureAwait(false)).Groups ?? new List<PhysicalGroupModel>();
                db.RunInTransaction(() =>
                {
                    db.DeleteAll<AlertModel>(); // the server sends every current alert
                    if (fullSync)
                    {
                        db.DeleteAll<DeviceModel>();
                        db.DeleteAll<PhysicalGroupModel>();
                    }
                    db.DeleteAll<Setting>();
                    db.InsertAll(alerts, "OR REPLACE");
                    db.InsertAll(devices, "OR REPLACE");
                    db.InsertAll(settings);
                    db.InsertAll(physicalGroups, "OR REPLACE");
                });
                RecentlyUpdated.OnNext(System.Reactive.Unit.Default);
            }
            finally
            {
                if (showDialog && !inBackground) dialogs.HideLoading();
            }
        }

        // Every queued upload, oldest kind first.
        async Task Upload(SQLiteConnection database, OfflineBradaRioApi service, bool rethrow = false)
        {
            await UploadCommands(database, service, rethrow, UploadToDevice: 0).ConfigureAwait(false);
            await UploadCommands(database, service, rethrow, UploadToDevice: 1).ConfigureAwait(false);
            await UploadReconciledFmcCommands(database, service, rethrow).ConfigureAwait(false);
            await UploadSupportCommands(database, service, rethrow).ConfigureAwait(false);
        }

        // Find-my-cow commands made offline: 0 = those due now, 1 = those planned for later.
        Task UploadCommands(SQLiteConnection database, OfflineBradaRioApi service, bool rethrow, int UploadToDevice) => Guard(rethrow, async () =>
        {
            var now = DateTime.UtcNow;
            database.CreateTable<FmcNewCommandModel>();
            var queued = database.Table<FmcNewCommandModel>().ToList().Where(c => (c.StartAt <= now) == (UploadToDevice == 0)).ToList();
            if (queued.Count == 0) return;
            await service.Api.PostNewFindMyCowCommands(queued).ConfigureAwait(false);
            if (UploadToDevice == 0) database.Table<FmcNewCommandModel>().Delete(c => c.StartAt <= now);
            else database.Table<FmcNewCommandModel>().Delete(c => c.StartAt > now);
        });

        Task UploadReconciledFmcCommands(SQLiteConnection database, OfflineBradaRioApi service, bool rethrow) => Guard(rethrow, async () =>
        {
            database.CreateTable<FmcCommandActionLogModel>();
            var events = database.Table<FmcCommandActionLogModel>().Where(e => !e.Synced).ToList();
            if (events.Count == 0) return;
            await service.Api.PostNewFindMyCowCommandEvents(events).ConfigureAwait(false);
            events.ForEach(e => e.Synced = true);
            database.UpdateAll(events);
        });

        // Reasons typed offline get their server id.
        Task UploadSupportCommands(SQLiteConnection database, OfflineBradaRioApi service, bool rethrow) => Guard(rethrow, async () =>
        {
            database.CreateTable<FmcReasonDto>();
            foreach (var reason in database.Table<FmcReasonDto>().Where(r => r.Id == 0).ToList())
            {
                var created = await service.Api.CreateFindMyCowCommandReason(reason.Reason).ConfigureAwait(false);
                database.Execute("UPDATE FmcReasonDto SET Id = ? WHERE Id = 0 AND Reason = ?", created.Id, reason.Reason);
            }
        });

        async Task<HttpStatusCode> SyncWebAnimals(OfflineBradaRioApi service, SQLiteConnection database, bool rethrow = false)
        {
            try
            {
                var animals = await service.Api.GetAnimalModels().ConfigureAwait(false);
                database.RunInTransaction(() =>
                {
                    database.Execute("DELETE FROM records WHERE Kind = 'animal'");
                    database.InsertAll(animals.Select(SyncRecord.Of), "OR REPLACE");
                });
                Settings.Current.AnimalTotal = animals.Count;
                return HttpStatusCode.OK;
            }
            catch (Exception ex) when (!rethrow)
            {
                return StatusOf(ex);
            }
        }

        async Task<HttpStatusCode> SyncWebGroups(OfflineBradaRioApi service, SQLiteConnection database, bool rethrow = false)
        {
            try
            {
                var groups = await service.Api.GetGroupModels().ConfigureAwait(false);
                database.RunInTransaction(() =>
                {
                    database.Execute("DELETE FROM records WHERE Kind = 'group'");
                    database.InsertAll(groups.Select(SyncRecord.Of), "OR REPLACE");
                });
                return HttpStatusCode.OK;
            }
            catch (Exception ex) when (!rethrow)
            {
                return StatusOf(ex);
            }
        }

        // Flags the alerts table with the alerts the stored animals carry.
        Task SetLeverPatientFlag(SQLiteConnection database) => Task.Run(() =>
            database.InsertAll(database.Table<SyncRecord>().Where(r => r.Kind == "animal").ToList()
                .Select(r => JsonConvert.DeserializeObject<AnimalModel>(r.Json))
                .SelectMany(a => (a.Alerts ?? new List<AlertModel>()).Select(alert => { alert.AnimalId = a.IdAnimal; return alert; })), "OR REPLACE"));

        // The stored herd: each animal with its stored alerts, merged and weighed.
        public static List<AnimalModel> LoadAnimals(SQLiteConnection db)
        {
            var alerts = db.Table<AlertModel>().ToList().ToLookup(a => a.AnimalId);
            var animals = db.Table<SyncRecord>().Where(r => r.Kind == "animal").ToList().Select(r => JsonConvert.DeserializeObject<AnimalModel>(r.Json)).ToList();
            foreach (var animal in animals)
            {
                animal.Alerts = (animal.Alerts ?? new List<AlertModel>()).Concat(alerts[animal.IdAnimal]).ToList();
                animal.MergeRedundantAlerts();
                animal.RecalculateIntensity();
            }
            return animals;
        }

        HttpStatusCode StatusOf(Exception ex)
        {
            Log.Warn(ex, "Sync failed");
            return ex is ApiException api ? api.StatusCode : HttpStatusCode.ServiceUnavailable;
        }

        async Task Guard(bool rethrow, Func<Task> upload)
        {
            try
            {
                await upload().ConfigureAwait(false);
            }
            catch (Exception ex) when (!rethrow)
            {
                Log.Warn(ex, "Upload failed");
            }
        }
    }

    // One downloaded animal or group, kept as its JSON.
    [Table("records")]
    public class SyncRecord
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Kind { get; set; }
        public string Json { get; set; }

        public static SyncRecord Of(AnimalModel a) => new SyncRecord { Key = "animal:" + a.IdAnimal, Kind = "animal", Json = JsonConvert.SerializeObject(a) };
        public static SyncRecord Of(GroupModel g) => new SyncRecord { Key = "group:" + g.Id, Kind = "group", Json = JsonConvert.SerializeObject(g) };
    }

    // The client the sync uses: the one API factory's client plus the database it fills.
    public class OfflineBradaRioApi
    {
        public IIBradaRioService Api { get; set; }
        public SQLiteConnection Database { get; set; }
        public OfflineBradaRioApi Animal => this;

        public async Task<List<AnimalModel>> GetChangedAnimals(DateTime since, string fields)
        {
            var result = new List<AnimalModel>();
            for (var page = 0; ; page++)
            {
                var res = await Api.GetModifiedAnimalPage(page, 500, since.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)).ConfigureAwait(false);
                result.AddRange(res?.Animals ?? new List<AnimalModel>());
                if (res?.Animals == null || res.Animals.Count == 0 || result.Count >= res.Total) return result;
            }
        }

        // The stand-in server keeps no sync date, so the app keeps it.
        public Task PostLastSyncDateValue(DateTime value)
        {
            Settings.Current.DataSync = value;
            return Task.CompletedTask;
        }
    }

    public static class ServiceFactory
    {
        public static async Task<OfflineBradaRioApi> OfflineBradaRioApi(SQLiteConnection database, bool useCachedClient) =>
            new OfflineBradaRioApi { Api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance().ConfigureAwait(false), Database = database };
    }

    public enum NetworkAccess { None, Internet }

    public static class AppState
    {
        public static bool IsNetworkSyncRunning { get; set; }
        public static SQLiteConnection OfflineDatabase { get; set; }
        public static NetworkAccess CurrentNetworkAccessProfile => CrossConnectivity.Current.IsConnected ? NetworkAccess.Internet : NetworkAccess.None;

        public static Task<SQLiteConnection> GetDatabase()
        {
            var db = BradaRio.Database.Connection;
            db.CreateTable<SyncRecord>();
            db.CreateTable<AlertModel>();
            db.CreateTable<DeviceModel>();
            db.CreateTable<Setting>();
            db.CreateTable<PhysicalGroupModel>();
            return Task.FromResult(db);
        }
    }

    // The sync's own settings, kept in a file beside the database.
    public class Settings
    {
        static readonly string FilePath = Path.Combine(Akavache.BlobCache.DataDirectory, "sync-settings.json");
        public static Settings Current { get; } = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Settings>(File.ReadAllText(FilePath)) : new Settings();

        DateTime _nextSync, _dataSync;
        DateTime? _pauseSyncTime;
        int _syncFrequency = 5, _animalTotal;
        bool _hasChanged, _isDemoUser;

        public DateTime NextSync { get => _nextSync; set => Save(_nextSync = value); }
        public DateTime DataSync { get => _dataSync; set => Save(_dataSync = value); }
        public DateTime? PauseSyncTime { get => _pauseSyncTime; set => Save(_pauseSyncTime = value); }
        public int SyncFrequency { get => _syncFrequency; set => Save(_syncFrequency = value); }
        public int AnimalTotal { get => _animalTotal; set => Save(_animalTotal = value); }
        public bool HasChanged { get => _hasChanged; set => Save(_hasChanged = value); }
        public bool IsDemoUser { get => _isDemoUser; set => Save(_isDemoUser = value); }

        void Save(object _)
        {
            lock (FilePath) File.WriteAllText(FilePath, JsonConvert.SerializeObject(this));
        }
    }

    public static class PercentageHelper
    {
        // How much of the company's herd (as last counted on the server) the database holds.
        public static Task<int> PercentageOfAnimalsSynced() => Task.Run(() =>
        {
            var stored = BradaRio.Database.Connection.ExecuteScalar<int>("SELECT COUNT(*) FROM records WHERE Kind = 'animal'");
            return Settings.Current.AnimalTotal == 0 ? 100 : Math.Min(100, stored * 100 / Settings.Current.AnimalTotal);
        });
    }

    public static class SyncExtensions
    {
        public static bool Validate(this AnimalModel animal) => animal != null && animal.IdAnimal > 0;

        public static bool Are<T>(this IEnumerable<T> items) => items != null && items.Any();

        public static Task InsertOrReplaceAllAsync(this SQLiteConnection db, IEnumerable<AnimalModel> animals) =>
            Task.Run(() => db.InsertAll(animals.Select(SyncRecord.Of), "OR REPLACE"));

        public static Task InsertOrReplaceAll<T>(this IEnumerable<T> rows) => Task.Run(() => BradaRio.Database.Connection.InsertAll(rows, "OR REPLACE"));

        public static Task<List<T>> ToListAsync<T>(this TableQuery<T> query) => Task.Run(query.ToList);
    }

    // What the sync tells the pages, sent through MessagingCenter under the message's type name.
    public class MessagingHub
    {
        public static MessagingHub Current { get; } = new MessagingHub();

        public void SendMessage<T>(T message) => MessagingCenter.Send(this, typeof(T).Name, message);
    }

    public class GroupsUpdated { }

    public class WebSyncComplete
    {
        public int PercentComplete { get; set; }
        public bool ShowNoChange { get; set; }
        public long Duration { get; set; }
    }

    public class NetworkStatus
    {
        public bool IsBusy { get; set; }
        public bool MobileNetworkAvailable { get; set; }
        public bool MobileNetworkConnected { get; set; }
        public int PercentComplete { get; set; }
    }

    public class RefreshDemoAlert
    {
        public SQLiteConnection Database { get; set; }
    }
}
