using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Migration.SQLite.Production;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using BradaRio.Models;

namespace BradaRio.Services
{
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly TaskCompletionSource<bool> _isLoadedTcs = new TaskCompletionSource<bool>();

        #region Public properties

        public Task<bool> IsLoadedTask => _isLoadedTcs.Task;

        private SecurityPageModel _currentSecurity;
        public SecurityPageModel CurrentSecurity
        {
            get => _currentSecurity;
            private set
            {
                if (_currentSecurity != value)
                {
                    _currentSecurity = value;
                    OnSecurityChanged?.Invoke(this, EventArgs.Empty);
                }

                _isLoadedTcs.TrySetResultSafely(true);
            }
        }

        #endregion

        #region Public events

        public event EventHandler OnSecurityChanged;

        #endregion

        #region Constructors

        public AuthorizationService(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;

            Initialize();
        }

        #endregion

        #region Heps

        private void Initialize()
        {
            var _ = Task.Run(async () =>
            {
                await _authenticationService.IsLoadedTask.ConfigureAwait(false);

                try
                {
                    var securityModel = await SecurityPageModel.Factory.CreateSecurityPageAsync().ConfigureAwait(false);
                    CurrentSecurity = securityModel;
                }
                finally
                {
                    _isLoadedTcs.TrySetResultIfNotCanceled(true);
                }
            });
        }

        #endregion
    }
}
