using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.CodeGeneration;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Defines a cell displayed in column headers area in the <see cref="C1GridControl"/>.
    /// </summary>
    [C1Control(CheckLicense = false, GenerateTheme = true)]
    [C1TemplatePart(Name = "OptionsDropDown", Type = typeof(C1DropDown))]
    public partial class GridColumnHeaderCell : C1View, IDependencyObject
    {
        /// <summary>
        /// Gets or sets the title of the cell.
        /// Typically header text of the column.
        /// </summary>
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateTitle))]
        private string _title = "";

        /// <summary>
        /// Gets or sets padding of the title.
        /// Adjust this property to add free and empty space around title text.
        /// </summary>
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateTitle))]
        private C1Thickness _titlePadding = ThicknessEx.Create(4);

        /// <summary>
        /// Gets or sets the horizontal alignment of the column header content.
        /// </summary>
#pragma warning disable CA1416
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateElementsPositions))]
#pragma warning restore CA1416
        private C1HorizontalAlignment _titleAlignment = HorizontalAlignmentEx.Left;

        /// <summary>
        /// Gets the active sort direction for the column.
        /// Typically changes by user interaction.
        /// </summary>
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateSort))]
        private SortDirection? _sortState;

        /// <summary>
        /// Gets or sets whether to show the sort indeterminate icon when the column is not sorted.
        /// </summary>
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateSort))]
        private bool _showSort = true;

        /// <summary>
        /// Defines template of the sort ascending state.
        /// </summary>
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateSortIcons))]
        private RenderFragment<C1Style>? _sortAscendingIconTemplate;

        /// <summary>
        /// Defines template of the sort descending state.
        /// </summary>
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateSortIcons))]
        private RenderFragment<C1Style>? _sortDescendingIconTemplate;

#pragma warning disable CA1416
        /// <summary>
        /// Defines template of the sort indeterminate state.
        /// </summary>
        [C1DependencyProperty]
        private RenderFragment<C1Style>? _sortIndeterminateIconTemplate;
#pragma warning restore CA1416

        /// <summary>
        /// The indeterminate template affects both which icon is drawn and whether a sort icon is
        /// drawn at all when the column is unsorted, so both updates are needed.
        /// </summary>
        private void OnSortIndeterminateIconTemplateChanged()
        {
            UpdateSortIcons();
            UpdateSort();
        }

        /// <summary>
        /// Gets or sets the position of the sort icon in the cell.
        /// </summary>
#pragma warning disable CA1416
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateElementsPositions))]
#pragma warning restore CA1416
        private GridSortIconPosition _sortIconPosition = GridSortIconPosition.Inline;

        /// <summary>
        /// Gets or sets the maximum outline level 
        /// to show as outline buttons in the column header.
        /// </summary>
#pragma warning disable CA1416
        [C1DependencyProperty(OnChangedCallback = nameof(UpdateOutlines))]
