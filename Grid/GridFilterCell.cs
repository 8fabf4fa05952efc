/*
 * Renders a grid column's filter cell as two columns: an autocomplete text box on the left and a
 * drop-down button on the right. Typed text is written back to Text, and Text's property callback
 * pushes it into the text-box reference when one is held. Opening the drop-down asks the column
 * for its filter and fills the drop-down body with that filter's UI plus optional Apply and Clear
 * buttons; closing it empties the body. Apply runs the filter, while Clear resets it and then runs
 * it, and both close the drop-down through the reference captured during rendering.
 */
using C1.Blazor.Core;
using C1.Blazor.DataFilter;
using C1.Blazor.Input;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;

namespace C1.Blazor.Grid
{
    [C1Control(CheckLicense = false)]
    [C1TemplatePart(Name = "TextBox", Type =typeof(C1.Blazor.Input.C1AutoCompleteTextBox))]
    public partial class GridFilterCell : C1View, IDependencyObject
    {
        /// <summary>
        /// Set by the reference capture on the drop-down component. The open/close callback and the
        /// Apply and Clear handlers use it, so a render must have run before they do.
        /// </summary>
        private C1DropDown _elementOptionsDropDown;
        /// <summary>
        /// Read by the Placeholder and Text change handlers and disposed with the cell; each use is
        /// guarded, so a null value just skips the update.
        /// </summary>
        private C1AutoCompleteTextBox _elementTextBox;

        /// <summary>
        /// Its GetFilter supplies the drop-down content, so it must be set before the drop-down is
        /// opened.
        /// </summary>
        [Parameter]
        public C1.Blazor.Grid.GridColumn Column { get; set; }

        [Parameter]
        public EventHandler<TextBoxAutoCompleteEventArgs> AutoComplete { get; set; }

        /// <summary>
        /// Re-raises the inner text box's AutoComplete event with this cell as sender; nothing is
        /// raised when no handler is assigned.
        /// </summary>
        protected internal void OnAutoComplete(TextBoxAutoCompleteEventArgs e)
        {
            AutoComplete?.Invoke(this, e);
        }

        /// <inheritdoc />
        protected override void OnPaddingChanged()
        {
        }

        #region DependencyProperties(from the original template version)

        [C1DependencyProperty]
        private bool _useAutoComplete = false;

        [C1DependencyProperty]
        private string _placeholder = null;

        [C1DependencyProperty]
        private string _text = null;

        [C1DependencyProperty]
        private TimeSpan _delay = default;

        [C1DependencyProperty]
        private RenderFragment<C1.Blazor.Core.C1Style> _optionsIconTemplate = C1IconTemplate.ThreeDotsHorizontal;

        [Parameter]
        public bool UseAutoComplete
        {
            get => (bool)this.GetValue(UseAutoCompleteProperty);
            set => this.SetValue(UseAutoCompleteProperty, value);
        }

        [Parameter]
        public string Placeholder
        {
            get => (string)this.GetValue(PlaceholderProperty);
            set => this.SetValue(PlaceholderProperty, value);
        }

        /// <summary>
        /// Runs from the Placeholder registration's callback and updates an already built text box
        /// without waiting for the render, which also passes Placeholder as a parameter.
        /// </summary>
        private void OnPlaceholderChanged()
        {
            if (_elementTextBox != null)
                _elementTextBox.Placeholder = this.Placeholder;
        }

        [Parameter]
        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        /// <summary>
        /// Runs from the Text callback, including when the TextChanged handler below writes typed
        /// text back, so the box receives the same value it raised.
        /// </summary>
        private void OnTextChanged()
        {
            if (_elementTextBox != null)
                _elementTextBox.Text = this.Text;
        }

        [Parameter]
        public TimeSpan Delay
        {
            get => (TimeSpan)this.GetValue(DelayProperty);
            set => this.SetValue(DelayProperty, value);
        }

