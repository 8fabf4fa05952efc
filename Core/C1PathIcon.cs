using System;
using System.Globalization;
using System.Text.RegularExpressions;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Core
{
    /// <summary>
    /// An icon drawn from SVG path data, scaled to the size given by <see cref="C1View.Style"/> and painted in the text colour.
    /// </summary>
    [C1Control]
    public class C1PathIcon : C1View
    {
        /// <summary>
        /// Matches one signed decimal number with an optional exponent, so "-1.5e2" counts as a
        /// single value; the numbers are then read as x, y pairs.
        /// </summary>
        private static readonly Regex Numbers = new Regex(@"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?", RegexOptions.Compiled);
        /// <summary>
        /// Relative commands, arcs and H/V carry numbers that are not absolute x, y pairs, so the
        /// bounds cannot be read from them.
        /// </summary>
        private static readonly Regex RelativeOrArcCommands = new Regex(@"[mlhvcsqtaAHV]", RegexOptions.Compiled);

        /// <summary>
        /// Initializes a new instance of the <see cref="C1PathIcon"/> class.
        /// </summary>
        public C1PathIcon()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the path data (the <c>d</c> attribute of an SVG path).
        /// </summary>
        [Parameter]
        public string Data { get; set; }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "svg");
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-path-icon" : "c1-path-icon " + Class);
            builder.AddAttribute(2, "style", Style);
            builder.AddAttribute(3, "viewBox", GetViewBox(Data));
            builder.AddAttribute(4, "fill", "currentColor");
            builder.OpenElement(5, "path");
            builder.AddAttribute(6, "d", Data);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Gets the view box enclosing the points of path data made of absolute move, line and curve commands;
        /// other path data gets the 24 x 24 box of the usual icon sets.
        /// </summary>
        internal static string GetViewBox(string data)
        {
            if (string.IsNullOrWhiteSpace(data) || RelativeOrArcCommands.IsMatch(data))
            {
                return "0 0 24 24";
            }
            MatchCollection numbers = Numbers.Matches(data);
            // An odd count cannot be split into x, y pairs.
            if (numbers.Count < 2 || numbers.Count % 2 != 0)
            {
                return "0 0 24 24";
            }
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            for (int i = 0; i < numbers.Count; i += 2)
            {
                // Invariant culture keeps "." as the decimal separator whatever the thread's
                // culture.
                double x = double.Parse(numbers[i].Value, CultureInfo.InvariantCulture);
                double y = double.Parse(numbers[i + 1].Value, CultureInfo.InvariantCulture);
                minX = Math.Min(minX, x);
                maxX = Math.Max(maxX, x);
                minY = Math.Min(minY, y);
                maxY = Math.Max(maxY, y);
            }
            // Width and height are at least 1 so a point or a straight line still gives a usable
            // box: "M2 3 L10 3" gives "2 3 8 1".
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", minX, minY, Math.Max(maxX - minX, 1), Math.Max(maxY - minY, 1));
        }
    }
}
