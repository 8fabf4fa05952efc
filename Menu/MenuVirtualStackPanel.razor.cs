/*
 * Renders the top level of a menu as a single keyboard-aware container holding a MenuSeparatorView
 * or MenuItemView for each entry in the list's MenuItems. On every render it reassigns each item's
 * behavior: master items of a C1Menu get first-level behavior and lose their open icon, and all
 * other items get non-first-level behavior. Key events on the container are forwarded to MenuList,
 * and Refresh forces a rerender.
 */
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Represents the panel that is used for rendering the menu.
    /// </summary>
    public class MenuVirtualStackPanel : C1View
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // rendering only on the first level of the MenuItems
            if (MenuItems.Count > 0)
            {
                // When the list is empty, nothing is rendered at all, not even the container that
                // receives key events.
                builder.OpenElement(0, "div");
                // A value-less marker attribute is placed on the content container.
                builder.AddAttribute(1, "c1-content-part");
                builder.AddAttribute(2, "class", $"c1-menu {MenuList.Class}");
                var style = new C1Style(MenuList.Style);
                // In a horizontal menu, flex with wrapping lays the items out in a row and wraps
                // them onto new lines when space runs out.
                if (MenuList.Orientation == Orientation.Horizontal)
                {
                    style.Display = C1StyleDisplay.Flex;
                    style["flex-wrap"] = "wrap";
                }
                builder.AddAttribute(3, "style", style);
                if (TabIndex.HasValue)
                {
                    builder.AddAttribute(4, "tabindex", TabIndex);
                }
                // Keys pressed on focused descendants bubble to this container, so one pair of
                // handlers serves the whole top level.
                builder.AddAttribute(5, "onkeydown", new Action<KeyboardEventArgs>(OnKeyDown));
                builder.AddAttribute(6, "onkeyup", new Action<KeyboardEventArgs>(OnKeyUp));

                for (int i = 0; i < MenuItems.Count; i++)
                {
                    C1MenuItem item = MenuItems[i];
                    if (item is C1MenuSeparator)
                    {
                        C1MenuSeparator separator = item as C1MenuSeparator;
                        builder.OpenComponent<MenuSeparatorView>(7);
                        builder.AddAttribute(8, "Orientation", separator.Orientation);
                        builder.AddAttribute(9, "Data", item);
                        builder.AddComponentReferenceCapture(10, o => ((MenuSeparatorView)o).MenuList = MenuList);
                        builder.CloseComponent();
                    }
                    else
                    {
                        // Only master items of a C1Menu are treated as first level, so the same
                        // item can behave differently under another list type.
                        if (item.IsMaster && MenuList.IsC1Menu)
                        {
                            item.MenuBehavior = new C1MenuItemBehavior.C1MenuItemFirstLevel(item);
                            item.ShowOpenIcon = false;
                        }
                        else
                        {
                            item.MenuBehavior = new C1MenuItemBehavior.C1MenuItemNonFirstLevel(item);
                        }
                        builder.OpenComponent<MenuItemView>(15);
                        builder.SetKey(item);
                        builder.AddAttribute(16, "Data", item);
                        builder.AddAttribute(17, "HeaderTemplate", item.HeaderTemplate);
                        builder.AddAttribute(18, "Header", item.Header);
                        // Each item gets its own C1Style built from ItemStyle.
                        builder.AddAttribute(19, "Style", new C1Style(MenuList.ItemStyle));
                        builder.AddComponentReferenceCapture(20, o => ((MenuItemView)o).MenuList = MenuList);
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
            }
        }

        internal void Refresh()
        {
            Invalidate();
        }
        private void OnKeyDown(KeyboardEventArgs e)
        {
            MenuList.OnPreviewKeyDown(e);
        }

        private void OnKeyUp(KeyboardEventArgs e)
        {
            MenuList.OnKeyUp(e);
        }

        /// <summary>
        /// Gets the items of the menu.
        /// </summary>
        internal IDataCollection<C1MenuItem> MenuItems
        {
            get
            {
                // The collection is rebuilt from MenuList.MenuItems on every read, so each Count
                // and indexer access in BuildRenderTree re-reads it.
                return MenuList.MenuItems.ToDataCollection();
            }
        }
        /// <summary>
        /// Gets or sets the event that should be executed when a menu item is clicked.
        /// </summary>
        [Parameter] public EventCallback<C1MenuItem> OnClick { get; set; }
        /// <summary>
        /// Set by the owning list's reference capture and required before rendering or handling any
        /// key.
        /// </summary>
        internal C1MenuList MenuList { get; set; }
    }
}
