/*
 * Renders a summary cell as a title span plus an options container. Unless OptionsMenuVisibility
 * is Collapsed, the container holds a drop-down button whose icon, content and open state come
 * from dependency properties. InitializeAsync registers the container with a JavaScript helper and
 * keeps the id it returns. It also stops taps on the container from reaching the grid. After that,
 * changes to the visibility or the open state are pushed to the helper. Opening or closing the
 * drop-down writes back to IsOptionsDropDownOpen and raises IsOptionsDropDownOpenChanged. The
 * theme is created lazily and disposed with the component.
 */
using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;

#nullable enable
namespace C1.Blazor.Grid
{
    /// <summary>
    /// <see cref="GridSummaryCell"/> represents a summary cell in a <see cref="FlexGrid"/>.
    /// </summary>
    [C1Control(CheckLicense = false, GenerateTheme = true)]
    [C1TemplatePart(Name = "OptionsDropDown", Type = typeof(C1DropDown))]
    public class GridSummaryCell : C1View, IDependencyObject
    {
        #region DependencyProperties

        /// <summary>
        /// Gets or sets the column title.
        /// </summary>
        [Parameter]
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            // Goes through the private SetValue. The property's registration calls UpdateTitle on
            // change, and UpdateTitle does nothing until the first render has finished.
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Gets or sets the padding for column headers.
        /// </summary>
        [Parameter]
        public C1Thickness TitlePadding
        {
            get => (C1Thickness)GetValue(TitlePaddingProperty);
            set => SetValue(TitlePaddingProperty, value);
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of content inside the column header.
        /// </summary>
        [Parameter]
        public C1HorizontalAlignment TitleAlignment
        {
            get => (C1HorizontalAlignment)GetValue(TitleAlignmentProperty);
            // A change here runs UpdateElementsPositions through the registration callback.
            set => SetValue(TitleAlignmentProperty, value);
        }

        /// <summary>
        /// Indicates whether the options button has an open UI element attached (e.g. a <see cref="ContextMenu"/>)
        /// </summary>
        [Parameter]
        public bool IsOptionsDropDownOpen
        {
            get => (bool)GetValue(IsOptionsDropDownOpenProperty);
            // A change here runs OnIsOptionsDropDownOpenChanged, which forwards the new state to
            // the script.
            set => SetValue(IsOptionsDropDownOpenProperty, value);
        }

        /// <summary>
        /// Sends both the visibility and the open state on every change, so the script always gets
        /// the full pair and never a partial update.
        /// </summary>
        private void OnIsOptionsDropDownOpenChanged()
        {
            // Before initialization there is no script id yet. Changes made earlier are not lost,
            // because InitializeAsync passes the current values of both properties.
            if (!IsInitialized) return;
            // The discard makes this fire-and-forget, so the property setter does not wait on the
            // script.
            _ = Js.ComplementSafeInvokeVoidAsync(_jsComplementId, _optionsElemRef, "invalidateOptionsMenuVisibilityBehaviour",
                OptionsMenuVisibility.ToString(), IsOptionsDropDownOpen);
        }

        /// <summary>
        /// Gets or sets the content of the columns options drop down button
        /// </summary>
        [Parameter]
        public RenderFragment? OptionsDropDownContent 
        { 
            get => (RenderFragment?)GetValue(OptionsDropDownContentProperty);
            // The null-forgiving operator lets null pass through the non-nullable SetValue. A null
            // value leaves the drop-down with no child content.
            set => SetValue(OptionsDropDownContentProperty, value!);
        }

        /// <summary>
        /// Gets or sets the visibility of the options button for the corresponding column.
        /// </summary>
        [Parameter]
        public GridColumnOptionsMenuVisibility OptionsMenuVisibility
        {
            get => (GridColumnOptionsMenuVisibility)GetValue(OptionsMenuVisibilityProperty);
            set => SetValue(OptionsMenuVisibilityProperty, value);
        }

        private void OnOptionsMenuVisibilityChanged()
        {
            if (!IsInitialized) return;
            // The same call as for the open state, because either property change needs the same
            // script refresh.
            _ = Js.ComplementSafeInvokeVoidAsync(_jsComplementId, _optionsElemRef, "invalidateOptionsMenuVisibilityBehaviour",
                    OptionsMenuVisibility.ToString(), IsOptionsDropDownOpen);
        }

        /// <summary>
        /// Gets or sets the icon to use as the header for the options drop down.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> OptionsIconTemplate
        {
            get => (RenderFragment<C1Style>)GetValue(OptionsIconTemplateProperty);
            set => SetValue(OptionsIconTemplateProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyPropertyEx.Register<GridSummaryCell, string>(
            nameof(Title), "", null, (c, o, n) => c.UpdateTitle(), null, false);

        /// <summary>
        /// Identifies the <see cref="TitlePadding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitlePaddingProperty = DependencyPropertyEx.Register<GridSummaryCell, C1Thickness>(
            nameof(TitlePadding), ThicknessEx.Create(4), null, (c, o, n) => c.UpdateTitle(), null, false);

        /// <summary>
        /// Identifies the <see cref="TitleAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty = DependencyPropertyEx.Register<GridSummaryCell, C1HorizontalAlignment>(
            nameof(TitleAlignment), HorizontalAlignmentEx.Left, null, (c, o, n) => c.UpdateElementsPositions(), null, false);

        /// <summary>
        /// Identifies the <see cref="IsOptionsDropDownOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOptionsDropDownOpenProperty = DependencyPropertyEx.Register<GridSummaryCell, bool>(
            nameof(IsOptionsDropDownOpen), false, null, (c, o, n) => c.OnIsOptionsDropDownOpenChanged(), null, false);

