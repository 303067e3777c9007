// Stand-in for Xamarin.iOS ObjCRuntime and CoreGraphics (not served here), written from their callers.
using System;

namespace ObjCRuntime
{
    public enum ArgumentSemantic
    {
        Assign = 0,
        Weak = 3,
    }

    public abstract class BaseWrapper
    {
        /// <summary>
        /// The handle and owns are dropped here; Xamarin.iOS's BaseWrapper keeps the handle.
        /// </summary>
        protected BaseWrapper(IntPtr handle, bool owns)
        {
        }
    }
}

namespace CoreGraphics
{
    public struct CGPoint
    {
    }

    public struct CGRect
    {
    }
}
