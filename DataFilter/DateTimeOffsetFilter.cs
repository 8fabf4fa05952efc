using System;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// A conditional filter for DateTimeOffset properties.
    /// </summary>
    public class DateTimeOffsetFilter : ConditionalFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeOffsetFilter"/> class.
        /// </summary>
        public DateTimeOffsetFilter() : base("", false)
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
        public DateTimeOffset? Maximum { get; set; }

        /// <summary>
        /// Gets or sets the smallest value the editor accepts.
        /// </summary>
        [Parameter]
        public DateTimeOffset? Minimum { get; set; }

        /// <summary>
        /// Gets or sets the time zone offset used to show the date and time; the offset of <see cref="DateTimeOffset.Now"/> when null.
        /// </summary>
        [Parameter]
        public TimeSpan? Offset { get; set; }

        /// <summary>
        /// Offset wins when set. Otherwise the local offset is read at each access, so it follows
        /// daylight-saving changes. For example, Offset null on a machine at +02:00 gives 02:00.
        /// </summary>
        internal TimeSpan ActualOffset => Offset ?? DateTimeOffset.Now.Offset;
    }
}
