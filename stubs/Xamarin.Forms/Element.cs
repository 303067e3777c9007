// Stand-in for Xamarin.Forms (not served here): the element tree, views and layouts, written from the app's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using static Xamarin.Forms.BindableProperty;

namespace Xamarin.Forms;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ContentPropertyAttribute : Attribute
{
    public ContentPropertyAttribute(string name) { Name = name; }
    public string Name { get; }
}

public abstract class Element : BindableObject
{
    Element _parent;
    internal Dictionary<string, object> NameScope;

    public Element Parent
    {
        get => _parent;
        set
        {
            if (_parent == value) return;
            _parent = value;
            if (value != null) SetInheritedBindingContext(this, value.BindingContext);
            OnPropertyChanged();
        }
    }

    protected internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

    protected virtual void OnChildAdded(Element child)
    {
        child.Parent = this;
    }

    protected virtual void OnChildRemoved(Element child)
    {
        if (child.Parent == this) child.Parent = null;
    }

    protected override void OnBindingContextChanged()
    {
        foreach (var c in LogicalChildren.ToList()) SetInheritedBindingContext(c, BindingContext);
        base.OnBindingContextChanged();
    }

    internal void Adopt(Element oldChild, Element newChild)
    {
        if (oldChild != null) OnChildRemoved(oldChild);
        if (newChild != null) OnChildAdded(newChild);
    }

    // An ObservableCollection whose items become children of the owner.
    internal ObservableCollection<T> Owned<T>() where T : Element
    {
        var c = new ChildCollection<T>();
        c.CollectionChanged += (s, e) =>
        {
            if (e.OldItems != null) foreach (T o in e.OldItems) OnChildRemoved(o);
            if (e.NewItems != null) foreach (T n in e.NewItems) OnChildAdded(n);
            if (e.Action == NotifyCollectionChangedAction.Reset) foreach (var o in c.Removed) OnChildRemoved(o);
        };
        return c;
    }
}

class ChildCollection<T> : ObservableCollection<T>
{
    internal List<T> Removed = new List<T>();
    protected override void ClearItems() { Removed = this.ToList(); base.ClearItems(); }
}

public class ResourceDictionary : Dictionary<string, object> { }

public class FocusEventArgs : EventArgs { }

public abstract class Behavior : BindableObject { }

public abstract class Behavior<T> : Behavior where T : BindableObject
{
    /// <summary>
    /// No element in this stub has a Behaviors collection, so these hooks are never called;
    /// Xamarin.Forms calls them when a behavior is added to or removed from an element's Behaviors.
    /// </summary>
    protected virtual void OnAttachedTo(T bindable) { }
    protected virtual void OnDetachingFrom(T bindable) { }
}

public class VisualElement : Element
{
    public static readonly BindableProperty IsVisibleProperty = Of<VisualElement>(nameof(IsVisible), typeof(bool), true);
    ResourceDictionary _resources;
    bool _focused;

    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    public bool IsEnabled { get; set; } = true;
    public double Opacity { get; set; } = 1d;
    public double WidthRequest { get; set; } = -1d;
    public ResourceDictionary Resources => _resources ??= new ResourceDictionary();
    public event EventHandler<FocusEventArgs> Focused;

    /// <summary>
    /// Focused is raised only on the first call, because nothing in this stub clears the flag; in
    /// Xamarin.Forms an element that loses focus can raise Focused again.
    /// </summary>
    public bool Focus()
    {
        if (_focused) return true;
        _focused = true;
        Focused?.Invoke(this, new FocusEventArgs());
        return true;
    }

    /// <summary>
    /// Nothing in this stub calls OnSizeAllocated, since no layout pass runs; Xamarin.Forms calls
    /// it whenever the element is given a new size.
    /// </summary>
    protected virtual void OnSizeAllocated(double width, double height) { }
}

public class View : VisualElement
{
    public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    public LayoutOptions VerticalOptions { get; set; }
}

public abstract class Layout : View { }

[ContentProperty("Children")]
public abstract class Layout<T> : Layout where T : View
{
    ObservableCollection<T> _children;
    public IList<T> Children => _children ??= Owned<T>();
    protected internal override IEnumerable<Element> LogicalChildren => Children;
}

[ContentProperty("Content")]
public class ContentView : Layout
{
    public static readonly BindableProperty ContentProperty = Of<ContentView>(nameof(Content), typeof(View), changed: (b, o, n) => b.Adopt((Element)o, (Element)n));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    protected internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
}

public enum StackOrientation { Vertical, Horizontal }

public class StackLayout : Layout<View>
{
    public StackOrientation Orientation { get; set; }
}

// Row and column are attached properties the XAML sets; nothing is laid out.
public class Grid : Layout<View>
{
    public static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty RowSpanProperty = BindableProperty.Create("RowSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create("ColumnSpan", typeof(int), typeof(Grid), 1);
}

public static class NameScopeExtensions
{
    // The x:Name scope of the XAML that made `element` (or the nearest ancestor that has one).
    public static T FindByName<T>(this Element element, string name)
    {
        for (var e = element; e != null; e = e.Parent)
            if (e.NameScope != null) return e.NameScope.TryGetValue(name, out var o) ? (T)o : default;
        return default;
    }
}
