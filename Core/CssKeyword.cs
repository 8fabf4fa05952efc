using System;
using System.Collections.Generic;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Maps style enums to and from their CSS keywords.
    /// </summary>
    internal static class CssKeyword
    {
        /// <summary>
        /// The enum value whose keyword is <paramref name="s"/> (case-insensitive), or <c>null</c>.
        /// </summary>
        internal static T? Parse<T>(IReadOnlyDictionary<T, string> names, string s)
            where T : struct
        {
            if (s == null)
            {
                return null;
            }

            // Surrounding spaces are ignored, so " flex " matches a "flex" entry.
            var text = s.Trim();
            // This is a linear scan; if two values share a keyword, the one enumerated first wins.
            foreach (var pair in names)
            {
                if (string.Equals(pair.Value, text, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// The CSS keyword of <paramref name="v"/>, or <c>null</c> when it has no value.
        /// </summary>
        internal static string ToString<T>(IReadOnlyDictionary<T, string> names, T? v)
            where T : struct
        {
            // A value missing from the map also gives null.
            return v.HasValue && names.TryGetValue(v.Value, out var name) ? name : null;
        }
    }
}
