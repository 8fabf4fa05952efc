using System;

namespace C1.CodeGeneration
{
    internal class C1ControlAttribute : Attribute
    {
        public bool CheckLicense { get; set; } = true;
    }
}
