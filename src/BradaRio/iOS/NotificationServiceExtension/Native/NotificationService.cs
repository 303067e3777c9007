/*
 * Declares a notification service extension subclass that overrides nothing from its base.
 */
using Foundation;
using UserNotifications;

namespace BradaRio.iOS.NotificationServiceExtension.Native
{
    /// <summary>
    /// Exposes the class to Objective-C as NotificationService.
    /// </summary>
    [Register("NotificationService", true)]
    public class NotificationService : UNNotificationServiceExtension
    {
    }
}
