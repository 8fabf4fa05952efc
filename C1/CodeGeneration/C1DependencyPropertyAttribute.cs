using System;

namespace C1.CodeGeneration
{
    /// <summary>
    /// Marks a dependency property field for the code generator (marker only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    internal class C1DependencyPropertyAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the name of the method called after the value changed.
        /// </summary>
        public string OnChangedCallback { get; set; }

        /// <summary>
        /// Gets or sets the name of the method called before the value changes.
        /// </summary>
        public string OnChangingCallback { get; set; }

        /// <summary>
        /// Gets or sets whether the changed callback receives the old and new values.
        /// </summary>
        public bool OnChangedNeedsValues { get; set; }

        /// <summary>
        /// Gets or sets whether the changing callback receives the old and new values.
        /// </summary>
        public bool OnChangingNeedsValues { get; set; }

        /// <summary>
        /// Gets or sets whether a changed event is raised.
        /// </summary>
        public bool OnChangedEvent { get; set; }

        /// <summary>
        /// Gets or sets whether the property binds two-way by default.
        /// </summary>
        public bool TwoWayBindingByDefault { get; set; }
    }
}
