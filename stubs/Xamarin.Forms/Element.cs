// Stand-in for Xamarin.Forms (not served here): the element tree, views and layouts, written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using static Xamarin.Forms.BindableProperty;
using System.Windows.Input;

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
            OnPropertyChanging();
            _parent = value;
            if (value != null) SetInheritedBindingContext(this, value.BindingContext);
            OnParentSet();
            OnPropertyChanged();
        }
    }

    protected internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
    protected virtual void OnParentSet() { }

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

public class ResourceDictionary : Dictionary<string, object>
{
    public ResourceDictionary() : base(StringComparer.Ordinal) { }
}

public class FocusEventArgs : EventArgs
{
    public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
    public VisualElement VisualElement { get; }
    public bool IsFocused { get; }
}

public abstract class Behavior : BindableObject
{
    protected Behavior(Type associatedType) { AssociatedType = associatedType; }
    protected Type AssociatedType { get; }
    internal void Attach(BindableObject o) => OnAttachedTo(o);
    internal void Detach(BindableObject o) => OnDetachingFrom(o);
    protected virtual void OnAttachedTo(BindableObject bindable) { }
    protected virtual void OnDetachingFrom(BindableObject bindable) { }
}

public abstract class Behavior<T> : Behavior where T : BindableObject
{
    protected Behavior() : base(typeof(T)) { }
    protected override void OnAttachedTo(BindableObject bindable) => OnAttachedTo((T)bindable);
    protected override void OnDetachingFrom(BindableObject bindable) => OnDetachingFrom((T)bindable);
    protected virtual void OnAttachedTo(T bindable) { }
    protected virtual void OnDetachingFrom(T bindable) { }
}

public class VisualElement : Element
{
    public static readonly BindableProperty IsVisibleProperty = Of<VisualElement>(nameof(IsVisible), typeof(bool), true);
    public static readonly BindableProperty IsEnabledProperty = Of<VisualElement>(nameof(IsEnabled), typeof(bool), true);
    public static readonly BindableProperty OpacityProperty = Of<VisualElement>(nameof(Opacity), typeof(double), 1d);
    public static readonly BindableProperty IsFocusedProperty = Of<VisualElement>(nameof(IsFocused), typeof(bool));
    ResourceDictionary _resources;
    IList<Behavior> _behaviors;

    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
    public double WidthRequest { get; set; } = -1d;
    public double HeightRequest { get; set; } = -1d;
    public Color BackgroundColor { get; set; }
    public bool IsFocused => (bool)GetValue(IsFocusedProperty);
    public double Width { get; private set; } = -1;
    public double Height { get; private set; } = -1;
    public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
    public event EventHandler<FocusEventArgs> Focused, Unfocused;

    public IList<Behavior> Behaviors
    {
        get
        {
            if (_behaviors != null) return _behaviors;
            var c = new ObservableCollection<Behavior>();
            c.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (Behavior b in e.OldItems) b.Detach(this);
                if (e.NewItems != null) foreach (Behavior b in e.NewItems) b.Attach(this);
            };
            return _behaviors = c;
        }
    }

    public bool Focus()
    {
        if (IsFocused) return true;
        SetValueCore(IsFocusedProperty, true, false);
        Focused?.Invoke(this, new FocusEventArgs(this, true));
        return true;
    }

    public void Unfocus()
    {
        if (!IsFocused) return;
        SetValueCore(IsFocusedProperty, false, false);
        Unfocused?.Invoke(this, new FocusEventArgs(this, false));
    }

    // Stands for the platform's layout pass: records the size and calls OnSizeAllocated.
    public void Layout(double width, double height)
    {
        if (width == Width && height == Height) return;
        Width = width; Height = height;
        OnSizeAllocated(width, height);
    }

    protected virtual void OnSizeAllocated(double width, double height) { }
}

public class View : VisualElement
{
    public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
    public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
    public Thickness Margin { get; set; }
}

public abstract class Layout : View
{
    public Thickness Padding { get; set; }
}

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
    public double Spacing { get; set; } = 6d;
}

public enum GridUnitType { Absolute, Star, Auto }

public struct GridLength
{
    public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
    public double Value { get; }
    public GridUnitType GridUnitType { get; }
    public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    public static GridLength Star => new GridLength(1, GridUnitType.Star);
    public static implicit operator GridLength(double value) => new GridLength(value);
}

public class RowDefinition : BindableObject { public GridLength Height { get; set; } = GridLength.Star; }
public class ColumnDefinition : BindableObject { public GridLength Width { get; set; } = GridLength.Star; }
public class RowDefinitionCollection : List<RowDefinition> { }
public class ColumnDefinitionCollection : List<ColumnDefinition> { }

public class Grid : Layout<View>
{
    public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
    public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
    public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
    public double RowSpacing { get; set; } = 6d;
    public double ColumnSpacing { get; set; } = 6d;
    public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
    public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
    public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
    public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
    public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
    public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
    public static int GetColumnSpan(BindableObject b) => (int)b.GetValue(ColumnSpanProperty);
    public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);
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
