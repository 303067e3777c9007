/*
 * Case-insensitive ordinal substring test. A null or empty part always matches, and null text
 * counts as empty.
 */
using System;

namespace BradaRio.Utilities
{
    public static class StringSearchExtensions
    {
        public static bool ContainsIgnoreCase(this string text, string part) =>
            string.IsNullOrEmpty(part) || (text ?? string.Empty).IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
