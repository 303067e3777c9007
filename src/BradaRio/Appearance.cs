/*
 * Holds shared accent and text colors as static fields, and a Configure hook that the app delegate
 * calls during launch.
 */
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

using BradaRio.Resources;

namespace BradaRio
{
    public static class Appearance
    {
        public static UIColor AccentColor;
        public static UIColor TextColor;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Configure()
        {
        }
    }
}
