using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.JSInterop;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents the GridGroupRowCell control that hosted in the grid.
    /// </summary>
    [C1ControlAttribute(CheckLicense = false)]
    public partial class GridGroupRowCell : C1View, IDependencyObject
    {
        /// <summary>
        /// Horizontal padding, in pixels, on each side of the toggle button.
        /// </summary>
        private const double
            DEFAULT_BUTTON_PADDING = 8,
            DEFAULT_TITLE_PADDING = 4;

        /// <summary>
        /// Field initializers give the defaults; the properties read and write through dependency
        /// properties, and each change calls the named callback.
        /// </summary>
        [C1DependencyPropertyAttribute(OnChangedCallback = "UpdateGroupText")]
        private string _groupText = "";

        [C1DependencyPropertyAttribute(OnChangedCallback = "UpdateGroupIcon")]
        private bool _expandDown = true;

        /// <summary>
        /// The expanded icon defaults to a chevron pointing down.
        /// </summary>
        [C1DependencyPropertyAttribute(OnChangedCallback = "UpdateGroupIcon")]
        private RenderFragment<C1Style> _groupExpandedIconTemplate = C1IconTemplate.ChevronDown;
        /// <summary>
        /// Left null, the expanded icon is reused for the collapsed state, rotated -90 degrees.
        /// </summary>
        [C1DependencyPropertyAttribute(OnChangedCallback = "UpdateGroupIcon"
          
        )]
        private RenderFragment<C1Style> _groupCollapsedIconTemplate;

        /// <summary>
        /// The cell starts collapsed until the row passes its own state.
        /// </summary>
        [C1DependencyPropertyAttribute(OnChangedCallback = "OnIsCollapsedChanged")]
        private bool _isCollapsed = true;

        /// <summary>
        /// A plain parameter rather than a dependency property, pairing with IsCollapsed for
        /// two-way binding by the parent.
        /// </summary>
        [Parameter]
        public EventCallback<bool> IsCollapsedChanged { get; set; }

        /// <summary>
        /// Handles the changes of <see cref="GroupText"/> property.
        /// </summary>
        private void UpdateGroupText()
        {
        }

        /// <summary>
        /// Updates the IsCollapsed state for the GridGroupRowCell.
        /// </summary>
        private void OnIsCollapsedChanged()
        {
        }

        /// <summary>
        /// Updates the displayed state of expansion icon for the GridGroupRowCell.
        /// </summary>
        private void UpdateGroupIcon()
        {
            // Changes arriving before the first render do nothing.
            if (!IsUIInitialized) return;

        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", new C1Style { Display = C1StyleDisplay.Flex });
            {
                builder.OpenComponent<C1ToggleButton>(2);
                {
                    // Checked means collapsed, so CheckedContent shows the collapsed icon.
                    builder.AddAttribute(3, "IsChecked", IsCollapsed);
                    builder.AddAttribute(4, "UncheckedContent", (RenderFragment)(b =>
                    {
                        b.AddContent(5, GroupExpandedIconTemplate(new C1Style
                        {
                            Width = C1GridControl.DefaultIconSize,
                            Height = C1GridControl.DefaultIconSize,
                            ["transform"] = ExpandDown ? "" : "scale(-1)"
                        }));
                    }));
                    builder.AddAttribute(6, "CheckedContent", (RenderFragment)(b =>
                    {
                        b.AddContent(7, (GroupCollapsedIconTemplate ?? GroupExpandedIconTemplate)(new C1Style
                        {
                            Width = C1GridControl.DefaultIconSize,
                            Height = C1GridControl.DefaultIconSize,
                            ["transform"] = GroupCollapsedIconTemplate == null ? "rotate(-90deg)" : ""
                        }));
                    }));
                    builder.AddAttribute(8, "Style", new C1Style
                    {
                        Padding = ThicknessEx.Create(DEFAULT_BUTTON_PADDING, 0, DEFAULT_BUTTON_PADDING, 0)
                    });
                    builder.AddAttribute(9, "IsCheckedChanged", EventCallback.Factory.Create<bool?>(this, OnChecked));
                }
                builder.CloseComponent();

                builder.AddContent(10, GroupText);
            }
            builder.CloseElement();
        }


        private void OnChecked(bool? isChecked)
        {
            // A null toggle state counts as expanded.
            IsCollapsed = isChecked.GetValueOrDefault();
            // The local value is set first, then the parent is notified; the returned task is not
            // awaited.
            IsCollapsedChanged.InvokeAsync(IsCollapsed);
        }

        /// <summary>
        /// Gets or sets a value indicating if the UI is initialized or not.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // The UI is initialized once, after the first render.
            if (firstRender)
            {
                this.IsUIInitialized = true;
                this.InitializeUI();
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    // FinalizeUI runs only if InitializeUI ran, and the flag is cleared so it
                    // cannot run twice.
                    if (IsUIInitialized)
                    {
                        this.FinalizeUI();
                        this.IsUIInitialized = false;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the UI in response to the render complete event of GridGroupRowCell
        /// </summary>
        private void InitializeUI()
        {
            this.UpdateGroupIcon();
            this.UpdateGroupText();
        }

        /// <summary>
        /// Cleans up the UI before the GridGroupRowCell is destroyed
        /// </summary>
        private void FinalizeUI()
        {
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

        /// <summary>
        /// Gets or sets the text that needs to be displayed in the row cell.
        /// </summary>
        [Parameter]
        public string GroupText
        {
            get => (string)this.GetValue(GroupTextProperty);
            set => this.SetValue(GroupTextProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating which direction the expanded icon points to, the default value is Down.
        /// </summary>
        [Parameter]
        public bool ExpandDown
        {
            get => (bool)this.GetValue(ExpandDownProperty);
            set => this.SetValue(ExpandDownProperty, value);
        }

        /// <summary>
        /// Gets or sets a render fragment of an icon to be drawn in the placeholder of expanded button.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> GroupExpandedIconTemplate
        {
            get => (RenderFragment<C1Style>)this.GetValue(GroupExpandedIconTemplateProperty);
            set => this.SetValue(GroupExpandedIconTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets a render fragment of an icon to be drawn in the placeholder of collapsed button.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> GroupCollapsedIconTemplate
        {
            get => (RenderFragment<C1Style>)this.GetValue(GroupCollapsedIconTemplateProperty);
            set => this.SetValue(GroupCollapsedIconTemplateProperty, value);
        }


        /// <summary>
        /// Gets a Boolean value determines if a cell's group is collapsed or not.
        /// </summary>
        [Parameter]
        public bool IsCollapsed
        {
            get => (bool)this.GetValue(IsCollapsedProperty);
            set => this.SetValue(IsCollapsedProperty, value);
        }

        #endregion DependencyProperty support
    }
}
