namespace C1.Blazor.Core
{
    /// <summary>
    /// The two radii of one rounded corner.
    /// </summary>
    public struct C1CornerValue
    {
        /// <summary>
        /// Creates a corner from its horizontal and vertical radius.
        /// </summary>
        public C1CornerValue(C1StyleLength h, C1StyleLength v)
        {
            // Horizontal is the first radius and Vertical the second. Passing one length twice
            // gives a circular corner, which IsCircle reports through C1StyleLength.Equals.
            Horizontal = h;
            Vertical = v;
        }

        /// <summary>Horizontal radius.</summary>
        public C1StyleLength Horizontal;

        /// <summary>Vertical radius.</summary>
        public C1StyleLength Vertical;

        /// <summary>Whether both radii are the same (a circular corner).</summary>
        internal bool IsCircle => Horizontal.Equals(Vertical);
    }
}
