/*
 * Keeps this installation's notification settings in step between the device and the server for
 * the selected company. Registration pushes a changed device token to the server and stores the
 * settings locally. SaveAsync writes to the server, then locally, under a semaphore, and then
 * raises OnSynchronized. The extension methods find settings by a per-installation id and pick
 * POST or PUT by whether a server id exists. Legacy preferences are copied in once, then purged.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using BradaRio.Core.Models;
using Splat;

namespace BradaRio.Services
{
    public enum SystemSoundCategory
    {
        GeneralNotification,
        UrgentNotification
    }

    public partial class NotificationsSettingsService
    {
        public event EventHandler OnSynchronized;

        // The push token the device got from APNs (AppDelegate.RegisteredForRemoteNotifications).
        public string DeviceToken { get; private set; }

        // This device's settings are registered for the selected company; syncing runs while registered.
        private async Task Register(NotificationSettingsDto settings)
        {
            // Null settings end Unregistered with nothing saved. Otherwise the settings are stored
            // locally, after a server call only when a known token differs from the one they
            // carry.
            _state = State.Registering;
            if (settings != null)
            {
                if (DeviceToken != null && settings.DeviceToken != DeviceToken)
                {
                    settings.DeviceToken = DeviceToken;
                    await (await _api.GetInstance().ConfigureAwait(false)).SetNotificationSettingsAsync(settings).ConfigureAwait(false);
                }
                await _keyValueStore.SaveAsync(settings).ConfigureAwait(false);
            }
            _state = settings != null ? State.Registered : State.Unregistered;
            this.Log().Info($"Notification settings: {_state}.");
        }

        // Saves the user's choices for the selected company on the device and on the server.
        public async Task SaveAsync(NotificationSettingsDto settings)
        {
            // The semaphore keeps concurrent saves from interleaving their server and local
            // writes.
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                await (await _api.GetInstance().ConfigureAwait(false)).SetNotificationSettingsAsync(settings).ConfigureAwait(false);
                await _keyValueStore.SaveAsync(settings).ConfigureAwait(false);
                // CurrentSettings changes only after both writes succeed; a failed server call
                // leaves it and the local copy untouched.
                CurrentSettings = settings;
                _analyticsService.Track("NotificationSettingsSaved", ("heat", settings.HeatNotificationsEnabled.ToString()), ("health", settings.HealthNotificationsEnabled.ToString()));
            }
            finally
            {
                _semaphore.Release();
            }
            // This is raised after the semaphore is released, and only when the save did not
            // throw.
            OnSynchronized?.Invoke(this, EventArgs.Empty);
        }

        public async Task SetDeviceTokenAsync(string token)
        {
            DeviceToken = token;
            // The token is always remembered but pushed only while registered and when it differs.
            // A renewed token then triggers a full SaveAsync, while a token received before
            // registration waits for Register to apply it.
            if (_state == State.Registered && CurrentSettings != null && CurrentSettings.DeviceToken != token)
            {
                CurrentSettings.DeviceToken = token;
                await SaveAsync(CurrentSettings).ConfigureAwait(false);
            }
        }

        // Settings of the app's versions before the server kept them: taken over once, then removed.
        private async Task MigrateLegacySettingsAsync(NotificationSettingsDto settings)
        {
            if (!await _legacyNotificationSettingService.HasLegacySettingsAsync().ConfigureAwait(false)) return;
            settings.SoundsEnabled = _legacyNotificationSettingService.EnableSound;
            settings.PingByCellNumberSoundEnabled = _legacyNotificationSettingService.EnableCowSound;
            settings.LocalVibrationNotifications = _legacyNotificationSettingService.EnableVibration;
            settings.UseTimeWindow = _legacyNotificationSettingService.NotificationsTimeslotEnable;
            // Local hours become UTC hours using today's offset: a 22:00 start at UTC+2 gives 20.
            if (_legacyNotificationSettingService.NotificationsTimeslotStart is TimeSpan start) settings.NotificationTimeWindowStartUTC = DateTime.Today.Add(start).ToUniversalTime().Hour;
            if (_legacyNotificationSettingService.NotificationsTimeslotEnd is TimeSpan end) settings.NotificationTimeWindowEndUTC = DateTime.Today.Add(end).ToUniversalTime().Hour;
            this.Log().Info("Notification settings: legacy settings migrated.");
            // The purge runs only after copying, so the copy happens on the first call and later
            // calls return early.
            await _legacyNotificationSettingService.PurgeLegacySettings().ConfigureAwait(false);
        }

        private Task Unregister()
        {
            _state = State.Unregistering;
            _state = State.Unregistered;
            this.Log().Info("Notification settings: unregistered.");
            return Task.CompletedTask;
        }
    }

    public static class NotificationSettingsApiExtensions
    {
        /// <summary>
        /// The id is generated once and cached under InstallationId, so later calls return the same
        /// id.
        /// </summary>
        public static async Task<string> GetInstallationIdAsync() =>
            await BlobCache.UserAccount.GetOrFetchObject("InstallationId", () => Task.FromResult(Guid.NewGuid().ToString("N")));

        // GET /private/notificationsettings: this installation's settings for the selected company, if any.
        public static async Task<NotificationSettingsDto> GetNotificationSettingsAsync(this IIBradaRioService api)
        {
            var installationId = await GetInstallationIdAsync().ConfigureAwait(false);
            var all = await api.GetNotificationSettings().ConfigureAwait(false);
            // Null when the server returns no list or when no entry matches this installation.
            return all?.FirstOrDefault(s => s.AzureInstallationId == installationId);
        }

        // POST when the server does not know the settings yet (keeping the id it gives), PUT otherwise.
        public static async Task SetNotificationSettingsAsync(this IIBradaRioService api, NotificationSettingsDto settings)
        {
            settings.AzureInstallationId = settings.AzureInstallationId ?? await GetInstallationIdAsync().ConfigureAwait(false);
            // An empty ServerId marks settings the server has not seen; the id the POST returns is
            // written back so the next save uses PUT.
            if (settings.ServerId == Guid.Empty)
            {
                settings.ServerId = (await api.PostNotificationSettings(settings).ConfigureAwait(false)).ServerId;
            }
            else
            {
                await api.PutNotificationSettings(settings.ServerId.ToString(), settings).ConfigureAwait(false);
            }
        }
    }
}
