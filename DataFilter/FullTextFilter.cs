using System.Linq;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Represents a component of a <see cref="C1DataFilter"/> that keeps the items whose property contains every word of a search text.
    /// </summary>
    public class FullTextFilter : Filter
    {
        private string _value;
        private bool _matchCase;
        private bool _matchWholeWord;

        /// <summary>
        /// Initializes a new instance of the <see cref="FullTextFilter"/> class.
        /// </summary>
        public FullTextFilter() : base("", false)
        {
        }

        /// <summary>
        /// Gets or sets the search text; its words are separated by spaces.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                // Only an actual change of the text sends the value notification.
                if (SetField(ref _value, value))
                {
                    NotifyValueChanged(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the case must match.
        /// </summary>
        [Parameter]
        public bool MatchCase { get => _matchCase; set => SetField(ref _matchCase, value); }

        /// <summary>
        /// Gets or sets whether only whole words match.
        /// </summary>
        [Parameter]
        public bool MatchWholeWord { get => _matchWholeWord; set => SetField(ref _matchWholeWord, value); }

        /// <summary>
        /// Gets the condition: the property contains the search text; null when the text is empty.
        /// </summary>
        public override Expression Expression
        {
            get
            {
                // Whitespace-only text counts as empty. For example, "  " gives null, so the
                // filter adds no condition.
                if (string.IsNullOrWhiteSpace(Value))
                {
                    return null;
                }
                return new TextExpression
                {
                    PropertyName = PropertyName,
                    FilterOperation = FilterOperation.Contains,
                    Value = Value,
                    MatchCase = MatchCase,
                    MatchWholeWord = MatchWholeWord
                };
            }
        }

        /// <inheritdoc />
        public override void Reset(bool notify)
        {
            // Clears the text without the value notification the setter sends. base.Reset decides
            // what to notify.
            SetField(ref _value, null, nameof(Value));
            base.Reset(notify);
        }

        internal override void SetExpression(Expression expression)
        {
            // Takes an operation expression, or the first one inside a combination. Anything else
            // clears Value to null.
            var operation = expression as OperationExpression ?? (expression as CombinationExpression)?.Expressions.OfType<OperationExpression>().FirstOrDefault();
            SetField(ref _value, operation?.Value?.ToString(), nameof(Value));
            // A non-text operation leaves MatchCase and MatchWholeWord as they were.
            if (operation is TextExpression text)
            {
                SetField(ref _matchCase, text.MatchCase, nameof(MatchCase));
                SetField(ref _matchWholeWord, text.MatchWholeWord, nameof(MatchWholeWord));
            }
            // The fields were set directly, so a single Expression change event is raised after
            // all of them are set.
            OnPropertyChanged(new ItemPropertyChangedEventArgs(nameof(Expression)));
        }
    }
}
