namespace C1.Blazor.DataFilter.Resources
{
    /// <summary>
    /// The texts the data filter shows.
    /// </summary>
    internal static class Resources
    {
        /// <summary>Gets the title of the "equal" operation.</summary>
        public static string Equal => "Equals";

        /// <summary>Gets the title of the "not equal" operation.</summary>
        public static string NotEqual => "Not equals";

        /// <summary>Gets the title of the "greater than" operation.</summary>
        public static string GreaterThan => "Greater than";

        /// <summary>Gets the title of the "greater than or equal" operation.</summary>
        public static string GreaterThanOrEqual => "Greater than or equal";

        /// <summary>Gets the title of the "less than" operation.</summary>
        public static string LessThan => "Less than";

        /// <summary>Gets the title of the "less than or equal" operation.</summary>
        public static string LessThanOrEqual => "Less than or equal";

        /// <summary>Gets the title of the "contains" operation.</summary>
        public static string Contains => "Contains";

        /// <summary>Gets the title of the "starts with" operation.</summary>
        public static string StartsWith => "Starts with";

        /// <summary>Gets the title of the "ends with" operation.</summary>
        public static string EndsWith => "Ends with";

        /// <summary>Gets the title of the "equal text" operation.</summary>
        public static string EqualText => "Equals";

        /// <summary>Gets the title of the "not equal text" operation.</summary>
        public static string NotEqualText => "Not equals";

        /// <summary>Gets the text of the "And" combination.</summary>
        public static string And => "And";

        /// <summary>Gets the text of the "Or" combination.</summary>
        public static string Or => "Or";

        /// <summary>Gets the text of the false state.</summary>
        public static string False => "False";

        /// <summary>Gets the text of the true state.</summary>
        public static string True => "True";

        /// <summary>Gets the text of the state that keeps every value.</summary>
        public static string Any => "(Any)";

        /// <summary>Gets the text of the check box that checks every value of a checklist.</summary>
        public static string SelectAll => "(Select all)";
    }
}
