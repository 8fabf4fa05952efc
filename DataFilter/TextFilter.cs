using System;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// A conditional filter for text properties.
    /// </summary>
    public class TextFilter : ConditionalFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextFilter"/> class.
        /// </summary>
        public TextFilter() : base("", false)
        {
            // Text filters start with Contains instead of the base's initial operation.
            InitialFilterOperation = FilterOperation.Contains;
        }
    }
}
