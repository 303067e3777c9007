using BradaRio.Utilities;
using BradaRio.Infrastructure.iOS;

namespace BradaRio.Utilities
{
    public class NativeNotifications : INativeNotifications
    {
        public void ShowAndroidNotificationSettings()
        {
        }

        public void ShowAndroidNotificationChannelSettings(string channelId)
        {
            // Not needed for iOS
        }
    }
}
