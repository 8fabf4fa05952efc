/*
 * Renders one menu item as a div holding an optional icon, the header or a template, a checkmark,
 * a hotkey and an open icon. When the item has sub-items, it also renders a programmatically
 * opened popup with a scroll viewer that nests a MenuItemView or MenuSeparatorView for each child.
 * Script reports mouse enter, leave and click through a DotNetObjectReference wrapper, and these
 * are forwarded to the C1MenuItem in Data, followed by a rerender. Initialization awaits a
 * TaskCompletionSource that the popup's reference capture completes, so a submenu already flagged
 * open is reopened after its popup exists. MenuList is assigned by the parent renderer's reference
 * capture rather than passed as a parameter.
 */
using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Threading.Tasks;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Renders the <see cref="C1MenuItem"/> component.
    /// </summary>
    [C1Control]
    public class MenuItemView : C1View, IDependencyObject
    {
        #region ** fields

        /// <summary>
        /// Created in InitializeAsync and handed to script; FinalizeUI disposes it when the view is
        /// disposed after its first render.
        /// </summary>
        private DotNetObjectReference<ComponentReference> _componentRef;
        /// <summary>
        /// Element id built once in the constructor ("target-" followed by a GUID); it is both the
        /// outer div's id and the popup's Target, which anchors the submenu popup to this item.
        /// </summary>
        private string _target;
        /// <summary>
        /// Filled by the element reference capture during rendering and passed to the script
        /// initializer in InitializeAsync.
        /// </summary>
        private ElementReference _containerRef;
        /// <summary>
        /// Completed by the popup's component reference capture once the popup reports it is
        /// initialized; TrySetResult tolerates the capture firing again on later renders.
        /// </summary>
        private readonly TaskCompletionSource _popupInited = new TaskCompletionSource();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuItemView"/> class.
        /// </summary>
        public MenuItemView()
        {
            LicenseManager.Validate();
            // The target id must exist before the first render, because both the outer div and the
            // popup read it.
            InitializeModel();
        }

        #region ** dependency properties

        /// <summary>
        /// Gets or sets child content.
        /// </summary>
        [C1DependencyProperty]
        [Parameter]
        public RenderFragment ChildContent
        {
            // ChildContent lives in the dependency-property store rather than a field; its
            // registered change callback does nothing.
            get { return (RenderFragment)GetValue(ChildContentProperty); }
            set { SetValue(ChildContentProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ChildContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildContentProperty =
            DependencyPropertyEx.Register<MenuItemView, RenderFragment>(nameof(ChildContent), null, null,
                (c, o, n) =>
                {
                }, null, false
        );

        private void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        private object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        private void ClearValue(DependencyProperty dp)
        {
            dp.ClearValue(this);
        }

        #endregion
        /// <summary>
        /// Not a parameter: each parent sets it in AddComponentReferenceCapture, and
        /// BuildRenderTree and the event handlers dereference it.
        /// </summary>
        internal C1MenuList MenuList { get; set; }

        #region ** public propreties

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        [Parameter] public C1MenuItem Data { get; set; }
        /// <summary>
        /// Gets or sets the header of the current <see cref="C1MenuItem"/>.
        /// </summary>
        [Parameter] public string Header { get; set; }
        /// <summary>
        /// Gets or sets the template that defines the view for displaying the current <see cref="C1MenuItem"/> instance's content.
        /// </summary>
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        #endregion

        #region ** initialization of model and UI

        // initialize the model
        private void InitializeModel()
        {
            _target = "target-" + Guid.NewGuid().ToString();
        }
        // initialize the UI
        protected override async Task InitializeAsync()
        {
            // Script receives only this wrapper, which exposes the three JSInvokable handlers,
            // rather than the view itself.
            _componentRef = DotNetObjectReference.Create(new ComponentReference(this));
            // Hands script the outer div and the callback reference; the returned string is
            // ignored.
            await Js.InvokeAsync<string>("C1.Menu.initMenuItemView", _containerRef, _componentRef);

            // Blocks until the popup has been captured and initialized, because OpenSubMenu works
            // on the popup stored in Data.
            await _popupInited.Task;
            // The view can be disposed while waiting; returning here stops a disposed view from
            // opening a submenu.
            if (IsDisposed)
            {
                return;
            }

            // Restores a submenu that was marked open before this view initialized, for example
            // when IsSubmenuOpen was set on the model beforehand.
            if (Data.IsSubmenuOpen)
            {
                Data.OpenSubMenu();
            }
        }
        // finish UI initialization
        private void FinalizeUI()
        {
            // After this, script calls through the reference no longer reach the view.
            _componentRef.Dispose();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Styles are layered in order: the Style parameter, outline removal, the list's
            // opened-submenu style, the item's opened background, the highlighted style, then the
            // disabled opacity and cursor.
            var style = new C1Style(Style);
            if (!TabIndex.HasValue)
            {
                // An item without a tab index is not given a focus outline.
                style["outline"] = "none;";
            }
            // if the submenu of this item is open
            if (Data._elementSubItemsPopup != null && Data._elementSubItemsPopup.IsOpened())
            {
                if (MenuList.IsSubMenuOpenedStyle != null)
                {
                    style.Merge(MenuList.IsSubMenuOpenedStyle);
                }

                // accent color?
                if (Data.ActualOpenedBackground != null)
                {
                    // Appending an empty string turns the background value into its string form
                    // for the CSS property.
                    style["background-color"] = Data.ActualOpenedBackground + "";
                }
            }

            // is highlighted?
            if (Data.IsHighlighted && Data.HighlightedStyle != null)
            {
                style.Merge(Data.HighlightedStyle);
                
            }  

            // is disabled?
            if (!Data.IsEnabled)
            {
                style["opacity"] = "0.8";
                style["cursor"] = "not-allowed";
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", _target);
            // For example, a master item whose Class is "top" gets "c1-menu-item is-master top",
            // and a non-master item gets "c1-menu-item  top".
            builder.AddAttribute(2, "class", $"c1-menu-item {(Data.IsMaster ? "is-master " : " ")}{Data.Class}");
            builder.AddAttribute(3, "style", style);
            if (TabIndex.HasValue)
            {
                builder.AddAttribute(4, "tabindex", TabIndex);
            }

            // InitializeAsync uses this captured reference to pass the element to script.
            builder.AddElementReferenceCapture(7, r => _containerRef = r);
            // container
            builder.OpenElement(20, "div");
            // The custom-template class depends on the list's ItemTemplate or the item's
            // HeaderTemplate, while the header branch below tests the HeaderTemplate parameter.
            builder.AddAttribute(21, "class", "inner-container " +
                (MenuList.ItemTemplate != null || Data.HeaderTemplate != null ? "custom-template-container" : ""));

            // header
            if (HeaderTemplate != null)
            {
                // Header precedence: the HeaderTemplate parameter, then the list's ItemTemplate
                // applied to Data, then the default three-column grid.
                builder.AddContent(22, HeaderTemplate);
            }
            else if (MenuList.ItemTemplate != null)
            {
                builder.AddContent(23, MenuList.ItemTemplate(Data));
            }
            else
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "style", "display:inline-grid; grid-template-columns: auto 1fr auto;");

                /*
                 * columns for displaying:
                 * 1. icon
                 * 2. header
                 * 3. open icon (sub-items)
                 */

                // column with icon
                var iconTemplate = Data.IconTemplate?.Invoke(new C1Style() { Width = 18, Height = 18 }) ?? Data.Icon as RenderFragment;
                // The icon comes from IconTemplate invoked with an 18x18 style, or from Icon when
                // it is a RenderFragment; if neither yields a fragment, no icon span is emitted.
                if (iconTemplate != null)
                {
                    builder.OpenElement(32, "span");
                    builder.AddAttribute(33, "class", "icon-container");
                    builder.AddContent(34, iconTemplate);
                    builder.CloseElement();
                }

                // column with header
                builder.OpenElement(40, "span");
                // A checkable item gets "checked" or "unchecked", for example "header-container
                // checked"; a non-checkable item gets neither.
                builder.AddAttribute(41, "class", $"header-container {(Data.IsCheckable ? (Data.IsChecked ? "checked" : "unchecked") : "")}");
                if (Data.IsCheckable && Data.IsChecked)
                {
                    // Only checked items get the 12x12 check mark, which has a 6px right margin
                    // separating it from the header text.
                    builder.AddContent(42, C1IconTemplate.CheckMark(new C1Style
                    {
                        Width = 12,
                        Height = 12,
                        Margin = new C1Thickness(0, 0, 6, 0)
                    }));
                }
                builder.AddContent(46, Header);
                builder.CloseElement();

                // The hotkey column is emitted only when HotKeyVisibility is Visible; otherwise
                // the grid's third column stays empty.
                if(Data.HotKeyVisibility == MenuHotKeyVisibility.Visible)
                {
                    builder.OpenElement(47, "span");
                    builder.AddAttribute(48, "class", "hotkey-container");
                    builder.AddContent(49, Data.HotKey);
                    builder.CloseElement();
                }
                // Closes the grid div; the open icon below sits outside the grid but inside the
                // inner container.
                builder.CloseElement();
            }

            // column with icon for indicating nested items
            if (Data.HasContent && Data.ShowOpenIcon)
            {
                // This default size and float apply only when neither the item nor the list
                // supplies an OpenIconStyle.
                var iconStyle = new C1Style() { Width = 14, Height = 14 };
                iconStyle["margin-left"] = "5px";
                iconStyle["margin-top"] = "3px";
                iconStyle["float"] = "right";

                // Template precedence: the item's OpenIconTemplate, then the list's, then a
                // built-in chevron. A master item in a horizontal menu that is not a C1ContextMenu
                // gets ChevronDown; every other item gets ChevronRight.
                var iconTemplate = (Data.OpenIconTemplate ?? MenuList.OpenIconTemplate ?? (Data.IsMaster && MenuList.Orientation == Orientation.Horizontal && !(MenuList is C1ContextMenu) ? C1IconTemplate.ChevronDown : C1IconTemplate.ChevronRight))
                        ?.Invoke(Data.OpenIconStyle ?? MenuList.OpenIconStyle ?? iconStyle);

                if (iconTemplate != null)
                {
                    builder.OpenElement(50, "span");
                    // Level-0 items take the wrapper style from the list's OpenIconStyle, and
                    // deeper items take it from their own OpenIconStyle.
                    builder.AddAttribute(51, "style", Data.Level == 0 ? MenuList.OpenIconStyle : Data.OpenIconStyle);
                    builder.AddContent(52, iconTemplate);
                    builder.CloseElement();
                }
            }

            builder.CloseElement(); // close the container of the MenuItem
            builder.CloseElement(); // close the outer container of the MenuItem

            // popup for subitems
            if (Data.HasContent)
            {
                // The popup host is rendered as a sibling after the item's outer div and only for
                // items with content; the popup finds its anchor through _target.
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "c1-menu-popup");
                builder.AddContent(62, GetPopupFragment());
                builder.CloseElement();
            }

            builder.OpenComponent<RenderSynchronizer>(100);
            builder.CloseComponent();
        }

        #endregion

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                // Dispose calls FinalizeUI only after this flag has been set by the first render.
                IsUIInitialized = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check stops the UI from being finalized twice; base.Dispose still
            // runs on every call.
            if (!IsDisposed)
            {
                if (disposing && IsUIInitialized)
                {
                    FinalizeUI();
                    IsUIInitialized = false;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The DynamicDependency attributes on the constructor keep the three script-called methods
        /// from being trimmed.
        /// </summary>
        private class ComponentReference
        {
            private readonly MenuItemView _component;

            [DynamicDependency(nameof(OnMouseEnter))]
            [DynamicDependency(nameof(OnMouseLeave))]
            [DynamicDependency(nameof(OnClick))]
            public ComponentReference(MenuItemView component) => _component = component;

            [JSInvokable]
            public void OnMouseLeave() => _component.OnMouseLeave();

            [JSInvokable]
            public void OnMouseEnter() => _component.OnMouseEnter();

            [JSInvokable]
            public void OnClick(string argsJson)
            {
                MouseEventArgs? args;
                // If the JSON payload cannot be deserialized, the click is dropped and nothing
                // happens.
                try
                {
                    args = JsonSerializer.Deserialize<MouseEventArgs>(argsJson, JsonSerializerOptionsProvider.Options);
                }
                catch
                {
                    return;
                }

                // The args are null when the payload is the JSON literal null; OnClick passes them
                // on as MouseEventArgs.
                _component.OnClick(args);
            }
        }

        internal virtual RenderFragment GetPopupFragment()
        {
            // Only the closing transition is mirrored: when the popup reports false, IsSubmenuOpen
            // is cleared, and a true report is ignored because opening is programmatic.
            EventCallback<bool> callback = EventCallback.Factory.Create<bool>(this, arg => {
                if (!arg)
                {
                    Data.IsSubmenuOpen = arg;
                }
            });

            return (RenderTreeBuilder b) =>
            {
                b.OpenComponent<C1Popup>(55);
                b.AddAttribute(56, "Target", _target);
                b.AddAttribute(58, "PopupContent", GetPopupContentFragment());
                b.AddAttribute(59, "TabIndex", -1);
                b.AddAttribute(60, "IsPosUpdated", false);
                b.AddAttribute(71, "Style", new C1Style(MenuList.SubMenuStyle));
                // The popup opens only through code; OpenOnClick decides whether it closes on
                // click or on mouse leave.
                b.AddAttribute(72, "OpenTrigger", PopupTrigger.Programmatic);
                b.AddAttribute(73, "CloseTrigger", MenuList.OpenOnClick ?  PopupTrigger.Click : PopupTrigger.MouseLeave );
                b.AddAttribute(75, nameof(C1Popup.IsPopupOpenChanged), callback);
                // Stores the popup on Data, where BuildRenderTree checks IsOpened, then releases
                // InitializeAsync once the popup is initialized.
                b.AddComponentReferenceCapture(76, async (c) => {
                    var popup = (C1Popup)c;
                    Data._elementSubItemsPopup = popup;
                    await popup.AwaitInitialized();
                    _popupInited.TrySetResult();
                });
                b.CloseComponent();
            };
        }

        private RenderFragment GetPopupContentFragment()
        {
            return (RenderTreeBuilder builder) =>
            {
                builder.OpenComponent<C1ScrollViewer>(0);
                // SubMenuMaxHeight caps the popup's height, and the scroll viewer handles any
                // overflow.
                builder.AddAttribute(2, "Style", new C1Style() { MaxHeight = MenuList.SubMenuMaxHeight });
                builder.AddAttribute(19, "ChildContent", (RenderFragment)((RenderTreeBuilder b) =>
                {
                    for (int i = 0; i < Data.MenuItems.Count; i++)
                    {
                        C1MenuItem menuItem = Data.MenuItems[i];
                        if (menuItem is C1MenuSeparator)
                        {
                            C1MenuSeparator separator = menuItem as C1MenuSeparator;
                            b.OpenComponent<MenuSeparatorView>(5);
                            b.AddAttribute(6, "Orientation", separator.Orientation);
                            b.AddAttribute(7, "Data", menuItem);
                            b.AddComponentReferenceCapture(8, o => ((MenuSeparatorView)o).MenuList = MenuList);
                            b.CloseComponent();
                        }
                        else
                        {
                            // Every non-separator child is given non-first-level behavior, and
                            // this is reassigned on each render of the popup content.
                            menuItem.MenuBehavior = new C1MenuItemBehavior.C1MenuItemNonFirstLevel(menuItem);
                            b.OpenComponent<MenuItemView>(10);
                            // Keying by the item lets Blazor match child views to the same items
                            // across rerenders and reorders.
                            b.SetKey(menuItem);
                            b.AddAttribute(11, "Data", menuItem);
                            b.AddAttribute(12, "HeaderTemplate", menuItem.HeaderTemplate);
                            b.AddAttribute(13, "Header", menuItem.Header);
                            // Children receive the list's ItemStyle object directly, whereas the
                            // top-level panel wraps it in a new C1Style.
                            b.AddAttribute(14, "Style", MenuList.ItemStyle);
                            b.AddComponentReferenceCapture(15, o => ((MenuItemView)o).MenuList = MenuList);
                            b.CloseComponent();
                        }
                    }
                }));
                builder.AddComponentReferenceCapture(20, r => ((C1ScrollViewer)r).PreventDefaultBehaviorKeysList = Array.Empty<string>());
                builder.CloseComponent();
            };
        }

        internal void OnClick(object e)
        {
            // A disabled item skips its click handling and only calls CollapseSibling on its
            // model.
            if (!Data.IsEnabled)
            {
                Data.CollapseSibling();
                return;
            }

            Data.OnMouseClick(e as MouseEventArgs);
        }
        internal void OnMouseEnter()
        {
            // The disabled check applies only in hover mode; with OpenOnClick, a disabled item
            // still forwards mouse enter to its model.
            if (!Data.IsEnabled && !MenuList.OpenOnClick)
            {
                Data.CollapseSibling();
                Invalidate();
                return;
            }
            Data.OnMouseEnter();
            // Rerendering picks up the highlight or submenu state that the model changed.
            Invalidate();
        }
        private void OnMouseLeave()
        {
            Data.OnMouseLeave();
            // Rerenders so the highlight and popup state changed by the model are reflected.
            Invalidate();
        }

        /// <summary>
        /// Set on the first render and cleared once FinalizeUI has run.
        /// </summary>
        private bool IsUIInitialized { get; set; }
    }
}
