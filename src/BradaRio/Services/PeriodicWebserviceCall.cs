/*
 * Runs background synchronization between the local SQLite database and the web service through
 * two reactive commands. The incremental command waits for authorization, downloads pages, and
 * uploads new animals and queued commands. It then pulls changed animals and groups, adjusts
 * SyncFrequency in Settings, and announces completion or progress through MessagingHub. The full
 * command makes a similar pass with a retried first upload, but has no change query and no
 * frequency adjustment. Both run their work on the thread pool and report through the shared
 * IsExecuting stream.
 */
namespace BradaRio.Services
{
  using System;
  using System.Diagnostics;
  using System.Linq;
  using System.Net;
  using System.Net.Http;
  using System.Reactive;
  using System.Reactive.Linq;
  using System.Reactive.Subjects;
  using System.Threading.Tasks;
  using Acr.UserDialogs;
  using BradaRio.Models;
  using Polly;
  using ReactiveUI;
  using Splat;
  using SQLite;

  public partial class PeriodicWebserviceCall : IEnableLogger
  {
    static readonly IStaticFullLogger Log = LogHost.Default;

    readonly IAuthenticationService _authenticationService;
    
    public ReactiveCommand<Unit, bool> IncrementalSyncCommand { get; set; }
    public ReactiveCommand<Unit, bool> FullSyncCommand { get; set; }
    public Subject<Unit> RecentlyUpdated { get; set; }
    public IObservable<bool> IsExecuting { get; private set; }

