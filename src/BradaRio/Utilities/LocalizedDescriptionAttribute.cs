/*
 * Description attribute that looks its text up in a ResourceManager chosen from the type passed
 * in. A type that carries exactly one StringLocalizerAttribute gets a ResourceManager built from
 * its namespace and the attribute's ResourceKey, cached per type; any other type uses
 * Word.ResourceManager. A missing or empty translation falls back to the key itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using BradaRio.Translations;

namespace BradaRio.Utilities
{
    class LocalizedDescriptionAttribute : DescriptionAttribute
    {
       private readonly string _resourceKey;
       private readonly ResourceManager _resource;
       /// <summary>
       /// Static cache shared by all instances of the attribute.
       /// </summary>
       readonly static Dictionary<Type, ResourceManager> TypeResourceManagers = new Dictionary<Type, ResourceManager>();

       public LocalizedDescriptionAttribute(Type type, string prop)
       {
           _resource = GetResourceManager(type);
           _resourceKey = prop;
       }

      public override string Description {
         get {
            string displayName = _resourceKey;

            if (_resource != null) {
                displayName = string.IsNullOrEmpty(_resource.GetString(_resourceKey)) ? _resourceKey : _resource.GetString(_resourceKey);
            }

            return displayName;
         }
      }

      private static ResourceManager GetResourceManager(Type t)
      {
          var attributes = t.GetCustomAttributes(typeof(StringLocalizerAttribute), false);

        // Zero or several StringLocalizerAttribute instances fall back to Word.ResourceManager,
        // which is not cached.
        if (attributes.Length != 1) {
          return Word.ResourceManager;
        }

        if(TypeResourceManagers.ContainsKey(t)) {
          return TypeResourceManagers[t];
        }

        var attribute = (StringLocalizerAttribute) attributes[0];

        var info = t.GetTypeInfo();

        var nameSpace = info.Namespace;
        if (nameSpace != null && !nameSpace.EndsWith(("."))) {
          nameSpace += ".";
        }

        // Example: namespace BradaRio.Models with ResourceKey Texts gives the base name
        // "BradaRio.Models.Texts"; a type with no namespace uses the ResourceKey alone.
        var key = nameSpace + attribute.ResourceKey;

        var r = new ResourceManager(key, info.Assembly);

        TypeResourceManagers.Add(t, r);

        return r;
      }
   }
}
