/*
 * Reads an attribute from an enum member, and sets TaskCompletionSource results without throwing
 * once the task has finished or was canceled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BradaRio.Extensions
{
    public static class ModelExtensions
    {
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            // An undefined or combined value has no member of its ToString name, so GetMember
            // finds nothing and null is returned.
            var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            return member == null ? null : (T)Attribute.GetCustomAttribute(member, typeof(T));
        }

        public static bool TrySetResultSafely<T>(this TaskCompletionSource<T> source, T result)
        {
            return !source.Task.IsCompleted && source.TrySetResult(result);
        }

        public static bool TrySetResultIfNotCanceled<T>(this TaskCompletionSource<T> source, T result)
        {
            return !source.Task.IsCanceled && source.TrySetResultSafely(result);
        }
    }
}
