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

        public class ConsoleLogger : ILogger
        {
            private LogLevel _level;

            public void Write(string message, LogLevel logLevel)
            {
                if (logLevel >= _level)
                {
                    Console.WriteLine($"[{logLevel}] {message}");
                }
            }

            public void Write([System.ComponentModel.Localizable(false)] string message, [System.ComponentModel.Localizable(false)] Type type, LogLevel logLevel)
            {
                Write($"{type.Name}: {message}", logLevel);
            }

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

        private App mb;
        private bool mc;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeBackgroundFetch()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void PerformFetch(UIKit.UIApplication application, Action<UIBackgroundFetchResult> completionHandler)
        {
        }

        private App App
        {
            set
            {
                mb = value;
            }
        }

        public bool IsAppInForeground { get; private set; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnActivated(UIApplication application)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void WillEnterForeground(UIApplication application)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DidEnterBackground(UIApplication uiApplication)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ReceivedLocalNotification(UIApplication application, UILocalNotification notification)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void DidReceiveRemoteNotification(UIApplication application, NSDictionary userInfo, Action<UIBackgroundFetchResult> completionHandler)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ReceivedRemoteNotification(UIApplication application, NSDictionary userInfo)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeNotification(UIApplication application, NSDictionary options)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ClearCurrentNotifications(UIApplication application)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleNotification(UILocalNotification notification)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void NavigateFromNotification(string notificationType)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterForRemoteNotifications()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterNotificationCategories()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterNotificationDelegate()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessNotification(NSDictionary options, bool isInForeground)
        {
        }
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
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler)
            {
            }
        }

        private const string _notificationActionOpenHeatIdentifier = "NOTIFICATION_ACTION_OPEN_HEAT";
        private const string _notificationActionOpenHealthIdentifier = "NOTIFICATION_ACTION_OPEN_HEALTH";
        private const string _notificationActionOpenSystemIdentifier = "NOTIFICATION_ACTION_OPEN_SYSTEM";
    }
}