#pragma warning restore CA1416
        private int _maxOutline = -1;

        /// <summary>
        /// Gets or sets color of the outline button.
        /// </summary>
        [C1DependencyProperty]
        private C1Color? _outlineColor;

        /// <summary>
        /// Gets or sets border color of the outline button.
        /// </summary>
        [C1DependencyProperty]
        private C1Color? _outlineBorderColor;

        /// <summary>
        /// Gets or sets border width of the outline button.
        /// </summary>
        [C1DependencyProperty]
        private double _outlineBorderWidth = 0;

        /// <summary>
        /// Defines the visibility of the options menu.
        /// </summary>
        [C1DependencyProperty]
        private GridColumnOptionsMenuVisibility _optionsMenuVisibility = GridColumnOptionsMenuVisibility.Auto;

        /// <summary>
        /// The JS instance id exists only once InitializeAsync has run, so changes made before that
        /// are skipped; InitializeAsync passes the current values to the JS side.
        /// </summary>
        private void OnOptionsMenuVisibilityChanged()
        {
            if (!IsInitialized)
            {
                return;
            }

            // Visibility and open state are always sent together, so the JS side gets the full
            // state in one call.
            JSInteropEx.ComplementSafeInvokeVoidAsync(Js, _jsComplementId, _optionsElemRef, "invalidateOptionsMenuVisibilityBehaviour", new object[] { OptionsMenuVisibility.ToString(), IsOptionsDropDownOpen });
        }

        /// <summary>
        /// Gets or sets whether the menu is open for this element.
        /// </summary>
        [C1DependencyProperty]
        private bool _isOptionsDropDownOpen = false;

        /// <summary>
        /// Event triggered after the <see cref="IsOptionsDropDownOpen"/> property has changed.
        /// </summary>
        [Parameter]
        public EventHandler<PropertyChangedEventArgs<bool>>? IsOptionsDropDownOpenChanged { get; set; }

        /// <summary>
        /// Same rule as the visibility change: nothing is sent before the JS instance exists, and
        /// both values are sent together.
        /// </summary>
        private void OnIsOptionsDropDownOpenChanged()
        {
            if (!IsInitialized)
            {
                return;
            }

            JSInteropEx.ComplementSafeInvokeVoidAsync(Js, _jsComplementId, _optionsElemRef, "invalidateOptionsMenuVisibilityBehaviour", new object[] { OptionsMenuVisibility.ToString(), IsOptionsDropDownOpen });
        }

        /// <summary>
        /// Gets or sets RenderFragment to define the content of the column options menu.
        /// </summary>
        [C1DependencyProperty]
        private RenderFragment _optionsDropDownContent = default!;

        /// <summary>
        /// Defines a template of the options menu icon.
        /// </summary>
        [C1DependencyProperty]
        private RenderFragment<C1Style> _optionsIconTemplate = C1IconTemplate.ThreeDotsHorizontal;

        private ElementReference _optionsElemRef;

        private string? _jsComplementId;

        private const double DEFAULT_SORT_PADDING = 4d;

        private Lazy<ThemeEx>? _getThemeFunc;

        private C1DropDown? _elementOptionsDropDown;

        /// <inheritdoc/>
        protected override async Task InitializeAsync()
        {
            // The options container is rendered even when the menu is Collapsed, so the element
            // reference captured during the first render is set here.
            _jsComplementId = await Js.InvokeAsync<string>("C1.Grid.initInstanceGridColumnHeaderCell", _optionsElemRef, OptionsMenuVisibility.ToString(), IsOptionsDropDownOpen);
            // taps on the options button and menu must not reach the grid (which would sort the column)
            await Js.InvokeVoidAsync("C1.Grid.stopGridTaps", _optionsElemRef);
        }

        /// <summary>
        /// Closes the options drop-down.
        /// </summary>
        internal void CloseOptionsDropDown()
        {
            // Invalidate re-renders the drop-down with IsDropDownOpen set to false; changing the
            // property alone does not close it.
            IsOptionsDropDownOpen = false;
            Invalidate();
        }

        /// <summary>
        /// Event triggered after any Outline button is tapped.
        /// </summary>
        [Parameter]
        public EventCallback<GridOutlineEventArgs> OutlineTapped { get; set; }

        /// <summary>
        /// Raises OutlineTapped with the given arguments and returns its task so callers can await
        /// the handlers.
        /// </summary>
        protected internal Task OnOutlineTapped(GridOutlineEventArgs e)
        {
            return OutlineTapped.InvokeAsync(e);
        }

        // active can be by sort or by indeterminate
        private C1Thickness GetTitlePadding(bool isSortButtonVisible)
        {
            // When the sort icon is visible, the title drops its padding on the side facing the
            // icon, because the icon's own margin of DEFAULT_SORT_PADDING provides that gap. For
            // example, padding 4 on every side with an Inline icon becomes (4, 4, 0, 4).
            var ownPadding = TitlePadding;

            switch (SortIconPosition)
            {
                // The icon is ordered before the title, so the left padding is the one removed.
                case GridSortIconPosition.Left:
                    if (isSortButtonVisible)
                    {
                        ownPadding = ThicknessEx.Create(
                            0,
                            TitlePadding.Top,
                            TitlePadding.Right,
                            TitlePadding.Bottom);
                    }
                    break;
                case GridSortIconPosition.Right:
                    if (isSortButtonVisible)
                    {
                        ownPadding = ThicknessEx.Create(
                            TitlePadding.Left,
                            TitlePadding.Top,
                            0,
                            TitlePadding.Bottom);
                    }
                    break;
                // Inline places the icon just after the title, so this case drops the right side,
                // like Right.
                case GridSortIconPosition.Inline:
                    if (isSortButtonVisible)
                    {
                        ownPadding = ThicknessEx.Create(
                            TitlePadding.Left,
                            TitlePadding.Top,
                            0,
                            TitlePadding.Bottom);
                    }
                    break;
                default:
                    break;
            }

            return ownPadding;
        }
        #region UI

        /// <include file='Resources/GridColumnHeaderCellDocs.xml' path="GridColumnHeaderCellDocs/OnFontChanged/member[@name='M:C1.Blazor.Grid.GridColumnHeaderCell.OnFontChanged']/*" />
        protected override void OnFontChanged()
        {
            UpdateTitle();
        }

        // Update text element with current title
        private void UpdateTitle()
        {
            if (IsUIInitialized)
            {
            }
        }

        private void UpdatePadding()
        {
        }

        private void UpdateSort()
        {
            if (IsUIInitialized)
            {
            }
        }

        private void UpdateElementsPositions()
        {
            if (!IsUIInitialized)
            {
                return;
            }

            UpdatePadding();

        }

        private void UpdateSortIcons()
        {
            if (IsUIInitialized)
            {
            }
        }

        /// <summary>
        /// The number of outline buttons is fixed during rendering, so a new MaxOutline takes
        /// effect only through a re-render, and only once the component is initialized.
        /// </summary>
        private void UpdateOutlines()
        {
            if (!IsUIInitialized)
            {
                return;
            }

            if (IsInitialized)
            {
                Invalidate();
            }
        }
        #endregion UI

        #region Method modifiers
        private async Task OnOutlineTapped(MouseEventArgs e, int level)
        {
            var ea = new GridOutlineEventArgs(level);
            await OnOutlineTapped(ea);
        }
        #endregion
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", new C1Style
            {
                Display = C1StyleDisplay.Flex,
                Height = C1StyleLength.FitParent
            });
            // Buttons are made for levels 0 through MaxOutline, labelled one higher. MaxOutline 2
            // gives buttons "1", "2" and "3" reporting levels 0, 1 and 2. The default of -1 gives
            // no buttons.
            for (var rank = 0; rank <= MaxOutline; rank++)
            {
                {
                    // A for-loop variable is shared by every closure made inside the loop. Without
                    // this copy, every button would report the final value, MaxOutline + 1.
                    var i = rank;
                    builder.OpenComponent<C1HtmlButton>(2);
                    builder.AddAttribute(3, "Style", new C1Style
                    {
                        MinWidth = 20.0,
                        TextAlign = C1StyleTextAlign.Center,
                        BackgroundColor = C1Color.Transparent,
                        Color = OutlineColor ?? Style.Color,
                        BorderWidth = OutlineBorderWidth,
                        BorderColor = OutlineBorderColor
                    }
                    );
                    // A tab index of -1 keeps the outline buttons out of keyboard tab order.
                    builder.AddAttribute(4, "TabIndex", -1);
                    builder.AddAttribute(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => OnOutlineTapped(e, i)));
                    builder.AddAttribute(6, "ChildContent", (RenderFragment)((b) =>
                    {
                        b.AddContent(0, (i + 1).ToString());
                    }
                    ));
                    builder.CloseComponent();
                }
            }
            // Only the outline buttons are inside this div. The title, sort icon and options
            // container that follow are its siblings, so the auto margins and order set below
            // place them in the layout of the element this cell is rendered into.
            builder.CloseElement(); // outline-container
            builder.OpenElement(10, "span");
            var titleStyle = new C1Style() { Color = Style.Color };
            // The sort icon is shown when a sort state exists, or when the column is unsorted but
            // ShowSort is on and an indeterminate template is set. The check at the icon block
            // below must use the same condition.
            titleStyle.Margin = GetTitlePadding(SortState is not null || (ShowSort && SortIndeterminateIconTemplate is not null));
            // With no sort icon, auto margins align the title by themselves: auto on the left
            // unless aligned Left, auto on the right unless aligned Right. Center gets both.
            if (SortState is null && (!ShowSort || SortIndeterminateIconTemplate is null) && TitleAlignment != HorizontalAlignmentEx.Left)
            {
                titleStyle["margin-left"] = "auto";
            }
            // With an icon that is not on the left, a Center or Right title is pushed right by an
            // auto left margin.
            if (SortIconPosition != GridSortIconPosition.Left && (TitleAlignment == HorizontalAlignmentEx.Center || TitleAlignment == HorizontalAlignmentEx.Right))
            {
                titleStyle["margin-left"] = "auto";
            }
            if (SortState is null && (!ShowSort || SortIndeterminateIconTemplate is null) && TitleAlignment != HorizontalAlignmentEx.Right)
            {
                titleStyle["margin-right"] = "auto";
            }
            // With a Left or Right icon, a Center or Left title gets an auto right margin, which
            // leaves the remaining space between the title and what follows it.
            if (SortIconPosition != GridSortIconPosition.Inline && (TitleAlignment == HorizontalAlignmentEx.Center || TitleAlignment == HorizontalAlignmentEx.Left))
            {
                titleStyle["margin-right"] = "auto";
            }
            builder.AddAttribute(11, "style", titleStyle);
            builder.AddContent(12, Title);
            builder.CloseElement();
            if (SortState is not null || (ShowSort && SortIndeterminateIconTemplate is not null))
            {
                // If only the template for the opposite direction is set, that template is reused
                // and flipped below. With neither set, the built-in chevrons are used. The last
                // arm is reached only when unsorted, and the enclosing check then guarantees the
                // indeterminate template is not null.
                var icon = SortState switch
                {
                    SortDirection.Ascending => SortAscendingIconTemplate ?? SortDescendingIconTemplate ?? C1IconTemplate.ChevronUp,
                    SortDirection.Descending => SortDescendingIconTemplate ?? SortAscendingIconTemplate ?? C1IconTemplate.ChevronDown,
                    _ => SortIndeterminateIconTemplate
                };
                // scale(-1) flips a borrowed opposite-direction template, for example a
                // descending-only template shown for Ascending. Built-in chevrons and matching
                // templates are not flipped.
                var transform = SortState switch
                {
                    SortDirection.Ascending => SortAscendingIconTemplate is null && SortDescendingIconTemplate is not null ? "scale(-1)" : "",
                    SortDirection.Descending => SortDescendingIconTemplate is null && SortAscendingIconTemplate is not null ? "scale(-1)" : "",
                    _ => ""
                };
                var iconStyle = new C1Style()
                {
                    Width = C1GridControl.DefaultIconSize,
                    Height = C1GridControl.DefaultIconSize,
                    Color = Style.Color,
                    ["transform"] = transform,
                    Margin = new C1Thickness(DEFAULT_SORT_PADDING)
                };
                // An icon on the left of a title that is not Left-aligned takes the free space
                // itself, so the title stays next to it.
                if (SortIconPosition == GridSortIconPosition.Left && TitleAlignment != HorizontalAlignmentEx.Left)
                {
                    iconStyle["margin-left"] = "auto";
                }
                // An Inline icon that is not Right-aligned takes the free space on its right, so
                // it stays next to the title and pushes the options button to the end.
                if (SortIconPosition == GridSortIconPosition.Inline && TitleAlignment != HorizontalAlignmentEx.Right)
                {
                    iconStyle["margin-right"] = "auto";
                }
                // The icon is rendered after the title, so order -1 is what moves it in front.
                if (SortIconPosition == GridSortIconPosition.Left)
                {
                    iconStyle["order"] = "-1";
                }
                builder.AddContent(13, icon.Invoke(iconStyle));
            }
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "column-header-options-container");
            // Collapsed renders no drop-down, but the container and its element reference are
            // still rendered, because the JS interop calls use that reference.
            if (OptionsMenuVisibility != GridColumnOptionsMenuVisibility.Collapsed)
            {
                // The incoming style is ignored and the icon is drawn with the cell's Foreground.
                // The same template is used for both states, so the icon does not change when the
                // menu opens.
                RenderFragment<C1Style> iconTemplate = v => b =>
                {
                    b.AddContent(0, OptionsIconTemplate(new C1Style()
                    {
                        Width = C1GridControl.DefaultIconSize,
                        Height = C1GridControl.DefaultIconSize,
                        Color = Foreground
                    }));
                };
                builder.OpenComponent<C1DropDown>(30);
                builder.AddAttribute(31, "Style", new C1Style("place-items: center;")
                {
                    BorderWidth = 0,
                    GridTemplateRows = "1fr",
                    BorderRadius = 0,
                    Height = C1StyleLength.FitParent
                });
                builder.AddAttribute(32, "DropDownBehavior", DropDownBehavior.DropDownButton);
                builder.AddAttribute(34, "ShowButton", true);
                builder.AddAttribute(35, "ExpandedButtonIcon", iconTemplate);
                builder.AddAttribute(36, "CollapsedButtonIcon", iconTemplate);
                builder.AddAttribute(37, "ButtonStyle", new C1Style("min-height: 24px; min-width: 24px; justify-content: center; cursor: pointer;")
                );
                // This value and the change callback below keep IsOptionsDropDownOpen and the
                // drop-down in sync in both directions.
                builder.AddAttribute(38, "IsDropDownOpen", IsOptionsDropDownOpen);
                builder.AddAttribute(39, "ChildContent", (RenderFragment)(b =>
                {
                    // the default menu content closes the drop-down through this cell
                    b.OpenComponent<CascadingValue<GridColumnHeaderCell>>(0);
                    // IsFixed tells Blazor this value never changes, so consumers receive the cell
                    // once and are not re-rendered when it is passed again.
                    b.AddAttribute(1, "Value", this);
                    b.AddAttribute(2, "IsFixed", true);
                    b.AddAttribute(3, "ChildContent", OptionsDropDownContent);
                    b.CloseComponent();
                }));
                builder.AddAttribute(40, "IsDropDownOpenChanged", EventCallback.Factory.Create<bool>(this, (bool opened) =>
                {
                    IsOptionsDropDownOpen = opened;
                    // OldValue is taken as the opposite of the new value, not read from the
                    // property, so this assumes the drop-down reports only real changes.
                    IsOptionsDropDownOpenChanged?.Invoke(this, new PropertyChangedEventArgs<bool>()
                    {
                        NewValue = opened,
                        OldValue = !opened
                    });
                }
                ));
                builder.AddAttribute(41, "DropDownStyle", new C1Style
                {
                    Margin = new C1Thickness(0, 6, 0, 0)
                }
                );
                // The popup strategy can be set only after the drop-down has initialized. The cell
                // may be disposed while that is awaited.
                builder.AddComponentReferenceCapture(45, async r =>
                {
                    if (r is C1DropDown cmp)
                    {
                        _elementOptionsDropDown = cmp;
                        await _elementOptionsDropDown.AwaitInitialized();
                        if (IsDisposed)
                        {
                            // we could be removed or disposed by now
                            return;
                        }
                        await _elementOptionsDropDown.SetPopupPositionStrategyFactory("flow");
                    }
                }
                );

                builder.CloseComponent();
            }
            builder.AddElementReferenceCapture(50, (r) => _optionsElemRef = r);
            builder.CloseElement();
            builder.OpenComponent<C1View.RenderSynchronizer>(100);
            builder.CloseComponent();
        }

        /// <summary>
        /// Gets a value in the value indicating if the UI has been rendered.
        /// </summary>
        private bool IsUIInitialized { get; set; } = false;

        /// <summary>
        /// Gets a referenced theme instance that is resolved lazily.
        /// </summary>
        internal ThemeEx Theme => _getThemeFunc.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridColumnHeaderCell"/> class.
        /// </summary>
        public GridColumnHeaderCell()
        {
            // The theme is resolved on first access to Theme, and Dispose disposes it only if it
            // was created.
            _getThemeFunc = new Lazy<ThemeEx>(() => ThemeEx.ForContext(this));

            InitializeModel();
        }

        /// <include file='Resources/GridColumnHeaderCellDocs.xml' path="GridColumnHeaderCellDocs/OnAfterRender/member[@name='M:C1.Blazor.Grid.GridColumnHeaderCell.OnAfterRender(System.Boolean)']/*" />
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender)
            {
                // Set before InitializeUI, so the Update methods, which do nothing until the first
                // render, work from here on.
                IsUIInitialized = true;

                InitializeUI();
            }
        }

        /// <include file='Resources/GridColumnHeaderCellDocs.xml' path="GridColumnHeaderCellDocs/Dispose/member[@name='M:C1.Blazor.Grid.GridColumnHeaderCell.Dispose(System.Boolean)']/*" />
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard makes a second Dispose call skip this cleanup, while
            // base.Dispose still runs every time.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (IsUIInitialized)
                    {
                        FinalizeUI();

                        IsUIInitialized = false;
                    }
                    _elementOptionsDropDown?.Dispose();
                    _elementOptionsDropDown = null;

                    if (_getThemeFunc != null && _getThemeFunc.IsValueCreated)
                    {
                        _getThemeFunc.Value.Dispose();
                    }
                    // Theme must not be read after disposal, because the lazy instance is cleared
                    // here.
                    _getThemeFunc = null;
                }
            }

            base.Dispose(disposing);
        }

        #region C1Control members

        /// <include file='Resources/GridColumnHeaderCellDocs.xml' path="GridColumnHeaderCellDocs/InitializeModel/member[@name='M:C1.Blazor.Grid.GridColumnHeaderCell.InitializeModel']/*" />
        private void InitializeModel()
        {
        }

        /// <include file='Resources/GridColumnHeaderCellDocs.xml' path="GridColumnHeaderCellDocs/InitializeUI/member[@name='M:C1.Blazor.Grid.GridColumnHeaderCell.InitializeUI']/*" />
        private void InitializeUI()
        {
        }

        /// <include file='Resources/GridColumnHeaderCellDocs.xml' path="GridColumnHeaderCellDocs/FinalizeUI/member[@name='M:C1.Blazor.Grid.GridColumnHeaderCell.FinalizeUI']/*" />
        private void FinalizeUI()
        {
        }

        #endregion C1Control members

        /// <summary>
        /// Sets the value of the specified <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="dp">Identifier of the <see cref="DependencyProperty"/>.</param>
        /// <param name="value">New value of the <see cref="DependencyProperty"/>.</param>
        private void SetValue(DependencyProperty dp, object value) => dp.SetValue(this, value, true);

        /// <summary>
        /// Gets the value of the specified <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="dp">Identifier of the <see cref="DependencyProperty"/>.</param>
        /// <returns>Value of the <see cref="DependencyProperty"/>.</returns>
        private object? GetValue(DependencyProperty dp) => dp.GetValue(this);

        /// <summary>
        /// Clears the value of the specified <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="dp">Identifier of the <see cref="DependencyProperty"/>.</param>
        private void ClearValue(DependencyProperty dp) => dp.ClearValue(this);
    }
}
