using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Represents a visual separator in the menu.
    /// </summary>
    [C1Control(GenerateCommonApi = true)]
    public partial class C1MenuSeparator : C1MenuItem
    {
        /// <summary>
        /// The initial value, Horizontal, serves as the default; the Orientation property reads and
        /// writes through OrientationProperty rather than this field.
        /// </summary>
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

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MenuSeparator"/> component.
        /// </summary>
        public C1MenuSeparator()
        {
            // check license
			LicenseManager.Validate();
        }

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
            if (firstRender)
            {
                // Set only on the first render, so later renders leave it unchanged; Dispose
                // checks it to decide whether UI state needs resetting.
                IsUIInitialized = true;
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
                // When disposing is false, managed state is left untouched.
                if (disposing)
                {
                    // dispose managed resources
                    if (IsUIInitialized)
                    {
                        IsUIInitialized = false;
                    }
                }
            }
            // Runs on every call, even when IsDisposed is already true.
            base.Dispose(disposing);
        }
        #endregion
    }
}
