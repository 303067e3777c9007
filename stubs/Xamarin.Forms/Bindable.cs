// Stand-in for Xamarin.Forms (not served here): BindableObject, BindableProperty and bindings, written from the app's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms;

public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

public sealed class BindableProperty
{
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public string PropertyName { get; private set; }
    public Type ReturnType { get; private set; }
    public object DefaultValue { get; private set; }
    public BindingMode DefaultBindingMode { get; private set; }
    internal BindingPropertyChangedDelegate Changed;
    internal Func<BindableObject, object, object> Coerce;

    /// <summary>
    /// The declaring type is neither kept nor checked here, and a null name passes, where
    /// Xamarin.Forms throws ArgumentNullException for a null name, return type or declaring type.
    /// </summary>
    public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
    {
        if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
        return new BindableProperty
        {
            PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue,
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode, Changed = propertyChanged
        };
    }

    internal static BindableProperty Of<T>(string name, Type type, object defaultValue = null, BindingMode mode = BindingMode.OneWay, Action<T, object, object> changed = null,
        Func<BindableObject, object, object> coerce = null) where T : BindableObject
    {
        var p = Create(name, type, typeof(T), defaultValue, mode, changed == null ? null : (b, o, n) => changed((T)b, o, n));
        p.Coerce = coerce;
        return p;
    }

    internal static BindableProperty Find(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
            if (t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) is BindableProperty p) return p;
        return null;
    }
}

public abstract class BindableObject : INotifyPropertyChanged
{
    public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject),
        propertyChanged: (b, o, n) => b.OnBindingContextChangedCore());

    readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
    readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
    bool _contextInherited;

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler BindingContextChanged;

    public object BindingContext
    {
        get => GetValue(BindingContextProperty);
        set { _contextInherited = false; SetValue(BindingContextProperty, value); }
    }

    public object GetValue(BindableProperty property)
    {
        lock (_values) return _values.TryGetValue(property, out var v) ? v : property.DefaultValue;
    }

    public bool IsSet(BindableProperty property) { lock (_values) return _values.ContainsKey(property); }

    public void SetValue(BindableProperty property, object value)
    {
        if (_bindings.TryGetValue(property, out var b) && b.Mode != BindingMode.TwoWay && b.Mode != BindingMode.OneWayToSource && property != BindingContextProperty)
            RemoveBinding(property);
        SetValueCore(property, value, false);
    }

    /// <summary>
    /// Unlike Xamarin.Forms, no PropertyChanging event and no validateValue check run before the
    /// store; only the optional coerce step does.
    /// </summary>
    internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
    {
        if (property.Coerce != null) value = property.Coerce(this, value);
        object old;
        lock (_values)
        {
            var had = _values.TryGetValue(property, out old);
            if (!had) old = property.DefaultValue;
            if (Equals(old, value)) { if (!had) _values[property] = value; return; }
            _values[property] = value;
        }
        property.Changed?.Invoke(this, old, value);
        OnPropertyChanged(property.PropertyName);
        if (!fromBinding && _bindings.TryGetValue(property, out var b)) b.PushToSource();
    }

    public void SetBinding(BindableProperty targetProperty, BindingBase binding)
    {
        // Only a Binding works here: any other BindingBase fails the cast with
        // InvalidCastException, while Xamarin.Forms applies other binding kinds as well.
        RemoveBinding(targetProperty);
        var e = new BindingExpression(this, targetProperty, (Binding)binding);
        _bindings[targetProperty] = e;
        e.Apply();
    }

    public void RemoveBinding(BindableProperty property)
    {
        if (_bindings.Remove(property, out var e)) e.Detach();
    }

    public static void SetInheritedBindingContext(BindableObject bindable, object value)
    {
        if (bindable.IsSet(BindingContextProperty) && !bindable._contextInherited) return;
        bindable._contextInherited = true;
        bindable.SetValueCore(BindingContextProperty, value, true);
    }

    void OnBindingContextChangedCore()
    {
        foreach (var b in _bindings.Values.ToList()) if (b.Binding.Source == null) b.Apply();
        OnBindingContextChanged();
    }

    protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public abstract class BindingBase
{
    public BindingMode Mode { get; set; }
    public string StringFormat { get; set; }
}

public sealed class Binding : BindingBase
{
    /// <summary>
    /// A null or blank path is taken here as "." (the source itself), where Xamarin.Forms throws
    /// ArgumentNullException or ArgumentException.
    /// </summary>
    public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
    {
        Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
    }
    public string Path { get; set; }
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    public object Source { get; set; }
}

