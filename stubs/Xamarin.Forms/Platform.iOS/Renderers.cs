// Stand-in for Xamarin.Forms.Platform.iOS (not served here): the renderer types and ExportRenderer the app's custom renderers name. Nothing is drawn or rendered.
using System;
using UIKit;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { }
    }
}

namespace Xamarin.Forms.Platform.iOS
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element { }

    public class VisualElementRenderer<TElement> : UIView where TElement : VisualElement
    {
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : UIView
    {
        /// <summary>
        /// Control is never set here, so it stays null; in Xamarin.Forms, SetNativeControl sets it.
        /// </summary>
        public TNativeView Control { get; }
    }

    public class EntryRenderer : ViewRenderer<Entry, UIView> { }

    public class SearchBarRenderer : ViewRenderer<SearchBar, UISearchBar> { }

    public class ButtonRenderer : ViewRenderer<Button, UIButton> { }
}
