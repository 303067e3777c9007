namespace BradaRio.Utilities
{
    public interface INativeNotifications
    {
        bool UsingAndroidNotificationChannels();

        void ShowAndroidNotificationSettings();
        void ShowAndroidNotificationChannelSettings(string channelId);

        bool? IsNotificationChannelEnabled(string channelId);
        bool? AreNotificationsEnabled();
    }
}
