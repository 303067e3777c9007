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

    public static void RegisterSingleton<T>(T instance) where T : class { lock (Types) Globals[typeof(T)] = instance; }

    // One instance per service (the global instance).
    public static T Get<T>() where T : class
    {
        lock (Types)
        {
            if (Globals.TryGetValue(typeof(T), out var g)) return (T)g;
            Scan();
            var impl = Types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (impl == null) return null;
            var o = (T)Activator.CreateInstance(impl, true);
            Globals[typeof(T)] = o;
            return o;
        }
    }

    public static T Resolve<T>() where T : class => Get<T>();
}

// Nothing in the app or its tests subscribes, so a message reaches no one.
public static class MessagingCenter
{
    public static void Send<TSender>(TSender sender, string message) where TSender : class { }
    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class { }
}

public class Command : ICommand
{
    readonly Action _execute;
    public Command(Action execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
    public event EventHandler CanExecuteChanged;
    public bool CanExecute(object parameter) => true;
    public void Execute(object parameter) => _execute();
}

public static class Device
{
    public const string iOS = "iOS";
    public static string RuntimePlatform => iOS;

    // Where BeginInvokeOnMainThread posts: inline until Forms.Init points it at UIApplication's main loop; a host may set it.
    public static Action<Action> MainThreadDispatcher { get; set; } = a => a();

    public static void BeginInvokeOnMainThread(Action action) => MainThreadDispatcher(action);
}

public struct Color
{
    public Color(double r, double g, double b, double a = 1) { R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); }
    static double Clamp(double v) => Math.Min(1, Math.Max(0, v));
    public double R { get; }
    public double G { get; }
    public double B { get; }
    public double A { get; }
    public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
    static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255d, g / 255d, b / 255d, a / 255d);

    // #rgb, #argb, #rrggbb, #aarrggbb (the leading # is optional); anything else is the default color.
    public static Color FromHex(string hex)
    {
        hex = hex?.Trim().TrimStart('#') ?? "";
        if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return default;
        var a = hex.Length == 8 ? (int)(v >> 24) : 255;
        return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, a);
    }
}

public enum LayoutAlignment { Start, Center, End, Fill }

public struct LayoutOptions
{
    public LayoutOptions(LayoutAlignment alignment) { Alignment = alignment; }
    public LayoutAlignment Alignment { get; }
    public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center);
}
