/*
 * A UIKit gesture recognizer that stores the view passed at construction in a read-only field and
 * overrides the began, moved, ended and cancelled touch callbacks.
 */
using BradaRio.CustomControls;
using BradaRio.iOS.Custom_Renderers;
using Foundation;
using UIKit;
using System.Runtime.CompilerServices;
using PCLDebug = System.Diagnostics.Debug;

namespace BradaRio.iOS.Custom_Renderers
{
	internal class TouchGestureRecognizer : UIGestureRecognizer
	{
		/// <summary>
		/// Set once in the constructor and never reassigned, because the field is readonly.
		/// </summary>
		private readonly UIView _parent;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TouchGestureRecognizer(UIView parent)
		{
			_parent = parent;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TouchesBegan(NSSet touches, UIEvent evt)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TouchesCancelled(NSSet touches, UIEvent evt)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TouchesEnded(NSSet touches, UIEvent evt)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TouchesMoved(NSSet touches, UIEvent evt)
		{
		}
	}
}
