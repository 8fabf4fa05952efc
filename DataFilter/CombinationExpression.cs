using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C1.DataCollection;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Combines expressions with And or Or. A row of a <see cref="ConditionalFilter"/> is one: its operation at index 0,
    /// then the next row.
    /// </summary>
    public class CombinationExpression : Expression
    {
        private FilterCombination _filterCombination;

        /// <summary>
        /// Initializes a new instance of the <see cref="CombinationExpression"/> class.
        /// </summary>
        public CombinationExpression()
        {
            // Any add, remove or replace in Expressions is raised as a change of Expressions.
            // Changes inside a child expression are not raised this way.
            Expressions.CollectionChanged += (s, e) => OnPropertyChanged(nameof(Expressions));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CombinationExpression"/> class with the given expressions.
        /// </summary>
        /// <param name="filterCombination">How the expressions are combined.</param>
        /// <param name="expressions">The combined expressions.</param>
        public CombinationExpression(FilterCombination filterCombination, IEnumerable<Expression> expressions) : this()
        {
            // Sets the field directly, so constructing raises no FilterCombination change.
            _filterCombination = filterCombination;
            foreach (var expression in expressions)
            {
                Expressions.Add(expression);
            }
        }

        /// <summary>
        /// Gets or sets how the expressions are combined.
        /// </summary>
        public FilterCombination FilterCombination
        {
            get { return _filterCombination; }
            set
            {
                _filterCombination = value;
                OnPropertyChanged(nameof(FilterCombination));
            }
        }

        /// <summary>
        /// Gets the combined expressions.
        /// </summary>
        public ObservableCollection<Expression> Expressions { get; } = new ObservableCollection<Expression>();

        /// <summary>
        /// Clears the values of the conditions of this expression; their operations and a nested combination (the link to the next row) stay.
        /// </summary>
        public void ClearExpressions()
        {
            // Only direct OperationExpression children are reset. A nested CombinationExpression
            // is left as it is.
            foreach (var operation in Expressions.OfType<OperationExpression>())
            {
                operation.Value = null;
            }
        }

        internal override FilterExpression ToFilterExpression()
        {
            // Null entries and children that convert to null are dropped. When none remain, the
            // result is null instead of an empty n-ary expression.
            var children = Expressions.Select(e => e?.ToFilterExpression()).Where(e => e != null).ToList();
            return children.Count == 0 ? null : new FilterNaryExpression(FilterCombination, children);
        }
    }
}
