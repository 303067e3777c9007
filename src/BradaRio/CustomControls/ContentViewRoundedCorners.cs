/*
 * A ContentView that holds a CornerRadius value and a Touch event, which platform code raises
 * through OnTouch.
 */
using System;
using BradaRio.Utilities;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class ContentViewRoundedCorners : ContentView
    {
        static ContentViewRoundedCorners()
        {
            
        }
        public event EventHandler<TouchEventArgs> Touch;

        public float CornerRadius { get; set; }

        /// <summary>
        /// Public so that a renderer can forward touches; if nothing is subscribed, the call does
        /// nothing.
        /// </summary>
        public void OnTouch( TouchEventArgs e )
        {
            this.Touch?.Invoke( this, e );
        }
    }
}
