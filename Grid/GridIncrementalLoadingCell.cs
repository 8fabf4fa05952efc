/*
 * Renders a 15 by 15 activity indicator in a grid cell while IsLoading is true, and nothing
 * otherwise. The grid can record bound and loading flags through SetBound and SetLoading, and can
 * subscribe to LoadMoreItems, which OnLoadMoreItems raises with empty arguments. IsUIInitialized
 * records that the first render has completed and is cleared on disposal.
 */
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents the GridIncrementalLoadingCell control that hosted in the grid.
    /// </summary>
    [C1ControlAttribute(SetDefaultStyleKey = false, CheckLicense = false)]
    public partial class GridIncrementalLoadingCell : C1View
    {
        /// <summary>
        /// Created in the constructor through InitializeModel; the indicator that is actually shown
        /// is a separate component instance created by the render tree.
        /// </summary>
        private C1ActivityIndicator _activityIndicator;
        private bool _bound, _loading;

        /// <summary>
        /// Gets or sets a value indicating whether the loading indicator is shown.
        /// </summary>
        [Parameter]
        public bool IsLoading { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridIncrementalLoadingCell"/> class.
        /// </summary>
        public GridIncrementalLoadingCell() : base()
        {
            this.InitializeModel();
        }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
                this.IsUIInitialized = true;
        }

        /// <summary>
        /// Raised only through the private OnLoadMoreItems; with no subscribers, nothing happens.
        /// </summary>
        public event EventHandler LoadMoreItems;

        private void OnLoadMoreItems()
        {
            LoadMoreItems?.Invoke(this, new EventArgs());
        }

        public void SetBound(bool bound)
        {
            _bound = bound;
        }

        /// <summary>
        /// Stores the flag only when it differs from the current value.
        /// </summary>
        public void SetLoading(bool loading)
        {
            if (loading != _loading)
            {
                _loading = loading;
            }
        }

        /// <summary>
        /// Output depends only on IsLoading, which defaults to true, so a new cell shows the
        /// indicator until false is passed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (this.IsLoading)
            {
                builder.OpenComponent<C1ActivityIndicator>(0);
                builder.AddAttribute(1, "Style", new C1Style { Width = 15.0d, Height = 15.0d });
                builder.CloseComponent();
                return;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the UI is initialized or not.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Clears IsUIInitialized on disposing unless the cell is already disposed, then calls
            // base.Dispose in either case.
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    if (IsUIInitialized)
                        this.IsUIInitialized = false;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeModel()
        {
            _activityIndicator = new C1ActivityIndicator();
        }

        #region DependencyProperty support

        private void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, ignoreAutoCreate: true);
        }

        private object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        private void ClearValue(DependencyProperty dp)
        {
            dp.ClearValue(this);
        }

        #endregion DependencyProperty support
    }
}
