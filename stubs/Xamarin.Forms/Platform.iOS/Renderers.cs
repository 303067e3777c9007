// Stand-in for Xamarin.Forms.Platform.iOS (not served here): renderers and ExportRenderer, written from the app's custom renderers. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UIKit;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.iOS
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        UIView NativeView { get; }
        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : UIView, IVisualElementRenderer where TElement : VisualElement
    {
        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public UIView NativeView => this;
        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : UIView
    {
        public TNativeView Control { get; private set; }
        protected void SetNativeControl(TNativeView uiview) => Control = uiview;
        protected virtual TNativeView CreateNativeControl() => null;

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null && CreateNativeControl() is TNativeView c) SetNativeControl(c);
            base.OnElementChanged(e);
        }
    }

    public class ViewRenderer : ViewRenderer<View, UIView> { }

    public class EntryRenderer : ViewRenderer<Entry, UIView>
    {
        protected override UIView CreateNativeControl() => new UIView();
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, UIView>
    {
        protected override UIView CreateNativeControl() => new UIView();
    }

    public class ButtonRenderer : ViewRenderer<Button, UIButton>
    {
        protected override UIButton CreateNativeControl() => UIButton.FromType(UIButtonType.System);

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null || Control == null) return;
            Control.SetTitle(e.NewElement.Text, UIControlState.Normal);
            Control.TouchUpInside += (s, a) => Element?.SendClicked();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Button.Text)) Control?.SetTitle(Element.Text, UIControlState.Normal);
        }
    }

    public static class Platform
    {
        static readonly Dictionary<Type, Type> Defaults = new Dictionary<Type, Type>
        {
            [typeof(Entry)] = typeof(EntryRenderer), [typeof(SearchBar)] = typeof(SearchBarRenderer), [typeof(Button)] = typeof(ButtonRenderer), [typeof(View)] = typeof(ViewRenderer)
        };

        // The renderer [assembly: ExportRenderer] names for the element's type (or its nearest base), given the element.
        public static IVisualElementRenderer CreateRenderer(VisualElement element)
        {
            var exports = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).ToList();
            for (var t = element.GetType(); t != null; t = t.BaseType)
            {
                var handler = exports.FirstOrDefault(x => x.Handler == t)?.Target ?? (Defaults.TryGetValue(t, out var d) ? d : null);
                if (handler == null) continue;
                var r = (IVisualElementRenderer)Activator.CreateInstance(handler, true);
                r.SetElement(element);
                return r;
            }
            return null;
        }
    }
}
