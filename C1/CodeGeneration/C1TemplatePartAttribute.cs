using System;

namespace C1.CodeGeneration
{
    /// <summary>
    /// Names a template part of a control for the code generator (marker only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class C1TemplatePartAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the name of the part.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the part.
        /// </summary>
        public Type Type { get; set; }
    }
}
