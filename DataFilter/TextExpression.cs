using System;
using System.Linq;
using C1.DataCollection;

namespace C1.Blazor.DataFilter
{
    /// <summary>
    /// Searches a text in the value of a property; the words of the text, separated by spaces, must all match.
    /// </summary>
    public class TextExpression : OperationExpression
    {
        private bool _matchCase;
        private bool _matchWholeWord;

        /// <summary>
        /// Gets or sets whether the case must match.
        /// </summary>
        public bool MatchCase
        {
            get { return _matchCase; }
            set
            {
                _matchCase = value;
                OnPropertyChanged(nameof(MatchCase));
            }
        }

        /// <summary>
        /// Gets or sets whether only whole words match.
        /// </summary>
        public bool MatchWholeWord
        {
            get { return _matchWholeWord; }
            set
            {
                _matchWholeWord = value;
                OnPropertyChanged(nameof(MatchWholeWord));
            }
        }

        internal override FilterExpression ToFilterExpression()
        {
            // Splits on the space character only and drops empty entries. "red  apple" gives
            // ["red", "apple"]; tabs are not separators. A null or all-space Value gives no
            // condition.
            var words = (Value?.ToString() ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }
            // A single word needs no And wrapper.
            if (words.Length == 1)
            {
                return new FilterTextExpression(PropertyName, FilterOperation, words[0], MatchCase, MatchWholeWord);
            }
            // Every word uses the same operation and must match. With Contains, "red apple" also
            // matches "apple, red".
            return new FilterNaryExpression(FilterCombination.And,
                words.Select(w => new FilterTextExpression(PropertyName, FilterOperation, w, MatchCase, MatchWholeWord)));
        }
    }
}
