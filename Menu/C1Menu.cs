using C1.CodeGeneration;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// A menu bar: a <see cref="C1MenuList"/> whose first-level items open their sub-menus downward.
    /// </summary>
    /// <remarks>
    /// With <see cref="C1MenuList.OpenOnClick"/> (the default) a first-level item opens its sub-menu when it is clicked;
    /// once a sub-menu is open, hovering another first-level item opens that one instead.
    /// </remarks>
    [C1Control]
    public class C1Menu : C1MenuList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1Menu"/> component.
        /// </summary>
        public C1Menu()
        {
            // Setting the flag is what turns this list into a menu bar; everything else is
            // inherited from C1MenuList.
            IsC1Menu = true;
        }
    }
}
