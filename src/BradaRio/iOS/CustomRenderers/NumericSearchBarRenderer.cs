/*
 * Gives NumericSearchBar a number pad keyboard by setting the native control's keyboard type after
 * the base renderer has run.
 */
using BradaRio.iOS.CustomRenderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using System.Runtime.CompilerServices;

[assembly: ExportRenderer(typeof(BradaRio.CustomControls.NumericSearchBar), typeof(NumericSearchBarRenderer))]
namespace BradaRio.iOS.CustomRenderers
{
	public class NumericSearchBarRenderer : SearchBarRenderer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
		{
			base.OnElementChanged(e);
			// Control can be null here, so the keyboard is set only when a native control exists.
			if (Control != null)
			{
				Control.KeyboardType = UIKeyboardType.NumberPad;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NumericSearchBarRenderer()
		{
		}
	}
}
