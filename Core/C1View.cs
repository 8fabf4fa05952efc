using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Base class of the C1 components: common parameters (<see cref="Class"/>, <see cref="Style"/>, <see cref="TabIndex"/>, colours, padding),
    /// the JS runtime, initialization after the first render, focus, invalidation and disposal.
    /// </summary>
    public class C1View : ComponentBase, IDisposable, IDependencyObject
    {
        /// <summary>
        /// Continuations of AwaitInitialized run asynchronously, not inline inside TrySetResult
        /// during OnAfterRenderAsync.
        /// </summary>
        private readonly TaskCompletionSource<bool> _initialized = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private bool _isAttached;
        private C1Thickness _padding;

        #region Parameters

        /// <summary>
        /// Gets or sets the CSS class of the root element.
        /// </summary>
        [Parameter]
        public string Class { get; set; }

        /// <summary>
        /// Gets or sets the inline style of the root element.
        /// </summary>
        [Parameter]
        public C1Style Style { get; set; } = new C1Style();

        /// <summary>
        /// Gets or sets the tab index of the root element.
        /// </summary>
        [Parameter]
        public int? TabIndex { get; set; }

        /// <summary>
        /// Gets or sets the background colour.
        /// </summary>
        [Parameter]
        public C1Color Background { get; set; }

        /// <summary>
        /// Gets or sets the foreground (text) colour.
        /// </summary>
        [Parameter]
        public C1Color Foreground { get; set; }

        /// <summary>
        /// Gets or sets the padding; a change calls <see cref="OnPaddingChanged"/>.
        /// </summary>
        [Parameter]
        public C1Thickness Padding
        {
            get
            {
                return _padding;
            }
            set
            {
                // The default struct Equals compares all four sides, so assigning an equal
                // thickness again does not call OnPaddingChanged.
                if (!_padding.Equals(value))
                {
                    _padding = value;
                    OnPaddingChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the JS runtime.
        /// </summary>
        [Inject]
        protected IJSRuntime Js { get; set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Gets whether <see cref="InitializeAsync"/> has completed (after the first render).
        /// </summary>
        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// Called once after the first render, when element references are valid.
        /// </summary>
        /// <returns>A task completing when the component is initialized.</returns>
        protected virtual Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns a task that completes when <see cref="InitializeAsync"/> has completed.
        /// </summary>
        /// <returns>The task.</returns>
        public Task AwaitInitialized()
        {
            return _initialized.Task;
        }

        /// <inheritdoc />
        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Blazor attaches a component before its first SetParametersAsync, so from here on
            // StateHasChanged has a render handle and Invalidate may request renders.
            _isAttached = true;
            return base.SetParametersAsync(parameters);
        }

        /// <inheritdoc />
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                try
                {
                    // Runs only on the first render, when element references are set.
                    await InitializeAsync();
                }
                catch (Exception ex)
                {
                    // Faulting the task lets callers of AwaitInitialized see the error instead of
                    // waiting forever; IsInitialized stays false.
                    _initialized.TrySetException(ex);
                    throw;
                }
                // IsInitialized is set before the task completes, so an awaiter already finds it
                // true.
                IsInitialized = true;
                _initialized.TrySetResult(true);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the focus to the component.
        /// </summary>
        /// <returns><c>true</c> if the component got the focus.</returns>
        public virtual Task<bool> FocusAsync()
        {
            // The base class has nothing to focus; derived controls override this.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Moves the focus to an element.
        /// </summary>
        /// <param name="js">The JS runtime.</param>
        /// <param name="element">The element to focus.</param>
        /// <param name="preventScroll">Whether the page keeps its scroll position.</param>
        /// <returns><c>true</c> if the element got the focus.</returns>
        protected static Task<bool> FocusAsync(IJSRuntime js, ElementReference element, bool preventScroll)
        {
            return js.SafeInvokeAsync<bool>("C1.Core.focus", element, preventScroll);
        }

        /// <summary>
        /// Moves the focus to the component without waiting.
        /// </summary>
        public void Focus()
        {
            // Fire-and-forget: neither the result nor a failure of the focus call is observed.
            _ = FocusAsync();
        }

        /// <summary>
        /// Requests a new render of the component. Does nothing before the component is attached or after it is disposed.
        /// </summary>
        public void Invalidate()
        {
            // This also keeps a disposed component from queueing a render.
            if (!_isAttached || IsDisposed)
            {
                return;
            }
            // InvokeAsync runs StateHasChanged on the renderer's dispatcher, so Invalidate can be
            // called from outside it; the returned task is not awaited.
            _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Returns the component itself (when <paramref name="includeSelf"/>); child components are not tracked.
        /// </summary>
        internal IEnumerable<ComponentBase> GetChildren(bool includeSelf = true, bool recursive = true)
        {
            // This is an iterator, so nothing runs until the sequence is enumerated.
            if (includeSelf)
            {
                yield return this;
            }
        }

        /// <summary>
        /// Called when a font parameter changes.
        /// </summary>
        protected virtual void OnFontChanged()
        {
        }

        /// <summary>
        /// Called when <see cref="Padding"/> changes.
        /// </summary>
        protected virtual void OnPaddingChanged()
        {
        }

        /// <summary>
        /// Gets the value of a dependency property of this component.
        /// </summary>
        protected object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        /// <summary>
        /// Sets the value of a dependency property of this component and invalidates it when the value changes.
        /// </summary>
        protected void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Gets whether the component is disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Disposes the component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here; the call stops a derived class's finalizer from
            // running after Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the component's resources; derived classes release theirs and call the base.
        /// </summary>
        /// <param name="disposing"><c>true</c> when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // From here on Invalidate does nothing; overrides release their own resources and then
            // call the base.
            IsDisposed = true;
        }

        #endregion

        /// <summary>
        /// Marker component rendered after the content of a view; renders nothing.
        /// </summary>
        public class RenderSynchronizer : ComponentBase
        {
        }
    }
}
