using System;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using BradaRio.Core.Interfaces;
using BradaRio.Core.Transactions;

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
        }

        private void syncService_OnTriggered(object sender, WaitUntilTasksEventArgs args)
        {
            args.WaitUntil(async () =>
            {
                try
                {
                    await _authenticationService.SynchronizeAsync().ConfigureAwait(false);
                    OnSynchronized?.Invoke(this, null);
                }
                catch (Exception ex)
                {
                    this.Log().Error(ex);
                }
            });
        }
    }
}
