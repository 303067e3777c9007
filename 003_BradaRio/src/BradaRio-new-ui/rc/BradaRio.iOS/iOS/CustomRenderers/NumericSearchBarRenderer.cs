using BradaRio.iOS.CustomRenderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using System.Runtime.CompilerServices;

namespace BradaRio.iOS.CustomRenderers
{
	public class NumericSearchBarRenderer : SearchBarRenderer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NumericSearchBarRenderer()
		{
		}
	}
}
