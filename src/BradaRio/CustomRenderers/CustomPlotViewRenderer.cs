/*
 * An iOS OxyPlot renderer subclass whose layout pass defers to the base PlotViewRenderer; it adds
 * no state of its own.
 */
using CoreGraphics;
using OxyPlot.Xamarin.Forms;
using OxyPlot.Xamarin.Forms.Platform.iOS;
using BradaRio.CustomRenderers;
using System.Runtime.CompilerServices;

namespace BradaRio.CustomRenderers
{
	public class CustomPlotViewRenderer : PlotViewRenderer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void LayoutSubviews()
		{
			base.LayoutSubviews();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CustomPlotViewRenderer()
		{
		}
	}
}
