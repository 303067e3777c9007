/*
 * Keeps the security page (permissions and modules) of the selected company and derives role flags
 * and module status from it. It loads once after authentication has finished loading, reloads when
 * a company is selected and clears on logout. Each change raises PropertyChanged for
 * AppModuleEnableStatus and OnSecurityChanged.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Migration.SQLite.Production;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using BradaRio.Models;
using BradaRio.Enums;
using BradaRio.Extensions;

namespace BradaRio.Services
{
    public class AuthorizationService : ReactiveObject, IAuthorizationService, IEnableLogger
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly TaskCompletionSource<bool> _isLoadedTcs = new TaskCompletionSource<bool>();

        #region Public properties

        /// <summary>
        /// Completes after the first load attempt, whether or not that attempt succeeded.
        /// </summary>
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
                    this.RaisePropertyChanged(nameof(AppModuleEnableStatus));
                    OnSecurityChanged?.Invoke(this, EventArgs.Empty);
                }

                // Completed even when the value is unchanged, so any assignment unblocks waiters.
                _isLoadedTcs.TrySetResultSafely(true);
            }
        }

        public bool IsPaid => CurrentSecurity?.IsPaid == true;

        public bool IsLoggedInShepherd => _authenticationService.IsLoggedIn && HasModule(Modules.FindMyCow) && HasPermission(Permissions.FindMyCow);

        public bool IsLoggedInCompanyAdmin => _authenticationService.IsLoggedIn && HasModule(Modules.Koppelen) && HasPermission(Permissions.Koppelen);

        public bool IsLoggedInSuperUser => _authenticationService.IsLoggedIn && HasPermission(Permissions.SupportOverzichten);

        public AuthenticatedUserModel AuthenticatedUser => new AuthenticatedUserModel(_authenticationService.CurrentUsername, _authenticationService.CurrentCompany);

        /// <summary>
        /// Null until security data is loaded; the status model receives HasModule to look modules
        /// up.
        /// </summary>
        public AppModuleEnableStatusModel AppModuleEnableStatus => CurrentSecurity == null ? null : new AppModuleEnableStatusModel(HasModule);

        /// <summary>
        /// Blocks the calling thread until a valid token is available, and it may throw
        /// AuthenticationException.
        /// </summary>
        public string BearerToken => "Bearer " + _authenticationService.GetValidAccessToken().GetAwaiter().GetResult();

        public LimitContactModel LimitContactModel
        {
            get
            {
                // Creates the Setting table if needed so the query works on a fresh database.
                Factory.SQLite.Connection.CreateTable<Setting>();
                return new LimitContactModel(Factory.SQLite.Connection.Table<Setting>().Where(s => s.Category == "FarmParameters").ToList());
            }
        }

        #endregion

        #region Public events

        public event EventHandler OnSecurityChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Resolves the authentication service from Splat's locator.
        /// </summary>
        public AuthorizationService() : this(Locator.Current.GetService<IAuthenticationService>())
        {
        }

        public AuthorizationService(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
            // Reloads security whenever a company is selected; passing null makes UpdateSecurity
            // fetch from the server.
            _authenticationService.OnSelectedCompany += async (s, e) => await UpdateSecurity(null).ConfigureAwait(false);
            _authenticationService.OnLoggedOut += (s, e) => CurrentSecurity = null;

            Initialize();
        }

        #endregion

        #region Public methods

        // Takes the given security data, or loads it from the server (GET /private/security) when none is given.
        public async Task UpdateSecurity(SecurityPageModel securityModel)
        {
            try
            {
                // Gives null when no company is selected, because security is only fetched for a
                // selected company.
                CurrentSecurity = securityModel ?? (_authenticationService.IsCompanySelected ? await SecurityPageModel.Factory.CreateSecurityPageAsync().ConfigureAwait(false) : null);
            }
            catch (Exception ex)
            {
                this.Log().Warn(ex, "Unable to load the security data.");
                CurrentSecurity = null;
            }
        }

        public Task Logout()
        {
            CurrentSecurity = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Compares the enum member name against the permission strings; no security data means
        /// false.
        /// </summary>
        public bool HasPermission(Permissions permission) => CurrentSecurity?.Permissions?.Contains(permission.ToString()) == true;

        public bool HasModule(Modules module) => CurrentSecurity?.Modules?.Contains(module.ToString()) == true;

        #endregion

        #region Heps

        private void Initialize()
        {
            // Waits for the kept credentials and company to load before fetching, so the first
            // request has a session.
            var _ = Task.Run(async () =>
            {
                await _authenticationService.IsLoadedTask.ConfigureAwait(false);

                try
                {
                    CurrentSecurity = await SecurityPageModel.Factory.CreateSecurityPageAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    this.Log().Warn($"Unable to load the security data: {ex.Message}");
                }
                finally
                {
                    // Completed in finally, so a failed fetch still lets waiters continue with
                    // CurrentSecurity null.
                    _isLoadedTcs.TrySetResultIfNotCanceled(true);
                }
            });
        }

        #endregion
    }
}
