/*
 * iOS entry point that hands control to UIKit, which creates the class registered as AppDelegate.
 */
using Foundation;
using UIKit;

namespace BradaRio
{
    public class AppApplication
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void Main(string[] args)
        {
            UIApplication.Main(args, null, "AppDelegate");
        }
    }
}
