using Microsoft.AspNetCore.Components;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a grid cell view that supports visual indicators for invalid cells.
    /// </summary>
    [C1.CodeGeneration.C1Control]
    public class GridCellView : GridControlCellView
    {
        [C1.CodeGeneration.C1DependencyProperty]
        private GridValidationIndicator _validationIndicator;
        [C1.CodeGeneration.C1DependencyProperty]
        private C1.Blazor.Core.C1Color _validationBackground;
        [C1.CodeGeneration.C1DependencyProperty]
        private C1.Blazor.Core.C1Color _validationForeground;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridCellView"/> class.
        /// </summary>
        public GridCellView()
        {
            // Runs once for every instance, before Blazor assigns any [Parameter] value to the
            // component.
            C1.Blazor.Core.LicenseManager.Validate();
        }

        /// <summary>
        /// firstRender is true only on the first render of this instance, so IsUIInitialized stays
        /// false throughout that first render pass.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender)
            {
                IsUIInitialized = true;
            }
        }

        /// <summary>
        /// The IsDisposed check makes a repeated call skip the flag reset. base.Dispose is still
        /// called every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!base.IsDisposed)
            {
                // The flag is cleared only on the disposing path.
                if (disposing && IsUIInitialized)
                {
                    IsUIInitialized = false;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// True from the end of the first render until disposal.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// These private helpers give every property accessor below one shared path into the
        /// dependency property store for this instance.
        /// </summary>
        void SetValue(C1.Blazor.Core.DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        object GetValue(C1.Blazor.Core.DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        void ClearValue(C1.Blazor.Core.DependencyProperty dp)
        {
            dp.ClearValue(this);
        }

        /// <summary>
        /// Gets or sets value that represents visual indicator for invalid cell. 
        /// </summary>
        [Parameter]
        public GridValidationIndicator ValidationIndicator
        {
            // The registered default is GridValidationIndicator.None. Because the enum is [Flags],
            // values can be combined; for example, Underline | Border is 5.
            get { return (GridValidationIndicator)GetValue(ValidationIndicatorProperty); }
            set { SetValue(ValidationIndicatorProperty, value); }
        }

        /// <summary>
        /// Identifies the ValidationIndicator dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ValidationIndicatorProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridCellView, GridValidationIndicator>(
                nameof(ValidationIndicator),
                GridValidationIndicator.None,
                null, // meta onChanging
                (c, o, n) => { } // meta onChanged
                );

        /// <summary>
        /// Gets or sets value that represents visual indicator background for invalid cell.
        /// </summary>
        [Parameter]
        public C1.Blazor.Core.C1Color ValidationBackground
        {
            // The registered default is null, and the registered change callback does nothing.
            get { return (C1.Blazor.Core.C1Color)GetValue(ValidationBackgroundProperty); }
            set { SetValue(ValidationBackgroundProperty, value); }
        }

        /// <summary>
        /// Identifies the ValidationBackground dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ValidationBackgroundProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridCellView, C1.Blazor.Core.C1Color>(
                nameof(ValidationBackground),
                null,
                null, // meta onChanging
                (c, o, n) => { } // meta onChanged
                );

        /// <summary>
        /// Gets or sets value that represents visual indicator foreground for invalid cell.
        /// </summary>
        [Parameter]
        public C1.Blazor.Core.C1Color ValidationForeground
        {
            // The registered default is null, and the registered change callback does nothing.
            get { return (C1.Blazor.Core.C1Color)GetValue(ValidationForegroundProperty); }
            set { SetValue(ValidationForegroundProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ValidationForeground"/> dependency property.
        /// </summary>
        public static readonly C1.Blazor.Core.DependencyProperty ValidationForegroundProperty =
            C1.Blazor.Core.DependencyPropertyEx.Register<GridCellView, C1.Blazor.Core.C1Color>(
                nameof(ValidationForeground),
                null,
                null, // meta onChanging
                (c, o, n) => { } // meta onChanged
                );
    }
}
