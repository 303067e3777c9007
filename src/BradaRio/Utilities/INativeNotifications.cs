/*
 * Declares platform notification hooks: Android channels by id, nullable enabled checks for all
 * notifications or one channel, and opening the native settings screens.
 */
using System.Collections.Generic;

namespace BradaRio.Utilities
{
    public interface INativeNotifications
    {
        IReadOnlyDictionary<string, NotificationChannel> AndroidNotificationChannels { get; }

        bool UsingAndroidNotificationChannels();

        void ShowNativeNotificationSettings();
        void ShowNativeNotificationChannelSettings(string channelId);

        bool? IsNotificationChannelEnabled(string channelId);
        bool? AreNotificationsEnabled();
    }
}
