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

        // This device's settings are registered for the selected company; syncing runs while registered.
        private async Task Register(NotificationSettingsDto settings)
        {
            _state = State.Registering;
            if (settings != null)
            {
                await _keyValueStore.SaveAsync(settings).ConfigureAwait(false);
            }
            _state = settings != null ? State.Registered : State.Unregistered;
            this.Log().Info($"Notification settings: {_state}.");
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
        public static async Task<string> GetInstallationIdAsync() =>
            await BlobCache.UserAccount.GetOrFetchObject("InstallationId", () => Task.FromResult(Guid.NewGuid().ToString("N")));

        // GET /private/notificationsettings: this installation's settings for the selected company, if any.
        public static async Task<NotificationSettingsDto> GetNotificationSettingsAsync(this IIBradaRioService api)
        {
            var installationId = await GetInstallationIdAsync().ConfigureAwait(false);
            var all = await api.GetNotificationSettings().ConfigureAwait(false);
            return all?.FirstOrDefault(s => s.AzureInstallationId == installationId);
        }

        // POST when the server does not know the settings yet (keeping the id it gives), PUT otherwise.
        public static async Task SetNotificationSettingsAsync(this IIBradaRioService api, NotificationSettingsDto settings)
        {
            settings.AzureInstallationId = settings.AzureInstallationId ?? await GetInstallationIdAsync().ConfigureAwait(false);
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
