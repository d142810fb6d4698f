// Stand-in for the maker's ZALTEVAN.Comun.Localization library (not available here).
using System;

namespace ZALTEVAN.Comun.Localization
{
    /// <summary>Names the resource key of an enum member's localised description.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedDescriptionAttribute : Attribute
    {
        public string ResourceKey { get; private set; }

        public LocalizedDescriptionAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }
    }
}
