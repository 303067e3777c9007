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
        List = 8,
        Banner = 16,
    }

    [Flags]
    public enum UNAuthorizationOptions
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4,
        CarPlay = 8,
        CriticalAlert = 16,
        ProvidesAppNotificationSettings = 32,
        Provisional = 64,
    }

    [Flags]
    public enum UNNotificationActionOptions
    {
        None = 0,
        AuthenticationRequired = 1,
        Destructive = 2,
        Foreground = 4,
    }

    [Flags]
    public enum UNNotificationCategoryOptions
    {
        None = 0,
        CustomDismissAction = 1,
        AllowInCarPlay = 2,
    }

    public class UNNotificationAction : NSObject
    {
        public static UNNotificationAction FromIdentifier(string identifier, string title, UNNotificationActionOptions options) =>
            new UNNotificationAction { Identifier = identifier, Title = title, Options = options };

        public string Identifier { get; private set; }
        public string Title { get; private set; }
        public UNNotificationActionOptions Options { get; private set; }
    }

    public class UNNotificationCategory : NSObject
    {
        public static UNNotificationCategory FromIdentifier(string identifier, UNNotificationAction[] actions, string[] intentIdentifiers, UNNotificationCategoryOptions options) =>
            new UNNotificationCategory { Identifier = identifier, Actions = actions, IntentIdentifiers = intentIdentifiers, Options = options };

        public string Identifier { get; private set; }
        public UNNotificationAction[] Actions { get; private set; }
        public string[] IntentIdentifiers { get; private set; }
        public UNNotificationCategoryOptions Options { get; private set; }
        public override bool Equals(object obj) => obj is UNNotificationCategory other && other.Identifier == Identifier;
        public override int GetHashCode() => Identifier?.GetHashCode() ?? 0;
    }

    public class UNNotificationContent : NSObject
    {
        public NSDictionary UserInfo { get; set; } = new NSDictionary();
        public string Title { get; set; }
        public string Body { get; set; }
        public string CategoryIdentifier { get; set; }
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
        public bool IsDismissAction => ActionIdentifier == DismissActionIdentifier;
        public bool IsCustomAction => !IsDefaultAction && !IsDismissAction;
    }

    // Notifications reach the delegate only when the host (a test) calls Present or the delegate itself.
    // The user grants every authorization asked; the completions run off the main thread, as on iOS.
    public class UNUserNotificationCenter : NSObject
    {
        readonly List<UNNotification> _delivered = new List<UNNotification>();
        NSSet<UNNotificationCategory> _categories = new NSSet<UNNotificationCategory>();

        public static UNUserNotificationCenter Current { get; } = new UNUserNotificationCenter();

        public UNUserNotificationCenterDelegate Delegate { get; set; }

        public UNAuthorizationOptions AuthorizedOptions { get; private set; }

        public void RequestAuthorization(UNAuthorizationOptions options, Action<bool, NSError> completionHandler)
        {
            AuthorizedOptions |= options;
            Task.Run(() => completionHandler(true, null));
        }

        public void SetNotificationCategories(NSSet<UNNotificationCategory> categories) => _categories = categories;

        public void GetNotificationCategories(Action<NSSet<UNNotificationCategory>> completionHandler) => Task.Run(() => completionHandler(_categories));

        // Asks the delegate how to present the notification; shown ones stay delivered (in Notification Centre) until removed.
        public void Present(UNNotification notification)
        {
            Delegate?.WillPresentNotification(this, notification, presentation =>
            {
                if ((presentation & (UNNotificationPresentationOptions.Alert | UNNotificationPresentationOptions.Banner | UNNotificationPresentationOptions.List)) == 0) return;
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
