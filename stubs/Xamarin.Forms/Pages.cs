// Stand-in for Xamarin.Forms (not served here): Application, pages and navigation, written from the app's callers. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static Xamarin.Forms.BindableProperty;
using System.Threading.Tasks;

namespace Xamarin.Forms;

public class Application : Element
{
    Page _mainPage;

    public Application() { Current = this; }

    public static Application Current { get; set; }

    public Page MainPage
    {
        get => _mainPage;
        set
        {
            if (_mainPage == value) return;
            var old = _mainPage;
            old?.SendDisappearing();
            _mainPage = value;
            Adopt(old, value);
            OnPropertyChanged();
            // The new main page gets Appearing as soon as it is assigned, even before any window
            // exists; in Xamarin.Forms the platform sends Appearing once the page is actually
            // shown.
            value?.SendAppearing();
        }
    }

    protected internal override IEnumerable<Element> LogicalChildren => _mainPage == null ? Enumerable.Empty<Element>() : new[] { _mainPage };
}

// An alert a page asked for, listed in Page.PendingDialogs until answered with SetResult, as the device's user would.
public class AlertArguments
{
    public AlertArguments(string title, string message, string accept, string cancel) { Title = title; Message = message; Accept = accept; Cancel = cancel; }
    public string Title { get; }
    public string Message { get; }
    public string Accept { get; }
    public string Cancel { get; }
    public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
    public void SetResult(bool result) { lock (Page.PendingDialogs) Page.PendingDialogs.Remove(this); Result.TrySetResult(result); }
}

public class Page : VisualElement
{
    public static readonly List<object> PendingDialogs = new List<object>();
    public static readonly BindableProperty TitleProperty = Of<Page>(nameof(Title), typeof(string));
    bool _appeared;

    public Page() { Navigation = new NavigationProxy(this); }
    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public FileImageSource Icon { get; set; }
    public INavigation Navigation { get; }
    public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
    public event EventHandler Appearing, Disappearing;

    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    {
        var args = new AlertArguments(title, message, accept, cancel);
        lock (PendingDialogs) PendingDialogs.Add(args);
        return args.Result.Task;
    }

    protected virtual void OnAppearing() { }
    protected virtual void OnDisappearing() { }
    internal virtual IEnumerable<Page> VisibleChildren => Enumerable.Empty<Page>();

    public void SendAppearing()
    {
        if (_appeared) return;
        _appeared = true;
        OnAppearing();
        Appearing?.Invoke(this, EventArgs.Empty);
        foreach (var p in VisibleChildren.ToList()) p.SendAppearing();
    }

    public void SendDisappearing()
    {
        if (!_appeared) return;
        _appeared = false;
        foreach (var p in VisibleChildren.ToList()) p.SendDisappearing();
        OnDisappearing();
        Disappearing?.Invoke(this, EventArgs.Empty);
    }

    // A page switch inside this page: the old one disappears, the new one appears, if this page is on screen.
    internal void Switch(Page old, Page now)
    {
        if (!_appeared || old == now) return;
        old?.SendDisappearing();
        now?.SendAppearing();
    }
}

[ContentProperty("Content")]
public class ContentPage : Page
{
    public static readonly BindableProperty ContentProperty = Of<ContentPage>(nameof(Content), typeof(View), changed: (b, o, n) => b.Adopt((Element)o, (Element)n));
    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    protected internal override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
}

public interface INavigation
{
    IReadOnlyList<Page> NavigationStack { get; }
    IReadOnlyList<Page> ModalStack { get; }
    Task PushAsync(Page page);
    Task PushAsync(Page page, bool animated);
    Task<Page> PopAsync();
    Task<Page> PopAsync(bool animated);
    Task PopToRootAsync();
    Task PopToRootAsync(bool animated);
    Task<Page> PopModalAsync();
}

// A page's Navigation: the stack of the nearest NavigationPage above it (or itself); nothing here pushes a modal page.
// Without a NavigationPage, push and pop fail as they do on iOS.
sealed class NavigationProxy : INavigation
{
    readonly Page _owner;
    public NavigationProxy(Page owner) { _owner = owner; }

