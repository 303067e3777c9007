/*
 * Hosts the forms app on iOS and routes platform events into it. FinishedLaunching creates the
 * App, then configures appearance, notifications and background fetch, and starts App Center.
 * Notifications arrive through several UIKit callbacks and through the notification-center
 * delegate; each path ends in ProcessNotification or NavigateFromNotification, which turn an
 * action or type into a goal for App.ForceCurrentPage. The lifecycle callbacks keep
 * IsAppInForeground current, and that flag decides whether a raw received notification navigates.
 * Background fetches and remote notifications both trigger the registered background sync service
 * and report its outcome to iOS.
 */
using Acr.UserDialogs;

using BradaRio.Extensions;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;

using Foundation;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Plugin.Connectivity;
using Plugin.DeviceInfo;

using ReactiveUI;

using Splat;

using System;

using UIKit;

using UserNotifications;

using Xamarin.Forms;

namespace BradaRio
{
    [Register("AppDelegate")]
    public class AppDelegate : global::Xamarin.Forms.Platform.iOS.FormsApplicationDelegate, IEnableLogger, IAppImportanceService
    {
        private static IFullLogger Log => Locator.Current.GetService<ILogManager>().GetLogger<AppDelegate>();

        /// <summary>
        /// Console logger for Splat; BaseSystem.Init registers it at Info level.
        /// </summary>
        public class ConsoleLogger : ILogger
        {
            private LogLevel _level;

            public void Write(string message, LogLevel logLevel)
            {
                // Filters by level: with Level set to Info, Debug messages are dropped and Info,
                // Warn, Error and Fatal are printed.
                if (logLevel >= _level)
                {
                    Console.WriteLine($"[{logLevel}] {message}");
                }
            }

            public void Write([System.ComponentModel.Localizable(false)] string message, [System.ComponentModel.Localizable(false)] Type type, LogLevel logLevel)
            {
                // Prefixes the source type's name, so a call from App logging "Page: sign in"
                // prints "App: Page: sign in".
                Write($"{type.Name}: {message}", logLevel);
            }

            /// <summary>
            /// The exception text is appended after the message and goes through the same level
            /// filter.
            /// </summary>
            public void Write(Exception exception, string message, LogLevel logLevel) => Write($"{message} {exception}", logLevel);

            public void Write(Exception exception, string message, Type type, LogLevel logLevel) => Write($"{message} {exception}", type, logLevel);

            public LogLevel Level
            {
                get
                {
                    return _level;
                }
                set
                {
                    _level = value;
                }
            }
        }

        /// <summary>
        /// Target for notification navigation; it is assigned only through the App setter during
        /// launch.
        /// </summary>
        private App _app;
        private bool mc;

