// Stand-in for Xamarin.Forms (not served here): DependencyService, MessagingCenter, Command, Device and the value types, written from the app's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public class DependencyAttribute : Attribute
{
    public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
    public Type Implementor { get; }
}

public enum DependencyFetchTarget { GlobalInstance, NewInstance }

// Implementations come from Register calls and from [assembly: Dependency(typeof(X))] in every loaded assembly.
public static class DependencyService
{
    static readonly List<Type> Types = new List<Type>();
    static readonly Dictionary<Type, object> Globals = new Dictionary<Type, object>();
    static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

    static void Scan()
    {
        foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (!Scanned.Add(a) || a.IsDynamic) continue;
            try { foreach (var d in a.GetCustomAttributes<DependencyAttribute>()) if (!Types.Contains(d.Implementor)) Types.Add(d.Implementor); }
            catch (Exception) { }
        }
    }

    public static void Register<T, TImpl>() where T : class where TImpl : class, T { lock (Types) { Types.Remove(typeof(TImpl)); Types.Insert(0, typeof(TImpl)); Globals.Remove(typeof(T)); } }
    public static void RegisterSingleton<T>(T instance) where T : class { lock (Types) Globals[typeof(T)] = instance; }

    public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
    {
        lock (Types)
        {
            if (fetchTarget == DependencyFetchTarget.GlobalInstance && Globals.TryGetValue(typeof(T), out var g)) return (T)g;
            Scan();
            var impl = Types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (impl == null) return null;
            var o = (T)Activator.CreateInstance(impl, true);
            if (fetchTarget == DependencyFetchTarget.GlobalInstance) Globals[typeof(T)] = o;
            return o;
        }
    }

    public static T Resolve<T>(DependencyFetchTarget fallbackFetchTarget = DependencyFetchTarget.GlobalInstance) where T : class => Get<T>(fallbackFetchTarget);
}

public static class MessagingCenter
{
    sealed class Sub { public object Subscriber, Source; public string Message; public Type Sender, Args; public Action<object, object> Callback; }
    static readonly List<Sub> Subs = new List<Sub>();

    static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> cb)
    {
        if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
        lock (Subs) Subs.Add(new Sub { Subscriber = subscriber, Message = message, Sender = sender, Args = args, Source = source, Callback = cb });
    }

    static void Raise(object sender, string message, Type senderType, Type argsType, object args)
    {
        List<Sub> hits;
        lock (Subs) hits = Subs.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType && (s.Source == null || s.Source == sender)).ToList();
        foreach (var s in hits)
        {
            bool live;
            lock (Subs) live = Subs.Contains(s);
            if (live) s.Callback(sender, args);
        }
    }

    static void Remove(object subscriber, string message, Type sender, Type args)
    {
        lock (Subs) Subs.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
    }

    public static void Send<TSender>(TSender sender, string message) where TSender : class => Raise(sender, message, typeof(TSender), null, null);
    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Raise(sender, message, typeof(TSender), typeof(TArgs), args);
    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class =>
        Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));
    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class =>
        Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), null);
    public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), typeof(TArgs));
}

public class Command : ICommand
{
    readonly Action<object> _execute;
    readonly Func<object, bool> _canExecute;
    public Command(Action<object> execute) : this(execute, null) { }
    public Command(Action execute) : this(o => execute()) { }
    public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }
    public Command(Action<object> execute, Func<object, bool> canExecute)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }
    public event EventHandler CanExecuteChanged;
    public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;
    public void Execute(object parameter) => _execute(parameter);
    public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

public static class Device
{
    public const string iOS = "iOS";
    public const string Android = "Android";
    public static string RuntimePlatform => iOS;

    // Where BeginInvokeOnMainThread posts: inline until Forms.Init points it at UIApplication's main loop; a host may set it.
    public static Action<Action> MainThreadDispatcher { get; set; } = a => a();

    public static void BeginInvokeOnMainThread(Action action) => MainThreadDispatcher(action);
}

public struct Color : IEquatable<Color>
{
    readonly bool _set;
    public Color(double r, double g, double b, double a = 1) { R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); _set = true; }
    static double Clamp(double v) => Math.Min(1, Math.Max(0, v));
    public double R { get; }
    public double G { get; }
    public double B { get; }
    public double A { get; }
    public bool IsDefault => !_set;
    public static Color Default => default(Color);
    public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
    public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255d, g / 255d, b / 255d, a / 255d);

    // #rgb, #argb, #rrggbb, #aarrggbb (the leading # is optional).
    public static Color FromHex(string hex)
    {
        hex = hex?.Trim().TrimStart('#') ?? "";
        if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return Default;
        var a = hex.Length == 8 ? (int)(v >> 24) : 255;
        return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, a);
    }

    public bool Equals(Color o) => _set == o._set && R == o.R && G == o.G && B == o.B && A == o.A;
    public override bool Equals(object obj) => obj is Color c && Equals(c);
    public override int GetHashCode() => HashCode.Combine(_set, R, G, B, A);
    public static bool operator ==(Color a, Color b) => a.Equals(b);
    public static bool operator !=(Color a, Color b) => !a.Equals(b);
    public override string ToString() => IsDefault ? "[Color: Default]" : $"[Color: A={A}, R={R}, G={G}, B={B}]";

    public static readonly Color Transparent = new Color(1, 1, 1, 0);
    public static readonly Color Black = FromRgb(0, 0, 0);
    public static readonly Color White = FromRgb(255, 255, 255);
    public static readonly Color Gray = FromRgb(128, 128, 128);
    public static readonly Color Red = FromRgb(255, 0, 0);
    public static readonly Color Green = FromRgb(0, 128, 0);
    public static readonly Color Blue = FromRgb(0, 0, 255);
}

public struct Thickness
{
    public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
    public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
    public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    public double Left { get; set; }
    public double Top { get; set; }
    public double Right { get; set; }
    public double Bottom { get; set; }
    public static implicit operator Thickness(double uniform) => new Thickness(uniform);
}

public enum LayoutAlignment { Start, Center, End, Fill }

public struct LayoutOptions
{
    public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
    public LayoutAlignment Alignment { get; }
    public bool Expands { get; }
    public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
    public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
    public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
    public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
    public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
    public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
    public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
    public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
}
