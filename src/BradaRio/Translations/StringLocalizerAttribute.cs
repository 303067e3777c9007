using System;

namespace BradaRio.Translations
{
    // Names the .resx (relative to the type's namespace) that LocalizedDescriptionAttribute reads for a type.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StringLocalizerAttribute : Attribute
    {
        public StringLocalizerAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        /// <summary>
        /// The Translations class passes "Translations", its own resx.
        /// </summary>
        public string ResourceKey { get; }
    }
}
