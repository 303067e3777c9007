// Stand-in for Xamarin.Forms.Xaml (not served here): the run-time XAML loader behind the generated InitializeComponent, written from the app's pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml;

/// <summary>
/// Only Compile is defined here; Xamarin.Forms also has Skip, which leaves a page's XAML to be
/// loaded at run time.
/// </summary>
[Flags] public enum XamlCompilationOptions { Compile = 2 }

// The XAML is loaded at run time here, whatever a page asks.
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
public sealed class XamlCompilationAttribute : Attribute
{
    public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
}

public class XamlParseException : Exception
{
    public XamlParseException(string message, IXmlLineInfo info = null, Exception inner = null)
        : base(info?.HasLineInfo() == true ? $"Position {info.LineNumber}:{info.LinePosition}. {message}" : message, inner) { }
}

public static class Extensions
{
    public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
    {
        var root = XDocument.Parse(xaml, LoadOptions.SetLineInfo).Root;
        new XamlLoader(view).Apply(view, root, new Dictionary<string, object>());
        return view;
    }
}

public static class XamlValues
{
    // Converts an attribute's text to the member's type, as Xamarin.Forms' type converters do.
    public static object FromString(string s, Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (t == typeof(string) || t == typeof(object)) return s;
        if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
        if (t == typeof(bool)) return bool.Parse(s);
        if (t == typeof(LayoutOptions)) return t.GetField(s.Replace(t.Name + ".", ""), BindingFlags.Public | BindingFlags.Static)?.GetValue(null) ?? throw new FormatException($"Unknown {t.Name} {s}");
        var op = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType == typeof(string));
        if (op != null) return op.Invoke(null, new object[] { s });
        if (typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        throw new FormatException($"Cannot convert \"{s}\" to {t}");
    }
}

sealed class XamlLoader
{
    const string FormsNs = "http://xamarin.com/schemas/2014/forms";
    const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
    static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
    readonly object _root;
    readonly List<ResourceDictionary> _resources = new List<ResourceDictionary>();

    public XamlLoader(object root) { _root = root; }
    XamlLoader Fork() { var l = new XamlLoader(_root); l._resources.AddRange(_resources); return l; }
    static Assembly Load(AssemblyName name) { try { return Assembly.Load(name); } catch (Exception) { return null; } }
    static bool IsX(string ns) => ns == X2009;
    static XamlParseException Error(XObject at, string msg, Exception inner = null) => new XamlParseException(msg, at, inner);

    Type ResolveType(XElement scope, string xmlns, string name, XObject at)
    {
        var key = xmlns + "|" + name;
        lock (TypeCache)
        {
            if (TypeCache.TryGetValue(key, out var cached)) return cached;
            Type t = null;
            if (xmlns == FormsNs) t = new[] { typeof(Element).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Where(a => !a.IsDynamic).Select(a => a.GetType("Xamarin.Forms." + name)).FirstOrDefault(x => x != null);
            else if (xmlns.StartsWith("clr-namespace:"))
            {
                var parts = xmlns.Substring(xmlns.IndexOf(':') + 1).Split(';');
                var full = parts[0].Trim() + "." + name;
                var asmName = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring(9);
                var own = _root.GetType().Assembly;
                // Stand-in assemblies may be named otherwise: then the root's references and every loaded assembly are searched.
                var candidates = new[] { asmName == null ? null : Load(new AssemblyName(asmName)), own }.Concat(own.GetReferencedAssemblies().Select(Load))
                    .Concat(AppDomain.CurrentDomain.GetAssemblies());
                t = candidates.Where(a => a != null && !a.IsDynamic).Select(a => a.GetType(full)).FirstOrDefault(x => x != null);
            }
            if (t == null) throw Error(at, $"Type {name} not found in xmlns {xmlns}");
            return TypeCache[key] = t;
        }
    }

    Type PrefixedType(XElement scope, string qname, XObject at)
    {
        var i = qname.IndexOf(':');
        var ns = i < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qname.Substring(0, i));
        if (ns == null) throw Error(at, "Unknown prefix in " + qname);
        return ResolveType(scope, ns.NamespaceName, qname.Substring(i + 1), at);
    }

    static XAttribute XAttr(XElement e, string name) => e.Attribute(XName.Get(name, X2009));

    object Create(XElement e, Dictionary<string, object> scope)
    {
        if (e.Name.LocalName == "DataTemplate" && e.Name.NamespaceName == FormsNs)
        {
            var content = e.Elements().FirstOrDefault();
            var loader = Fork();
            return new DataTemplate(() =>
            {
                if (content == null) return null;
                var inner = new Dictionary<string, object>();
                var o = loader.Create(content, inner);
                if (o is Element el) el.NameScope = inner;
                return o;
            });
        }
        var t = ResolveType(e, e.Name.NamespaceName, e.Name.LocalName, e);
        object obj;
        try { obj = Activator.CreateInstance(t); }
        catch (MissingMethodException ex) { throw Error(e, $"{t} has no parameterless constructor", ex); }
        Apply(obj, e, scope);
        return obj;
    }

