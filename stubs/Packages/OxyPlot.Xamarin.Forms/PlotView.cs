// Stand-in for OxyPlot.Xamarin.Forms (not served here): PlotView with its bindable Model, the iOS renderer and Color.ToOxyColor; nothing is drawn.
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
    }

    public static class ExtensionMethods
    {
        public static OxyColor ToOxyColor(this Color color)
            => OxyColor.FromArgb(ToByte(color.A), ToByte(color.R), ToByte(color.G), ToByte(color.B));

        private static byte ToByte(double value) => (byte)System.Math.Round(System.Math.Clamp(value, 0, 1) * 255);
    }
}

namespace OxyPlot.Xamarin.Forms.Platform.iOS
{
    /// <summary>
    /// This renderer creates no native control, unlike the OxyPlot renderer, which hosts a native
    /// plot view drawing the bound model.
    /// </summary>
    public class PlotViewRenderer : ViewRenderer<PlotView, UIView>
    {
        public virtual void LayoutSubviews()
        {
        }
    }
}
