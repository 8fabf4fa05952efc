using C1.DataCollection;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Compares the value of a property with <see cref="Value"/>.
    /// </summary>
    public class OperationExpression : Expression
    {
        private string _propertyName;
        private FilterOperation _filterOperation;
        private object _value;

        /// <summary>
        /// Gets or sets the name of the filtered property.
        /// </summary>
        public string PropertyName
        {
            get { return _propertyName; }
            set
            {
                _propertyName = value;
                // Every setter raises PropertyChanged even when the value is unchanged.
                OnPropertyChanged(nameof(PropertyName));
            }
        }

        /// <summary>
        /// Gets or sets the comparison.
        /// </summary>
        public FilterOperation FilterOperation
        {
            get { return _filterOperation; }
            set
            {
                _filterOperation = value;
                OnPropertyChanged(nameof(FilterOperation));
            }
        }

        /// <summary>
        /// Gets or sets the value compared with; null (or an empty text) means the expression holds no condition.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        internal override FilterExpression ToFilterExpression()
        {
            // Only null or exactly "" means no condition. A whitespace text such as " " or a zero
            // number still becomes a comparison.
            return Value == null || Value as string == "" ? null : new FilterOperationExpression(PropertyName, FilterOperation, Value);
        }
    }
}