    // Applies one element's attributes and children to `obj` (the root instance, or a freshly made child).
    public void Apply(object obj, XElement e, Dictionary<string, object> scope)
    {
        if (obj == _root && obj is Element re) re.NameScope = scope;
        if (XAttr(e, "Name") is XAttribute name)
        {
            if (scope.ContainsKey(name.Value)) throw Error(name, $"An element with the name \"{name.Value}\" already exists in this NameScope");
            scope[name.Value] = obj;
        }
        var pushed = 0;
        var resEl = e.Elements().FirstOrDefault(c => c.Name.LocalName.EndsWith(".Resources"));
        if (resEl != null)
        {
            var dict = (ResourceDictionary)obj.GetType().GetProperty("Resources").GetValue(obj);
            foreach (var c in resEl.Elements()) AddResource(dict, c, scope);
            _resources.Add(dict); pushed++;
        }

        foreach (var a in e.Attributes())
        {
            if (a.IsNamespaceDeclaration || IsX(a.Name.NamespaceName)) continue;
            var local = a.Name.LocalName;
            var dot = local.LastIndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(e, a.Name.NamespaceName == "" ? e.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName, local.Substring(0, dot), a);
                SetAttached(obj, owner, local.Substring(dot + 1), Value(a.Value, e, scope, a), a);
            }
            else SetMember(obj, local, a.Value, e, scope, a);
        }

