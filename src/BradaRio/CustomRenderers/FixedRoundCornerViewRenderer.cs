/*
 * An iOS renderer deriving from RoundCornerViewRenderer that overrides the element-change hook for
 * NControlView elements and keeps no state of its own.
 */
using NControl.Controls;
using NControl.Controls.iOS;
using BradaRio.CustomControls;
using System.Runtime.CompilerServices;
using NControl.Abstractions;
using Xamarin.Forms.Platform.iOS;

namespace BradaRio.CustomRenderers
{
    internal class FixedRoundCornerViewRenderer : RoundCornerViewRenderer
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnElementChanged(ElementChangedEventArgs<NControlView> e)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FixedRoundCornerViewRenderer()
		{
		}
	}
}
