/*
 * Renders a menu whose items come from one of two sources: declared child content, which receives
 * the shared MenuItemsCollection as a fixed cascading value, or ItemsSource, which
 * CreateInternalLists turns into items using comma-separated child and display paths. Rendering
 * places a MenuVirtualStackPanel, and when its reference is captured the panel is stored, linked
 * back to this list and refreshed. Keyboard input walks the highlighted item: Escape closes
 * everything, and navigation keys move the highlight after opening every closed ancestor submenu.
 * A dictionary of check groups keeps at most one checked item per group name, and the protected
 * internal On* methods raise the public item events.
 */
using C1.Blazor.Core;
using C1.CodeGeneration;
using System;
using System.Collections;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.Generic;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// A Blazor component that displays menu items in WebAssembly applications using the C1Blazor library.
    /// </summary>
    /// <remarks>
    /// This component allows you to define items inside <see cref="C1MenuItem"/> components.
    /// </remarks>
    [C1Control]
    public partial class C1MenuList : C1View
    {
        /// <summary>
        /// The single highlighted item across the menu, kept in step by the HighlightedItem setter.
        /// </summary>
        private C1MenuItem _highlightedItem;
        private C1MenuItem _lastFocus;
        /// <summary>
        /// Backing field for ItemsSource, which is only assigned while ChildContent is null.
        /// </summary>
        private IEnumerable _itemsSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MenuList"/> component.
        /// </summary>
        public C1MenuList()
        {
            // check license
			LicenseManager.Validate();
            // initialize model (non-UI)
            InitializeModel();
        }

        #region Object Model

        [C1DependencyProperty]
        private string _childItemsPaths;
        [Parameter]
        public string ChildItemsPaths
        {
            get
            {
                return (string)GetValue(ChildItemsPathsProperty);
            }
            set
            {
                SetValue(ChildItemsPathsProperty, value);
            }
        }
        /// <summary>
        /// Calls CreateInternalLists, so the item tree is rebuilt from the current source with the
        /// new child paths.
        /// </summary>
        private void OnChildItemsPathsChanged()
        {
            CreateInternalLists();
        }

        [C1DependencyProperty]
        private string _displayMemberPaths;
        [Parameter]
        public string DisplayMemberPaths
        {
            get
            {
                return (string)GetValue(DisplayMemberPathsProperty);
            }
            set
            {
                SetValue(DisplayMemberPathsProperty, value);
            }
        }
        /// <summary>
        /// Calls CreateInternalLists, so the item tree is rebuilt from the current source with the
        /// new display paths.
        /// </summary>
        private void OnDisplayMemberPathsChanged()
        {
            CreateInternalLists();
        }

		/// <summary>
		/// Gets or sets an enumerable collection that is used to generate the items of the menu.
		/// </summary>
		[Parameter]
		public IEnumerable ItemsSource
		{
			get
			{
				return _itemsSource;
			}
			set
			{
				// The value is ignored when declared child content is present, and assigning the
				// same collection instance again does not rebuild, so changes made inside an
				// already assigned collection are not picked up here.
				if (ChildContent == null && _itemsSource != value)
				{
					_itemsSource = value;
					CreateInternalLists();
				}
			}
		}

		/// <summary>
		/// Gets or sets a callback invoked when a menu item is selected.
		/// </summary>
		[Parameter]
		public EventCallback<C1MenuItem> OnItemSelected { get; set; }

        [C1DependencyProperty]
        private RenderFragment<C1MenuItem> _itemTemplate;
        [Parameter]
        public RenderFragment<C1MenuItem> ItemTemplate
        {
            get
            {
                return (RenderFragment<C1MenuItem>)GetValue(ItemTemplateProperty);
            }
            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }

        [C1DependencyProperty]
        private RenderFragment _childContent;
        [Parameter]
        public RenderFragment ChildContent
        {
            get
            {
                return (RenderFragment)GetValue(ChildContentProperty);
            }
            set
            {
                SetValue(ChildContentProperty, value);
            }
        }

        [C1DependencyProperty]
        private Orientation _orientation = Orientation.Horizontal;
        [Parameter]
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }
        private void OnOrientationChanged()
        {
        }

        [C1DependencyProperty]
        private double _subMenuMaxHeight = Double.PositiveInfinity;
        [Parameter]
        public double SubMenuMaxHeight
        {
            get
            {
                return (double)GetValue(SubMenuMaxHeightProperty);
            }
            set
            {
                SetValue(SubMenuMaxHeightProperty, value);
            }
        }
        [C1DependencyProperty]
        private C1Style _itemStyle;
        [Parameter]
        public C1Style ItemStyle
        {
            get
            {
                return (C1Style)GetValue(ItemStyleProperty);
            }
            set
            {
                SetValue(ItemStyleProperty, value);
            }
        }

        [C1DependencyProperty]
        private C1Style _separatorStyle;
        [Parameter]
        public C1Style SeparatorStyle
        {
            get
            {
                return (C1Style)GetValue(SeparatorStyleProperty);
            }
            set
            {
                SetValue(SeparatorStyleProperty, value);
            }
        }

        [C1DependencyProperty]
        private C1Style _subMenuStyle;
        [Parameter]
        public C1Style SubMenuStyle
        {
            get
            {
                return (C1Style)GetValue(SubMenuStyleProperty);
            }
            set
            {
                SetValue(SubMenuStyleProperty, value);
            }
        }

        [C1DependencyProperty]
        private C1Style _openIconStyle;
        [Parameter]
        public C1Style OpenIconStyle
        {
            get
            {
                return (C1Style)GetValue(OpenIconStyleProperty);
            }
            set
            {
                SetValue(OpenIconStyleProperty, value);
            }
        }

		[C1DependencyProperty]
		private bool _openOnClick = true;
		[Parameter]
		public bool OpenOnClick
		{
			get
			{
				return (bool)GetValue(OpenOnClickProperty);
			}
			set
			{
				SetValue(OpenOnClickProperty, value);
			}
		}
        /// <summary>
        /// Refresh does nothing until the panel reference has been captured during rendering.
        /// </summary>
        private void OnOpenOnClickChanged()
        {
			Refresh();
        }

		[C1DependencyProperty]
		private C1Style _isSubMenuOpenedStyle;
		[Parameter]
		public C1Style IsSubMenuOpenedStyle
		{
			get
			{
				return (C1Style)GetValue(IsSubMenuOpenedStyleProperty);
			}
			set
			{
				SetValue(IsSubMenuOpenedStyleProperty, value);
			}
		}

		[C1DependencyProperty]
		private C1Color _openedBackground;
		[Parameter]
		public C1Color OpenedBackground
		{
			get
			{
				return (C1Color)GetValue(OpenedBackgroundProperty);
			}
			set
			{
				SetValue(OpenedBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets an optional component used to display whether the sub-menu is open.
		/// </summary>
		public static readonly DependencyProperty OpenIconTemplateProperty =
		DependencyPropertyEx.Register<C1MenuList, RenderFragment<C1Style>>(nameof(OpenIconTemplate), null, null,
			(c, o, n) =>
			{
				// Forwards the old and new templates to the instance handler, which currently has
				// an empty body.
				c.OnOpenIconTemplatePropertyChanged(o, n);
			});
		[Parameter]
		public RenderFragment<C1Style> OpenIconTemplate
		{
			get { return (RenderFragment<C1Style>)GetValue(OpenIconTemplateProperty); }
			set { SetValue(OpenIconTemplateProperty, value); }
		}
		private void OnOpenIconTemplatePropertyChanged(RenderFragment<C1Style> oldValue, RenderFragment<C1Style> newValue)
        {
        }

		private void CreateInternalLists()
		{
			// Each path string is split on commas with no trimming: "Items,SubItems" gives
			// ["Items","SubItems"], while "Items, SubItems" keeps a leading space in the second
			// entry. A null string becomes an empty array. Converter is passed in, but it is a
			// plain property, so changing it later does not rebuild the items.
			MenuItems.CreateMenu(_itemsSource,
				ChildItemsPaths?.Split(',') ?? Array.Empty<string>(),
				DisplayMemberPaths?.Split(',') ?? Array.Empty<string>(),
				Converter);
		}

		/// <summary>
		/// Gets or sets an optional converter used to convert a value from one type to another.
		/// </summary>
		[Parameter]
        public IValueConverter Converter { get; set; } = new DefaultValueConverter();
        #endregion

        #region UI Initialization
        /// <summary>
        /// Returns a value indicating whether the user interface has been initialized already.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Called after the component has been rendered.
        /// </summary>
        /// <param name="firstRender"></param>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Runs only once, after the first render, when the rendered panel exists.
            if (firstRender)
            {
                IsUIInitialized = true;
                InitializeUI();
            }
        }

        /// <summary>
        /// Called when the component is being disposed.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // dispose only once
            if (!IsDisposed)
            {
                // The flag is cleared only on an explicit dispose of an undisposed instance;
                // base.Dispose is called in every case.
                if (disposing)
                {
                    // dispose managed resources
                    if (IsUIInitialized)
                    {
                        IsUIInitialized = false;
                    }
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeModel()
        {
            // Runs from the constructor, so MenuItems is non-null before any parameter setter,
            // such as ItemsSource, calls CreateInternalLists.
            MenuItems = new MenuItemsCollection(this);
        }

        private void InitializeUI()
        {
        }
        #endregion
        #region Implementation

		#region properties
		public C1MenuItem ParentMenuItem
        {
            get; internal set;
        }

        public int Level
        {
            get
            {
                // Null propagation makes the sum nullable: with no parent the level is 0, and
                // under a parent at level 1 it is 2.
                return ParentMenuItem?.Level + 1 ?? 0;
            }
        }

        internal bool IsC1Menu
        {
            get; set;
        }

        internal double ItemHeight
        {
            get
            {
                var height = ItemStyle?.Height;
                // Only an explicit pixel length is used, so a 32px height gives 32; a missing
                // height or any other unit falls back to 40.
                if (height.HasValue && height.Value.Kind == C1StyleLengthKind.Length && height.Value.Unit == C1StyleLengthUnit.Pixel)
                    return height.Value.Value;
                return 40d;
            }
        }

        internal C1MenuItem HighlightedItem
        {
            get { return _highlightedItem;  }
            set
            {
                // Only the previous item is unhighlighted, and only when it differs from the new
                // one; the caller must set IsHighlighted on the new item itself.
                if (_highlightedItem != null && _highlightedItem != value)
                    _highlightedItem.IsHighlighted = false;
                _highlightedItem = value;

            }
        }

        internal bool IsSubmenuOpen
        {
            get
            {
                // Checks only the direct items of this list and returns true as soon as one has
                // its submenu open.
                foreach(var mi in MenuItems)
                {
                    if (mi.IsSubmenuOpen)
                        return true;
                }
                return false;
            }
        }

        public MenuItemsCollection MenuItems
        {
            get;
            private set;
        }

        private MenuVirtualStackPanel Panel
        {
            get; set;
        }
        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ChildContent != null)
            {
                // IsFixed is true because MenuItems is assigned only in InitializeModel, so
                // descendants can receive the collection once without tracking changes.
                builder.OpenComponent<CascadingValue<MenuItemsCollection>>(1);
                builder.AddAttribute(2, nameof(CascadingValue<MenuItemsCollection>.Value), MenuItems);
                builder.AddAttribute(3, nameof(CascadingValue<MenuItemsCollection>.IsFixed), true);
                builder.AddAttribute(4, nameof(CascadingValue<MenuItemsCollection>.ChildContent), ChildContent);
                builder.CloseComponent();
            }

            // The panel is always rendered after any child content, followed by a
            // RenderSynchronizer component.
            builder.AddContent(20, GetContentFragment());
            builder.OpenComponent<RenderSynchronizer>(30);
            builder.CloseComponent();
        }

        /// <summary>
        /// Virtual so that derived components can render something other than the plain panel.
        /// </summary>
        protected virtual RenderFragment GetContentFragment()
        {
            return GetMenuPanelFragment();
        }

        protected RenderFragment GetMenuPanelFragment()
        {
            return new RenderFragment((builder) =>
            {
                builder.OpenComponent<MenuVirtualStackPanel>(20);
                builder.AddAttribute(21, nameof(TabIndex), TabIndex);
                // Each time the reference is captured, the panel is stored and linked back before
                // Refresh, so the panel never refreshes without its MenuList.
                builder.AddComponentReferenceCapture(24, r => { UpdatePanel(r as MenuVirtualStackPanel); Refresh(); });
                builder.CloseComponent();
            });
        }

        private void UpdatePanel(MenuVirtualStackPanel panel)
        {
            Panel = panel;
            // Gives the panel a way back to this list.
            panel.MenuList = this;
        }

        public void Refresh()
        {
            // Null-safe because the panel only exists after the first render.
            Panel?.Refresh();
        }

        #region primary events
        public event EventHandler<MenuItemEventArgs> ItemClick;
        public event EventHandler<CancelMenuItemEventArgs> ItemOpening;
        public event EventHandler<MenuItemEventArgs> ItemOpened;
        public event EventHandler<CancelMenuItemEventArgs> ItemClosing;
        public event EventHandler<MenuItemEventArgs> ItemClosed;
        public event EventHandler<MenuItemEventArgs> ItemChecked;
        public event EventHandler<MenuItemEventArgs> ItemUnchecked;
        public event EventHandler<MenuItemEventArgs> AutoClosing;
        public event EventHandler<EventArgs> AutoClosed;


        // The protected internal methods are used by MenuItems to initiate events. They all call OnEvent overridables to allow overrides of any level.

        protected internal virtual void OnItemClick(MenuItemEventArgs e)
        {
            ItemClick?.Invoke(this, e);
        }
        protected internal virtual void OnItemOpening(CancelMenuItemEventArgs e)
        {
            ItemOpening?.Invoke(this, e);
        }
        protected internal virtual void OnItemOpened(MenuItemEventArgs e)
        {
            ItemOpened?.Invoke(this, e);
        }
        protected internal virtual void OnItemClosing(CancelMenuItemEventArgs e)
        {
            ItemClosing?.Invoke(this, e);
        }
        protected internal virtual void OnItemClosed(MenuItemEventArgs e)
        {
            ItemClosed?.Invoke(this, e);
        }
        protected internal virtual void OnItemChecked(MenuItemEventArgs e)
        {
            ItemChecked?.Invoke(this, e);
        }
        protected internal virtual void OnItemUnchecked(MenuItemEventArgs e)
        {
            ItemUnchecked?.Invoke(this, e);
        }
        #endregion
        #region view events

        internal virtual void OnKeyUp(KeyboardEventArgs e)
        {
            // Enter activates the highlighted item as if it had been clicked, passing no mouse
            // arguments.
            if (HighlightedItem != null && e.Key == "Enter")
                HighlightedItem.OnMouseClick(null);
        }

        internal virtual void OnPreviewKeyDown(KeyboardEventArgs e)
        {
            // Escape closes all open submenus and clears the highlight without any further key
            // handling.
            if (e.Key == "Escape")
            {
                CloseMenu();
                return;
            }

            // Any key other than these six leaves the highlight unchanged.
            if (new[] { "ArrowLeft", "ArrowRight", "ArrowUp", "ArrowDown", "Home", "End" }.Contains(e.Key))
            {
                // With nothing highlighted, the first top-level item becomes the target; an empty
                // menu yields null and the key is ignored.
                var newItem = HighlightedItem?.HandleKey(e) ?? MenuItems.Cast<C1MenuItem>().FirstOrDefault();
                if (newItem == null)
                    return;
                // When the new target is the parent of the current item, for example after moving
                // out of a submenu, that parent's submenu is closed.
                if (HighlightedItem?.ParentItem == newItem)
                    newItem.OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = newItem, Cancel = false });
                // Ancestors are opened before the highlight is set, so the newly highlighted item
                // is inside an open submenu.
                EnsureVisible(newItem);
                newItem.IsHighlighted = true;
            }
        }

        private void EnsureVisible(C1MenuItem menuItem)
        {
            OpenHierarchy(menuItem);
        }

        private void OpenHierarchy(C1MenuItem menuItem)
        {
            // Recurses before opening, so submenus open from the root downward: for C under B
            // under A, A opens first and then B. The walk stops at the first ancestor whose
            // submenu is already open.
            if (menuItem.ParentItem != null && !menuItem.ParentItem.IsSubmenuOpen)
            {
                OpenHierarchy(menuItem.ParentItem);
                menuItem.ParentItem.OnSubmenuOpening(new CancelMenuItemEventArgs { MenuItem = menuItem.ParentItem, Cancel = false });
            }
        }

        public void Close()
        {
            CloseMenu();
        }

        internal virtual void CloseMenu()
        {
            // Only top-level items are closed, each with a closing request that is not cancelled.
            foreach (var item in MenuItems)
            {
                item.OnSubmenuClosing(new CancelMenuItemEventArgs { MenuItem = item, Cancel = false});
            }
            // Clearing the highlight means the next navigation key starts again from the first
            // top-level item.
            if (HighlightedItem != null)
            {
                HighlightedItem.IsHighlighted = false;
                HighlightedItem = null;
            }

        }
        #endregion

        #region Auto Close
        /// <summary>
        /// Empty overridable hook.
        /// </summary>
        protected virtual void OnAutoCloseChanged()
        {
        }

        protected virtual void OnAutoClosing(MenuItemEventArgs e)
        {
            AutoClosing?.Invoke(this, e);
        }

        protected virtual void OnAutoClosed(EventArgs e)
        {
            AutoClosed?.Invoke(this, e);
        }
        #endregion

        #region check groups

        /// <summary>
        /// Maps each group name to the items currently registered under it; MoveToGroupName keeps
        /// it up to date.
        /// </summary>
        private Dictionary<string, List<C1MenuItem>> _checkGroups = new Dictionary<string, List<C1MenuItem>>();

        internal void UpdateGroupChecks(C1MenuItem checkedItem)
        {
            // Acts only when the item has a group name and is now checked; unchecking an item
            // leaves the others alone.
            if (!string.IsNullOrEmpty(checkedItem.GroupName) && checkedItem.IsChecked == true)
            {
                if (_checkGroups.TryGetValue(checkedItem.GroupName, out List<C1MenuItem> group))
                {
                    foreach (var item in group)
                    {
                        // For example, in a group holding A (checked) and B, checking B sets A's
                        // IsChecked to false.
                        if (item.IsChecked == true && item != checkedItem)
                            item.IsChecked = false;
                    }
                }
            }
        }

        internal void MoveToGroupName(string oldGroup, string newGroup, C1MenuItem item)
        {
            // The item leaves its old group first, and a group left empty is removed from the
            // dictionary.
            if (!string.IsNullOrEmpty(oldGroup) && _checkGroups.TryGetValue(oldGroup, out List<C1MenuItem> group))
            {
                group.Remove(item);
                if (group.Count == 0)
                {
                    _checkGroups.Remove(oldGroup);
                }
            }
            // An empty or null new name leaves the item in no group; otherwise the group list is
            // created on first use. Passing the same name as old and new removes and then re-adds
            // the item, so it appears in the list only once.
            if (!string.IsNullOrEmpty(newGroup))
            {
                if (!_checkGroups.ContainsKey(newGroup))
                {
                    _checkGroups.Add(newGroup, new List<C1MenuItem>());
                }
                _checkGroups[newGroup].Add(item);
            }
        }

        #endregion
        #endregion
    }
}
