using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A value computed on first use and kept until it is invalidated.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class CachedValue<T> : IDisposable
    {
        private Func<T> _factory;
        private T _value;
        /// <summary>
        /// A separate flag lets a computed default or null stay cached instead of being recomputed
        /// on every read.
        /// </summary>
        private bool _hasValue;

        /// <summary>
        /// Creates a cached value computed by <paramref name="factory"/>.
        /// </summary>
        /// <param name="factory">Computes the value.</param>
        public CachedValue(Func<T> factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Gets the value, computing it when it is not cached.
        /// </summary>
        public T Value
        {
            get
            {
                // After Dispose the factory is null, so Value returns default without caching
                // anything.
                if (!_hasValue && _factory != null)
                {
                    _value = _factory();
                    _hasValue = true;
                }
                return _value;
            }
        }

        /// <summary>
        /// Drops the cached value; the next read of <see cref="Value"/> computes it again.
        /// </summary>
        public void Invalidate()
        {
            _hasValue = false;
            // Releases the reference to the old value until the next read.
            _value = default;
        }

        /// <summary>
        /// Drops the cached value and the factory.
        /// </summary>
        public void Dispose()
        {
            Invalidate();
            _factory = null;
        }
    }
}
