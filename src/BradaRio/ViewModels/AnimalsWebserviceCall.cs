/*
 * Loads the herd for the list screens. When the device is connected and an authorization is given,
 * it first runs an incremental sync. It then reads all animals from the app database, optionally
 * orders them, and compares them with the previous load to set CallStatus. A lock makes concurrent
 * callers share one running task. The sync object is built again only when a different
 * authorization object arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Models;
using BradaRio.Services;
using Splat;

namespace BradaRio.ViewModels
{
    // Runs the sync (PeriodicWebserviceCall: the company's herd into the SQLite database) and reads the animals back from it;
    // callers arriving while a load runs share it. CallStatus tells whether the last call brought changes.
    public class AnimalsWebserviceCall
    {
        readonly object _lock = new object();
        Task<IList<AnimalModel>> _running;
        PeriodicWebserviceCall _sync;
        IAuthorizationService _syncAuthorization;
        string _lastIds;

        public PeriodicWebserviceCall.CallStatus CallStatus { get; private set; }

        public Task<IList<AnimalModel>> ExecuteAndLoadAnimalsAsync(IAuthorizationService authorization, string orderBy)
        {
            lock (_lock)
            {
                // Only a task still running is shared. A completed or faulted one is replaced, so
                // a failed load is retried on the next call.
                return _running != null && !_running.IsCompleted ? _running : _running = Task.Run(() => LoadAsync(authorization, orderBy));
            }
        }

        async Task<IList<AnimalModel>> LoadAsync(IAuthorizationService authorization, string orderBy)
        {
            var remote = RxPatterns.IsConnected && authorization != null;
            try
            {
                // This compares references: a different authorization object rebuilds the sync and
                // subscribes a new logger, while the same object reuses both.
                if (remote && _syncAuthorization != authorization)
                {
                    _syncAuthorization = authorization;
                    _sync = Locator.Current.GetService<PeriodicWebserviceCall>() ?? new PeriodicWebserviceCall(authorization, Locator.Current.GetService<IAuthenticationService>());
                    // With ThrownExceptions subscribed, ReactiveUI does not pass sync failures to
                    // its default exception handler. They are logged here instead.
                    _sync.IncrementalSyncCommand.ThrownExceptions.Subscribe(ex => LogHost.Default.Warn(ex, "Sync failed; the stored herd is shown"));
                }
                // Because of the short circuit, _sync is not touched while offline, when it may
                // never have been built. A sync that errors counts as false, so the stored herd is
                // still read and reported as a local result.
                remote = remote && await _sync.IncrementalSyncCommand.Execute().Catch(Observable.Return(false));
                // The animals are read from the database even when the sync fails or is skipped.
                var animals = PeriodicWebserviceCall.LoadAnimals(await AppState.GetDatabase().ConfigureAwait(false));
                // Only "MotionIndex" reorders, by Intensity from highest to lowest. Any other
                // value keeps the database order.
                var ordered = orderBy == "MotionIndex" ? animals.OrderByDescending(a => a.Intensity).ToList() : animals;
                // The fingerprint covers the shown fields and their order. For example, animals 3
                // and 7 give "3:12:A1:40,7:5:B2:100", and any change in id, intensity, device,
                // lactation days or order changes it.
                var ids = string.Join(",", ordered.Select(a => $"{a.IdAnimal}:{a.Intensity}:{a.DeviceIdentifier}:{a.DaysInLactation}"));
                // For example, an unchanged fingerprint after a successful sync gives
                // RemoteSucceededWithoutChanges, and a changed one while offline gives
                // LocalSucceededWithChanges. The first load always counts as changed, because
                // _lastIds starts as null and the joined string never equals null.
                CallStatus = ids == _lastIds
                    ? remote ? PeriodicWebserviceCall.CallStatus.RemoteSucceededWithoutChanges : PeriodicWebserviceCall.CallStatus.None
                    : remote ? PeriodicWebserviceCall.CallStatus.RemoteSucceededWithChanges : PeriodicWebserviceCall.CallStatus.LocalSucceededWithChanges;
                _lastIds = ids;
                return ordered;
            }
            catch
            {
                // Failed is set before rethrowing, so whoever awaits the shared task gets the
                // exception and can read Failed.
                CallStatus = PeriodicWebserviceCall.CallStatus.Failed;
                throw;
            }
        }
    }
}
