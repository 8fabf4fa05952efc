/*
 * Chooses the component that edits a filter by switching on the filter's runtime type, and returns
 * a RenderFragment that renders that component keyed by the filter. A ConditionalFilter gets a
 * ConditionalFilterPresenter, and a reference capture hands that presenter this factory.
 * CreateConditionalFilterItemPresenter does the same for one row of a conditional filter, keyed by
 * the row's CombinationExpression. Types that match no case render nothing.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Creates the component that shows and edits a filter.
    /// </summary>
    internal class FilterPresenterFactory
    {
        /// <summary>
        /// Creates the presenter of a filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public RenderFragment CreateFilterPresenter(Filter filter)
        {
            // Cases are tried top to bottom and the first match wins, so ConditionalFilter
            // subclasses such as TextFilter land in the first case.
            switch (filter)
            {
                case ConditionalFilter conditional:
                    return builder =>
                    {
                        builder.OpenComponent<ConditionalFilterPresenter>(0);
                        builder.SetKey(filter);
                        builder.AddAttribute(1, nameof(ConditionalFilterPresenter.Filter), conditional);
                        // The capture runs when the component instance is created, giving the
                        // presenter this factory so it can reach it.
                        builder.AddComponentReferenceCapture(2, r => ((ConditionalFilterPresenter)r).FilterPresenterFactory = this);
                        builder.CloseComponent();
                    };
                // Generic type patterns match only the exact type argument. A
                // RangeFilterBase<double> gets a presenter here, while a RangeFilterBase<int>
                // reaches the default case and shows nothing.
                case RangeFilterBase<double> range:
                    return Create<RangeFilterPresenter<double>>(range);
                case RangeFilterBase<DateTime> range:
                    return Create<RangeFilterPresenter<DateTime>>(range);
                case RangeFilterBase<DateTimeOffset> range:
                    return Create<RangeFilterPresenter<DateTimeOffset>>(range);
                case RangeFilterBase<DateOnly> range:
                    return Create<RangeFilterPresenter<DateOnly>>(range);
                case RangeFilterBase<TimeOnly> range:
                    return Create<RangeFilterPresenter<TimeOnly>>(range);
                case RangeFilterBase<TimeSpan> range:
                    return Create<RangeFilterPresenter<TimeSpan>>(range);
                case ChecklistFilter checklist:
                    return Create<ChecklistFilterPresenter>(checklist);
                case ThreeStateFilter threeState:
                    return Create<ThreeStateFilterPresenter>(threeState);
                case FullTextFilter fullText:
                    return Create<FullTextFilterPresenter>(fullText);
                default:
                    // Unknown filter types yield an empty fragment instead of an error.
                    return builder => { };
            }
        }

        /// <summary>
        /// Creates the presenter of a row of a conditional filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="expression">The row.</param>
        public RenderFragment CreateConditionalFilterItemPresenter(ConditionalFilter filter, CombinationExpression expression)
        {
            switch (filter)
            {
                // Each shown date and time filter derives straight from ConditionalFilter, so
                // these cases do not overlap and their order is free.
                case TextFilter _:
                    return CreateItem<TextFilterPresenter>(filter, expression);
                case NumericFilter _:
                    return CreateItem<NumericFilterPresenter>(filter, expression);
                case DateTimeFilter _:
                    return CreateItem<DateTimeFilterPresenter>(filter, expression);
                case DateTimeOffsetFilter _:
                    return CreateItem<DateTimeOffsetFilterPresenter>(filter, expression);
                case DateOnlyFilter _:
                    return CreateItem<DateOnlyFilterPresenter>(filter, expression);
                case TimeOnlyFilter _:
                    return CreateItem<TimeOnlyFilterPresenter>(filter, expression);
                case TimeSpanFilter _:
                    return CreateItem<TimeSpanFilterPresenter>(filter, expression);
                default:
                    return builder => { };
            }
        }

        private static RenderFragment Create<TPresenter>(Filter filter) where TPresenter : IComponent
        {
            return builder =>
            {
                builder.OpenComponent<TPresenter>(0);
                builder.SetKey(filter);
                // The parameter is set by the name "Filter". Each TPresenter must declare a
                // parameter with that name, or Blazor throws when it assigns parameters.
                builder.AddAttribute(1, "Filter", filter);
                builder.CloseComponent();
            };
        }

        private static RenderFragment CreateItem<TPresenter>(ConditionalFilter filter, CombinationExpression expression) where TPresenter : IComponent
        {
            return builder =>
            {
                builder.OpenComponent<TPresenter>(0);
                // Keying by the row lets Blazor keep each row's component when rows are inserted
                // or removed.
                builder.SetKey(expression);
                builder.AddAttribute(1, "Filter", filter);
                builder.AddAttribute(2, "Expression", expression);
                builder.CloseComponent();
            };
        }
    }
}
