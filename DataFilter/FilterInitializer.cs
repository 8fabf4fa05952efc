/*
 * Creates the filter that matches each property's type. When the source is virtualizing, it
 * returns a plain per-type filter. Otherwise it returns a checklist or a range filter. Range
 * filters take their bounds from the property's RangeAttribute, if it has one. The base class
 * decides which method to call for a property, and this class only builds and sets up the result.
 */
using C1.DataCollection;
using C1.Blazor.Core;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace C1.Blazor.DataFilter
{
    internal class FilterInitializer : FilterInitializerBase
    {
        /// <summary>
        /// The flag is stored by the base class and read back through IsVirtualizing in every
        /// method below.
        /// </summary>
        public FilterInitializer(PropertyDescriptor property, bool isVirtualizing) : base(property, isVirtualizing) { }

        protected override Filter GetBoolFilter(PropertyDescriptor property)
        {
            // The third state is enabled only when IsNullableType reports the property type as
            // nullable, for example bool? but not bool.
            return new ThreeStateFilter(property.Name, true) { IsThreeState = property.PropertyType.IsNullableType() };
        }

        protected override Filter GetChecklistFilter(PropertyDescriptor property)
        {
            // When virtualizing, a full-text filter replaces the checklist.
            return IsVirtualizing ? new FullTextFilter() { PropertyName = property.Name } : new ChecklistFilter(property.Name, true);
        }

        protected override Filter GetDateTimeRangeFilter(PropertyDescriptor property)
        {
            if (IsVirtualizing)
            {
                return new DateTimeFilter() { PropertyName = property.Name };
            }
            else
            {
                DateTimeRangeFilter f = new DateTimeRangeFilter(property.Name, true);
                // Only the first RangeAttribute is used, because the break ends the loop.
                foreach (var att in property.Attributes)
                {
                    if (att is RangeAttribute ra)
                    {
                        // Both bounds go through Convert with the invariant culture, so string
                        // bounds must use invariant formatting. A bound that cannot be converted
                        // throws, unlike the TryParse-based methods below.
                        f.Maximum = Convert.ToDateTime(ra.Maximum, CultureInfo.InvariantCulture);
                        f.Minimum = Convert.ToDateTime(ra.Minimum, CultureInfo.InvariantCulture);
                        break;
                    }
                }
                return f;
            }
        }

        protected override Filter GetDateTimeOffsetRangeFilter(PropertyDescriptor property)
        {
            if (IsVirtualizing)
            {
                return new DateTimeOffsetFilter() { PropertyName = property.Name };
            }
            else
            {
                var f = new DateTimeOffsetRangeFilter(property.Name, true);
                foreach (var att in property.Attributes)
                {
                    if (att is RangeAttribute ra)
                    {
                        // Each bound is cast to string before parsing, and parsing uses the
                        // current culture. A bound that fails to parse is skipped, so that end of
                        // the filter keeps whatever value the constructor gave it.
                        if (DateTimeOffset.TryParse((string)ra.Maximum, out DateTimeOffset maxDTO))
                        {
                            f.Maximum = maxDTO;
                        }
                        if (DateTimeOffset.TryParse((string)ra.Minimum, out DateTimeOffset minDTO))
                        {
                            f.Minimum = minDTO;
                        }
                        break;
                    }
                }
                return f;
            }
        }

        protected override Filter GetDateOnlyRangeFilter(PropertyDescriptor property)
        {
            if (IsVirtualizing)
            {
                return new DateOnlyFilter() { PropertyName = property.Name };
            }
            else
            {
                // Bounds are handled as in the DateTimeOffset method: a string cast, a parse in
                // the current culture, and an unparsable bound left unset.
                DateOnlyRangeFilter f = new DateOnlyRangeFilter(property.Name, true);
                foreach (var att in property.Attributes)
                {
                    if (att is RangeAttribute ra)
                    {
                        if (DateOnly.TryParse((string)ra.Maximum, out DateOnly maxDateOnly))
                        {
                            f.Maximum = maxDateOnly;
                        }
                        if (DateOnly.TryParse((string)ra.Minimum, out DateOnly minDateOnly))
                        {
                            f.Minimum = minDateOnly;
                        }
                        break;
                    }
                }
                return f;
            }
        }

        protected override Filter GetRangeFilter(PropertyDescriptor property)
        {
            if (IsVirtualizing)
            {
                return new NumericFilter();
            }
            else
            {
                // This loop has no break, so if a property carries several RangeAttributes, the
                // last one's bounds win.
                RangeFilter f = new RangeFilter(property.Name, true);
                foreach (var att in property.Attributes)
                {
                    if (att is RangeAttribute ra)
                    {
                        // The invariant culture reads a bound of "1.5" as 1.5 even where the
                        // current culture uses a comma as the decimal separator. A bound that is
                        // already a number is converted directly.
                        f.Maximum = Convert.ToDouble(ra.Maximum, CultureInfo.InvariantCulture);
                        f.Minimum = Convert.ToDouble(ra.Minimum, CultureInfo.InvariantCulture);
                    }
                }
                return f;
            }
        }

        protected override Filter GetTimeOnlyRangeFilter(PropertyDescriptor property)
        {
            if (IsVirtualizing)
            {
                return new TimeOnlyFilter();
            }
            else
            {
                // Time-of-day bounds use the same string cast and TryParse pattern, and only the
                // first RangeAttribute counts.
                var f = new TimeOnlyRangeFilter(property.Name, true);
                foreach (var att in property.Attributes)
                {
                    if (att is RangeAttribute ra)
                    {
                        if (TimeOnly.TryParse((string)ra.Maximum, out TimeOnly maxTimeOnly))
                        {
                            f.Maximum = maxTimeOnly;
                        }
                        if (TimeOnly.TryParse((string)ra.Minimum, out TimeOnly minTimeOnly))
                        {
                            f.Minimum = minTimeOnly;
                        }
                        break;
                    }
                }
                return f;
            }
        }

        protected override Filter GetTimeSpanRangeFilter(PropertyDescriptor property)
        {
            if (IsVirtualizing)
            {
                return new TimeSpanFilter();
            }
            else
            {
                // TimeSpan.TryParse accepts strings such as "01:30:00", which becomes one hour
                // thirty minutes. A bound that fails to parse leaves that side of the filter as
                // constructed.
                var f = new TimeSpanRangeFilter(property.Name, true);
                foreach (var att in property.Attributes)
                {
                    if (att is RangeAttribute ra)
                    {
                        if(TimeSpan.TryParse((string)ra.Maximum, out TimeSpan maxTimeSpan))
                        {
                            f.Maximum = maxTimeSpan;
                        }
                        if(TimeSpan.TryParse((string)ra.Minimum, out TimeSpan minTimeSpan))
                        {
                            f.Minimum = minTimeSpan;
                        }
                        break;
                    }
                }
                return f;
            }
        }
    }
}