        [Parameter]
        public RenderFragment<C1.Blazor.Core.C1Style> OptionsIconTemplate
        {
            get => (RenderFragment<C1.Blazor.Core.C1Style>)this.GetValue(OptionsIconTemplateProperty);
            set => this.SetValue(OptionsIconTemplateProperty, value);
        }

        #endregion DependencyProperites

        /// <summary>
        /// Builds the outer grid div holding the text box and the drop-down, followed by a
        /// RenderSynchronizer component.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Columns of 1fr auto give the text box all the width left after the drop-down, which
            // takes only the width its button needs.
            builder.AddAttribute(1, "style", new C1Style
            {
                Width = C1StyleLength.FitParent,
                Height = C1StyleLength.FitParent,
                Display = C1StyleDisplay.Grid,
                GridTemplateColumns = "1fr auto;",
            });
            {
                builder.OpenComponent<C1AutoCompleteTextBox>(10);
                // Border width and radius are zeroed so the box adds no frame of its own inside
                // the cell, while the cell's own Padding is passed through to the box.
                builder.AddAttribute(11, "Style", new C1Style
                {
                    Padding = this.Padding,
                    BorderWidth = 0,
                    BorderRadius = 0,
                    Width = C1StyleLength.FitParent,
                    Height = C1StyleLength.FitParent,
                });
                builder.AddAttribute(12, "Placeholder", Placeholder);
                builder.AddAttribute(13, "AutoComplete", (EventHandler<TextBoxAutoCompleteEventArgs>)((s, args) =>
                {
                    this.OnAutoComplete(args);
                }));
                builder.AddAttribute(14, "Text", Text);
                // Two-way binding: typed text is stored in Text, which fires OnTextChanged, and
                // the next render passes the same value back through the Text attribute.
                builder.AddAttribute(15, "TextChanged", EventCallback.Factory.Create<string>(this, (text) =>
                {
                    this.Text = text;
                }));
                // Delay is passed only when autocomplete is on; otherwise no Delay attribute is
                // set on the box.
                if (this.UseAutoComplete)
                    builder.AddAttribute(16, "Delay", Delay);
                builder.CloseComponent();

                // Renders OptionsIconTemplate at the grid's default icon size in the cell's
                // foreground colour. The same fragment serves both button states, so the icon
                // stays the same when the list opens.
                RenderFragment <C1Style> drawExpandIcon = (v) => (b) =>
                {
                    b.AddContent(0, this.OptionsIconTemplate(new C1Style
                    {
                        Width = C1GridControl.DefaultIconSize,
                        Height = C1GridControl.DefaultIconSize,
                        Color = this.Foreground
                    }));
                };

                builder.OpenComponent<C1DropDown>(20);
                {
                    builder.AddAttribute(21, "Style", new C1Style("place-items: center;")
                    {
                        GridTemplateRows = "1fr",
                        BorderWidth = 0,
                        BorderRadius = 0,
                        Height = C1StyleLength.FitParent
                    });
                    builder.AddAttribute(22, "DropDownBehavior", DropDownBehavior.DropDown);
                    builder.AddAttribute(24, "ShowButton", true);
                    builder.AddAttribute(25, "ExpandedButtonIcon", drawExpandIcon);
                    builder.AddAttribute(30, "CollapsedButtonIcon", drawExpandIcon);
                    // Fires on each open or close; the body is rebuilt on every open and cleared
                    // on close, so the filter UI exists only while the list is open.
                    builder.AddAttribute(50, "IsDropDownOpenChanged", EventCallback.Factory.Create<bool>(this, (openned) =>
                    {
                        if (openned)
                        {
                            // The column is asked for its filter on every open, so each opening
                            // renders whatever GetFilter returns at that moment.
                            GridColumnFilterLoadingEventArgs filterCreator = Column.GetFilter();

                            _elementOptionsDropDown.ChildContent = (RenderFragment)((b) =>
                            {
                                b.OpenElement(51, "div");
                                b.AddAttribute(52, "class", "grid-filter-cell-dropdown-content");
                                b.AddContent(53, filterCreator.DataFilterRenderFragment);
                                // The button row is emitted only when Apply or Clear is requested;
                                // with neither, the body holds just the filter UI.
                                if (filterCreator.ShowApplyButton || filterCreator.ShowClearButton)
                                {
                                    b.OpenElement(60, "div");
                                    b.AddAttribute(61, "style", "text-align: right; padding-right: 13px; padding-bottom: 16px;");
                                    if (filterCreator.ShowApplyButton)
                                    {
                                        b.OpenComponent<C1.Blazor.Core.C1Button>(69);
                                        b.AddAttribute(70, "Class", "btn btn-default");
                                        b.AddAttribute(71, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
                                        {
                                            // The filter component is awaited before
                                            // ApplyFilterAsync runs, and the list closes only
                                            // after applying completes.
                                            C1DataFilter c = await filterCreator.DataFilter;
                                            await c.ApplyFilterAsync();
                                            _elementOptionsDropDown.IsDropDownOpen = false;
                                        }));
                                        b.AddAttribute(72, "ChildContent", (RenderFragment)((c) =>
                                        {
                                            c.AddContent(73, C1.Blazor.Grid.Resources.Resources.Apply);
                                        }));
                                        b.AddAttribute(73, "Style", new C1Style
                                        {
                                            Display = C1StyleDisplay.Block,
                                            Padding = new C1Thickness(16, 0, 16, 0),
                                        });
                                        b.CloseComponent();
                                    }
                                    if (filterCreator.ShowClearButton)
                                    {
                                        b.OpenComponent<C1.Blazor.Core.C1Button>(79);
                                        b.AddAttribute(80, "Class", "btn btn-default");
                                        b.AddAttribute(81, "Style", new C1Style("margin-left: 8px;")
                                        {
                                            Display = C1StyleDisplay.Block,
                                            Padding = new C1Thickness(16, 0, 16, 0),
                                        });
                                        b.AddAttribute(82, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
                                        {
                                            C1DataFilter c = await filterCreator.DataFilter;
                                            // Reset runs before ApplyFilterAsync so the cleared
                                            // conditions are what get applied; the list then
                                            // closes.
                                            c.Reset();
                                            await c.ApplyFilterAsync();
                                            _elementOptionsDropDown.IsDropDownOpen = false;
                                        }));
                                        b.AddAttribute(83, "ChildContent", (RenderFragment)((f) =>
                                        {
                                            f.AddContent(84, C1.Blazor.Grid.Resources.Resources.Clear);
                                        }));
                                        b.CloseComponent();
                                    }
                                    b.CloseElement();
                                }
                                b.CloseElement();
                            });
                        }
                        else
                        {
                            // Closing replaces the body with an empty fragment, so the filter UI
                            // is discarded and rebuilt on the next open.
                            _elementOptionsDropDown.ChildContent = (RenderFragment)((b) => { });
                        }

                    }));
                    builder.AddComponentReferenceCapture(90, (r) => _elementOptionsDropDown = (C1DropDown)r);
                }
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenComponent<RenderSynchronizer>(100);
            builder.CloseComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating if the UI is initialized or not.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <inheritdoc />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
                this.IsUIInitialized = true;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Cleanup is skipped when IsDisposed is already true, but base.Dispose is called in
            // either case.
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    if (IsUIInitialized)
                        this.IsUIInitialized = false;
                    _elementTextBox?.Dispose();
                    _elementTextBox = null;
                }
            }
            base.Dispose(disposing);
        }

        #region DependencyProperty support

        /// <summary>
        /// SetValue, GetValue and ClearValue route the property wrappers to the registered
        /// DependencyProperty with this cell as owner.
        /// </summary>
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
