using Foundation;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(BradaRio.iOS.PlatformUtilities))]
[assembly: Dependency(typeof(BradaRio.iOS.NativeNavigation))]

namespace BradaRio.iOS
{
    // Opens links in the system browser.
    public class PlatformUtilities : Services.IPlatformUtilities
    {
        public void OpenBrowser(string url) => UIApplication.SharedApplication.OpenUrl(new NSUrl(url));
    }

    // Find my cow is a native screen shown over the Forms pages; OpenMain returns to them.
    internal class NativeNavigation : Services.INativeNavigation
    {
        UIViewController Root => UIApplication.SharedApplication.KeyWindow?.RootViewController;

        public void OpenFindMyCow()
        {
            // Presents only when nothing is already presented, so repeated calls do not stack
            // screens.
            if (Root != null && Root.PresentedViewController == null)
                Root.PresentViewController(new UIViewController { Title = Strings.Label_Menu_FindMyCow_Title }, true, null);
        }

        /// <summary>
        /// Does nothing when no screen is presented.
        /// </summary>
        public void OpenMain() => Root?.PresentedViewController?.DismissViewController(true, null);
    }
}
