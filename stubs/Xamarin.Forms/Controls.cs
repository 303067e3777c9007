// Stand-in for Xamarin.Forms (not served here): the controls the app's pages and XAML use, written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;
using static Xamarin.Forms.BindableProperty;

namespace Xamarin.Forms;

public enum TextAlignment { Start, Center, End }
[Flags] public enum FontAttributes { None = 0, Bold = 1 }
public enum ScrollToPosition { MakeVisible, Center }

public class TextChangedEventArgs : EventArgs
{
    public TextChangedEventArgs(string newTextValue) { NewTextValue = newTextValue; }
    public string NewTextValue { get; }
}

public class Span : BindableObject
{
    public string Text { get; set; }
    public FontAttributes FontAttributes { get; set; }
}

public class FormattedString
{
    public IList<Span> Spans { get; } = new List<Span>();
}

public class Label : View
{
    public static readonly BindableProperty TextProperty = Of<Label>(nameof(Text), typeof(string));
    public static readonly BindableProperty FormattedTextProperty = Of<Label>(nameof(FormattedText), typeof(FormattedString));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
    public Color TextColor { get; set; }
    public double FontSize { get; set; } = 17;
    public TextAlignment HorizontalTextAlignment { get; set; }
    public TextAlignment VerticalTextAlignment { get; set; }
}

public class Button : View
{
    public static readonly BindableProperty CommandParameterProperty = Of<Button>(nameof(CommandParameter), typeof(object), changed: (b, o, n) => b.CanExecuteChanged(null, null));
    public static readonly BindableProperty CommandProperty = Of<Button>(nameof(Command), typeof(ICommand), changed: (b, o, n) =>
    {
        if (o is ICommand oc) oc.CanExecuteChanged -= b.CanExecuteChanged;
        if (n is ICommand nc) nc.CanExecuteChanged += b.CanExecuteChanged;
        b.CanExecuteChanged(null, null);
    });
    public string Text { get; set; }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public event EventHandler Clicked;
    void CanExecuteChanged(object s, EventArgs e) => IsEnabled = Command?.CanExecute(CommandParameter) ?? true;

    // A tap, as the device delivers it.
    public void SendClicked()
    {
        if (!IsEnabled) return;
        if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        Clicked?.Invoke(this, EventArgs.Empty);
    }
}

public abstract class InputView : View
{
    public static readonly BindableProperty TextProperty = Of<InputView>(nameof(Text), typeof(string), null, BindingMode.TwoWay,
        (b, o, n) => b.TextChanged?.Invoke(b, new TextChangedEventArgs((string)n)));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Placeholder { get; set; }
    public event EventHandler<TextChangedEventArgs> TextChanged;
}

public class Entry : InputView
{
    public bool IsPassword { get; set; }
}

public class SearchBar : InputView
{
    public ICommand SearchCommand { get; set; }
    /// <summary>
    /// Nothing in this stub raises SearchButtonPressed or runs SearchCommand, so neither ever
    /// fires; in Xamarin.Forms the keyboard's search key raises the event and executes
    /// SearchCommand.
    /// </summary>
    public event EventHandler SearchButtonPressed;
}

public class ActivityIndicator : View
{
    public bool IsRunning { get; set; }
}

public abstract class ImageSource : Element
{
    public static ImageSource FromFile(string file) => new FileImageSource { File = file };

    // Looked up in every loaded assembly; a missing image is a blank placeholder (a null stream).
    public static ImageSource FromResource(string resource)
    {
        // This stub takes the first loaded, non-dynamic assembly that lists the resource name,
        // while Xamarin.Forms, when no assembly is passed, looks only in the calling assembly.
        var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(resource));
        return new StreamImageSource { Resource = resource, Stream = () => asm?.GetManifestResourceStream(resource) };
    }

    /// <summary>
    /// Every string becomes a FileImageSource in this stub, URLs included; Xamarin.Forms turns an
    /// absolute URI whose scheme is not file into a UriImageSource instead.
    /// </summary>
    public static implicit operator ImageSource(string source) => FromFile(source);
}

public sealed class FileImageSource : ImageSource
{
    public string File { get; set; }
    public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
}

public sealed class StreamImageSource : ImageSource
{
    public Func<Stream> Stream { get; set; }
    public string Resource { get; set; }
}

public class Image : View
{
    public static readonly BindableProperty SourceProperty = Of<Image>(nameof(Source), typeof(ImageSource), changed: (b, o, n) => b.Adopt((Element)o, (Element)n));
    public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
}

public class Picker : View
{
    public static readonly BindableProperty ItemsSourceProperty = Of<Picker>(nameof(ItemsSource), typeof(IList), changed: (b, o, n) => b.Reselect());
    public static readonly BindableProperty SelectedIndexProperty = Of<Picker>(nameof(SelectedIndex), typeof(int), -1, BindingMode.TwoWay, (b, o, n) =>
        b.SelectedItem = (int)n < 0 ? null : b.Current[(int)n], (b, v) => Math.Min(Math.Max((int)v, -1), ((Picker)b).Current.Count - 1));
    public static readonly BindableProperty SelectedItemProperty = Of<Picker>(nameof(SelectedItem), typeof(object), null, BindingMode.TwoWay,
        (b, o, n) => b.SelectedIndex = b.Current.IndexOf(n));
    public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    IList Current => ItemsSource ?? Array.Empty<object>();
    void Reselect() => SelectedIndex = Current.IndexOf(SelectedItem);
}

