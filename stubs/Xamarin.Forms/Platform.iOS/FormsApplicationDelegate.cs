// Stand-in for Xamarin.Forms.Platform.iOS (not served here): Forms.Init and FormsApplicationDelegate, written from the app's AppDelegate.
using System;
using Foundation;
using UIKit;

namespace Xamarin.Forms
{
    public static class Forms
    {
        // Device.BeginInvokeOnMainThread now posts to UIApplication's main loop.
        public static void Init() => Device.MainThreadDispatcher = a => UIApplication.SharedApplication.BeginInvokeOnMainThread(a);
    }
}

namespace Xamarin.Forms.Platform.iOS
{
    public class FormsApplicationDelegate : UIApplicationDelegate
    {
        Application _application;
        UIWindow _window;

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) ShowMainPage(); };
        }

        public override bool FinishedLaunching(UIApplication uiApplication, NSDictionary launchOptions)
        {
            if (_application == null) throw new InvalidOperationException("You MUST call Xamarin.Forms.iOS.LoadApplication (Application) before calling base.FinishedLaunching (...);");
            _window = new UIWindow();
            ShowMainPage();
            _window.MakeKeyAndVisible();
            return true;
        }

        void ShowMainPage()
        {
            if (_window == null) return;
            var page = _application.MainPage;
            // The window gets only an empty view controller carrying the page's title, so no page
            // content is rendered; the Xamarin.Forms delegate builds a renderer for the page.
            _window.RootViewController = page == null ? null : new UIViewController { Title = page.Title };
            page?.SendAppearing();
        }
    }
}
