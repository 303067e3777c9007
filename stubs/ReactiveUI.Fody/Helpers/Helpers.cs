// Stand-in for ReactiveUI.Fody.Helpers (not served here): [Reactive], [ObservableAsProperty] and ToPropertyEx, written from the app's callers.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }

    public static class ObservableAsPropertyExtensions
    {
        // The weaver gives each [ObservableAsProperty] property a field "$Name" (ObservableAsPropertyHelper<T>) that its getter reads;
        // the helper subscribes only once that field is set, so the first value is already readable.
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(this IObservable<TRet> item, TObj source, Expression<Func<TObj, TRet>> property)
            where TObj : class, IReactiveObject
        {
            var body = property.Body is UnaryExpression u ? u.Operand : property.Body;
            var name = (body as MemberExpression)?.Member.Name ?? throw new ArgumentException("Expected a property access: " + property, nameof(property));
            FieldInfo field = null;
            for (var t = source.GetType(); t != null && field == null; t = t.BaseType)
            {
                field = t.GetField("$" + name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }
            if (field == null)
            {
                throw new InvalidOperationException($"{source.GetType().FullName}.{name} has no [ObservableAsProperty] field; is the ReactiveUI weaver run on its assembly?");
            }
            var helper = item.ToProperty(source, name, default(TRet), true);
            field.SetValue(source, helper);
            _ = helper.Value;
            return helper;
        }
    }
}
