using System;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// A conditional filter for TimeOnly properties.
    /// </summary>
    public class TimeOnlyFilter : ConditionalFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeOnlyFilter"/> class.
        /// </summary>
        public TimeOnlyFilter() : base("", false)
        {
        }

        /// <summary>
        /// Gets or sets the pattern of the shown value.
        /// </summary>
        [Parameter]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the text shown in the empty editor.
        /// </summary>
        [Parameter]
        public string Placeholder { get; set; }

        /// <summary>
        /// Gets or sets the largest value the editor accepts.
        /// </summary>
        [Parameter]
        public TimeOnly? Maximum { get; set; }

        /// <summary>
        /// Gets or sets the smallest value the editor accepts.
        /// </summary>
        [Parameter]
        public TimeOnly? Minimum { get; set; }
    }
}
