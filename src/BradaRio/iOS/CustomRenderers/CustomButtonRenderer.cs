/*
 * An iOS Button renderer subclass that adds nothing to ButtonRenderer beyond a constructor.
 */
using Foundation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using BradaRio.iOS.CustomRenderers;
using System.Runtime.CompilerServices;

namespace BradaRio.iOS.CustomRenderers
{
	public class CustomButtonRenderer : ButtonRenderer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CustomButtonRenderer()
		{
		}
	}
}
