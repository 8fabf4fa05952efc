using System;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// A conditional filter for numeric properties.
    /// </summary>
    public class NumericFilter : ConditionalFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NumericFilter"/> class.
        /// </summary>
        public NumericFilter() : base("", false)
        {
        }

        /// <summary>
        /// Gets or sets the pattern of the shown number.
        /// </summary>
        [Parameter]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the step of the number editor.
        /// </summary>
        [Parameter]
        public double Increment { get; set; } = 1;

        /// <summary>
        /// Gets or sets the largest number the editor accepts.
        /// </summary>
        [Parameter]
        public double Maximum { get; set; } = double.MaxValue;

        /// <summary>
        /// Gets or sets the smallest number the editor accepts.
        /// </summary>
        [Parameter]
        public double Minimum { get; set; } = double.MinValue;
    }
}