        var contentName = ContentProperty(obj.GetType());
        foreach (var c in e.Elements())
        {
            // Children in the x namespace, such as x:Arguments, are skipped here, and every
            // element is made through its parameterless constructor. Xamarin.Forms instead passes
            // x:Arguments to a matching constructor or to an x:FactoryMethod.
            if (c == resEl || IsX(c.Name.NamespaceName)) continue;
            var dot = c.Name.LocalName.IndexOf('.');
            if (dot > 0) SetOrAdd(obj, c.Name.LocalName.Substring(dot + 1), c.Elements().Select(x => Create(x, scope)).ToList(), c);
            else
            {
                var child = Create(c, scope);
                if (contentName != null) SetOrAdd(obj, contentName, new List<object> { child }, c);
                else throw Error(c, $"{obj.GetType().Name} has no content property for {c.Name.LocalName}");
            }
        }
        _resources.RemoveRange(_resources.Count - pushed, pushed);
    }

    void AddResource(ResourceDictionary dict, XElement c, Dictionary<string, object> scope)
    {
        var key = XAttr(c, "Key")?.Value ?? throw Error(c, "Resources need an x:Key");
        dict[key] = Create(c, scope);
    }

    static string ContentProperty(Type t)
    {
        for (; t != null; t = t.BaseType)
            if (t.GetCustomAttribute<ContentPropertyAttribute>(false) is ContentPropertyAttribute a) return a.Name;
        return null;
    }

    void SetOrAdd(object obj, string prop, List<object> values, XObject at)
    {
        var pi = obj.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance);
        if (pi == null) throw Error(at, $"No property {prop} on {obj.GetType().Name}");
        var current = pi.GetIndexParameters().Length == 0 ? pi.GetValue(obj) : null;
        if (current is IList list && !(values.Count == 1 && pi.PropertyType.IsInstanceOfType(values[0]) && pi.CanWrite))
        {
            foreach (var v in values) list.Add(v);
            return;
        }
        if (values.Count != 1) throw Error(at, $"{prop} takes one value");
        Assign(obj, prop, values[0], at);
    }

    void SetMember(object obj, string name, string text, XElement e, Dictionary<string, object> scope, XObject at)
    {
        var evt = obj.GetType().GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
        if (evt != null)
        {
            MethodInfo m = null;
            for (var t = _root.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethod(text, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (m == null) throw Error(at, $"No method {text} on {_root.GetType().Name} for event {name}");
            evt.AddEventHandler(obj, Delegate.CreateDelegate(evt.EventHandlerType, _root, m));
            return;
        }
        Assign(obj, name, Value(text, e, scope, at), at);
    }

    void SetAttached(object obj, Type owner, string name, object value, XObject at)
    {
        var bp = BindableProperty.Find(owner, name) ?? throw Error(at, $"No attached property {name} on {owner.Name}");
        Put((BindableObject)obj, bp, value, at);
    }

    void Assign(object obj, string name, object value, XObject at)
    {
        if (obj is BindableObject bo && BindableProperty.Find(obj.GetType(), name) is BindableProperty bp) { Put(bo, bp, value, at); return; }
        var pi = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.CanWrite && p.SetMethod.IsPublic)
            ?? throw Error(at, $"No property, bindable property, or event found for '{name}' on {obj.GetType().Name}");
        if (value is BindingBase) throw Error(at, $"{name} is not bindable");
        pi.SetValue(obj, Convert(value, pi.PropertyType, at));
    }

    static void Put(BindableObject bo, BindableProperty bp, object value, XObject at)
    {
        if (value is BindingBase b) bo.SetBinding(bp, b);
        else bo.SetValue(bp, Convert(value, bp.ReturnType, at));
    }

    static object Convert(object value, Type t, XObject at)
    {
        try
        {
            if (value is string s) return XamlValues.FromString(s, t);
            if (TypeConversion.TryConvert(value, t, out var r)) return r;
        }
        catch (Exception ex) when (!(ex is XamlParseException)) { throw Error(at, $"Cannot assign \"{value}\" to {t.Name}: {ex.Message}", ex); }
        throw Error(at, $"Cannot assign {value?.GetType().Name} to {t.Name}");
    }

    // Markup extensions: {Binding}, {StaticResource}, {x:Static}, {x:Reference}.
    object Value(string text, XElement e, Dictionary<string, object> scope, XObject at)
    {
        // Any text that starts with "{" is read as a markup extension here. Xamarin.Forms treats a
        // leading "{}" as an escape for literal text, but here "{}Hello" ends in an
        // unknown-extension error.
        if (!text.StartsWith("{")) return text;
        var body = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
        var sp = body.IndexOfAny(new[] { ' ', ',' });
        var ext = sp < 0 ? body : body.Substring(0, sp);
        var args = Split(sp < 0 ? "" : body.Substring(sp + 1));
        var positional = args.Where(x => !x.Contains("=") || x.StartsWith("{")).Select(x => Value(x, e, scope, at)).ToList();
        var named = args.Where(x => x.Contains("=") && !x.StartsWith("{")).ToDictionary(
            x => x.Substring(0, x.IndexOf('=')).Trim(), x => Value(x.Substring(x.IndexOf('=') + 1).Trim(), e, scope, at));
        object First(string key) => named.TryGetValue(key, out var v) ? v : positional.FirstOrDefault();
        switch (ext)
        {
            case "Binding":
                var bmode = named.TryGetValue("Mode", out var m) ? (BindingMode)Enum.Parse(typeof(BindingMode), (string)m) : BindingMode.Default;
                return new Binding((string)First("Path") ?? ".", bmode,
                    named.TryGetValue("Converter", out var conv) ? (IValueConverter)conv : null,
                    named.TryGetValue("ConverterParameter", out var cp) ? cp : null,
                    named.TryGetValue("StringFormat", out var sf) ? (string)sf : null,
                    named.TryGetValue("Source", out var src) ? src : null);
            case "StaticResource":
                return Resource((string)First("Key"), at);
            case "x:Static":
                var member = (string)First("Member");
                var d = member.LastIndexOf('.');
                var type = PrefixedType(e, member.Substring(0, d), at);
                var mn = member.Substring(d + 1);
                return (object)type.GetField(mn, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                    ?? type.GetProperty(mn, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                    ?? throw Error(at, $"No static member {member}");
            case "x:Reference":
                var rn = (string)First("Name");
                return scope.TryGetValue(rn, out var r) ? r : throw Error(at, $"Can not find the object referenced by `{rn}`");
            // Any other extension throws here. This includes DynamicResource, x:Type, x:Null and
            // TemplateBinding, all of which Xamarin.Forms supports.
            default: throw Error(at, "Unknown markup extension " + ext);
        }
    }

    object Resource(string key, XObject at)
    {
        for (var i = _resources.Count - 1; i >= 0; i--) if (_resources[i].TryGetValue(key, out var v)) return v;
        // The lookup stops at the open dictionaries and the root's own Resources. Xamarin.Forms
        // also searches Application.Current.Resources before failing, so a key defined only at
        // application level is not found here.
        if (_root is VisualElement ve && ve.Resources.TryGetValue(key, out var rv)) return rv;
        throw Error(at, $"StaticResource not found for key {key}");
    }

    // Splits markup extension arguments at top-level commas, keeping 'quoted' parts whole.
    static List<string> Split(string s)
    {
        var parts = new List<string>();
        var sb = new StringBuilder();
        int depth = 0; bool quoted = false;
        foreach (var ch in s)
        {
            if (ch == '\'' && depth == 0) quoted = !quoted;
            if (!quoted && ch == '{') depth++;
            if (!quoted && ch == '}') depth--;
            if (ch == ',' && depth == 0 && !quoted) { parts.Add(sb.ToString().Trim()); sb.Clear(); continue; }
            sb.Append(ch);
        }
        if (sb.ToString().Trim().Length > 0) parts.Add(sb.ToString().Trim());
        return parts;
    }
}
