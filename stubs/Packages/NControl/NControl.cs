// Stand-in for NControl and NControl.Controls (not served here): the view and renderer types the app derives from; nothing is drawn.
using NControl.Abstractions;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

namespace NControl.Abstractions
{
    /// <summary>
    /// This is empty here, while NControl's NControlView offers Draw and touch overrides.
    /// </summary>
    public class NControlView : ContentView
    {
    }
}

namespace NControl.Controls
{
    public class RoundCornerView : NControlView
    {
    }
}

namespace NControl.iOS
{
    public class NControlViewRenderer : ViewRenderer<NControlView, UIView>
    {
    }
}

namespace NControl.Controls.iOS
{
    public class RoundCornerViewRenderer : NControl.iOS.NControlViewRenderer
    {
    }
}