    #region Constructor
    public PeriodicWebserviceCall(IAuthorizationService authorizationService, IAuthenticationService authenticationService)
    {
      _authenticationService = authenticationService;

      // The command counts as executing until the returned task finishes, so the inner async work
      // is unwrapped and returned rather than the nested task.
      IncrementalSyncCommand = ReactiveCommand.CreateFromTask<Unit, bool>((_) =>
      {
        bool showScrollingProgress = false;
        bool showDialog = true;
        bool fullSync = false;
        bool rethrow = false;
        long duration = 0;
        bool isForce = false;

        // isForce chooses between forcing a security update and waiting on the authorization load
        // that is already under way.
        var authorizationTask = isForce ? authorizationService.UpdateSecurity(null) : authorizationService.IsLoadedTask;

        // ContinueWith without options runs whether authorization succeeds, faults or is
        // cancelled. NextSync is therefore pushed ten minutes ahead in every case, independently
        // of the sync below.
        authorizationTask.ContinueWith((task) =>
        {
          Settings.Current.NextSync = DateTime.Now.AddMinutes(10);
        });

        // An async lambda here yields Task<Task<bool>>, and the outer task completes at the
        // lambda's first await. TaskScheduler.Default keeps the work on the thread pool.
        var syncTask = authorizationTask.ContinueWith(async (t) =>
        {
          var database = await AppState.GetDatabase();
          var service = await ServiceFactory.OfflineBradaRioApi(database, !isForce);

          // evsanix download
          await SyncPages(service, UserDialogs.Instance, fullSync, showDialog, showScrollingProgress, authorizationService, true).ConfigureAwait(false);

          // 1A upload new animals #30
          await Upload(database, service, rethrow).ConfigureAwait(false);

          // 1B Upload treatment commands #31
          await UploadCommands(database, service, rethrow, UploadToDevice: 0).ConfigureAwait(false);

          // 1C Upload algorithm commands #30 #31
          await UploadCommands(database, service, rethrow, UploadToDevice: 1).ConfigureAwait(false);

          // 1D Upload FMC commands
          await UploadReconciledFmcCommands(database, service, rethrow).ConfigureAwait(false);

          // 1E Upload support commands
          await UploadSupportCommands(database, service, rethrow).ConfigureAwait(false);

          //2 download new animals
          var sw = Stopwatch.StartNew();
          // Backoff on the animal download. An OK status resets SyncFrequency to 5 and clears
          // PauseSyncTime. Any other status raises SyncFrequency by one until it reaches 60, and
          // PauseSyncTime is stamped at that point. Starting from 5, the 55th failure in a row
          // reaches 60, and later failures leave it unchanged.
          if (await SyncWebAnimals(service, database, rethrow).ConfigureAwait(false) == HttpStatusCode.OK)
          {
            Settings.Current.SyncFrequency = 5;
            Settings.Current.PauseSyncTime = null;
          }
          else if (Settings.Current.SyncFrequency < 60)
          {
            Settings.Current.SyncFrequency++;

            if (Settings.Current.SyncFrequency == 60)
              Settings.Current.PauseSyncTime = DateTime.Now;
          }
          // duration adds up only the SyncWebAnimals and SyncWebGroups timings. GetChangedAnimals
          // is traced but not added.
          duration += sw.ElapsedMilliseconds;

          Trace.TraceInformation("Incremental sync: SyncWebAnimals {0}", sw.Elapsed);

          sw = Stopwatch.StartNew();
          // Asks for animals changed since the DataSync timestamp, limited to the listed fields.
          var animals = await service.Animal.GetChangedAnimals(Settings.Current.DataSync,
                    $"ear_tag,is_removed,is_failed,is_iseweaned,is_deadafterweaning,is_pendingRemovalFromList,is_leverpatient,is_lost,is_placedadultanimal,internal_is_iseweaned,zwoegerindex,reproductionstatus_id,rightfrontquarter_id,leftfrontquarter_id,rightrearquarter_id,leftrearquarter_id,locomotionscore,pregnancy_nfc_code,pregnancy_fmc_infotext,pregnancy_fmc_failuretext,expectedbirth,deviceplacement_model_id,device_model_id,deviceplacement_fmc_infotext,deviceplacement_fmc_failuretext,removaldate,risks,slaughterdate,slaughterreason_model_id,removalreason_model_id,foodingredient,feedingstatus,is_edited,is_transition_cow,pregnancydate,pregnancyendreason,pregnancyrisk,oestrus_fmc_infotext,oestrus_fmc_failuretext,is_ovsynch,healthstatus_id,pregnancy_status,transitioncow_date,must_do_action,diseases,change_date,device_placement_date").ConfigureAwait(false);
          if (animals != null)
          {
            // Taken before filtering, so a response whose records all fail Validate still counts
            // as a change.
            var animalChanged = animals.Any();
            animals = animals.Where(i => i.Validate()).ToList();

            //2.1 get new animals and save to database
            await database.InsertOrReplaceAllAsync(animals).ConfigureAwait(false);
            // Runs after every non-null response, including an empty one.
            await SetLeverPatientFlag(database).ConfigureAwait(false);
            if (animalChanged)
            {
              // The distinct, non-empty device identifiers of the valid changed animals decide
              // which local DeviceModel rows are loaded and passed to InsertOrReplaceAll.
              var rings = animals.Select(a => a.DeviceIdentifier).Where(a => !string.IsNullOrEmpty(a)).Distinct().ToList();
              var devices = await database.Table<DeviceModel>().Where(d => rings.Contains(d.Id))
                  .ToListAsync()
                  .ConfigureAwait(false);
              if (devices.Are())
              {
                await devices.InsertOrReplaceAll().ConfigureAwait(false);
              }
              Settings.Current.HasChanged = true;
            }
          }
          Trace.TraceInformation("Incremental sync: GetChangedAnimals {0}", sw.Elapsed);

          sw = Stopwatch.StartNew();
          // Listeners receive GroupsUpdated only when the group sync returns OK.
          if (await SyncWebGroups(service, database, rethrow).ConfigureAwait(false) == HttpStatusCode.OK)
          {
            MessagingHub.Current.SendMessage(new GroupsUpdated());
          }
          duration += sw.ElapsedMilliseconds;
          Trace.TraceInformation("Incremental sync: SyncWebGroups {0}", sw.Elapsed);

          // Only HttpRequestException is logged and swallowed here. Any other exception faults the
          // task and skips the completion steps below.
          try
          {
            await service.Animal.PostLastSyncDateValue(DateTime.UtcNow).ConfigureAwait(false);
          }
          catch (HttpRequestException e)
          {
            Log.Warn(e, "Error while updating last sync date");
          }

          //3 complete
          AppState.IsNetworkSyncRunning = false;
          // Set only after all earlier steps have run. A faulted sync keeps the previous
          // timestamp, so the next change query starts from that older point.
          Settings.Current.DataSync = DateTime.UtcNow;
          int percentage = await PercentageHelper.PercentageOfAnimalsSynced().ConfigureAwait(false);
          // At 100 percent or more, listeners receive WebSyncComplete with the measured duration.
          // Below that, a NetworkStatus marked not busy carries the partial percentage.
          if (percentage >= 100)
          {
            MessagingHub.Current.SendMessage(new WebSyncComplete() { PercentComplete = percentage, ShowNoChange = true, Duration = duration });
          }
          else
          {
            AppState.IsNetworkSyncRunning = false;
            MessagingHub.Current.SendMessage(new NetworkStatus { IsBusy = false, MobileNetworkAvailable = true, MobileNetworkConnected = true, PercentComplete = percentage });
          }

          // Demo users receive a RefreshDemoAlert bound to the offline database, which is loaded
          // first if it is not yet set.
          if (Settings.Current.IsDemoUser)
          {
            if (AppState.OfflineDatabase == null)
            {
              AppState.OfflineDatabase = await AppState.GetDatabase().ConfigureAwait(false);
            }

            MessagingHub.Current.SendMessage(new RefreshDemoAlert { Database = AppState.OfflineDatabase });
          }

          return true;
        }, TaskScheduler.Default);

        return syncTask.Unwrap();
      });

      FullSyncCommand = ReactiveCommand.CreateFromTask<Unit, bool>((_) =>
      {
        AppState.IsNetworkSyncRunning = false;

        bool showScrollingProgress = false;
        bool showDialog = true;
        bool fullSync = true;

        var authorizationTask = authorizationService.IsLoadedTask;

        var syncTask = authorizationTask.ContinueWith(async (task) =>
        {
          var database = await AppState.GetDatabase();
          var service = await ServiceFactory.OfflineBradaRioApi(database, true);

          // Polly retries the first upload up to three more times, waiting 2^attempt seconds: 2,
          // 4, then 8. If the fourth attempt still throws, the exception faults the command. The
          // upload inside runs only when the network profile reports Internet access.
          await Policy.Handle<Exception>()
            .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt))
                        , (e, t) => this.Log().Warn("Waiting {0}ms for hockeyapp synchronization...", t.TotalMilliseconds))
            .ExecuteAsync(async () =>
            {
              if (AppState.CurrentNetworkAccessProfile == NetworkAccess.Internet)
                await Upload(database, service);
              this.Log().Info("Hockeyapp synchronization completed.");
            });

          // Unlike the incremental path, no step from here on catches errors. The change query is
          // skipped, and SyncFrequency is not adjusted.
          await SyncPages(service, UserDialogs.Instance, fullSync, showDialog, showScrollingProgress, authorizationService, false).ConfigureAwait(false);
          await Upload(database, service).ConfigureAwait(false);
          await SyncWebAnimals(service, database).ConfigureAwait(false);
          await SyncWebGroups(service, database).ConfigureAwait(false);
          await service.Animal.PostLastSyncDateValue(DateTime.UtcNow).ConfigureAwait(false);

          AppState.IsNetworkSyncRunning = false;
          Settings.Current.DataSync = DateTime.UtcNow;

          int percentage = await PercentageHelper.PercentageOfAnimalsSynced().ConfigureAwait(false);
          if (percentage >= 100)
          {
            MessagingHub.Current.SendMessage(new WebSyncComplete() { PercentComplete = percentage, ShowNoChange = true });
          }
          else
          {
            AppState.IsNetworkSyncRunning = false;
            MessagingHub.Current.SendMessage(new NetworkStatus { IsBusy = false, MobileNetworkAvailable = true, MobileNetworkConnected = true, PercentComplete = percentage });
          }

          if (Settings.Current.IsDemoUser)
          {
            if (AppState.OfflineDatabase == null)
              AppState.OfflineDatabase = await AppState.GetDatabase().ConfigureAwait(false);
            MessagingHub.Current.SendMessage(new RefreshDemoAlert { Database = AppState.OfflineDatabase });
          }

          return true;
        }, TaskScheduler.Default);


        return syncTask.Unwrap();
      });

      // Created empty; this constructor never pushes values to it.
      RecentlyUpdated = new Subject<Unit>();

      // True while either command runs. CombineLatest emits only after both IsExecuting streams
      // have produced a value.
      IsExecuting = IncrementalSyncCommand.IsExecuting
        .CombineLatest(FullSyncCommand.IsExecuting, (x, y) => x || y);
    }
    #endregion
  }

}
