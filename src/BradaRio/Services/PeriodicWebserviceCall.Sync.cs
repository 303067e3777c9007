/*
 * Moves the selected company's data between the REST API and the local SQLite database. SyncPages
 * downloads alerts, devices, settings and physical groups and replaces them in one transaction.
 * SyncWebAnimals and SyncWebGroups store whole animals and groups as rows of a shared records
 * table keyed by kind, which the loaders read back as JSON. The upload methods send queued offline
 * work, then mark or delete it. Failures are logged and swallowed unless rethrow is set, in which
 * case they reach the caller; the Sync methods report them as HTTP status codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BradaRio.Models;
using Newtonsoft.Json;
using Refit;
using SQLite;

namespace BradaRio.Services
{
    // The offline sync: the selected company's data from the REST API into the app's SQLite database.
    public partial class PeriodicWebserviceCall
    {
        public enum CallStatus { None, RemoteSucceededWithChanges, RemoteSucceededWithoutChanges, LocalSucceededWithChanges, RemoteDataIncompleteSucceededWithChanges, Failed }

        async Task SyncPages(OfflineBradaRioApi service, IUserDialogs dialogs, bool fullSync, bool showDialog, bool showScrollingProgress, IAuthorizationService authorizationService, bool inBackground)
        {
            if (showDialog && !inBackground) dialogs.ShowLoading(showScrollingProgress ? "0%" : null);
            try
            {
                // Waits for the authorization service to finish loading before any request is
                // made.
                await authorizationService.IsLoadedTask.ConfigureAwait(false);
                var db = service.Database;
                // All downloads finish before the transaction opens, so a failed request leaves
                // the stored data unchanged.
                var alerts = await service.Api.GetAlerts().ConfigureAwait(false);
                var devices = await service.Api.GetDeviceModels().ConfigureAwait(false);
                var settings = (await service.Api.GetSettings().ConfigureAwait(false)).Categories?
                    .SelectMany(c => c.Settings, (c, s) => new Setting { Category = c.Name, Type = s.Type, Value = s.Value }).ToList() ?? new List<Setting>();
                var physicalGroups = (await service.Api.GetPhysicalGroups().ConfigureAwait(false)).Groups ?? new List<PhysicalGroupModel>();
                db.RunInTransaction(() =>
                {
                    db.DeleteAll<AlertModel>(); // the server sends every current alert
                    // Devices and physical groups are cleared only on a full sync. Otherwise
                    // incoming rows replace those with the same key, and other stored rows stay.
                    if (fullSync)
                    {
                        db.DeleteAll<DeviceModel>();
                        db.DeleteAll<PhysicalGroupModel>();
                    }
                    // Settings are inserted without OR REPLACE, so they are cleared first each
                    // time.
                    db.DeleteAll<Setting>();
                    db.InsertAll(alerts, "OR REPLACE");
                    db.InsertAll(devices, "OR REPLACE");
                    db.InsertAll(settings);
                    db.InsertAll(physicalGroups, "OR REPLACE");
                });
                // RecentlyUpdated subscribers hear of the sync only after the transaction commits;
                // the finally hides the loading dialog even on failure.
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
            // Due commands go before planned ones, then action logs, then new reasons.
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
            // The filter runs in memory after ToList; UploadToDevice 0 keeps commands whose
            // StartAt is at or before now, and 1 keeps the later ones.
            var queued = database.Table<FmcNewCommandModel>().ToList().Where(c => (c.StartAt <= now) == (UploadToDevice == 0)).ToList();
            if (queued.Count == 0) return;
            await service.Api.PostNewFindMyCowCommands(queued).ConfigureAwait(false);
            // Sent rows are deleted one by one, matched on MAC address, start, duration and
            // reason. A failed POST throws before any deletion, so the queue is kept for the next
            // run.
            foreach (var sent in queued) database.Table<FmcNewCommandModel>().Delete(c => c.MacAddress == sent.MacAddress && c.StartAt == sent.StartAt && c.Duration == sent.Duration && c.Reason == sent.Reason);
        });

        Task UploadReconciledFmcCommands(SQLiteConnection database, OfflineBradaRioApi service, bool rethrow) => Guard(rethrow, async () =>
        {
            database.CreateTable<FmcCommandActionLogModel>();
            var events = database.Table<FmcCommandActionLogModel>().Where(e => !e.Synced).ToList();
            if (events.Count == 0) return;
            await service.Api.PostNewFindMyCowCommandEvents(events).ConfigureAwait(false);
            // Rows are marked synced only after the POST succeeds, then written back in one
            // update.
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
                // The update is matched by reason text, so unsynced rows with the same text all
                // take the one new id.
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
                    // The delete and the insert share a transaction, so a failure rolls back to
                    // the previous animal rows.
                    database.Execute("DELETE FROM records WHERE Kind = 'animal'");
                    database.InsertAll(animals.Select(SyncRecord.Of), "OR REPLACE");
                });
                // AnimalTotal, which PercentageOfAnimalsSynced divides by, is updated only after
                // the transaction, so a failed store keeps the old total.
                Settings.Current.AnimalTotal = animals.Count;
                return HttpStatusCode.OK;
            }
            catch (Exception ex) when (!rethrow)
            {
                // When rethrow is false, failures return a status instead of throwing.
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
            database.InsertAll(LoadRecords<AnimalModel>(database, "animal")
                .SelectMany(a => (a.Alerts ?? new List<AlertModel>()).Select(alert => { alert.AnimalId = a.IdAnimal; return alert; })), "OR REPLACE"));

        // The stored herd: each animal with its stored alerts, merged and weighed.
        public static List<AnimalModel> LoadAnimals(SQLiteConnection db)
        {
            // Alerts are grouped by animal id once; an animal with no stored alerts gets an empty
            // group from the lookup.
            var alerts = db.Table<AlertModel>().ToList().ToLookup(a => a.AnimalId);
            var animals = LoadRecords<AnimalModel>(db, "animal");
            foreach (var animal in animals)
            {
                // Stored alerts are appended to those in the animal's JSON before merging, so the
                // merge sees both sources.
                animal.Alerts = (animal.Alerts ?? new List<AlertModel>()).Concat(alerts[animal.IdAnimal]).ToList();
                animal.MergeRedundantAlerts();
                animal.RecalculateIntensity();
            }
            return animals;
        }

        // The stored records of one kind ("animal", "group"), as the sync stored them.
        public static List<T> LoadRecords<T>(SQLiteConnection db, string kind) =>
            db.Table<SyncRecord>().Where(r => r.Kind == kind).ToList().Select(r => JsonConvert.DeserializeObject<T>(r.Json)).ToList();

        HttpStatusCode StatusOf(Exception ex)
        {
            Log.Warn(ex, "Sync failed");
            // Refit's ApiException keeps the server's status code; any other failure, such as no
            // network, maps to ServiceUnavailable.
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
}
