/*
 * Keeps a company's notification settings aligned across the server API, the key-value store and
 * CurrentSettings. It calls Register or Unregister as the authentication service selects a
 * company, deselects one, or cancels a deselection. These handlers, and the background-sync
 * handler once past its state check, first take the single permit of _semaphore, so they run one
 * at a time; each releases it in a finally block. On selection, the server copy is fetched, or
 * created when it is missing, then stored, uploaded and registered. A sync trigger later pulls the
 * server copy over the local one. Deselection uploads the settings, clears them, unregisters and
 * deletes the stored copy.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using BradaRio.Core.Interfaces;
using ReactiveUI;
using Splat;
using Xamarin.Forms;
using BradaRio.Core.Models;
using BradaRio.Utilities;

namespace BradaRio.Services
{
    public partial class NotificationsSettingsService : IEnableLogger
    {
        private readonly ILegacyNotificationSettingService _legacyNotificationSettingService;
        /// <summary>
        /// Replaced after each successful fetch and set to null while a company is being
        /// deselected.
        /// </summary>
        public NotificationSettingsDto CurrentSettings { get; private set; }

        /// <summary>
        /// The sync handler does nothing while the state is Uninitialized or Unregistered.
        /// </summary>
        private enum State
        {
            Uninitialized,
            Registering,
            Registered,
            Unregistering,
            Unregistered
        }

        private State _state = State.Uninitialized;

        private readonly IAuthenticationService _authenticationService;
        private readonly IAuthorizationService _authorizationService;
        private readonly IBradaRioApiServiceFactory _api;
        private readonly IUserGuiService _guiService;
        private readonly IKeyValueStoreService _keyValueStore;
        /// <summary>
        /// One permit, shared by the selection, deselection, cancel and sync handlers, so only one
        /// of them changes CurrentSettings or the store at a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _internalSemaphore = new SemaphoreSlim(1, 1);
        private readonly INativeNotifications _nativeNotifications;
        private readonly IAnalyticsService _analyticsService;

        private bool _isInRegisterBlock;

        public NotificationsSettingsService(
            ILegacyNotificationSettingService legacyNotificationSettingService,
            IAuthenticationService authenticationService,
            IAuthorizationService authorizationService,
            IBackgroundSyncService syncService,
            IBradaRioApiServiceFactory api,
            IUserGuiService guiService,
            IKeyValueStoreService keyValueStore,
            INativeNotifications nativeNotifications,
            IAnalyticsService analyticsService)
        {
            _legacyNotificationSettingService = legacyNotificationSettingService;
            _authenticationService = authenticationService;
            _authorizationService = authorizationService;
            _api = api;
            _guiService = guiService;
            _keyValueStore = keyValueStore;
            _nativeNotifications = nativeNotifications;
            _analyticsService = analyticsService;
            // Wrapped in WaitUntil so the background sync waits for the settings pull to complete.
            syncService.OnTriggered += (s, e) => e.WaitUntil(() => SyncServiceOnOnTriggered(s, e));
            authenticationService.OnSelectedCompany += AuthServiceOnOnSelectedCompany;
            authenticationService.OnDeselectingCompany += AuthServiceOnOnDeselectingCompany;
            authenticationService.OnDeselectingCompanyCancelled += AuthServiceOnOnDeselectingCompanyCancelled;
            // Once authentication has loaded, a company that is already selected gets the same
            // handling as a fresh selection. ContinueWith without options also runs this check if
            // the load faulted or was cancelled.
            authenticationService.IsLoadedTask.ContinueWith(_ => { if (authenticationService.IsCompanySelected) AuthServiceOnOnSelectedCompany(this, EventArgs.Empty); });
        }

        /// <summary>
        /// Releases only when the permit is held (count 0). Releasing a SemaphoreSlim(1,1) that is
        /// already at count 1 would throw SemaphoreFullException. For example, at count 0 it
        /// releases and the count becomes 1; at count 1 it returns without doing anything.
        /// </summary>
        public void ReleaseExclusiveAccess()
        {
            if (!_semaphore.CurrentCount.Equals(0)) return;
            _semaphore.Release();
        }

        private async System.Threading.Tasks.Task SyncServiceOnOnTriggered(object sender, EventArgs e)
        {
            if (_state == State.Uninitialized ||
                _state == State.Unregistered)
                return;

            this.Log().Warn("Notification settings: Start syncing NotificationSettings...");

            await _semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                var api = await _api.GetInstance().ConfigureAwait(false);
                var result = await api.GetNotificationSettingsAsync().ConfigureAwait(false);

                // A null response leaves both the store and CurrentSettings unchanged.
                if (result != null)
                {
                    // Differing fields are only logged; the server copy then replaces the local
                    // one wholesale.
                    if (result.NotificationsTimeslotEnable != CurrentSettings.NotificationsTimeslotEnable)
                        this.Log().Warn("Notification settings: has remote changes in NotificationsTimeslotEnable");

                    if (result.AlwaysShow != CurrentSettings.AlwaysShow)
                        this.Log().Warn("Notification settings: has remote changes in AlwaysShow");

                    if (result.LocalSoundNotifications != CurrentSettings.LocalSoundNotifications)
                        this.Log().Warn("Notification settings: has remote changes in LocalSoundNotifications");

                    if (result.LocalVibrationNotifications != CurrentSettings.LocalVibrationNotifications)
                        this.Log().Warn("Notification settings: has remote changes in LocalVibrationNotifications");

                    if (result.LocalCowSoundNotifications != CurrentSettings.LocalCowSoundNotifications)
                        this.Log().Warn("Notification settings: has remote changes in LocalCowSoundNotifications");

                    await _keyValueStore.SaveAsync(result);
                    CurrentSettings = result;
                }
            }
            catch (TaskCanceledException)
            {
                Debug.WriteLine("Canceled.");
                return;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"DataSyncService failed. Failed to get NotificationSettings: {ex}");
                return;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// An async void handler, so every exception is caught inside it. Nothing happens unless
        /// the user is authenticated and has a selected company.
        /// </summary>
        private async void AuthServiceOnOnSelectedCompany(object sender, EventArgs e)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var authenticationHolder = await _authenticationService.GetAuthenticationHolderAsync().ConfigureAwait(false);

                if (authenticationHolder.IsAuthenticated &&
                    !string.IsNullOrEmpty(authenticationHolder.SelectedCompany))
                {
                    this.Log().Info($"Selecting company {authenticationHolder.SelectedCompany}.");
                    
                    var api = await _api.GetInstance().ConfigureAwait(false);

                    var notificationSettings =
                        await api.GetNotificationSettingsAsync().ConfigureAwait(false);

                    this.Log().Warn($"Current kv {CurrentSettings}");
                    this.Log().Warn($"From api {notificationSettings}");

                    //Here we create a new NotificationSettings for this Company if nothing exists
                    if (notificationSettings == null ||
                        notificationSettings.ServerId.Equals(Guid.Empty))
                    {
                        this.Log().Warn($"Nothing to sync. There is no Setting or Id {notificationSettings?.ServerId}.");
                        notificationSettings = new NotificationSettingsDto { DeviceToken = DeviceToken };
                        await MigrateLegacySettingsAsync(notificationSettings).ConfigureAwait(false);
                        await api.SetNotificationSettingsAsync(notificationSettings).ConfigureAwait(false);
                    }

                    // Storing locally before the upload below means a failed upload is only
                    // logged; Register still runs with the fetched or newly created settings.
                    await _keyValueStore.SaveAsync(notificationSettings).ConfigureAwait(false);
                    CurrentSettings = notificationSettings;

                    this.Log().Warn($"After sync kv {CurrentSettings}");

                    if (CurrentSettings != null)
                    {
                        try
                        {
                            this.Log().Warn($"UploadNotificationSettingsDto {CurrentSettings}.");
                            await api.SetNotificationSettingsAsync(CurrentSettings).ConfigureAwait(false);
                        }
                        catch (Exception exception)
                        {
                            this.Log().Error(exception);
                        }
                    }

                    // Only logs; Register is called regardless of sync authorization.
                    if (authenticationHolder.IsAuthorizedForSyncActions)
                    {
                        this.Log().Info($"{nameof(NotificationsSettingsService)}.{nameof(AuthServiceOnOnSelectedCompany)} - has Registered:");
                    }

                    await Register(notificationSettings).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.Log().Error(ex, "Notification settings could not be synchronized");
            }
            finally
            {
                _semaphore.Release();
                OnSynchronized?.Invoke(this, null);
            }
        }

        /// <summary>
        /// After a deselection is cancelled, Unregister runs when the user is no longer authorized
        /// for sync actions. Otherwise Register runs again with the current in-memory settings. The
        /// choice is queued onto the main thread.
        /// </summary>
        private async void AuthServiceOnOnDeselectingCompanyCancelled(object sender, EventArgs e)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var authenticationHolder = await _authenticationService.GetAuthenticationHolderAsync();

                    if (!authenticationHolder.IsAuthorizedForSyncActions)
                    {
                        await Unregister().ConfigureAwait(false);
                    }
                    else
                    {
                        await Register(CurrentSettings).ConfigureAwait(false);
                    }
                });
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Run through WaitUntil so the deselection waits for this work. The order matters: the
        /// settings are uploaded while the user is still authenticated, then cleared in memory,
        /// then Unregister runs, and only then is the stored copy deleted.
        /// </summary>
        private void AuthServiceOnOnDeselectingCompany(object sender, WaitUntilTasksEventArgs e)
        {
            e.WaitUntil(async () =>
            {
                await _semaphore.WaitAsync().ConfigureAwait(false);
                try
                {

                var authenticationHolder = await _authenticationService.GetAuthenticationHolderAsync().ConfigureAwait(false);

                var api = await _api.GetInstance().ConfigureAwait(false);

                // Clear to release block (no request hook in this client)
                // api.GetHttpClientHandler().OnRequesting = null;

                if (authenticationHolder.IsAuthenticated && CurrentSettings != null)
                {
                    await api.SetNotificationSettingsAsync(CurrentSettings).ConfigureAwait(false);
                }

                CurrentSettings = null;

                await Unregister().ConfigureAwait(false);
                await _keyValueStore.RemoveAsync<NotificationSettingsDto>().ConfigureAwait(false);
                }
                finally
                {
                    _semaphore.Release();
                }
            });
        }

        /// <summary>
        /// Looks up the Android channels by category name and copies their state into the settings.
        /// Sound stays on unless the general channel is Silent, and vibration is on only when the
        /// urgent channel is in Vibrate mode. For example, a Silent general channel sets
        /// LocalSoundNotifications to false. A missing channel leaves its field unchanged.
        /// </summary>
        private void OverrideByAndroidNotificationChannels(NotificationSettingsDto settings)
        {
            _nativeNotifications.AndroidNotificationChannels.TryGetValue(
                SystemSoundCategory.GeneralNotification.ToString(), out var soundChannel);

            _nativeNotifications.AndroidNotificationChannels.TryGetValue(
                SystemSoundCategory.UrgentNotification.ToString(), out var vibrateChannel);

            if (soundChannel != null)
            {
                settings.LocalSoundNotifications = !soundChannel.Is(ChannelSoundSettingMode.Silent);
            }
            
            if (vibrateChannel != null)
            {
                settings.LocalVibrationNotifications = vibrateChannel.Is(ChannelSoundSettingMode.Vibrate);
            }             
        }
    }
}
