using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// An item of a <see cref="C1MenuList"/>: a header with an optional icon and hot key, which can be checkable
    /// (or a radio item of a <see cref="GroupName"/>), disabled, and hold nested items shown in a sub-menu.
    /// </summary>
    /// <remarks>
    /// Declared inside a <see cref="C1MenuList"/> (or inside another item), the component adds itself to the items of its parent;
    /// the item itself renders nothing but its nested items (the menu's views draw it).
    /// It can also be created as a plain object and given to <see cref="C1MenuList.ItemsSource"/>.
    /// </remarks>
    [C1Control]
    public partial class C1MenuItem : C1View
    {
        private MenuItemsCollection _parentCollection;
        private MenuItemsCollection _menuItems;
        private bool _isChecked;
        private bool _isHighlighted;
        private bool _isSubmenuOpen;
        private string _groupName;

        /// <summary>
        /// The popup that shows the sub-items (set by the item's view).
        /// </summary>
        internal C1Popup _elementSubItemsPopup;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MenuItem"/> class.
        /// </summary>
        public C1MenuItem()
        {
            // check license
            LicenseManager.Validate();
        }

        #region Object Model

        /// <summary>
        /// Gets or sets the text of the item.
        /// </summary>
        [Parameter]
        public string Header { get; set; }

        /// <summary>
        /// Gets or sets a template that replaces the default header (icon, text, hot key).
        /// </summary>
        [Parameter]
        public RenderFragment HeaderTemplate { get; set; }

        /// <summary>
        /// Gets or sets the icon shown before the header (a <see cref="RenderFragment"/>).
        /// </summary>
        [Parameter]
        public object Icon { get; set; }

        /// <summary>
        /// Gets or sets the icon shown before the header, as a template receiving the icon's style (used instead of <see cref="Icon"/>).
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> IconTemplate { get; set; }

        /// <summary>
        /// Gets or sets the hot key text shown after the header (for example "Ctrl+C").
        /// </summary>
        [Parameter]
        public string HotKey { get; set; }

        /// <summary>
        /// Gets or sets whether the <see cref="HotKey"/> is shown.
        /// </summary>
        [Parameter]
        public MenuHotKeyVisibility HotKeyVisibility { get; set; } = MenuHotKeyVisibility.Visible;

        /// <summary>
        /// Gets or sets whether clicking the item toggles <see cref="IsChecked"/>.
        /// </summary>
        [Parameter]
        public bool IsCheckable { get; set; }

        /// <summary>
        /// Gets or sets whether the item is checked. Checking an item of a <see cref="GroupName"/> unchecks the other items of the group.
        /// </summary>
        [Parameter]
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Rebinding the same value raises no events and causes no refresh.
                if (_isChecked == value)
                {
                    return;
                }
                _isChecked = value;
                var menuList = MenuList;
                // With no menu, only the field changes. No group peers are unchecked and no events
                // are raised.
                if (menuList == null)
                {
                    return;
                }
                if (value)
                {
                    // Group peers are updated before ItemChecked is raised.
                    menuList.UpdateGroupChecks(this);
                    menuList.OnItemChecked(new MenuItemEventArgs { MenuItem = this });
                }
                else
                {
                    menuList.OnItemUnchecked(new MenuItemEventArgs { MenuItem = this });
                }
                menuList.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets the name of the group of radio items this item belongs to: at most one item of a group is checked.
        /// </summary>
        [Parameter]
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                if (_groupName == value)
                {
                    return;
                }
                var oldValue = _groupName;
                _groupName = value;
                // The old name lets the menu move the item between groups; null means no group.
                // Without a menu, the ParentCollection setter registers the group later.
                MenuList?.MoveToGroupName(oldValue, value, this);
            }
        }

        /// <summary>
        /// Gets or sets whether the item can be chosen. A disabled item is dimmed and ignores clicks.
        /// </summary>
        [Parameter]
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets the style merged into the item's style while it is highlighted (hovered or reached with the keyboard).
        /// </summary>
        [Parameter]
        public C1Style HighlightedStyle { get; set; } = new C1Style { BackgroundColor = "#e5f1fb" };

        /// <summary>
        /// Gets or sets the background of the item while its sub-menu is open (the menu's <see cref="C1MenuList.OpenedBackground"/> when not set).
        /// </summary>
        [Parameter]
        public C1Color OpenedBackground { get; set; }

        /// <summary>
        /// Gets the background used while the sub-menu is open: <see cref="OpenedBackground"/>, or the menu's.
        /// </summary>
        public C1Color ActualOpenedBackground => OpenedBackground ?? MenuList?.OpenedBackground;

        /// <summary>
        /// Gets or sets the template of the icon that shows that the item has a sub-menu.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> OpenIconTemplate { get; set; }

        /// <summary>
        /// Gets or sets the style of the icon that shows that the item has a sub-menu.
        /// </summary>
        [Parameter]
        public C1Style OpenIconStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the separator (used by <see cref="C1MenuSeparator"/>).
        /// </summary>
        [Parameter]
        public C1Style SeparatorStyle { get; set; }

        /// <summary>
        /// Gets or sets the nested items, declared as <see cref="C1MenuItem"/> components.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the collection that receives the item when it is declared in markup (cascaded by the parent).
        /// </summary>
        [CascadingParameter]
        public MenuItemsCollection CascadedItems { get; set; }

        /// <summary>
        /// Gets or sets whether the icon showing that the item has a sub-menu is drawn.
        /// </summary>
        public bool ShowOpenIcon { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the item is highlighted (hovered or reached with the keyboard).
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                if (_isHighlighted == value)
                {
                    return;
                }
                _isHighlighted = value;
                var menuList = MenuList;
                // Only true is pushed to the menu; clearing does not reset the menu's
                // HighlightedItem.
                if (value && menuList != null)
                {
                    menuList.HighlightedItem = this;
                }
            }
        }

        /// <summary>
        /// Gets whether the item has nested items.
        /// </summary>
        public bool HasContent => MenuItems.Count > 0;

        /// <summary>
        /// Gets whether the item is a first-level item of its menu.
        /// </summary>
        public bool IsMaster => ParentItem == null;

        /// <summary>
        /// Gets the nesting level of the item (0 for a first-level item).
        /// </summary>
        public int Level => ParentItem?.Level + 1 ?? 0;

        /// <summary>
        /// Gets the item whose sub-menu holds this item, or <c>null</c> for a first-level item.
        /// </summary>
        public C1MenuItem ParentItem => ParentCollection?.Parent;

        /// <summary>
        /// Gets the nested items.
        /// </summary>
        public MenuItemsCollection MenuItems
        {
            get
            {
                // Created on first access, taking the menu of ParentCollection as it is at that
                // moment.
                if (_menuItems == null)
                {
                    _menuItems = new MenuItemsCollection(ParentCollection?.MenuList) { Parent = this };
                }
                return _menuItems;
            }
        }

        /// <summary>
        /// Gets or sets the source object the item was created from (when the menu is built from an ItemsSource).
        /// </summary>
        public object DataItem { get; set; }

        /// <summary>
        /// Gets or sets whether the sub-menu is open.
        /// </summary>
        public bool IsSubmenuOpen
        {
            get
            {
                return _isSubmenuOpen;
            }
            set
            {
                // Read before assigning: the popup is already closed while the item still counts
                // as open, so the popup closed itself.
                bool closedByPopup = _isSubmenuOpen && !value && _elementSubItemsPopup != null && !_elementSubItemsPopup.IsPopupOpen;
                _isSubmenuOpen = value;
                if (closedByPopup)
                {
                    // the popup closed itself (click outside, mouse left): the item is no longer active
                    IsHighlighted = false;
                    MenuList?.Refresh();
                }
            }
        }

        /// <summary>
        /// Occurs when a leaf item is chosen (clicked or Enter).
        /// </summary>
        public event EventHandler Click;

        #endregion

        #region Internal model

        /// <summary>
        /// Gets or sets the collection that holds the item.
        /// </summary>
        internal MenuItemsCollection ParentCollection
        {
            get
            {
                return _parentCollection;
            }
            set
            {
                _parentCollection = value;
                // The group is reached through MenuList, which depends on the collection. A new
                // collection must register the same name again.
                if (!string.IsNullOrEmpty(_groupName))
                {
                    MenuList?.MoveToGroupName(_groupName, _groupName, this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the behaviour (first-level or nested) that handles the mouse and the keyboard.
        /// </summary>
        internal C1MenuItemBehavior MenuBehavior { get; set; }

        /// <summary>
        /// Gets the root menu that shows the item.
        /// </summary>
        internal C1MenuList MenuList => ParentCollection?.MenuList ?? ParentItem?.MenuList;

        /// <summary>
        /// Without an assigned behaviour, a new non-first-level one is made on each access, so it
        /// keeps no state between calls.
        /// </summary>
        private C1MenuItemBehavior Behavior => MenuBehavior ?? new C1MenuItemBehavior.C1MenuItemNonFirstLevel(this);

        /// <summary>
        /// Shows the popup of the sub-items.
        /// </summary>
        public void OpenSubMenu()
        {
            if (_elementSubItemsPopup != null)
            {
                _elementSubItemsPopup.IsPopupOpen = true;
            }
        }

        internal void OnSubmenuOpening(CancelMenuItemEventArgs e)
        {
            var menuList = MenuList;
            // Does nothing when already open, without sub-items, or not attached to a menu.
            // ItemOpening may cancel.
            if (IsSubmenuOpen || !HasContent || menuList == null)
            {
                return;
            }
            menuList.OnItemOpening(e);
            if (e.Cancel)
            {
                return;
            }
            // Open siblings are closed first so one sub-menu per level is open. A sibling whose
            // closing is cancelled stays open.
            foreach (var sibling in Siblings)
            {
                if (sibling != this && sibling.IsSubmenuOpen)
                {
                    sibling.OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = sibling, Cancel = false });
                }
            }
            IsSubmenuOpen = true;
            OpenSubMenu();
            menuList.OnItemOpened(new MenuItemEventArgs { MenuItem = this });
            menuList.Refresh();
        }

        internal void OnSubmenuClosing(CancelMenuItemEventArgs e)
        {
            var menuList = MenuList;
            if (!IsSubmenuOpen || menuList == null)
            {
                return;
            }
            menuList.OnItemClosing(e);
            if (e.Cancel)
            {
                return;
            }
            // Descendants are closed depth-first and unhighlighted before this popup closes.
            foreach (var child in MenuItems)
            {
                child.OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = child, Cancel = false });
                child.IsHighlighted = false;
            }
            // Set while the popup is still open, so the setter does not treat this as closed by
            // the popup and keeps the highlight.
            IsSubmenuOpen = false;
            if (_elementSubItemsPopup != null)
            {
                _elementSubItemsPopup.IsPopupOpen = false;
            }
            menuList.OnItemClosed(new MenuItemEventArgs { MenuItem = this });
            menuList.Refresh();
        }

        internal void OnMouseClick(MouseEventArgs e)
        {
            // Only clicks check IsEnabled; mouse enter and leave and keys still reach the
            // behaviour.
            if (IsEnabled)
            {
                Behavior.OnMouseClick(e);
            }
        }

        internal void OnMouseEnter()
        {
            Behavior.OnMouseEnter();
        }

        internal void OnMouseLeave()
        {
            Behavior.OnMouseLeave();
        }

        internal C1MenuItem HandleKey(KeyboardEventArgs e)
        {
            return Behavior.HandleKey(e);
        }

        /// <summary>
        /// Closes the open sub-menus of the sibling items (a disabled item was reached).
        /// </summary>
        internal void CollapseSibling()
        {
            foreach (var sibling in Siblings)
            {
                if (sibling != this && sibling.IsSubmenuOpen)
                {
                    sibling.OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = sibling, Cancel = false });
                }
            }
        }

        /// <summary>
        /// Toggles the sub-menu of an item with sub-items.
        /// </summary>
        internal void ToggleSubmenu()
        {
            if (IsSubmenuOpen)
            {
                OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = this, Cancel = false });
            }
            else
            {
                OnSubmenuOpening(new CancelMenuItemEventArgs { MenuItem = this, Cancel = false });
            }
        }

        /// <summary>
        /// Chooses a leaf item: toggles its check, raises <see cref="Click"/>, the menu's ItemClick and OnItemSelected, then closes the menu.
        /// </summary>
        internal void Choose()
        {
            if (IsCheckable)
            {
                // a checked radio item stays checked
                IsChecked = string.IsNullOrEmpty(GroupName) ? !IsChecked : true;
            }
            // Click is raised even when the item is not attached to a menu.
            Click?.Invoke(this, EventArgs.Empty);
            var menuList = MenuList;
            if (menuList == null)
            {
                return;
            }
            menuList.OnItemClick(new MenuItemEventArgs { MenuItem = this });
            // The returned task is not awaited.
            menuList.OnItemSelected.InvokeAsync(this);
            menuList.CloseMenu();
            menuList.Refresh();
        }

        /// <summary>
        /// Gets the items of the collection that holds this item (this item included).
        /// </summary>
        internal C1MenuItem[] Siblings
        {
            get
            {
                var collection = ParentCollection;
                if (collection == null)
                {
                    return new[] { this };
                }
                // The array is a snapshot, so closing siblings can change the collection without
                // breaking the caller's foreach.
                var siblings = new C1MenuItem[collection.Count];
                for (int i = 0; i < siblings.Length; i++)
                {
                    siblings[i] = collection[i];
                }
                return siblings;
            }
        }

        #endregion

        #region Component

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Registers only when declared in markup and not already attached, so an item is added
            // to its collection once.
            if (CascadedItems != null && ParentCollection == null)
            {
                ParentCollection = CascadedItems;
                CascadedItems.Add(this);
                MenuList?.Refresh();
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ChildContent != null)
            {
                builder.OpenComponent<CascadingValue<MenuItemsCollection>>(0);
                builder.AddAttribute(1, nameof(CascadingValue<MenuItemsCollection>.Value), MenuItems);
                // MenuItems is created once and never replaced, so the cascade can be fixed and
                // children do not track changes.
                builder.AddAttribute(2, nameof(CascadingValue<MenuItemsCollection>.IsFixed), true);
                builder.AddAttribute(3, nameof(CascadingValue<MenuItemsCollection>.ChildContent), ChildContent);
                builder.CloseComponent();
            }
        }

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            MenuList?.Refresh();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Removes only an item that registered itself in the cascaded collection.
            if (!IsDisposed && disposing && CascadedItems != null && ParentCollection == CascadedItems)
            {
                // The menu is captured before removal so it can still be refreshed afterwards.
                var menuList = MenuList;
                // Cleared while the menu is still reachable, so the item leaves its group before
                // leaving the collection.
                GroupName = null;
                CascadedItems.Remove(this);
                menuList?.Refresh();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
