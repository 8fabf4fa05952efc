using System.Runtime.CompilerServices;

namespace C1.Blazor.Core
{
    /// <summary>
    /// A property whose values are stored per owner object, with a default value and change callbacks.
    /// </summary>
    /// <remarks>
    /// Instances are created with <see cref="DependencyPropertyEx.Register{TOwner, TValue}"/>.
    /// Setting a value equal to the current one does nothing; otherwise the changing callback runs,
    /// the value is stored and the changed callback runs.
    /// </remarks>
    public class DependencyProperty
    {
        /// <summary>
        /// Values are keyed by owner identity and held weakly: an entry does not keep its owner
        /// alive and goes away once the owner is collected.
        /// </summary>
        private readonly ConditionalWeakTable<object, ValueHolder> _values = new ConditionalWeakTable<object, ValueHolder>();
        private readonly object _defaultValue;

        internal DependencyProperty(string name, object defaultValue)
        {
            Name = name;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        internal string Name { get; }

        /// <summary>
        /// Sets the value of the property on the given owner.
        /// </summary>
        /// <param name="owner">The object that holds the value.</param>
        /// <param name="value">The new value.</param>
        /// <param name="affectsUI">Whether the owner (a <see cref="C1View"/>) is invalidated when the value changes.</param>
        /// <param name="ignoreAutoCreate">Accepted for the generated code; values are never created automatically here, so the value is stored as given.</param>
        /// <param name="preserveExistingValue">Accepted for the generated code; a value equal to the stored one always keeps the stored instance.</param>
        public void SetValue(object owner, object value, bool affectsUI = false, bool ignoreAutoCreate = false, bool preserveExistingValue = false)
        {
            object oldValue = GetValue(owner);
            // Coercion runs before the comparison, so a value coerced to the current one changes
            // nothing and runs no callbacks.
            object newValue = Coerce(owner, value);
            // The static Equals compares boxed values by value, so setting the same number or bool
            // again does nothing.
            if (Equals(oldValue, newValue))
            {
                return;
            }
            // Inside OnChanging, GetValue still returns the old value; inside OnChanged it returns
            // the new one.
            OnChanging(owner, oldValue, newValue);
            _values.AddOrUpdate(owner, new ValueHolder(newValue));
            OnChanged(owner, oldValue, newValue);
            // Invalidation comes last, after both callbacks.
            if (affectsUI && owner is C1View view)
            {
                view.Invalidate();
            }
        }

        /// <summary>
        /// Gets the value of the property on the given owner: the value set last, or the registered default.
        /// </summary>
        /// <param name="owner">The object that holds the value.</param>
        /// <returns>The current value (boxed).</returns>
        public object GetValue(object owner)
        {
            return _values.TryGetValue(owner, out ValueHolder holder) ? holder.Value : _defaultValue;
        }

        /// <summary>
        /// Reverts the property on the given owner to the registered default, running the callbacks when the value changes.
        /// </summary>
        /// <param name="owner">The object that holds the value.</param>
        public void ClearValue(object owner)
        {
            if (!_values.TryGetValue(owner, out ValueHolder holder))
            {
                return;
            }
            object oldValue = holder.Value;
            // A stored value equal to the default is dropped without callbacks or a render.
            if (Equals(oldValue, _defaultValue))
            {
                _values.Remove(owner);
                return;
            }
            // The default is passed as the new value without coercion.
            OnChanging(owner, oldValue, _defaultValue);
            _values.Remove(owner);
            OnChanged(owner, oldValue, _defaultValue);
            // Unlike SetValue, a changed value always invalidates a view owner here, with no
            // affectsUI flag.
            if (owner is C1View view)
            {
                view.Invalidate();
            }
        }

        /// <summary>
        /// Returns the value to store for the given one.
        /// </summary>
        internal virtual object Coerce(object owner, object value)
        {
            return value;
        }

        /// <summary>
        /// Called before a changed value is stored.
        /// </summary>
        internal virtual void OnChanging(object owner, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Called after a changed value is stored.
        /// </summary>
        internal virtual void OnChanged(object owner, object oldValue, object newValue)
        {
        }

        /// <summary>
        /// ConditionalWeakTable needs a reference type as its value, so every value goes into a
        /// holder; a stored null is then a real value, distinct from "not set".
        /// </summary>
        private sealed class ValueHolder
        {
            public ValueHolder(object value)
            {
                Value = value;
            }

            public object Value { get; }
        }
    }
}
