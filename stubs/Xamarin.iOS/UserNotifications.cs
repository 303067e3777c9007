// Stand-in for Xamarin.iOS UserNotifications (not served here): the notification center and its delegate, the service extension, written from their callers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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

    [Flags]
    public enum UNAuthorizationOptions
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4,
    }

    [Flags]
    public enum UNNotificationActionOptions
    {
        None = 0,
        Foreground = 4,
    }

    [Flags]
    public enum UNNotificationCategoryOptions
    {
        None = 0,
    }

    // Nothing here reads a category or its actions back (the system would show them with a notification).
    public class UNNotificationAction : NSObject
    {
        public static UNNotificationAction FromIdentifier(string identifier, string title, UNNotificationActionOptions options) => new UNNotificationAction();
    }

    public class UNNotificationCategory : NSObject
    {
        public static UNNotificationCategory FromIdentifier(string identifier, UNNotificationAction[] actions, string[] intentIdentifiers, UNNotificationCategoryOptions options) =>
            new UNNotificationCategory();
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

        public static NSString DefaultActionIdentifier { get; } = new NSString("com.apple.UNNotificationDefaultActionIdentifier");
        public static NSString DismissActionIdentifier { get; } = new NSString("com.apple.UNNotificationDismissActionIdentifier");

        public bool IsDefaultAction => ActionIdentifier == DefaultActionIdentifier;
        public bool IsCustomAction => !IsDefaultAction && ActionIdentifier != DismissActionIdentifier;
    }

    // Notifications reach the delegate only when the host (a test) calls Present or the delegate itself.
    // The user grants every authorization asked; the completions run off the main thread, as on iOS.
    public class UNUserNotificationCenter : NSObject
    {
        readonly List<UNNotification> _delivered = new List<UNNotification>();

        public static UNUserNotificationCenter Current { get; } = new UNUserNotificationCenter();

        public UNUserNotificationCenterDelegate Delegate { get; set; }

        public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler) => Task.Run(() => completionHandler(true, null));

        public void SetNotificationCategories(NSSet<UNNotificationCategory> categories)
        {
        }

        // Asks the delegate how to present the notification; shown ones stay delivered (in Notification Centre) until removed.
        public void Present(UNNotification notification)
        {
            Delegate?.WillPresentNotification(this, notification, presentation =>
            {
                if ((presentation & UNNotificationPresentationOptions.Alert) == 0) return;
                lock (_delivered) { _delivered.Add(notification); }
            });
        }

        public void GetDeliveredNotifications(Action<UNNotification[]> completionHandler)
        {
            UNNotification[] delivered;
            lock (_delivered) { delivered = _delivered.ToArray(); }
            Task.Run(() => completionHandler(delivered));
        }

        public void RemoveAllDeliveredNotifications()
        {
            // The list is cleared before this returns; on iOS the removal runs asynchronously on
            // another thread.
            lock (_delivered) { _delivered.Clear(); }
        }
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
