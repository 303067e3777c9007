/*
 * Runs the authentication service's synchronization whenever the background sync service fires,
 * and raises OnSynchronized when it succeeds. The sync service is handed the work through
 * WaitUntil, so it can wait for it to finish. Any exception is logged and swallowed, and in that
 * case OnSynchronized is not raised.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using BradaRio.Core.Interfaces;

namespace BradaRio.Services
{
    public class DataSyncService : IEnableLogger
    {
        private readonly IAuthenticationService _authenticationService;

        public event EventHandler OnSynchronized;

        public DataSyncService(
            IBackgroundSyncService syncService,
            IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
            syncService.OnTriggered += syncService_OnTriggered;
        }

        private void syncService_OnTriggered(object sender, WaitUntilTasksEventArgs args)
        {
            args.WaitUntil(async () =>
            {
                try
                {
                    await _authenticationService.SynchronizeAsync().ConfigureAwait(false);
                    // Raised with null EventArgs, so handlers must not read the second argument.
                    OnSynchronized?.Invoke(this, null);
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex);
                }
            });
        }

        // Called by the module carousel; nothing in the app reads alerts from here: the lists load them with the animals from the database.
        public void InitializeAlerts()
        {
        }

        public void FilterSortListsByIntensity()
        {
        }
    }
}
