/*
 * An iOS renderer for Xamarin.Forms Entry controls, deriving from EntryRenderer and overriding its
 * element-change hook; it declares no fields.
 */
using BradaRio.CustomControls;
using BradaRio.CustomRenderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using System.Runtime.CompilerServices;

namespace BradaRio.CustomRenderers
{
	public class SoftkeyboardDisabledEntryRenderer : EntryRenderer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SoftkeyboardDisabledEntryRenderer()
		{
		}
	}
}
