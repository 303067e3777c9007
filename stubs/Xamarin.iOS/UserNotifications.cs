// Stand-in for Xamarin.iOS UserNotifications (not served here): the notification center and its delegate, the service extension, written from their callers.
using System;
using Foundation;

namespace UserNotifications
{
    [Flags]
    public enum UNNotificationPresentationOptions
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4,
    }

    public class UNNotificationContent : NSObject
    {
        public NSDictionary UserInfo { get; set; } = new NSDictionary();
    }

    public class UNNotificationRequest : NSObject
    {
        public UNNotificationRequest(string identifier, UNNotificationContent content)
        {
            Identifier = identifier;
            Content = content;
        }

        public string Identifier { get; }

        public UNNotificationContent Content { get; }
    }

    public class UNNotification : NSObject
    {
        public UNNotification(UNNotificationRequest request)
        {
            Request = request;
        }

        public UNNotificationRequest Request { get; }
    }

    public class UNNotificationResponse : NSObject
    {
        public UNNotificationResponse(UNNotification notification, string actionIdentifier)
        {
            Notification = notification;
            ActionIdentifier = actionIdentifier;
        }

        public UNNotification Notification { get; }

        public string ActionIdentifier { get; }
    }

    // Notifications reach the delegate only when the host (a test) calls it through Current.Delegate.
    public class UNUserNotificationCenter : NSObject
    {
        public static UNUserNotificationCenter Current { get; } = new UNUserNotificationCenter();

        public UNUserNotificationCenterDelegate Delegate { get; set; }
    }

    public class UNUserNotificationCenterDelegate : NSObject
    {
        public virtual void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler) => completionHandler(UNNotificationPresentationOptions.None);

        public virtual void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler) => completionHandler();
    }

    // Delivers the content unchanged unless a subclass overrides it.
    public class UNNotificationServiceExtension : NSObject
    {
        public virtual void DidReceiveNotificationRequest(UNNotificationRequest request, Action<UNNotificationContent> contentHandler) => contentHandler(request.Content);
    }
}
