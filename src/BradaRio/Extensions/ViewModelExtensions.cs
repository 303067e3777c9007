using System;

namespace BradaRio.Extensions
{
    public static class AnimalIconExtensions
    {
        // Font Awesome: a cow for animals that calved, a baby face for young stock.
        public static string GetGenderIcon(this bool isCow) => isCow ? "\uf6c8" : "\uf77c";
    }
}

namespace BradaRio.Utilities
{
    public static class StringSearchExtensions
    {
        public static bool ContainsIgnoreCase(this string text, string part) =>
            string.IsNullOrEmpty(part) || (text ?? string.Empty).IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
