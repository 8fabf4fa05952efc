using System;

namespace C1.CodeGeneration
{
    /// <summary>
    /// Names a visual state of a control for the code generator (marker only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class C1VisualStateAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the name of the state.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the state group.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the condition under which the state applies.
        /// </summary>
        public string Condition { get; set; }
    }
}
