// Stand-in for Xamarin.iOS UIKit (not served here): the application, its launch and main loop, controllers and views, written from their callers. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Foundation;
using ReactiveUI;
using Splat;
using Splat.ModeDetection;

namespace UIKit
{
    public class UIApplication : NSObject
    {
        public static UIApplication SharedApplication { get; } = new UIApplication();

        public UIApplicationDelegate Delegate { get; private set; }

        public UIWindow KeyWindow { get; internal set; }

        public static NSString OpenSettingsUrlString { get; } = new NSString("app-settings:");

        readonly List<NSUrl> _openedUrls = new List<NSUrl>();

        // What the system was asked to open (Settings, a browser, ...), oldest first.
        public NSUrl[] OpenedUrls
        {
            get { lock (_openedUrls) { return _openedUrls.ToArray(); } }
        }

        public nint ApplicationIconBadgeNumber { get; set; }

        public double MinimumBackgroundFetchInterval { get; private set; } = double.MaxValue;

        public bool IsRegisteredForRemoteNotifications { get; private set; }

        public bool OpenUrl(NSUrl url)
        {
            // Nothing is opened here: an absolute URL is only recorded in OpenedUrls and gives
            // true, where UIKit hands it to the system to open.
            if (!Uri.TryCreate(url?.AbsoluteString, UriKind.Absolute, out _)) return false;
            lock (_openedUrls) { _openedUrls.Add(url); }
            return true;
        }

        public void SetMinimumBackgroundFetchInterval(double minimumBackgroundFetchInterval) => MinimumBackgroundFetchInterval = minimumBackgroundFetchInterval;

        // The token comes from this machine (a SHA-256 of its name) and reaches the delegate on the main loop's next turn.
        public void RegisterForRemoteNotifications()
        {
            var token = NSData.FromArray(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName)));
            MainLoop.PostLater(() =>
            {
                IsRegisteredForRemoteNotifications = true;
                Delegate?.RegisteredForRemoteNotifications(this, token);
            });
        }

        // Becomes the main thread: creates the delegate registered (or named) as delegateClassName, launches it, then runs the main loop until the process ends.
        public static void Main(string[] args, string principalClassName, string delegateClassName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => typeof(UIApplicationDelegate).IsAssignableFrom(t) && (t.GetCustomAttribute<RegisterAttribute>()?.Name ?? t.Name) == delegateClassName);
            MainLoop.Run(() =>
            {
                // As ReactiveUI's iOS platform registration does on the device (which runs no test runner): reactive work for the main thread runs on this loop.
                ModeDetector.OverrideModeDetector(Mode.Run);
                RxApp.MainThreadScheduler = MainLoopScheduler.Instance;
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
        readonly List<UIView> _subviews = new List<UIView>();

        public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;

        public UIView[] Subviews => _subviews.ToArray();

        public void AddSubview(UIView view) => _subviews.Add(view);

        public NSLayoutYAxisAnchor TopAnchor { get; } = new NSLayoutYAxisAnchor();

        public NSLayoutXAxisAnchor LeadingAnchor { get; } = new NSLayoutXAxisAnchor();

        public UILayoutGuide LayoutMarginsGuide { get; } = new UILayoutGuide();
    }

    // Auto Layout: constraints are made and activated; nothing is laid out.
    public class UILayoutGuide : NSObject
    {
        public NSLayoutYAxisAnchor TopAnchor { get; } = new NSLayoutYAxisAnchor();

        public NSLayoutXAxisAnchor LeadingAnchor { get; } = new NSLayoutXAxisAnchor();
    }

    public class NSLayoutAnchor<AnchorType> : NSObject where AnchorType : NSObject
    {
        public NSLayoutConstraint ConstraintEqualTo(NSLayoutAnchor<AnchorType> anchor) => new NSLayoutConstraint();
    }

    public class NSLayoutXAxisAnchor : NSLayoutAnchor<NSLayoutXAxisAnchor>
    {
    }

    public class NSLayoutYAxisAnchor : NSLayoutAnchor<NSLayoutYAxisAnchor>
    {
    }

    public class NSLayoutConstraint : NSObject
    {
        public static void ActivateConstraints(NSLayoutConstraint[] constraints)
        {
        }
    }

    public class UISearchBar : UIView
    {
        public UIKeyboardType KeyboardType { get; set; }
    }

    public enum UIKeyboardType
    {
        NumberPad = 4,
    }

    public class UIEvent : NSObject
    {
    }

    // Touches reach a recognizer only when the host (a test) calls these.
    public class UIGestureRecognizer : NSObject
    {
        public virtual void TouchesBegan(NSSet touches, UIEvent evt)
        {
        }

        public virtual void TouchesMoved(NSSet touches, UIEvent evt)
        {
        }

        public virtual void TouchesEnded(NSSet touches, UIEvent evt)
        {
        }

        public virtual void TouchesCancelled(NSSet touches, UIEvent evt)
        {
        }
    }

    public class UIWindow : UIView
    {
        public UIViewController RootViewController { get; set; }

        public void MakeKeyAndVisible() => UIApplication.SharedApplication.KeyWindow = this;
    }

    public enum UIButtonType
    {
        RoundedRect = 1,
    }

    [Flags]
    public enum UIControlState
    {
        Normal = 0,
    }

    [Flags]
    public enum UIControlEvent : ulong
    {
        TouchUpInside = 1 << 6,
    }

    public class UIButton : UIView
    {
        public static UIButton FromType(UIButtonType type) => new UIButton();

        public event EventHandler TouchUpInside;

        // A tap reaches the button only when the host (a test) sends it.
        public void SendActionForControlEvents(UIControlEvent events)
        {
            if (events.HasFlag(UIControlEvent.TouchUpInside)) TouchUpInside?.Invoke(this, EventArgs.Empty);
        }

        public string CurrentTitle { get; private set; }

        /// <summary>
        /// forState is ignored and the title becomes CurrentTitle at once, unlike UIKit, where
        /// CurrentTitle is the title set for the button's current state.
        /// </summary>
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

        public UIModalPresentationStyle ModalPresentationStyle { get; set; }

        public UIViewController PresentedViewController { get; private set; }

        public UIViewController PresentingViewController { get; private set; }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewDidAppear(bool animated)
        {
        }

        public virtual void ViewWillDisappear(bool animated)
        {
        }

        public virtual void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
        {
            // Presenting while already presenting throws here; UIKit instead logs a warning and
            // leaves the controller already presented in place.
            if (PresentedViewController != null)
            {
                throw new InvalidOperationException("Attempt to present a view controller on one which is already presenting.");
            }
            PresentedViewController = viewControllerToPresent;
            viewControllerToPresent.PresentingViewController = this;
            // The view loads, ViewDidAppear runs and the completion runs before this call returns,
            // with no ViewWillAppear; UIKit calls these as the transition proceeds and runs the
            // completion after it ends.
            _ = viewControllerToPresent.View;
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
            }
            completionHandler?.Invoke();
        }
    }

    public class UINavigationController : UIViewController
    {
        /// <summary>
        /// The root controller is ignored here, unlike UIKit, which makes it the first controller
        /// on the navigation stack.
        /// </summary>
        public UINavigationController(UIViewController rootViewController)
        {
        }
    }
}
