namespace C1.Blazor.Core
{
    /// <summary>
    /// A closed range of values between a lower and an upper bound.
    /// </summary>
    /// <typeparam name="T">The type of the bounds.</typeparam>
    public class Range<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Range{T}"/> class.
        /// </summary>
        /// <param name="lowerBound">The first value of the range.</param>
        /// <param name="upperBound">The last value of the range.</param>
        public Range(T lowerBound, T upperBound)
        {
            // The bounds are stored as given; nothing checks that the lower bound is not above the
            // upper one.
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        /// <summary>
        /// Gets the first value of the range.
        /// </summary>
        public T LowerBound { get; }

        /// <summary>
        /// Gets the last value of the range.
        /// </summary>
        public T UpperBound { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            // For example, a Range<int> from 1 to 5 prints "[1, 5]".
            return $"[{LowerBound}, {UpperBound}]";
        }
    }
}
