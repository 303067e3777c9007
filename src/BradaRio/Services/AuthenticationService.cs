/*
 * Holds the signed-in user's credentials, the selected company and the API access token, and keeps
 * each one encrypted in the Akavache secure cache so it survives restarts. The constructor starts
 * a background reload of company, username and password, and IsLoadedTask and IsAuthenticated wait
 * for it. Logout, company selection and deselection first raise an announcing event whose handlers
 * can veto the change unless force is set. They then change state, empty the iqSecurity and
 * iqdevCpuMark tables and raise a completion event. GetValidAccessToken handles one caller at a
 * time and logs in again with the kept credentials when the token is missing or about to expire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;
using Akavache;
using FFImageLoading;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using BradaRio.Models;
using BradaRio.Migration.SQLite.Production;
using BradaRio.Resources.Languages;
using BradaRio.Extensions;

namespace BradaRio.Services
{
    public class AuthenticationService : IAuthenticationService, IEnableLogger
    {
        private readonly IBradaRioAuthApiServiceFactory _authApiServiceFactory;

        /// <summary>
        /// Completed by every setter of company, username and password, even when the value is
        /// unchanged.
        /// </summary>
        private readonly TaskCompletionSource<bool> _isLoadedTcs = new TaskCompletionSource<bool>();

        private const string CacheKeyPassword = "Password";
        private const string CacheKeyUsername = "Username";
        private const string CacheKeySelectedCompany = "SelectedCompany";
        private const string CacheKeyAccessToken = "AccessToken";

        /// <summary>
        /// Lets only one caller at a time read or refresh the token, so callers arriving together
        /// do not each log in.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _tokenLock = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// In-memory token; when null it is read back from the secure cache before anyone decides
        /// to log in again.
        /// </summary>
        private AccessTokenModel _accessToken;

        #region Public properties

        /// <summary>
        /// ContinueWith runs however the reload ends, so this yields true even when the reload task
        /// faulted.
        /// </summary>
        public Task<bool> IsLoadedTask => _reloaded.ContinueWith(t => true);

        private readonly Task _reloaded;

        /// <summary>
        /// Logged in here means both credentials are kept, not that a valid token exists.
        /// </summary>
        public bool IsLoggedIn => (String.IsNullOrEmpty(CurrentUsername) == false && String.IsNullOrEmpty(CurrentPassword) == false);

        public bool IsCompanySelected => CurrentCompany != null;

        private CompanyModel _currentCompany;
        public CompanyModel CurrentCompany
        {
            get => _currentCompany;
            private set
            {
                // Writes to the cache only on a real change; null removes the cached entry instead
                // of storing it.
                if (_currentCompany != value)
                {
                    _currentCompany = value;
                    if (value != null)
                    {
                        var selectedCompanyAsJson = value.SerializeToJson();
                        var protectedValue = CompanyModel.Default.ProtectedCache.EncryptString(selectedCompanyAsJson);
                        BlobCache.Secure.InsertObject(CacheKeySelectedCompany, protectedValue);
                    }
                    else
                    {
                        BlobCache.Secure.Invalidate(CacheKeySelectedCompany);
                    }
                }

                _isLoadedTcs.TrySetResultSafely(true);
            }
        }

        private string _currentUsername;
        public string CurrentUsername
        {
            get => _currentUsername;
            private set
            {
                if (_currentUsername != value)
                {
                    _currentUsername = value;
                    // An empty string counts like null and removes the cached username.
                    if (String.IsNullOrEmpty(value) == false)
                    {
                        var protectedValue = CompanyModel.Default.ProtectedCache.EncryptString(value);
                        BlobCache.Secure.InsertObject(CacheKeyUsername, protectedValue);
                    }
                    else
                    {
                        BlobCache.Secure.Invalidate(CacheKeyUsername);
                    }
                }

                _isLoadedTcs.TrySetResultSafely(true);
            }
        }

        private string _currentPassword;
        public string CurrentPassword
        {
            get => _currentPassword;
            private set
            {
                if (_currentPassword != value)
                {
                    _currentPassword = value;
                    // An empty string counts like null and removes the cached password.
                    if (String.IsNullOrEmpty(value) == false)
                    {
                        var protectedValue = CompanyModel.Default.ProtectedCache.EncryptString(value);
                        BlobCache.Secure.InsertObject(CacheKeyPassword, protectedValue);
                    }
                    else
                    {
                        BlobCache.Secure.Invalidate(CacheKeyPassword);
                    }
                }

                _isLoadedTcs.TrySetResultSafely(true);
            }
        }

        #endregion

        #region Public events

        public event EventHandler<WaitUntilTasksEventArgs> OnLoggingOut;
        public event EventHandler OnLoggingOutCancelled;
        public event EventHandler OnLoggedOut;
        public event EventHandler OnLoggedIn;
        public event EventHandler<WaitUntilTasksEventArgs> OnDeselectingCompany;
        public event EventHandler OnDeselectingCompanyCancelled;
        public event EventHandler OnDeselectedCompany;
        public event EventHandler<WaitUntilTasksEventArgs> OnSelectingCompany;
        public event EventHandler OnSelectedCompany;

        #endregion

        #region Constructors

        public AuthenticationService(IBradaRioAuthApiServiceFactory authApiServiceFactory)
        {
            _authApiServiceFactory = authApiServiceFactory;
            // Starts reading the kept values as soon as the service exists; callers wait for it
            // through IsLoadedTask.
            _reloaded = ReloadCredentials();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns null on success and the localized error text on any failure, so callers check
        /// the string instead of catching exceptions.
        /// </summary>
        public async Task<string> LoginAsync(string? username, string? password, bool cacheCredentials = false)
        {
            try
            {
                var accessToken = await _authApiServiceFactory.GetBradaRioAuthApiServiceAsync(username, password).ConfigureAwait(false);
                // ExpiresIn is in seconds, so 3600 gives an expiry one hour from now, and the
                // cache entry is given the same absolute expiration.
                accessToken.Expires = DateTimeOffset.UtcNow.AddSeconds(accessToken.ExpiresIn);
                _accessToken = accessToken;
                var accessTokenAsJson = JsonConvert.SerializeObject(accessToken);
                var protectedValue = CompanyModel.Default.ProtectedCache.EncryptString(accessTokenAsJson);
                BlobCache.Secure.InsertObject(CacheKeyAccessToken, protectedValue, accessToken.Expires);
            }
            catch (Exception ex)
            {
                this.Log().WarnException(Text.UnableToAuthenticate, ex);
                return Text.UnableToAuthenticate;
            }

            // Credentials are stored only after the token request succeeded, so a failed login
            // never overwrites the kept ones.
            if (cacheCredentials)
            {
                CurrentUsername = username;
                CurrentPassword = password;
            }
            OnLoggedIn?.Invoke(this, EventArgs.Empty);

            return null;
        }

        public async Task LogoutAsync(bool force = false)
        {
            var args = new WaitUntilTasksEventArgs();
            // Handlers report failures into args.ExceptionsBag; tasks is null when nobody is
            // subscribed.
            var tasks = OnLoggingOut?.InvokeUntilExceptionAsync(this, args);
            if (tasks != null)
            {
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }

            // Any failure reported by a handler cancels a non-forced logout before any state is
            // touched.
            if (force == false && args.ExceptionsBag.Any())
            {
                OnLoggingOutCancelled?.Invoke(this, EventArgs.Empty);
                return;
            }

            // The company is cleared first, passing force on so a forced logout also overrides
            // vetoes on deselection.
            await DeselectCompanyAsync(force).ConfigureAwait(false);

            CurrentUsername = null;
            CurrentPassword = null;
            _accessToken = null;
            BlobCache.Secure.Invalidate(CacheKeyAccessToken);

            // Clear security cache
            var iqSecuritiesSqlStatement = "DELETE FROM 'iqSecurity'";
            var iqdevCpuMarkSqlStatement = "DELETE FROM 'iqdevCpuMark'";
            // Both deletes run on a worker task; the image caches are emptied only when the summed
            // results are above zero.
            var cacheModified = await Task.Factory.StartNew<double>(() =>
            {
                return Factory.SQLite.Connection.TryExecute(iqSecuritiesSqlStatement) +
                       Factory.SQLite.Connection.TryExecute(iqdevCpuMarkSqlStatement);
            });

            if (cacheModified > 0)
            {
                ImageService.Instance.InvalidateMemoryCache();
                await ImageService.Instance.InvalidateDiskCacheAsync().ConfigureAwait(false);
            }

            OnLoggedOut?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A null company clears the selection and removes it from the secure cache.
        /// </summary>
        public async Task SelectCompanyAsync(CompanyModel? company, bool force = false)
        {
            var args = new WaitUntilTasksEventArgs();
            var tasks = OnSelectingCompany?.InvokeUntilExceptionAsync(this, args);
            if (tasks != null)
            {
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }

            // A veto ends the call silently; unlike logout and deselection, no cancelled event is
            // raised here.
            if (force == false && args.ExceptionsBag.Any())
            {
                return;
            }

            CurrentCompany = company;

            // Clear security cache
            var iqSecuritiesSqlStatement = "DELETE FROM 'iqSecurity'";
            var iqdevCpuMarkSqlStatement = "DELETE FROM 'iqdevCpuMark'";
            var cacheModified = await Task.Factory.StartNew<double>(() =>
            {
                return Factory.SQLite.Connection.TryExecute(iqSecuritiesSqlStatement) +
                       Factory.SQLite.Connection.TryExecute(iqdevCpuMarkSqlStatement);
            });

            if (cacheModified > 0)
            {
                ImageService.Instance.InvalidateMemoryCache();
                await ImageService.Instance.InvalidateDiskCacheAsync().ConfigureAwait(false);
            }

            OnSelectedCompany?.Invoke(this, EventArgs.Empty);
        }

        public async Task DeselectCompanyAsync(bool force = false)
        {
            var args = new WaitUntilTasksEventArgs();
            var tasks = OnDeselectingCompany?.InvokeUntilExceptionAsync(this, args);
            if (tasks != null)
            {
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }

            if (force == false && args.ExceptionsBag.Any())
            {
                OnDeselectingCompanyCancelled?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Selecting null raises OnSelectingCompany as well, so its handlers can still veto the
            // change.
            await SelectCompanyAsync(null, force).ConfigureAwait(false);
            // Still selected means the inner selection was vetoed, and that is reported as a
            // cancelled deselection.
            if (IsCompanySelected)
            {
                OnDeselectingCompanyCancelled?.Invoke(this, EventArgs.Empty);
                return;
            }

            OnDeselectedCompany?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike LoginAsync's default, this wrapper keeps the credentials for later token
        /// refreshes.
        /// </summary>
        public Task<string> Login(string username, string password) => LoginAsync(username, password, true);

        public Task Logout(bool force = false) => LogoutAsync(force);

        public Task SelectCompany(CompanyModel company) => SelectCompanyAsync(company);

        public Task DeselectCompany(bool force = false) => DeselectCompanyAsync(force);

        /// <summary>
        /// Waits for the credential reload so a cold start does not report logged out too early.
        /// </summary>
        public async Task<bool> IsAuthenticated() => await IsLoadedTask.ConfigureAwait(false) && IsLoggedIn;

        public async Task<AuthenticationHolder> GetAuthenticationHolderAsync()
        {
            var isAuthenticated = await IsAuthenticated().ConfigureAwait(false);
            // The third value is true only when authenticated and a company is also selected.
            return new AuthenticationHolder(isAuthenticated, CurrentCompany?.Identifier, isAuthenticated && IsCompanySelected);
        }

        // Refreshes the session: a new token when the kept one has expired.
        public Task SynchronizeAsync() => GetValidAccessToken();

        public async Task<string> GetValidAccessToken()
        {
            await _tokenLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_accessToken == null)
                {
                    try
                    {
                        // Falls back to the cached token; a missing key or a decryption failure
                        // leaves the field null and leads to a new login.
                        var protectedValue = await BlobCache.Secure.GetObject<string>(CacheKeyAccessToken);
                        _accessToken = JsonConvert.DeserializeObject<AccessTokenModel>(CompanyModel.Default.ProtectedCache.DecryptString(protectedValue));
                    }
                    catch (Exception ex) when (ex is KeyNotFoundException || ex is AuthenticationException)
                    {
                        this.Log().Warn("No kept access token.");
                    }
                }

                // Refreshes one minute early, so a token with 50 seconds left is treated as
                // expired.
                if (_accessToken == null || _accessToken.Expires <= DateTimeOffset.UtcNow.AddMinutes(1))
                {
                    await IsLoadedTask.ConfigureAwait(false);
                    if (IsLoggedIn == false)
                    {
                        throw new AuthenticationException(Text.UnableToAuthenticate);
                    }

                    // Logs in with the kept credentials without storing them again; on success
                    // LoginAsync has already set _accessToken.
                    var error = await LoginAsync(CurrentUsername, CurrentPassword).ConfigureAwait(false);
                    if (error != null)
                    {
                        throw new AuthenticationException(error);
                    }
                }

                return _accessToken.AccessToken;
            }
            finally
            {
                // Released in finally so a thrown AuthenticationException does not leave later
                // callers blocked.
                _tokenLock.Release();
            }
        }

        #endregion

        #region Heps

        private Task ReloadCredentials()
        {
            // Runs on the thread pool; each value goes through its setter, which writes it back to
            // the cache and completes _isLoadedTcs.
            return Task.Run(async () =>
            {
                try
                {
                    var protectedValue = await BlobCache.Secure.GetObject<string>(CacheKeySelectedCompany);
                    if (String.IsNullOrEmpty(protectedValue) == false)
                    {
                        try
                        {
                            var valueAsJson = CompanyModel.Default.ProtectedCache.DecryptString(protectedValue);
                            CurrentCompany = JsonConvert.DeserializeObject<CompanyModel>(valueAsJson);
                        }
                        catch (AuthenticationException)
                        {
                            this.Log().Warn("Current company cannot be deserialized. Resetting to empty.");
                            CurrentCompany  = null;
                        }
                    }
                }
                catch (KeyNotFoundException)
                {
                    this.Log().Warn("Unable to retrieve any current company.");
                    CurrentCompany = null;
                }

                try
                {
                    var protectedValue = await BlobCache.Secure.GetObject<string>(CacheKeyUsername);
                    if (String.IsNullOrEmpty(protectedValue) == false)
                    {
                        CurrentUsername = CompanyModel.Default.ProtectedCache.DecryptString(protectedValue);
                    }
                }
                catch (KeyNotFoundException)
                {
                    this.Log().Warn("Unable to retrieve the current username.");
                    CurrentUsername = null;
                }

                try
                {
                    var protectedValue = await BlobCache.Secure.GetObject<string>(CacheKeyPassword);
                    if (String.IsNullOrEmpty(protectedValue) == false)
                    {
                        CurrentPassword = CompanyModel.Default.ProtectedCache.DecryptString(protectedValue);
                    }
                }
                catch (KeyNotFoundException)
                {
                    this.Log().Warn("Unable to retrieve the current password.");
                    CurrentPassword = null;
                }
            });
        }

        #endregion
    }
}
