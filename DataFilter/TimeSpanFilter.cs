using System;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// A conditional filter for TimeSpan properties.
    /// </summary>
    public class TimeSpanFilter : ConditionalFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanFilter"/> class.
        /// </summary>
        public TimeSpanFilter() : base("", false)
        {
        }
    }
}