        public override bool FinishedLaunching(UIApplication app, NSDictionary options)
        {
            global::Xamarin.Forms.Forms.Init();
            // The App instance is stored before notification setup further down this method, so a
            // launch notification can reach it.
            LoadApplication(App = new App());
            Appearance.Configure();
            InitializeNotification(app, options);
            InitializeBackgroundFetch();
            // The key is read from the configuration that BaseSystem.Init loads, and App's
            // constructor has already called Init by this point.
            Microsoft.AppCenter.AppCenter.Start(BaseSystem.Instance.Configuration["AppCenterSecret"], typeof(Analytics), typeof(Crashes));
            return base.FinishedLaunching(app, options);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeBackgroundFetch()
        {
            // iOS treats this as a minimum in seconds and may fetch less often.
            UIApplication.SharedApplication.SetMinimumBackgroundFetchInterval(global::BradaRio.App.MINIMUM_BACKGROUND_FETCH_INTERVAL_IOS);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void PerformFetch(UIKit.UIApplication application, Action<UIBackgroundFetchResult> completionHandler)
        {
            // With no sync service registered there is nothing to fetch, so iOS is told NoData at
            // once.
            var sync = Locator.Current.GetService<IBackgroundSyncService>();
            if (sync == null)
            {
                completionHandler(UIBackgroundFetchResult.NoData);
                return;
            }
            // The continuation calls the handler once, whatever the outcome: a faulted task
            // reports Failed, and any other outcome, including cancellation, reports NewData,
            // because only IsFaulted is checked.
            sync.Trigger().ContinueWith(t => completionHandler(t.IsFaulted ? UIBackgroundFetchResult.Failed : UIBackgroundFetchResult.NewData));
        }

        /// <summary>
        /// Write-only; FinishedLaunching uses it to store the App instance.
        /// </summary>
        private App App
        {
            set
            {
                _app = value;
            }
        }

        /// <summary>
        /// Starts false; activation and entering the foreground set it true, and entering the
        /// background sets it false.
        /// </summary>
        public bool IsAppInForeground { get; private set; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnActivated(UIApplication application)
        {
            IsAppInForeground = true;
            // Every activation clears the badge and all delivered notifications.
            ClearCurrentNotifications(application);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void WillEnterForeground(UIApplication application)
        {
            IsAppInForeground = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DidEnterBackground(UIApplication uiApplication)
        {
            IsAppInForeground = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
        {
            // The token bytes become lowercase hex; for example, bytes 0xAB 0x01 give "ab01".
            var token = Convert.ToHexString(deviceToken.ToArray()).ToLowerInvariant();
            LogHost.Default.Info($"Device token {token}");
            // Not awaited; if the settings service is not registered, the token is only logged.
            _ = Locator.Current.GetService<NotificationsSettingsService>()?.SetDeviceTokenAsync(token);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ReceivedLocalNotification(UIApplication application, UILocalNotification notification)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DidReceiveRemoteNotification(UIApplication application, NSDictionary userInfo, Action<UIBackgroundFetchResult> completionHandler)
        {
            // Handled like the other receive paths; then a fetch runs, and its result completes
            // this callback.
            ProcessNotification(userInfo, IsAppInForeground);
            PerformFetch(application, completionHandler);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ReceivedRemoteNotification(UIApplication application, NSDictionary userInfo)
        {
            ProcessNotification(userInfo, IsAppInForeground);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeNotification(UIApplication application, NSDictionary options)
        {
            RegisterNotificationCategories();
            RegisterNotificationDelegate();
            // Remote registration happens only after the user grants permission; the callback may
            // arrive off the main thread, so it is posted back to it.
            UNUserNotificationCenter.Current.RequestAuthorization(UNAuthorizationOptions.Alert | UNAuthorizationOptions.Badge | UNAuthorizationOptions.Sound,
                (granted, error) => { if (granted) application.BeginInvokeOnMainThread(RegisterForRemoteNotifications); });
            // When the app was launched by a remote notification, its payload is in the launch
            // options and is processed as not in the foreground, so it navigates.
            if (options?["UIApplicationLaunchOptionsRemoteNotificationKey"] is NSDictionary launchNotification)
            {
                ProcessNotification(launchNotification, false);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ClearCurrentNotifications(UIApplication application)
        {
            application.ApplicationIconBadgeNumber = 0;
            UNUserNotificationCenter.Current.RemoveAllDeliveredNotifications();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleNotification(UILocalNotification notification)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void NavigateFromNotification(string notificationType)
        {
            // Maps action identifiers to App goals, and any other value passes through unchanged:
            // "NOTIFICATION_ACTION_OPEN_HEAT" gives "Heat", while a payload type "Health" stays
            // "Health".
            var goal = notificationType switch
            {
                _notificationActionOpenHeatIdentifier => global::BradaRio.App.NotificationActionHeat,
                _notificationActionOpenHealthIdentifier => global::BradaRio.App.NotificationActionHealth,
                _notificationActionOpenSystemIdentifier => global::BradaRio.App.NotificationActionDevice,
                _ => notificationType,
            };
            // Analytics is optional; nothing is tracked when the service is not registered.
            Locator.Current.GetService<IAnalyticsService>()?.Track("NotificationOpened", ("type", goal));
            // If _app is still null, nothing runs; errors from the command are logged instead of
            // thrown.
            Device.BeginInvokeOnMainThread(() => _app?.ForceCurrentPage.Execute(goal).Subscribe(_ => { }, ex => LogHost.Default.Warn(ex, "Notification not opened")));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterForRemoteNotifications()
        {
            UIApplication.SharedApplication.RegisterForRemoteNotifications();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterNotificationCategories()
        {
            // Each category has one action that opens the app in the foreground; the category
            // identifier is the App goal name, and the action identifier is the constant that
            // NavigateFromNotification maps back to that goal.
            UNNotificationCategory Category(string type, string action, string title) => UNNotificationCategory.FromIdentifier(type,
                new[] { UNNotificationAction.FromIdentifier(action, title, UNNotificationActionOptions.Foreground) }, new string[0], UNNotificationCategoryOptions.None);
            UNUserNotificationCenter.Current.SetNotificationCategories(new NSSet<UNNotificationCategory>(
                Category(global::BradaRio.App.NotificationActionHeat, _notificationActionOpenHeatIdentifier, "Open heat list"),
                Category(global::BradaRio.App.NotificationActionHealth, _notificationActionOpenHealthIdentifier, "Open health list"),
                Category(global::BradaRio.App.NotificationActionDevice, _notificationActionOpenSystemIdentifier, "Open devices")));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterNotificationDelegate()
        {
            UNUserNotificationCenter.Current.Delegate = new NotificationDelegate(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessNotification(NSDictionary options, bool isInForeground)
        {
            // Reads the payload key shared with App; a payload without it is logged but does not
            // navigate.
            var type = options?[global::BradaRio.App.NotificationActionKey]?.ToString();
            LogHost.Default.Info($"Notification {type} (in foreground: {isInForeground})");
            // Taps and launch payloads are passed with false, so they navigate whenever a type is
            // present; raw receives navigate only when the app was not in the foreground.
            if (type != null && !isInForeground)
            {
                NavigateFromNotification(type);
            }
        }
        /// <summary>
        /// Notification-center delegate that keeps the AppDelegate so it can reuse its navigation
        /// methods.
        /// </summary>
        private class NotificationDelegate : UNUserNotificationCenterDelegate
        {
            private AppDelegate _parent;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public NotificationDelegate(AppDelegate app)
            {
                _parent = app;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void WillPresentNotification(UNUserNotificationCenter center, UNNotification notification, Action<UNNotificationPresentationOptions> completionHandler)
            {
                // Sound plays unless settings explicitly turn it off: a missing service or missing
                // settings gives null, and null != false is true.
                var sound = Locator.Current.GetService<NotificationsSettingsService>()?.CurrentSettings?.SoundsEnabled != false;
                completionHandler(UNNotificationPresentationOptions.Alert | UNNotificationPresentationOptions.Badge | (sound ? UNNotificationPresentationOptions.Sound : UNNotificationPresentationOptions.None));
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler)
            {
                // A tap on a category's action button carries the action identifier, while a plain
                // tap goes through the payload; a dismissal is neither and only completes.
                if (response.IsCustomAction)
                {
                    _parent.NavigateFromNotification(response.ActionIdentifier);
                }
                else if (response.IsDefaultAction)
                {
                    _parent.ProcessNotification(response.Notification.Request.Content.UserInfo, false);
                }
                // Called for every response type.
                completionHandler();
            }
        }

        /// <summary>
        /// The category registration and the switch in NavigateFromNotification both use these
        /// constants, so the two always match.
        /// </summary>
        private const string _notificationActionOpenHeatIdentifier = "NOTIFICATION_ACTION_OPEN_HEAT";
        private const string _notificationActionOpenHealthIdentifier = "NOTIFICATION_ACTION_OPEN_HEALTH";
        private const string _notificationActionOpenSystemIdentifier = "NOTIFICATION_ACTION_OPEN_SYSTEM";
    }
}