public class TimePicker : View
{
    public static readonly BindableProperty TimeProperty = Of<TimePicker>(nameof(Time), typeof(TimeSpan), TimeSpan.Zero, BindingMode.TwoWay);
    public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
}

public class DataTemplate
{
    readonly Func<object> _factory;
    public DataTemplate(Func<object> loadTemplate) { _factory = loadTemplate; }
    public object CreateContent() => _factory();
}

public abstract class Cell : Element
{
    ObservableCollection<MenuItem> _contextActions;
    public IList<MenuItem> ContextActions => _contextActions ??= Owned<MenuItem>();

    protected override void OnBindingContextChanged()
    {
        foreach (var m in _contextActions ?? Enumerable.Empty<MenuItem>()) SetInheritedBindingContext(m, BindingContext);
        base.OnBindingContextChanged();
    }
}

[ContentProperty("View")]
public class ViewCell : Cell
{
    View _view;
    public View View { get => _view; set { Adopt(_view, value); _view = value; } }
    protected internal override IEnumerable<Element> LogicalChildren => _view == null ? Enumerable.Empty<Element>() : new[] { _view };
}

public class TextCell : Cell
{
    public static readonly BindableProperty TextProperty = Of<TextCell>(nameof(Text), typeof(string));
    public static readonly BindableProperty DetailProperty = Of<TextCell>(nameof(Detail), typeof(string));
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
}

public class ImageCell : TextCell
{
    public static readonly BindableProperty ImageSourceProperty = Of<ImageCell>(nameof(ImageSource), typeof(ImageSource));
    public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
}

public class Switch : View
{
    public static readonly BindableProperty IsToggledProperty = Of<Switch>(nameof(IsToggled), typeof(bool), false, BindingMode.TwoWay);
    public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
}

public class ItemTappedEventArgs : EventArgs
{
    public ItemTappedEventArgs(object item) { Item = item; }
    public object Item { get; }
}

public class SelectedItemChangedEventArgs : EventArgs
{
    public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
    public object SelectedItem { get; }
}

// One cell per item (from ItemTemplate, BindingContext = the item), rebuilt when the source changes.
public class ListView : View
{
    public static readonly BindableProperty ItemsSourceProperty = Of<ListView>(nameof(ItemsSource), typeof(IEnumerable), changed: (b, o, n) =>
    {
        if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= b.OnCollectionChanged;
        if (n is INotifyCollectionChanged nc) nc.CollectionChanged += b.OnCollectionChanged;
        b.Rebuild();
    });
    public static readonly BindableProperty ItemTemplateProperty = Of<ListView>(nameof(ItemTemplate), typeof(DataTemplate), changed: (b, o, n) => b.Rebuild());
    public static readonly BindableProperty SelectedItemProperty = Of<ListView>(nameof(SelectedItem), typeof(object), null, BindingMode.OneWayToSource,
        (b, o, n) => b.ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));
    public static readonly BindableProperty IsRefreshingProperty = Of<ListView>(nameof(IsRefreshing), typeof(bool), false, BindingMode.TwoWay);
    public static readonly BindableProperty RefreshCommandProperty = Of<ListView>(nameof(RefreshCommand), typeof(ICommand));
    readonly List<Cell> _cells = new List<Cell>();

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
    public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
    public bool IsPullToRefreshEnabled { get; set; }
    public bool HasUnevenRows { get; set; }
    public IReadOnlyList<Cell> TemplatedItems => _cells;
    public event EventHandler<ItemTappedEventArgs> ItemTapped;
    public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
    protected internal override IEnumerable<Element> LogicalChildren => _cells;
    List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();
    void OnCollectionChanged(object s, NotifyCollectionChangedEventArgs e) => Rebuild();

    void Rebuild()
    {
        foreach (var c in _cells) OnChildRemoved(c);
        _cells.Clear();
        foreach (var item in Items)
        {
            var content = ItemTemplate?.CreateContent();
            var cell = content == null ? new TextCell { Text = item?.ToString() } : content as Cell ?? new ViewCell { View = (View)content };
            cell.BindingContext = item;
            _cells.Add(cell);
            OnChildAdded(cell);
        }
    }

    // A tap on row `index`: the row becomes the selection, then ItemTapped is raised, as on the device.
    public void NotifyRowTapped(int index)
    {
        var item = Items[index];
        SelectedItem = item;
        ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
    }

    // A pull-to-refresh gesture.
    public void BeginRefresh()
    {
        IsRefreshing = true;
        if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null);
    }

    // Nothing is drawn, so there is nothing to scroll.
    public void ScrollTo(object item, ScrollToPosition position, bool animate) { }
}
