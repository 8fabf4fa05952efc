/*
 * Treats a plain C1Color as a brush. Named colors are kept as static fields, and alpha and
 * blending are forwarded to ColorEx. A null color stands for "no brush": IsDefaultBrush and
 * Cascade use that to skip unset values.
 */
using System;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Core
{
    internal static class BrushEx
    {
        internal static C1Color Transparent = C1Color.Transparent;
        /// <summary>
        /// Null marks an unset color; IsDefaultBrush and Cascade compare against this field.
        /// </summary>
        internal static C1Color Default = null;
        internal static C1Color LightGray = C1Color.LightGray;
        internal static C1Color DarkGray = C1Color.DarkGray;
        internal static C1Color White = C1Color.White;
        internal static C1Color Black = C1Color.Black;

        public static C1Color WithAlpha(this C1Color brush, byte a)
        {
            return ColorEx.WithAlpha(brush, a);
        }

        internal static bool IsDefaultBrush(C1Color brush)
        {
            return brush == null || brush == Default;
        }

        /// <summary>
        /// Calls the delegates in order and returns the first non-default result; later delegates
        /// are not called. For example, Cascade(() =&gt; null, () =&gt; White, f) returns White and
        /// never calls f. With no delegates, or all results default, it returns Default.
        /// </summary>
        internal static C1Color Cascade(params Func<C1Color>[] colors)
        {
            foreach (var func in colors)
            {
                var color = func();
                if (!IsDefaultBrush(color))
                {
                    return color;
                }
            }
            return Default;
        }

        public static C1Color Blend(this C1Color color, C1Color backgroundColor, double amount)
        {
            return ColorEx.Blend(color, backgroundColor, amount);
        }

        /// <summary>
        /// A brush here is already a single color, so it is returned unchanged.
        /// </summary>
        public static C1Color GetSolidColor(this C1Color brush)
        {
            return brush;
        }
    }
}