    NavigationPage Nav
    {
        get
        {
            for (Element e = _owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
            return null;
        }
    }

    NavigationPage Need => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on iOS, please use a NavigationPage.");
    public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? new List<Page>();
    public IReadOnlyList<Page> ModalStack => new List<Page>();
    public Task PushAsync(Page page) => PushAsync(page, true);
    public Task PushAsync(Page page, bool animated) { Need.Push(page); return Task.CompletedTask; }
    public Task<Page> PopAsync() => PopAsync(true);
    public Task<Page> PopAsync(bool animated) => Task.FromResult(Need.Pop());
    public Task PopToRootAsync() => PopToRootAsync(true);
    public Task PopToRootAsync(bool animated) { Need.PopToRoot(); return Task.CompletedTask; }
    public Task<Page> PopModalAsync() => throw new InvalidOperationException("PopModalAsync failed because the ModalStack is empty.");
}

public class NavigationPage : Page
{
    public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.Create("BackButtonTitle", typeof(string), typeof(NavigationPage));
    internal readonly List<Page> Stack = new List<Page>();

    public NavigationPage() { }
    public NavigationPage(Page root) { Push(root); }
    public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
    public Page CurrentPage => Stack.LastOrDefault();
    public Page RootPage => Stack.FirstOrDefault();
    protected internal override IEnumerable<Element> LogicalChildren => Stack.ToList();
    internal override IEnumerable<Page> VisibleChildren => Stack.Count == 0 ? Enumerable.Empty<Page>() : new[] { CurrentPage };

    internal void Push(Page page)
    {
        if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack.");
        var old = CurrentPage;
        Stack.Add(page);
        OnChildAdded(page);
        OnPropertyChanged(nameof(CurrentPage));
        Switch(old, page);
    }

    internal Page Pop()
    {
        if (Stack.Count <= 1) return null;
        var page = CurrentPage;
        Stack.RemoveAt(Stack.Count - 1);
        OnPropertyChanged(nameof(CurrentPage));
        Switch(page, CurrentPage);
        OnChildRemoved(page);
        return page;
    }

    internal void PopToRoot()
    {
        if (Stack.Count <= 1) return;
        var old = CurrentPage;
        var removed = Stack.Skip(1).ToList();
        Stack.RemoveRange(1, Stack.Count - 1);
        OnPropertyChanged(nameof(CurrentPage));
        Switch(old, CurrentPage);
        foreach (var p in removed) OnChildRemoved(p);
    }
}

public abstract class MultiPage<T> : Page where T : Page
{
    T _current;
    ObservableCollection<T> _children;

    protected MultiPage()
    {
        _children = Owned<T>();
        _children.CollectionChanged += (s, e) =>
        {
            if (_current == null || !_children.Contains(_current)) CurrentPage = _children.FirstOrDefault();
        };
    }

    public IList<T> Children => _children;
    public event EventHandler CurrentPageChanged;
    protected internal override IEnumerable<Element> LogicalChildren => _children;
    internal override IEnumerable<Page> VisibleChildren => _current == null ? Enumerable.Empty<Page>() : new Page[] { _current };

    public T CurrentPage
    {
        get => _current;
        set
        {
            if (_current == value) return;
            var old = _current;
            _current = value;
            OnPropertyChanged();
            Switch(old, value);
            OnCurrentPageChanged();
        }
    }

    protected virtual void OnCurrentPageChanged() => CurrentPageChanged?.Invoke(this, EventArgs.Empty);
}

public class TabbedPage : MultiPage<Page> { }

public class CarouselPage : MultiPage<ContentPage> { }

public class MasterDetailPage : Page
{
    Page _master, _detail;

    public bool IsPresented { get; set; }
    protected internal override IEnumerable<Element> LogicalChildren => new[] { _master, _detail }.Where(p => p != null);
    internal override IEnumerable<Page> VisibleChildren => LogicalChildren.Cast<Page>();

    public Page Master
    {
        get => _master;
        set { if (value?.Title == null) throw new InvalidOperationException("Title property must be set on Master page"); Replace(ref _master, value); }
    }

    public Page Detail { get => _detail; set => Replace(ref _detail, value); }

    void Replace(ref Page field, Page value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
    {
        if (field == value) return;
        var old = field;
        field = value;
        Adopt(old, value);
        OnPropertyChanged(name);
        Switch(old, value);
    }
}
