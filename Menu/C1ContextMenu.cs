/*
 * Shows a popup menu whenever `_isOpen` is true and hands the popup element, the target selector
 * and a .NET callback reference to `C1.Menu.initContextMenu`, keeping the returned id until the
 * menu closes. A click outside comes back through `ContextMenuReference` and runs `CloseMenu` on
 * the component's dispatcher. `CloseMenu` hides the popup, removes the JavaScript side by its id
 * and raises the closing events. A new `PlacementTargetQuery` or a different `ItemsSource`
 * instance opens a closed menu again.
 */
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// A popup menu: it opens as soon as it is rendered, under the element found by <see cref="PlacementTargetQuery"/>,
    /// and closes when an item is chosen, when Esc is pressed or when the user clicks outside it, raising <see cref="Closed"/>.
    /// </summary>
    [C1Control]
    public class C1ContextMenu : C1MenuList
    {
        private ElementReference _popupRef;
        /// <summary>
        /// Created on the first opening, reused by later openings and disposed only in `Dispose`.
        /// </summary>
        private DotNetObjectReference<ContextMenuReference> _componentRef;
        /// <summary>
        /// Non-null while the JavaScript side is attached; this stops every later render from
        /// attaching it again.
        /// </summary>
        private string _complementId;
        /// <summary>
        /// Starts true, so the first render shows the menu.
        /// </summary>
        private bool _isOpen = true;
        private string _openedQuery;
        /// <summary>
        /// Compared by reference: adding items to the same list does not reopen a closed menu.
        /// </summary>
        private IEnumerable _openedSource;

        /// <summary>
        /// Gets or sets the CSS selector of the element the menu is placed under.
        /// </summary>
        [Parameter]
        public string PlacementTargetQuery { get; set; }

        /// <summary>
        /// Gets or sets the handler called when the menu closes.
        /// </summary>
        [Parameter]
        public EventHandler Closed { get; set; }

        /// <summary>
        /// Gets whether the menu is open.
        /// </summary>
        public bool IsOpen => _isOpen;

        /// <inheritdoc />
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // new content or a new target opens the menu again
            if (!_isOpen && (_openedQuery != PlacementTargetQuery || !ReferenceEquals(_openedSource, ItemsSource)))
            {
                _isOpen = true;
            }
            // Recorded on every call, open or not, so a menu closed by the user stays closed when
            // the same parameters come again.
            _openedQuery = PlacementTargetQuery;
            _openedSource = ItemsSource;
        }

        /// <inheritdoc />
        protected override RenderFragment GetContentFragment()
        {
            return builder =>
            {
                // A closed menu renders no popup element at all.
                if (!_isOpen)
                {
                    return;
                }
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "c1-context-menu");
                builder.AddAttribute(2, "style", "position:fixed;z-index:1000;left:0;top:0;visibility:hidden;background:#fff;border:1px solid #d5d5d5;box-shadow:0 2px 8px rgba(0,0,0,0.2);");
                builder.AddElementReferenceCapture(3, r => _popupRef = r);
                builder.AddContent(4, GetMenuPanelFragment());
                builder.CloseElement();
            };
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Only one attachment exists per opening; the disposed check avoids calling into
            // JavaScript after teardown.
            if (_isOpen && _complementId == null && !IsDisposed)
            {
                _componentRef ??= DotNetObjectReference.Create(new ContextMenuReference(this));
                // On a JavaScript error `_complementId` stays null, so the next render tries to
                // attach again.
                try
                {
                    _complementId = await Js.InvokeAsync<string>("C1.Menu.initContextMenu", _popupRef, PlacementTargetQuery, _componentRef);
                    // The menu can close or be disposed during the await; the id just received is
                    // then released at once.
                    if (!_isOpen || IsDisposed)
                    {
                        ReleaseJs();
                    }
                }
                catch (JSException)
                {
                }
                catch (JSDisconnectedException)
                {
                }
            }
        }

        internal override void CloseMenu()
        {
            base.CloseMenu();
            // The early return makes the closing events fire once per opening.
            if (!_isOpen)
            {
                return;
            }
            var e = new MenuItemEventArgs();
            OnAutoClosing(e);
            _isOpen = false;
            ReleaseJs();
            Invalidate();
            OnAutoClosed(EventArgs.Empty);
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                // Removes the JavaScript side before the callback reference it holds is disposed.
                ReleaseJs();
                _componentRef?.Dispose();
                _componentRef = null;
            }
            base.Dispose(disposing);
        }

        private void ReleaseJs()
        {
            if (_complementId != null)
            {
                // The field is cleared before the removal is started, so a second call finds null
                // and removes nothing.
                var id = _complementId;
                _complementId = null;
                _ = RemoveComplement(id);
            }
        }

        private async Task RemoveComplement(string id)
        {
            try
            {
                await Js.InvokeVoidAsync("C1.Core.removeComplement", id);
            }
            catch (JSException)
            {
            }
            catch (JSDisconnectedException)
            {
            }
        }

        /// <summary>
        /// Only this wrapper is exposed to JavaScript, so `OnOutsideClick` is the only method it
        /// can call. `DynamicDependency` keeps that method when trimming.
        /// </summary>
        private class ContextMenuReference
        {
            private readonly C1ContextMenu _menu;

            [DynamicDependency(nameof(OnOutsideClick))]
            public ContextMenuReference(C1ContextMenu menu) => _menu = menu;

            /// <summary>
            /// `InvokeAsync` runs `CloseMenu` on the component's dispatcher.
            /// </summary>
            [JSInvokable]
            public Task OnOutsideClick() => _menu.InvokeAsync(_menu.CloseMenu);
        }
    }
}