        /// <summary>
        /// Identifies the <see cref="OptionsDropDownContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptionsDropDownContentProperty = DependencyPropertyEx.Register<GridSummaryCell, RenderFragment>(
            nameof(OptionsDropDownContent), null!, null, (c, o, n) => { }, null, false);

        /// <summary>
        /// Identifies the <see cref="OptionsMenuVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptionsMenuVisibilityProperty = DependencyPropertyEx.Register<GridSummaryCell, GridColumnOptionsMenuVisibility>(
            nameof(OptionsMenuVisibility), GridColumnOptionsMenuVisibility.Auto, null, (c, o, n) => c.OnOptionsMenuVisibilityChanged(), null, false);

        /// <summary>
        /// Identifies the <see cref="OptionsIconTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OptionsIconTemplateProperty = DependencyPropertyEx.Register<GridSummaryCell, RenderFragment<C1Style>>(
            nameof(OptionsIconTemplate), C1IconTemplate.ThreeDotsHorizontal, null, (c, o, n) => { }, null, false);
        #endregion DependencyProperties

        /// <summary>
        /// Captured from the options container div in BuildRenderTree and passed to every script
        /// call. It is captured even when the drop-down is collapsed.
        /// </summary>
        private ElementReference _optionsElemRef;
        /// <summary>
        /// Null until InitializeAsync finishes. It is the handle for later invalidation calls.
        /// </summary>
        private string? _jsComplementId;
        /// <summary>
        /// Kept only so that Dispose can dispose the drop-down.
        /// </summary>
        private C1DropDown? _elementOptionsDropDown;

        /// <summary>
        /// Gets the theme associated with this object.
        /// </summary>
        internal ThemeEx Theme => _getThemeFunc.Value;

        /// <summary>
        /// Lazy, so the theme is resolved on the first access to Theme rather than in the
        /// constructor. It is set to null in Dispose.
        /// </summary>
        private Lazy<ThemeEx> _getThemeFunc;
        /// <summary>
        /// True from the first render until disposal. It gates the Update methods and the
        /// FinalizeUI call.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridSummaryCell"/>.
        /// </summary>
        public GridSummaryCell()
        {
            _getThemeFunc = new Lazy<ThemeEx>(() => ThemeEx.ForContext(this));
            InitializeModel();
        }

        protected override async Task InitializeAsync()
        {
            // The element reference must already have been captured by a render, so that the
            // script receives the container div. The returned id is kept for later calls.
            _jsComplementId = await Js.InvokeAsync<string>(
                    "C1.Grid.initInstanceGridColumnHeaderCell",
                    _optionsElemRef,
                    OptionsMenuVisibility.ToString(),
                    IsOptionsDropDownOpen
                );
            // taps on the options button and menu are not taps on the grid's cell
            await Js.InvokeVoidAsync("C1.Grid.stopGridTaps", _optionsElemRef);
        }

        /// <summary>
        /// Gets the column that this instance of <see cref="GridSummaryCell"/> represents.
        /// </summary>
        public GridColumn Column { get; internal set; } = null!;

        /// <summary>
        /// Occurs when the <see cref="IsOptionsDropDownOpen"/> property is changed.
        /// </summary>
        [Parameter]
        public EventHandler<PropertyChangedEventArgs<bool>>? IsOptionsDropDownOpenChanged { get; set; }

        /// <summary>
        /// Occurs when an outline button in the current element was clicked.
        /// </summary>
        [Parameter]
        public EventCallback<GridOutlineEventArgs> OutlineTapped { get; set; }

        /// <summary>
        /// Called when an outline in the current element is clicked. 
        /// </summary>
        /// <param name="e"></param>
        protected internal Task OnOutlineTapped(GridOutlineEventArgs e) =>
            OutlineTapped.InvokeAsync(e);

        /// <summary>
        /// A font change takes the same path as changes to Title and TitlePadding.
        /// </summary>
        protected override void OnFontChanged() => UpdateTitle();

        private void UpdateTitle()
        {
            if (!IsUIInitialized) return;
        }

        private void UpdatePadding()
        {
            if (!IsUIInitialized) return;
        }

        /// <summary>
        /// Runs for TitleAlignment changes and delegates to UpdatePadding after the same guard.
        /// </summary>
        private void UpdateElementsPositions()
        {
            if (!IsUIInitialized) return;

            UpdatePadding();
        }

        private void UpdateOutlines()
        {
            if (!IsUIInitialized) return;
            // Needs both the first-render flag and the base IsInitialized before it calls
            // Invalidate.
            if (IsInitialized)
                Invalidate();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "span");
            // The title is rendered as plain text content.
            builder.AddContent(12, Title);
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "column-header-options-container");

            // When the visibility is Collapsed, only the drop-down is skipped. The container div
            // and its reference capture are still rendered, so the script still gets an element.
            if (OptionsMenuVisibility != GridColumnOptionsMenuVisibility.Collapsed)
            {
                // Ignores its style argument and always builds the icon at the default icon size
                // in the cell's Foreground color. The same fragment serves both the expanded and
                // collapsed icons, so the icon does not change with the open state.
                RenderFragment<C1Style> renderIconTempl = (v) => (b) =>
                    b.AddContent(0, OptionsIconTemplate(new C1Style
                    {
                        Width = C1GridControl.DefaultIconSize,
                        Height = C1GridControl.DefaultIconSize,
                        Color = Foreground,
                    }));

                // Sequence numbers are fixed literals because Blazor's render diff matches
                // elements by them. They must stay unique and stable.
                builder.OpenComponent<C1DropDown>(30);
                builder.AddAttribute(31, nameof(C1DropDown.Style), new C1Style("place-items: center;")
                {
                    GridTemplateRows = "1fr",
                    BorderWidth = 0,
                    BorderRadius = 0,
                    Height = C1StyleLength.FitParent,
                });
                builder.AddAttribute(32, nameof(C1DropDown.DropDownBehavior), DropDownBehavior.DropDownButton);
                builder.AddAttribute(34, nameof(C1DropDown.ShowButton), true);
                builder.AddAttribute(35, nameof(C1DropDown.ExpandedButtonIcon), renderIconTempl);
                builder.AddAttribute(36, nameof(C1DropDown.CollapsedButtonIcon), renderIconTempl);
                builder.AddAttribute(37, nameof(C1DropDown.ButtonStyle), new C1Style("min-height: 24px; min-width: 24px; justify-content: center; cursor: pointer;"));
                // The open state flows down from the dependency property. The callback below
                // carries changes made in the drop-down back up.
                builder.AddAttribute(38, nameof(C1DropDown.IsDropDownOpen), IsOptionsDropDownOpen);

                builder.AddAttribute(39, nameof(C1DropDown.ChildContent), OptionsDropDownContent);

                // The callback keeps the binding two-way. OldValue is derived as the opposite of
                // the new value, so opened=true always reports OldValue=false.
                builder.AddAttribute(40, nameof(C1DropDown.IsDropDownOpenChanged), EventCallback.Factory.Create(this,
                    (bool opened) =>
                    {
                        // Assigning the property also triggers the script refresh through its
                        // registration callback, and that happens before the public handler runs.
                        IsOptionsDropDownOpen = opened;
                        IsOptionsDropDownOpenChanged?.Invoke(this, new PropertyChangedEventArgs<bool>
                        {
                            NewValue = opened,
                            OldValue = !opened,
                        });
                    }
                ));
                // Gives the drop-down panel a small margin.
                builder.AddAttribute(41, nameof(C1DropDown.DropDownStyle), new C1Style
                {
                    Margin = new C1Thickness(0, 6, 0, 0),
                });

                // Captured only so that Dispose can dispose the drop-down.
                builder.AddComponentReferenceCapture(45, (r) => _elementOptionsDropDown = (C1DropDown)r);
                builder.CloseComponent();
            }

            // Attached to the container div, not to the drop-down, so the reference is valid
            // whether or not the drop-down is rendered.
            builder.AddElementReferenceCapture(50, (r) => _optionsElemRef = r);
            builder.CloseElement();

            builder.OpenComponent<RenderSynchronizer>(100);
            builder.CloseComponent();

        }

        /// <summary>
        /// Only the first render starts the UI. Later renders leave the flag unchanged.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                // Set before InitializeUI, so the guarded Update methods work from that point on.
                IsUIInitialized = true;
                InitializeUI();
            }
        }

        #region IDisposable Support
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check skips cleanup on a repeated call, but base.Dispose below still
            // runs every time.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // FinalizeUI runs only if InitializeUI ran, which happens only after a first
                    // render.
                    if (IsUIInitialized)
                    {
                        FinalizeUI();
                        IsUIInitialized = false;
                    }
                    _elementOptionsDropDown?.Dispose();
                    _elementOptionsDropDown = null!;
                    // The theme is disposed only if it was created, so disposal never forces it
                    // into existence.
                    if (_getThemeFunc != null && _getThemeFunc.IsValueCreated)
                        _getThemeFunc.Value.Dispose();
                    // Any access to Theme after disposal will throw, because the Lazy is now null.
                    _getThemeFunc = null!;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region ** from former C1TemplatedElement
        private void InitializeModel()
        {
        }

        private void InitializeUI()
        {
        }

        private void FinalizeUI()
        {
        }

        /// <summary>
        /// Every dependency-property setter routes through here and passes true to the property's
        /// SetValue.
        /// </summary>
        private void SetValue(DependencyProperty dp, object value)
            => dp.SetValue(this, value, true);

        /// <summary>
        /// Unset properties return their registered defaults, for example an empty Title, a padding
        /// of 4, Left alignment, and Auto visibility.
        /// </summary>
        private object GetValue(DependencyProperty dp)
            => dp.GetValue(this);

        private void ClearValue(DependencyProperty dp)
            => dp.ClearValue(this);
        #endregion ** from former C1TemplatedElement
    }
}
