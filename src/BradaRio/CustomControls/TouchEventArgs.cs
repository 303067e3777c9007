/*
 * Event data holding the TouchAction of a single touch, as passed to
 * ContentViewRoundedCorners.Touch.
 */
using System;

namespace BradaRio.CustomControls
{
    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs( TouchAction action )
        {
            Action = action;
        }

        public TouchAction Action { get; set; }
    }
}
