/*
 * The assembly attribute registers this iOS renderer for ContentViewRoundedCorners, so
 * Xamarin.Forms uses it for that control on iOS; both of its methods have empty bodies.
 */
using BradaRio.iOS.Custom_Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof( BradaRio.CustomControls.ContentViewRoundedCorners), typeof(ContentViewRoundedCornersRenderer))]
namespace BradaRio.iOS.Custom_Renderers
{
    class ContentViewRoundedCornersRenderer : VisualElementRenderer<ContentView>
    {
        protected override void OnElementChanged( ElementChangedEventArgs<ContentView> e )
        {
        }

        void HandleTap()
	    {
        }
    }
}
