/*
 * iOS implementation of INativeNotifications. There are no notification channels, so the channel
 * queries return false or null; the notification state and the settings page come from
 * UIApplication.
 */
using System.Collections.Generic;
using BradaRio.Utilities;
using BradaRio.Infrastructure.iOS;
using Foundation;
using UIKit;

namespace BradaRio.Utilities
{
    public class NativeNotifications : INativeNotifications
    {
        // iOS has no notification channels.
        public IReadOnlyDictionary<string, NotificationChannel> AndroidNotificationChannels { get; } = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// False here, since the dictionary is always empty.
        /// </summary>
        public bool UsingAndroidNotificationChannels() => AndroidNotificationChannels.Count > 0;

        /// <summary>
        /// Null for every channel id, because no channel is ever found.
        /// </summary>
        public bool? IsNotificationChannelEnabled(string channelId) =>
            AndroidNotificationChannels.TryGetValue(channelId, out var channel) ? !channel.Is(ChannelSoundSettingMode.Off) : null;

        /// <summary>
        /// Reports whether the app is registered for remote notifications.
        /// </summary>
        public bool? AreNotificationsEnabled() => UIApplication.SharedApplication.IsRegisteredForRemoteNotifications;

        public void ShowNativeNotificationSettings()
        {
            // Opens this app's page in the iOS Settings app.
            UIApplication.SharedApplication.OpenUrl(new NSUrl(UIApplication.OpenSettingsUrlString));
        }

        public void ShowNativeNotificationChannelSettings(string channelId)
        {
            // Not needed for iOS
        }
    }
}
