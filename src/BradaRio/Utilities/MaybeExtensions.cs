/*
 * Helpers that branch on null for reference types. AsFunc calls none or some depending on whether
 * the value is null, and Maybe runs its action only for a non-null value.
 */
using System;

namespace BradaRio.Utilities
{
    public static class MaybeExtensions
    {
        public static TResult AsFunc<T, TResult>(this T value, Func<T, TResult> none, Func<T, TResult> some) where T : class => value == null ? none(value) : some(value);

        public static void Maybe<T>(this T value, Action<T> action) where T : class
        {
            if (value != null)
            {
                action(value);
            }
        }
    }
}
