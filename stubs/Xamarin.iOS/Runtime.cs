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
        protected BaseWrapper(IntPtr handle, bool owns)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}

namespace CoreGraphics
{
    public struct CGPoint
    {
    }

    public struct CGRect
    {
        public CGRect(double x, double y, double width, double height)
        {
            (X, Y, Width, Height) = (x, y, width, height);
        }

        public static readonly CGRect Empty;

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
