// Stand-in for Xamarin.iOS UIKit (not served here): the application, its launch and main loop, controllers and views, written from their callers. Nothing is drawn.
using System;
using System.Linq;
using System.Reflection;
using Foundation;

namespace UIKit
{
    public class UIApplication : NSObject
    {
        public static UIApplication SharedApplication { get; } = new UIApplication();

        public UIApplicationDelegate Delegate { get; private set; }

        public UIWindow KeyWindow { get; internal set; }

        // Becomes the main thread: creates the delegate registered (or named) as delegateClassName, launches it, then runs the main loop until the process ends.
        public static void Main(string[] args, string principalClassName, string delegateClassName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => typeof(UIApplicationDelegate).IsAssignableFrom(t) && (t.GetCustomAttribute<RegisterAttribute>()?.Name ?? t.Name) == delegateClassName);
            MainLoop.Run(() =>
            {
                var app = SharedApplication;
                app.Delegate = (UIApplicationDelegate)Activator.CreateInstance(type);
                app.Delegate.FinishedLaunching(app, new NSDictionary());
                app.Delegate.OnActivated(app);
            });
        }
    }

    public class UIApplicationDelegate : NSObject
    {
        public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) => true;

        public virtual void OnActivated(UIApplication application)
        {
        }

        public virtual void WillEnterForeground(UIApplication application)
        {
        }

        public virtual void DidEnterBackground(UIApplication application)
        {
        }

        // Background fetch and notifications reach the delegate only when the host calls these.
        public virtual void PerformFetch(UIApplication application, Action<UIBackgroundFetchResult> completionHandler) => completionHandler(UIBackgroundFetchResult.NoData);

        public virtual void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
        {
        }

        public virtual void ReceivedLocalNotification(UIApplication application, UILocalNotification notification)
        {
        }

        public virtual void ReceivedRemoteNotification(UIApplication application, NSDictionary userInfo)
        {
        }

        public virtual void DidReceiveRemoteNotification(UIApplication application, NSDictionary userInfo, Action<UIBackgroundFetchResult> completionHandler) => completionHandler(UIBackgroundFetchResult.NoData);
    }

    public enum UIBackgroundFetchResult
    {
        NewData,
        NoData,
        Failed,
    }

    public class UILocalNotification : NSObject
    {
    }

    public class UIView : NSObject
    {
        public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
    }

    public class UIWindow : UIView
    {
        public UIViewController RootViewController { get; set; }

        public void MakeKeyAndVisible() => UIApplication.SharedApplication.KeyWindow = this;
    }

    public enum UIButtonType
    {
        Custom,
        System,
        RoundedRect = System,
    }

    [Flags]
    public enum UIControlState
    {
        Normal = 0,
    }

    public class UIButton : UIView
    {
        public static UIButton FromType(UIButtonType type) => new UIButton();

        public event EventHandler TouchUpInside;

        public string CurrentTitle { get; private set; }

        public void SetTitle(string title, UIControlState forState) => CurrentTitle = title;
    }

    public class UIColor : NSObject
    {
    }

    public struct UIOffset
    {
    }

    public enum UIModalPresentationStyle
    {
        FullScreen = 0,
        Automatic = -2,
    }

    public class UINavigationItem : NSObject
    {
        public string Title { get; set; }
    }

    public class UIViewController : NSObject
    {
        UIView _view;

        public UIView View
        {
            get
            {
                if (_view == null)
                {
                    _view = new UIView();
                    ViewDidLoad();
                }
                return _view;
            }
        }

        public string Title { get; set; }

        public UINavigationItem NavigationItem { get; } = new UINavigationItem();

        public UIModalPresentationStyle ModalPresentationStyle { get; set; } = UIModalPresentationStyle.Automatic;

        public UIViewController PresentedViewController { get; private set; }

        public UIViewController PresentingViewController { get; private set; }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear(bool animated)
        {
        }

        public virtual void ViewDidAppear(bool animated)
        {
        }

        public virtual void ViewWillDisappear(bool animated)
        {
        }

        public virtual void ViewDidDisappear(bool animated)
        {
        }

        public virtual void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
        {
            if (PresentedViewController != null)
            {
                throw new InvalidOperationException("Attempt to present a view controller on one which is already presenting.");
            }
            PresentedViewController = viewControllerToPresent;
            viewControllerToPresent.PresentingViewController = this;
            _ = viewControllerToPresent.View;
            viewControllerToPresent.ViewWillAppear(animated);
            viewControllerToPresent.ViewDidAppear(animated);
            completionHandler?.Invoke();
        }

        public virtual void DismissViewController(bool animated, Action completionHandler)
        {
            var presenter = PresentedViewController != null ? this : PresentingViewController;
            var presented = presenter?.PresentedViewController;
            if (presented != null)
            {
                presented.ViewWillDisappear(animated);
                presenter.PresentedViewController = null;
                presented.PresentingViewController = null;
                presented.ViewDidDisappear(animated);
            }
            completionHandler?.Invoke();
        }
    }

    public class UINavigationController : UIViewController
    {
        public UINavigationController(UIViewController rootViewController)
        {
            ViewControllers = new[] { rootViewController };
        }

        public UIViewController[] ViewControllers { get; private set; }
    }
}
