using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DataFilter
{
    public partial class ConditionalFilterItemPresenter<T>
    {
        /// <summary>
        /// Gets or sets the filter the row belongs to.
        /// </summary>
        [Parameter]
        public T Filter
        {
            // The value is kept in FilterProperty, and the getter casts it, so whatever is stored
            // there must be a T.
            get { return (T)FilterProperty.GetValue(this); }
            set { FilterProperty.SetValue(this, value, true); }
        }

        /// <summary>
        /// Gets or sets the row shown.
        /// </summary>
        [Parameter]
        public CombinationExpression Expression
        {
            // Kept in ExpressionProperty. The presenter reads this row on every render and
            // subscribes to it after the first render.
            get { return (CombinationExpression)ExpressionProperty.GetValue(this); }
            set { ExpressionProperty.SetValue(this, value, true); }
        }

        /// <summary>
        /// Identifies the <see cref="Filter"/> property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyPropertyEx.Register<ConditionalFilterItemPresenter<T>, T>(nameof(Filter), null, null, delegate (ConditionalFilterItemPresenter<T> c, T o, T n)
        {
        }, null, false);

        /// <summary>
        /// Identifies the <see cref="Expression"/> property.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty = DependencyPropertyEx.Register<ConditionalFilterItemPresenter<T>, CombinationExpression>(nameof(Expression), null, null, delegate (ConditionalFilterItemPresenter<T> c, CombinationExpression o, CombinationExpression n)
        {
        }, null, false);
    }
}