// One live binding: follows INotifyPropertyChanged along the path and writes back for TwoWay / OneWayToSource.
sealed class BindingExpression
{
    readonly BindableObject _target;
    readonly BindableProperty _property;
    internal readonly Binding Binding;
    internal readonly BindingMode Mode;
    readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
    readonly string[] _parts;
    bool _applying;

    public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
    {
        _target = target; _property = property; Binding = binding;
        Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
        var path = (binding.Path ?? ".").Trim();
        // Only dots split the path here. Xamarin.Forms supports indexer steps such as Items[0],
        // but they are not parsed here, so such a part finds no property and the binding resolves
        // as broken.
        _parts = path == "." || path == "" ? new string[0] : path.Split('.', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
    }

    object Source => Binding.Source ?? _target.BindingContext;

    public void Detach()
    {
        foreach (var (o, h) in _subs) o.PropertyChanged -= h;
        _subs.Clear();
    }

    // Walks the path; returns false when a link is null or missing. owner/last give the object and member holding the value.
    bool Resolve(out object value, out object owner, out string last)
    {
        Detach();
        value = Source; owner = null; last = null;
        for (int i = 0; i < _parts.Length; i++)
        {
            if (value == null) return false;
            owner = value; last = _parts[i];
            if (owner is INotifyPropertyChanged npc && Mode != BindingMode.OneTime)
            {
                var name = last;
                PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Apply(); };
                npc.PropertyChanged += h;
                _subs.Add((npc, h));
            }
            if (!TryGet(owner, last, out value)) return false;
        }
        return true;
    }

    static PropertyInfo Prop(Type t, string name) =>
        t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name == name && p.GetIndexParameters().Length == 0 && p.GetMethod?.IsPublic == true)
         .OrderBy(p => Depth(t, p.DeclaringType)).FirstOrDefault();

    static int Depth(Type t, Type d) { int n = 0; for (; t != null && t != d; t = t.BaseType) n++; return n; }

    static bool TryGet(object o, string part, out object value)
    {
        value = null;
        var p = Prop(o.GetType(), part);
        if (p == null) return false;
        value = p.GetValue(o);
        return true;
    }

    public void Apply()
    {
        if (_applying) return;
        var ok = Resolve(out var value, out _, out _);
        if (Mode == BindingMode.OneWayToSource) { PushToSource(); return; }
        object result;
        // There is no FallbackValue or TargetNullValue in this stub, so a broken path always
        // yields the property default, where Xamarin.Forms would first use a FallbackValue if one
        // is set.
        if (!ok) result = _property.DefaultValue;
        else
        {
            if (Binding.Converter != null) value = Binding.Converter.Convert(value, _property.ReturnType, Binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (Binding.StringFormat != null && value != null) value = string.Format(CultureInfo.CurrentUICulture, Binding.StringFormat, value);
            if (!TypeConversion.TryConvert(value, _property.ReturnType, out result)) return;
        }
        _applying = true;
        try { _target.SetValueCore(_property, result, true); }
        finally { _applying = false; }
    }

    public void PushToSource()
    {
        if (_applying || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) || _parts.Length == 0) return;
        if (!Resolve(out _, out var owner, out var last) && owner == null) return;
        if (owner == null) return;
        var value = _target.GetValue(_property);
        var p = owner.GetType().GetProperty(last, BindingFlags.Public | BindingFlags.Instance) ?? Prop(owner.GetType(), last);
        if (p?.SetMethod == null || !p.SetMethod.IsPublic) return;
        if (Binding.Converter != null) value = Binding.Converter.ConvertBack(value, p.PropertyType, Binding.ConverterParameter, CultureInfo.CurrentUICulture);
        if (!TypeConversion.TryConvert(value, p.PropertyType, out var converted)) return;
        _applying = true;
        try { p.SetValue(owner, converted); }
        finally { _applying = false; }
    }
}

public static class BindableObjectExtensions
{
    public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
        IValueConverter converter = null)
        => self.SetBinding(targetProperty, new Binding(path, mode, converter));
}

static class TypeConversion
{
    public static bool TryConvert(object value, Type type, out object result)
    {
        result = value;
        if (value == null) { if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) result = Activator.CreateInstance(type); return true; }
        if (type.IsInstanceOfType(value)) return true;
        var u = Nullable.GetUnderlyingType(type) ?? type;
        try
        {
            if (value is string s) { result = Xaml.XamlValues.FromString(s, u); return true; }
            if (u == typeof(string)) { result = value.ToString(); return true; }
            if (u.IsEnum) { result = Enum.ToObject(u, value); return true; }
            var op = u.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == u && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
            if (value is IConvertible) { result = System.Convert.ChangeType(value, u, CultureInfo.InvariantCulture); return true; }
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { }
        return false;
    }
}
