using Microsoft.AspNetCore.Components.Web;
using System;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Decides how a <see cref="C1MenuItem"/> reacts to the mouse and to the keyboard.
    /// </summary>
    /// <remarks>
    /// The views create a new behaviour on every render, so a behaviour keeps no state of its own.
    /// </remarks>
    public abstract class C1MenuItemBehavior
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1MenuItemBehavior"/> class.
        /// </summary>
        /// <param name="menuItem">The item the behaviour handles.</param>
        protected C1MenuItemBehavior(C1MenuItem menuItem)
        {
            MenuItem = menuItem;
        }

        /// <summary>
        /// Gets the item the behaviour handles.
        /// </summary>
        public C1MenuItem MenuItem { get; }

        /// <summary>
        /// Handles a click (or Enter, with <paramref name="e"/> = <c>null</c>): an item with sub-items toggles its sub-menu, a leaf item is chosen.
        /// </summary>
        /// <param name="e">The mouse event, or <c>null</c>.</param>
        internal virtual void OnMouseClick(MouseEventArgs e)
        {
            if (MenuItem.HasContent)
            {
                MenuItem.ToggleSubmenu();
            }
            else
            {
                MenuItem.Choose();
            }
        }

        /// <summary>
        /// Handles the mouse entering the item: highlights it, closes the open sub-menu of a sibling and opens its own
        /// when the menu opens on hover or when a sibling's sub-menu was open.
        /// </summary>
        internal virtual void OnMouseEnter()
        {
            var item = MenuItem;
            bool siblingOpen = false;
            foreach (var sibling in item.Siblings)
            {
                // Open sibling sub-menus are closed before this item is highlighted, so at most
                // one sub-menu per level stays open while the mouse moves along.
                if (sibling != item && sibling.IsSubmenuOpen)
                {
                    siblingOpen = true;
                    sibling.OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = sibling, Cancel = false });
                }
            }
            item.IsHighlighted = true;
            // Once a sibling's sub-menu was open, hovering opens this one too, even when the menu
            // otherwise opens on click only.
            if (item.HasContent && (siblingOpen || OpensOnHover))
            {
                item.OnSubmenuOpening(new CancelMenuItemEventArgs { MenuItem = item, Cancel = false });
            }
        }

        /// <summary>
        /// Handles the mouse leaving the item: removes the highlight unless the sub-menu is open.
        /// </summary>
        internal virtual void OnMouseLeave()
        {
            // An item whose sub-menu is open stays highlighted, so leaving it to enter the
            // sub-menu does not drop the highlight.
            if (!MenuItem.IsSubmenuOpen)
            {
                MenuItem.IsHighlighted = false;
            }
        }

        /// <summary>
        /// Handles a navigation key on the highlighted item.
        /// </summary>
        /// <param name="e">The key event.</param>
        /// <returns>The item to highlight next, or <c>null</c> to keep the current one.</returns>
        internal abstract C1MenuItem HandleKey(KeyboardEventArgs e);

        /// <summary>
        /// Gets whether sub-menus open on click only (the menu's OpenOnClick).
        /// </summary>
        protected bool OpensOnClick => MenuItem.MenuList?.OpenOnClick ?? true;

        /// <summary>
        /// Gets whether hovering the item opens its sub-menu (when the menu does not open on click).
        /// </summary>
        protected virtual bool OpensOnHover => !OpensOnClick;

        /// <summary>
        /// Returns the enabled sibling at <paramref name="offset"/> positions from the item (wrapping around), or the first/last one.
        /// </summary>
        /// <param name="offset">+1 for the next item, -1 for the previous one.</param>
        /// <param name="fromEnd">Whether to start at an end of the list: the first item (offset +1) or the last one (offset -1).</param>
        /// <returns>The sibling, or <c>null</c> when there is none.</returns>
        protected C1MenuItem GetSibling(int offset, bool fromEnd = false)
        {
            // Separators and disabled items are dropped before navigating, so keyboard moves never
            // land on them. When nothing is left, callers receive null and keep the current
            // highlight.
            var siblings = Array.FindAll(MenuItem.Siblings, s => !(s is C1MenuSeparator) && s.IsEnabled);
            if (siblings.Length == 0)
            {
                return null;
            }
            if (fromEnd)
            {
                // With fromEnd, only the sign of offset matters: positive selects the first item
                // (Home), otherwise the last (End).
                return offset > 0 ? siblings[0] : siblings[siblings.Length - 1];
            }
            // The item itself may be missing from the filtered list when it is disabled or a
            // separator. In that case navigation restarts at the first enabled sibling.
            int index = Array.IndexOf(siblings, MenuItem);
            if (index < 0)
            {
                return siblings[0];
            }
            // Adding the length keeps the dividend non-negative, because C# % keeps the sign of
            // the left operand. With 3 siblings, index 0 and offset -1, this is (0 - 1 + 3) % 3 =
            // 2, which wraps to the last item.
            return siblings[(index + offset + siblings.Length) % siblings.Length];
        }

        /// <summary>
        /// Returns the first enabled child of an item, opening its sub-menu.
        /// </summary>
        protected static C1MenuItem OpenFirstChild(C1MenuItem item)
        {
            if (item == null || !item.HasContent)
            {
                return null;
            }
            // The sub-menu is opened even if it holds no enabled child; the null result then keeps
            // the highlight on the parent item.
            item.OnSubmenuOpening(new CancelMenuItemEventArgs { MenuItem = item, Cancel = false });
            foreach (var child in item.MenuItems)
            {
                if (!(child is C1MenuSeparator) && child.IsEnabled)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// The behaviour of a first-level item of a <see cref="C1Menu"/> bar: its sub-menu opens downward on click
        /// (or on hover when the menu does not open on click); Left/Right move between the bar's items, Down opens the sub-menu.
        /// </summary>
        public class C1MenuItemFirstLevel : C1MenuItemBehavior
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="C1MenuItemFirstLevel"/> class.
            /// </summary>
            /// <param name="menuItem">The item the behaviour handles.</param>
            public C1MenuItemFirstLevel(C1MenuItem menuItem)
                : base(menuItem)
            {
            }

            internal override C1MenuItem HandleKey(KeyboardEventArgs e)
            {
                // Keys are matched by their DOM key names. Any other key returns null, which keeps
                // the current item highlighted.
                switch (e.Key)
                {
                    case "ArrowRight":
                        return MoveTo(GetSibling(1));
                    case "ArrowLeft":
                        return MoveTo(GetSibling(-1));
                    case "Home":
                        return MoveTo(GetSibling(1, true));
                    case "End":
                        return MoveTo(GetSibling(-1, true));
                    case "ArrowDown":
                        return OpenFirstChild(MenuItem);
                    default:
                        return null;
                }
            }

            // moves along the bar; an open sub-menu follows the highlighted item
            private C1MenuItem MoveTo(C1MenuItem target)
            {
                // An open sub-menu is handed over only when the highlight actually moves. A null
                // target, when no enabled sibling exists, changes nothing.
                if (target != null && target != MenuItem && MenuItem.IsSubmenuOpen)
                {
                    // The current sub-menu is closed before the target's opens, so the bar never
                    // shows two open sub-menus.
                    MenuItem.OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = MenuItem, Cancel = false });
                    target.OnSubmenuOpening(new CancelMenuItemEventArgs { MenuItem = target, Cancel = false });
                }
                return target;
            }
        }

        /// <summary>
        /// The behaviour of the other items: the sub-menu opens to the side on click (or on hover when the menu does not open on click);
        /// Up/Down move between siblings, Right opens the sub-menu, Left goes back to the parent item.
        /// </summary>
        public class C1MenuItemNonFirstLevel : C1MenuItemBehavior
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="C1MenuItemNonFirstLevel"/> class.
            /// </summary>
            /// <param name="menuItem">The item the behaviour handles.</param>
            public C1MenuItemNonFirstLevel(C1MenuItem menuItem)
                : base(menuItem)
            {
            }

            /// <summary>
            /// Gets whether hovering the item opens its sub-menu: always inside an open sub-menu, else when the menu does not open on click.
            /// </summary>
            protected override bool OpensOnHover => MenuItem.ParentItem != null || base.OpensOnHover;

            /// <summary>
            /// Handles a click: a sub-menu that opens on hover is only opened (not toggled closed), other clicks as the base.
            /// </summary>
            internal override void OnMouseClick(MouseEventArgs e)
            {
                // When the sub-menu already opens on hover, a click only opens it. Toggling would
                // close the sub-menu the hover just opened.
                if (MenuItem.HasContent && OpensOnHover)
                {
                    MenuItem.OnSubmenuOpening(new CancelMenuItemEventArgs { MenuItem = MenuItem, Cancel = false });
                }
                else
                {
                    base.OnMouseClick(e);
                }
            }

            internal override C1MenuItem HandleKey(KeyboardEventArgs e)
            {
                var parent = MenuItem.ParentItem;
                // inBar holds only for items directly under a first-level item of a C1Menu bar,
                // where Left/Right must step along the bar rather than stay in the sub-menu.
                bool inBar = parent != null && parent.IsMaster && (parent.MenuList?.IsC1Menu ?? false);
                switch (e.Key)
                {
                    case "ArrowDown":
                        return GetSibling(1);
                    case "ArrowUp":
                        return GetSibling(-1);
                    case "Home":
                        return GetSibling(1, true);
                    case "End":
                        return GetSibling(-1, true);
                    case "ArrowRight":
                        if (MenuItem.HasContent)
                        {
                            return OpenFirstChild(MenuItem);
                        }
                        // in a menu bar, Right on a leaf of a first-level sub-menu moves to the next bar item
                        return inBar ? new C1MenuItemFirstLevel(parent).HandleKey(e) : null;
                    case "ArrowLeft":
                        // In a bar, Left is replayed on the parent's first-level behaviour, which
                        // moves to the previous bar item and carries the open sub-menu along.
                        // Elsewhere it returns the highlight to the parent item.
                        return inBar ? new C1MenuItemFirstLevel(parent).HandleKey(e) : parent;
                    default:
                        return null;
                }
            }
        }
    }
}
