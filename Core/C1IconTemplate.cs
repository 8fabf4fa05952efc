using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Ready-made icons: each renders a small inline SVG (16×16 by default, drawn in <c>currentColor</c>),
    /// sized, coloured and transformed by the given <see cref="C1Style"/> (Width, Height, Color, ["transform"] ...).
    /// </summary>
    public static class C1IconTemplate
    {
        /// <summary>A downward chevron.</summary>
        public static readonly RenderFragment<C1Style> ChevronDown = Outline("M4 6l4 4 4-4");

        /// <summary>An upward chevron.</summary>
        public static readonly RenderFragment<C1Style> ChevronUp = Outline("M4 10l4-4 4 4");

        /// <summary>A leftward chevron.</summary>
        public static readonly RenderFragment<C1Style> ChevronLeft = Outline("M10 4l-4 4 4 4");

        /// <summary>A rightward chevron.</summary>
        public static readonly RenderFragment<C1Style> ChevronRight = Outline("M6 4l4 4-4 4");

        /// <summary>Three dots in a row (more options).</summary>
        public static readonly RenderFragment<C1Style> ThreeDotsHorizontal = Solid(
            "M1.5 8a1.5 1.5 0 1 0 3 0a1.5 1.5 0 1 0-3 0",
            "M6.5 8a1.5 1.5 0 1 0 3 0a1.5 1.5 0 1 0-3 0",
            "M11.5 8a1.5 1.5 0 1 0 3 0a1.5 1.5 0 1 0-3 0");

        /// <summary>An exclamation mark in a circle (error).</summary>
        public static readonly RenderFragment<C1Style> AlertCircle = Outline("M8 1.5a6.5 6.5 0 1 0 0 13a6.5 6.5 0 1 0 0-13", "M8 4.5v4", "M8 11v.5");

        /// <summary>An asterisk (new row).</summary>
        public static readonly RenderFragment<C1Style> Asterisk = Outline("M8 2v12", "M2.8 5l10.4 6", "M2.8 11l10.4-6");

        /// <summary>A check mark.</summary>
        public static readonly RenderFragment<C1Style> CheckMark = Outline("M3 8.5l3.5 3.5L13 4.5");

        /// <summary>A cross (close, remove).</summary>
        public static readonly RenderFragment<C1Style> Close = Outline("M4 4l8 8", "M12 4l-8 8");

        /// <summary>Two overlapping sheets (copy).</summary>
        public static readonly RenderFragment<C1Style> Copy = Outline("M5.5 5.5h8v8h-8z", "M3.5 10.5h-1v-8h8v1");

        /// <summary>Scissors (cut).</summary>
        public static readonly RenderFragment<C1Style> Cut = Outline(
            "M4.5 11a2 2 0 1 0 0 4a2 2 0 1 0 0-4",
            "M11.5 11a2 2 0 1 0 0 4a2 2 0 1 0 0-4",
            "M5.8 11.4L12 2",
            "M10.2 11.4L4 2");

        /// <summary>A bin (delete).</summary>
        public static readonly RenderFragment<C1Style> Delete = Outline("M2.5 4h11", "M6 4V2.5h4V4", "M4 4l.7 9.5h6.6L12 4", "M6.5 6.5v4.5", "M9.5 6.5v4.5");

        /// <summary>A pencil (edit).</summary>
        public static readonly RenderFragment<C1Style> Edit = Outline("M11 2.5l2.5 2.5L6 12.5l-3.5 1 1-3.5z", "M9.5 4l2.5 2.5");

        /// <summary>"fx" (formula, function).</summary>
        public static readonly RenderFragment<C1Style> Function = Outline(
            "M10.5 2.5H9c-1.2 0-1.8.7-2 2L5.5 13c-.2 1.2-.8 1.5-2 1.5",
            "M4.5 6.5h5",
            "M9.5 9l4 5",
            "M13.5 9l-4 5");

        /// <summary>A funnel (filter).</summary>
        public static readonly RenderFragment<C1Style> Funnel = Outline("M2 3h12L9.5 8.5v5l-3-1.5V8.5z");

        /// <summary>A clipboard (paste).</summary>
        public static readonly RenderFragment<C1Style> Paste = Outline("M5.5 2.5h5v2h-5z", "M5.5 3.5h-2v11h9v-11h-2");

        /// <summary>A dashed frame around a box (select all).</summary>
        public static readonly RenderFragment<C1Style> SelectAll = Outline(
            "M2.5 4.5v-2h2M6.5 2.5h3M11.5 2.5h2v2M13.5 6.5v3M13.5 11.5v2h-2M9.5 13.5h-3M4.5 13.5h-2v-2M2.5 9.5v-3",
            "M5.5 5.5h5v5h-5z");

        /// <summary>A five-pointed star (today).</summary>
        public static readonly RenderFragment<C1Style> Star5 = Solid("M8 1.6L9.7 6.25L14.66 6.44L10.76 9.5L12.11 14.26L8 11.5L3.89 14.26L5.24 9.5L1.34 6.44L6.3 6.25z");

        /// <summary>A solid triangle pointing right (collapsed).</summary>
        public static readonly RenderFragment<C1Style> TriangleRight = Solid("M6 4l5 4-5 4z");

        /// <summary>A solid triangle in the lower-right corner (expanded).</summary>
        public static readonly RenderFragment<C1Style> TriangleRightDown = Solid("M12 5v7H5z");

        /// <summary>A solid triangle pointing up.</summary>
        public static readonly RenderFragment<C1Style> TriangleUp = Solid("M4 10l4-5 4 5z");

        /// <summary>A curved arrow turning back (undo).</summary>
        public static readonly RenderFragment<C1Style> Undo = Outline("M5.5 2.5l-3 3 3 3", "M2.5 5.5h7a4 4 0 0 1 0 8H6");

        /// <summary>
        /// Outline icons draw their paths as 1.5-unit round strokes with no fill. Solid icons fill
        /// their paths. The static fields depend on no other static state, so their order of
        /// initialization does not matter.
        /// </summary>
        private static RenderFragment<C1Style> Outline(params string[] paths)
        {
            return Icon(false, paths);
        }

        private static RenderFragment<C1Style> Solid(params string[] paths)
        {
            return Icon(true, paths);
        }

        private static RenderFragment<C1Style> Icon(bool solid, string[] paths)
        {
            // The fragment and its paths array are created once and shared. Each use renders a new
            // svg with the style given at that use.
            return style => builder => BuildIcon(builder, style, solid, paths);
        }

        private static void BuildIcon(RenderTreeBuilder builder, C1Style style, bool solid, string[] paths)
        {
            builder.OpenElement(0, "svg");
            builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(2, "viewBox", "0 0 16 16");
            // The 16-pixel width and height are presentation attributes, so Width and Height in
            // the style override them. The viewBox scales the paths to that size.
            builder.AddAttribute(3, "width", "16");
            builder.AddAttribute(4, "height", "16");
            // Both kinds paint in currentColor, so Color in the style, or the inherited text
            // colour, tints either kind.
            builder.AddAttribute(5, "fill", solid ? "currentColor" : "none");
            if (!solid)
            {
                builder.AddAttribute(6, "stroke", "currentColor");
                // Stroke width is in viewBox units and scales with the icon: at 32 pixels the
                // stroke is 3 pixels wide.
                builder.AddAttribute(7, "stroke-width", "1.5");
                builder.AddAttribute(8, "stroke-linecap", "round");
                builder.AddAttribute(9, "stroke-linejoin", "round");
            }

            // A null or empty style adds no style attribute, leaving the 16×16 default.
            if (style != null && !style.IsEmpty)
            {
                builder.AddAttribute(10, "style", style.ToString());
            }

            // The icon is decorative and hidden from assistive technology. The surrounding control
            // has to supply any accessible label.
            builder.AddAttribute(11, "aria-hidden", "true");
            foreach (var d in paths)
            {
                // Reusing sequence numbers 12 and 13 inside the loop is valid, since they mark a
                // source position. The paths are diffed by position, in array order.
                builder.OpenElement(12, "path");
                builder.AddAttribute(13, "d", d);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
