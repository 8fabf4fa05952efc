using System;

namespace C1.CodeGeneration
{
    /// <summary>
    /// A marker read by the code generator; AllowMultiple lets a class carry several instances.
    /// CheckLicense and SetDefaultStyleKey default to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class C1ControlAttribute : Attribute
    {
        public bool CheckLicense { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the generator adds the theme support of the control.
        /// </summary>
        public bool GenerateTheme { get; set; }

        /// <summary>
        /// Gets or sets whether the generator adds the common API of the control.
        /// </summary>
        public bool GenerateCommonApi { get; set; }

        /// <summary>
        /// Gets or sets whether the generator sets the default style key of the control.
        /// </summary>
        public bool SetDefaultStyleKey { get; set; } = true;
    }
}
