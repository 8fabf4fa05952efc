namespace C1.Blazor.Core
{
    /// <summary>
    /// Describes a themeable value of a control by its CSS name.
    /// </summary>
    public class ThemeProperty
    {
        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the number of base columns.
        /// </summary>
        public int BaseColumns { get; set; }

        /// <summary>
        /// Gets or sets the number of base rows.
        /// </summary>
        public int BaseRows { get; set; }
    }
}
