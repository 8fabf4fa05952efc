using System;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Creates <see cref="DependencyProperty"/> instances.
    /// </summary>
    public static class DependencyPropertyEx
    {
        /// <summary>
        /// Registers a dependency property of owner type <typeparamref name="TOwner"/> and value type <typeparamref name="TValue"/>.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <param name="defaultValue">The value returned while no value is set.</param>
        /// <param name="onChanging">Called with (owner, old, new) before a changed value is stored.</param>
        /// <param name="onChanged">Called with (owner, old, new) after a changed value is stored.</param>
        /// <param name="coerce">Called with (owner, value) to adjust a value before it is compared and stored.</param>
        /// <param name="twoWayBindingByDefault">Whether the property binds two-way by default; the binding itself is done by the owner's callbacks.</param>
        /// <returns>The new property.</returns>
        public static DependencyProperty Register<TOwner, TValue>(string name, TValue defaultValue, Action<TOwner, TValue, TValue> onChanging = null, Action<TOwner, TValue, TValue> onChanged = null, Func<TOwner, TValue, TValue> coerce = null, bool twoWayBindingByDefault = false)
        {
            return new TypedDependencyProperty<TOwner, TValue>(name, defaultValue, onChanging, onChanged, coerce);
        }

        private sealed class TypedDependencyProperty<TOwner, TValue> : DependencyProperty
        {
            private readonly Action<TOwner, TValue, TValue> _onChanging;
            private readonly Action<TOwner, TValue, TValue> _onChanged;
            private readonly Func<TOwner, TValue, TValue> _coerce;

            public TypedDependencyProperty(string name, TValue defaultValue, Action<TOwner, TValue, TValue> onChanging, Action<TOwner, TValue, TValue> onChanged, Func<TOwner, TValue, TValue> coerce)
                : base(name, defaultValue)
            {
                _onChanging = onChanging;
                _onChanged = onChanged;
                _coerce = coerce;
            }

            internal override object Coerce(object owner, object value)
            {
                // A null value becomes default(TValue): setting null on a bool property stores
                // false, while on bool? it stays null.
                TValue typed = Cast(value);
                // When the owner is not a TOwner, the typed callbacks are skipped but the value is
                // still stored.
                if (_coerce != null && owner is TOwner o)
                {
                    typed = _coerce(o, typed);
                }
                return typed;
            }

            internal override void OnChanging(object owner, object oldValue, object newValue)
            {
                if (_onChanging != null && owner is TOwner o)
                {
                    // Old and new values go through the same cast, so a stored null reaches the
                    // callback as default(TValue).
                    _onChanging(o, Cast(oldValue), Cast(newValue));
                }
            }

            internal override void OnChanged(object owner, object oldValue, object newValue)
            {
                if (_onChanged != null && owner is TOwner o)
                {
                    _onChanged(o, Cast(oldValue), Cast(newValue));
                }
            }

            private static TValue Cast(object value)
            {
                // A boxed value of another type throws InvalidCastException here; in Coerce this
                // happens before anything is stored.
                return value == null ? default : (TValue)value;
            }
        }
    }
}
