using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;

namespace C1.Blazor.Accordion
{
    /// <summary>
    /// This Class is a toggle button inside a content wrapper that can be expanded or collapsed to display its content.
    /// </summary>
    [C1Control(GenerateCommonApi = true)]
    [C1TemplatePart(Name = "ExpandButton", Type = typeof(ExpanderButton))]
    [C1VisualState(Name = "IconLeft", GroupName = "IconAlignment", Condition = nameof(ExpandIconAlignment) + " == " + nameof(ExpanderIconAlignment) + "." + nameof(ExpanderIconAlignment.Left))]
    [C1VisualState(Name = "IconRight", GroupName = "IconAlignment")]
    [C1VisualState(Name = "Expanded", GroupName = "Expansion", Condition = nameof(IsExpanded))]
    [C1VisualState(Name = "Collapsed", GroupName = "Expansion")]
    [C1VisualState(Name = "Up", GroupName = "Direction", Condition = nameof(ExpandDirection) + " == " + nameof(ExpandDirection) + "." + nameof(ExpandDirection.Up))]
    [C1VisualState(Name = "Down", GroupName = "Direction", Condition = nameof(ExpandDirection) + " == " + nameof(ExpandDirection) + "." + nameof(ExpandDirection.Down))]
    [C1VisualState(Name = "Left", GroupName = "Direction", Condition = nameof(ExpandDirection) + " == " + nameof(ExpandDirection) + "." + nameof(ExpandDirection.Left))]
    [C1VisualState(Name = "Right", GroupName = "Direction", Condition = nameof(ExpandDirection) + " == " + nameof(ExpandDirection) + "." + nameof(ExpandDirection.Right))]
    public class C1Expander : C1View, IDependencyObject
    {
        /// <summary>
        /// Becomes true after the first render, when the toggle button reference exists. Dispose
        /// calls FinalizeUI only when it is set.
        /// </summary>
        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Gets or sets/sets a value indicating whether the panel should be expanded.
        /// </summary>
        /// <remarks>
        /// Set this value to <c>true</c> to expand the panel; the value is <c>false</c>  to collapse the panel.
        /// </remarks>
        [Parameter]
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        /// <summary>
        /// Runs inside the IsExpandedProperty change callback, which then raises IsExpandedChanged
        /// with the current IsExpanded rather than the new value. An override that resets the value
        /// therefore reports the reset one. Only derived classes in this assembly can override it.
        /// </summary>
        private protected virtual void OnIsExpandedChanged(bool oldValue, bool newValue)
        {
            if (_elementExpandButton != null)
            {
                _elementExpandButton.IsChecked = IsExpanded;
            }
        }

        /// <summary>
        /// Triggered when value of property IsExpanded is changed. 
        /// </summary>
        [Parameter]
        public EventCallback<bool> IsExpandedChanged { get; set; }

        /// <summary>
        /// Gets or sets/sets a value indicating whether the panel is expandable or collapsible.
        /// </summary>
        /// <remarks>
        /// Set this value to <c>true</c> to allow user expand or collapse the panel; the value is <c>false</c>  to prevent interaction with panel.
        /// </remarks>
        [Parameter]
        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            set { SetValue(IsExpandableProperty, value); }
        }

        /// <summary>
        /// The C1DependencyProperty fields are markers for the code generator, and the values live
        /// in the registered dependency properties. Where a field has an initializer, it matches
        /// the default given at registration.
        /// </summary>
        [C1DependencyProperty]
        private bool _isExpandable = true;

        /// <summary>
        /// Gets or sets a value indicating the direction a panel expands or collapses.
        /// </summary>
        [Parameter]
        public ExpandDirection ExpandDirection
        {
            get { return (ExpandDirection)GetValue(ExpandDirectionProperty); }
            set { SetValue(ExpandDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets a style which applies to expander icon.
        /// </summary>
        [Parameter]
        public C1Style ExpandIconStyle
        {
            get { return (C1Style)GetValue(ExpandIconStyleProperty); }
            set { SetValue(ExpandIconStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a template which is used to construct expander icon.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> ExpandIconTemplate
        {
            get { return (RenderFragment<C1Style>)GetValue(ExpandIconTemplateProperty); }
            set { SetValue(ExpandIconTemplateProperty, value); }
        }

        [C1DependencyProperty]
        private RenderFragment<C1Style> _expandIconTemplate = C1IconTemplate.ChevronDown;

        /// <summary>
        /// Gets or sets a value indicating how expander toggle button's content and icon align.
        /// </summary>
        [Parameter]
        public ExpanderIconAlignment ExpandIconAlignment
        {
            get { return (ExpanderIconAlignment)GetValue(ExpandIconAlignmentProperty); }
            set { SetValue(ExpandIconAlignmentProperty, value); }
        }

        [C1DependencyProperty]
        private ExpanderIconAlignment _expandIconAlignment = ExpanderIconAlignment.Right;

        /// <summary>
        /// Gets or sets a value of header panel.
        /// </summary>
        [Parameter]
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a template which is used to construct the presenter for the header panel.
        /// </summary>
        [Parameter]
        public RenderFragment<object> HeaderTemplate
        {
            get { return (RenderFragment<object>)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }


        /// <summary>
        /// Used whenever HeaderTemplate is null: the header object goes into a bold, padded span.
        /// As an instance field, each expander holds its own delegate.
        /// </summary>
        private RenderFragment<object> DefaultHeaderTemplate = (header) => new RenderFragment((builder) =>
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "style", new C1Style
            {
                FontWeight = C1StyleFontWeight.Bold,
                Padding = 8, // approx. as in WPF,
                JustifyContent = C1StyleJustifyContent.Left // align to left if any content is specified explicitly
            });
            builder.AddContent(2, header);
            builder.CloseElement();
        });
        /// <summary>
        /// Gets or sets a style which applies to header panel.
        /// </summary>
        [Parameter]
        public C1Style HeaderStyle
        {
            get { return (C1Style)GetValue(HeaderStyleProperty); }
            set { SetValue(HeaderStyleProperty, value); }
        }

        [C1DependencyProperty]
        private object _header;

        [C1DependencyProperty]
        private RenderFragment<object> _headerTemplate;

        [C1DependencyProperty]
        private C1Style _headerStyle;

        /// <summary>
        /// Asks for old and new values and a changed event. This matches the IsExpandedProperty
        /// registration, which passes both values to OnIsExpandedChanged and then invokes
        /// IsExpandedChanged.
        /// </summary>
        [C1DependencyProperty(OnChangedNeedsValues = true, OnChangedEvent = true)]
        private bool _isExpanded;

        [C1DependencyProperty]
        private ExpandDirection _expandDirection;

        [C1DependencyProperty]
        private C1Style _expandIconStyle;

        private ExpanderButton _elementExpandButton;
        /// <summary>
        /// Captured during rendering by ComponentReferenceCaptureAction, so it is null before the
        /// first render; its users reach it through ?. for that reason.
        /// </summary>
        private C1ToggleButton toggleButton;

        /// <summary>
        /// Child content of the component.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { set; get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="C1Expander"/> class.
        /// </summary>
        public C1Expander() : base()
        {
            LicenseManager.Validate();
            // Runs before any parameter is applied, so an ExpandIconStyle passed by the parent, or
            // copied from an accordion, replaces this default.
            InitializeModel(); // initialize properties before style
        }

        #region Lifecycle

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            LicenseManager.Validate();
        }

        /// <inheritdoc/>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender)
            {
                // Set before InitializeUI. The reference capture has run by now, so toggleButton
                // is available.
                IsUIInitialized = true;
                InitializeUI(); // initialize visual part of the control
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check means a repeated Dispose only reaches the base call.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (IsUIInitialized)
                    {
                        FinalizeUI();
                        IsUIInitialized = false;
                    }

                    _elementExpandButton?.Dispose();
                    _elementExpandButton = null;

                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Creates default values for dependency properties if needed.
        /// </summary>
        void InitializeModel()
        {
            // A 14 by 14 icon with a margin of 4. The registered default of ExpandIconStyle is
            // null, so this instance is what renders unless it is replaced.
            ExpandIconStyle = new C1Style() { Width = 14, Height = 14, Margin = 4 };
        }

        /// <summary>
        /// Initializes information related to UI part (not style) of the added nested control(s) or template part(s).
        /// </summary>
        void InitializeUI()
        {
            // The enabled state is pushed after the first render because the button reference
            // exists only then. Later changes go through the IsExpandable change callback.
            toggleButton?.SetEnable(IsExpandable);
        }

        /// <summary>
        /// Finalizes dependency sensitive UI logic.
        /// </summary>
        void FinalizeUI()
        {
        }

        void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        void ClearValue(DependencyProperty dp)
        {
            dp.ClearValue(this);
        }
        #endregion
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Up, Down and any other value render vertically; only Left and Right use the
            // horizontal layout.
            switch (ExpandDirection)
            {
                case ExpandDirection.Up:
                case ExpandDirection.Down:
                default:
                    RenderDirectionVertical(builder);
                    break;
                case ExpandDirection.Left:
                case ExpandDirection.Right:
                    RenderDirectionHorizontal(builder);
                    break;
            }
        }

        private void RenderDirectionVertical(RenderTreeBuilder builder)
        {
            bool isLeftIconAlignment = ExpandIconAlignment == ExpanderIconAlignment.Left;
            bool isUp = ExpandDirection == ExpandDirection.Up;

            builder.OpenElement(0, "div");
            // Two rows: the header row sizes to its content and the content row takes the
            // remaining height (1fr).
            builder.AddAttribute(1, "style", new C1Style(Style)
            {
                Display = C1StyleDisplay.Grid,
                GridTemplateRows = "auto 1fr"
            });

            builder.OpenComponent<C1ToggleButton>(10);
            C1Style styleIconDown = new C1Style(ExpandIconStyle);
            // scale(-1) mirrors both axes, a 180 degree turn, so the default ChevronDown icon
            // points up.
            C1Style styleIconUp = new C1Style(ExpandIconStyle) { ["transform"] = "scale(-1)" };
            if (isLeftIconAlignment)
            {
                // Up puts the header in row 2 and the content in row 1, so content opens above the
                // header.
                builder.AddAttribute(11, "Style", new C1Style(HeaderStyle)
                {
                    JustifyContent = C1StyleJustifyContent.Left, // always left when the places of text and icon are swapped
                    GridRow = isUp ? C1StyleGridSpan._2 : C1StyleGridSpan._1
                });
                // Checked means expanded. For Down, the expanded icon is the turned one and the
                // collapsed icon points down; Up swaps the two. Left alignment renders the icon
                // before the header.
                builder.AddAttribute(12, "CheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(13, ExpandIconTemplate(isUp ? styleIconDown : styleIconUp));
                    b.AddContent(14, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                }));
                builder.AddAttribute(15, "UncheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(16, ExpandIconTemplate(isUp ? styleIconUp : styleIconDown));
                    b.AddContent(17, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                }));
            }
            else
            {
                // Right alignment renders the header first, and SpaceBetween pushes the icon to
                // the far end.
                builder.AddAttribute(11, "Style", new C1Style(HeaderStyle)
                {
                    GridRow = isUp ? C1StyleGridSpan._2 : C1StyleGridSpan._1,
                    JustifyContent = C1StyleJustifyContent.SpaceBetween // spread all space
                });
                builder.AddAttribute(12, "CheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(13, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                    b.AddContent(14, ExpandIconTemplate(isUp ? styleIconDown : styleIconUp));
                }));
                builder.AddAttribute(15, "UncheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(16, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                    b.AddContent(17, ExpandIconTemplate(isUp ? styleIconUp : styleIconDown));
                }));
            }
            builder.AddAttribute(18, "TabIndex", 0);
            builder.AddAttribute(19, "IsFocusable", true);
            builder.AddAttribute(20, "IsChecked", IsExpanded);
            // A null from the toggle button counts as collapsed. The value goes through the
            // dependency property, so an accordion item may refuse it and restore the old value.
            builder.AddAttribute(21, "IsCheckedChanged", EventCallback.Factory.Create<bool?>(this, (bool? __value) => { IsExpanded = __value ?? default(bool); } ));
            builder.AddComponentReferenceCapture(22, ComponentReferenceCaptureAction);
            builder.CloseComponent();

            // Content is in the render tree only while expanded. Collapsing removes it, so Blazor
            // disposes the child components inside and their state is lost.
            if (IsExpanded)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "style", new C1Style
                {
                    GridRow = isUp ? C1StyleGridSpan._1 : C1StyleGridSpan._2
                });
                builder.AddContent(32, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Keeps the rendered toggle button so that IsExpandable changes can enable or disable it.
        /// </summary>
        private void ComponentReferenceCaptureAction(object obj)
        {
            if (obj is C1ToggleButton button)
            {
                toggleButton = button;
            }
        }

        private void RenderDirectionHorizontal(RenderTreeBuilder builder)
        {
            bool isLeftIconAlignment = ExpandIconAlignment == ExpanderIconAlignment.Left;
            bool isLeft = ExpandDirection == ExpandDirection.Left;
            // rotate(90deg) turns the default down-pointing chevron to point left, and
            // rotate(-90deg) turns it to point right.
            var styleIconLeft = new C1Style(ExpandIconStyle) { ["transform"] = "rotate(90deg)" };
            var styleIconRight = new C1Style(ExpandIconStyle) { ["transform"] = "rotate(-90deg)" };
            // The header column takes HeaderStyle.Width when set, else 50 pixels. Left orders the
            // columns as content then header, so content opens to the left of the header.
            var headerWidth = HeaderStyle?.Width != null ? HeaderStyle.Width.Value : new C1StyleLength(50, C1StyleLengthUnit.Pixel);
            
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", new C1Style(Style)
            {
                Display = C1StyleDisplay.Grid,
                GridTemplateColumns = isLeft ? $"auto {headerWidth}" : $"{headerWidth} auto"
            });

            builder.OpenComponent<C1ToggleButton>(10);
            if (isLeftIconAlignment)
            {
                builder.AddAttribute(11, "Style", new C1Style(HeaderStyle)
                {
                    JustifyContent = C1StyleJustifyContent.Left, // always left when the places of text and icon are swapped
                    GridColumn = isLeft ? C1StyleGridSpan._2 : C1StyleGridSpan._1,
                    Display = C1StyleDisplay.Grid, // header icon is always in the first row
                    GridTemplateRows = $"auto 25px"
                });
                // For Left, expanded shows the right-pointing icon and collapsed shows the
                // left-pointing one; Right swaps them.
                builder.AddAttribute(12, "CheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(13, ExpandIconTemplate(isLeft ? styleIconRight : styleIconLeft));
                    b.AddContent(14, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                }));
                builder.AddAttribute(15, "UncheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(16, ExpandIconTemplate(isLeft ? styleIconLeft : styleIconRight));
                    b.AddContent(17, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                }));
            }
            else
            {
                builder.AddAttribute(11, "Style", new C1Style(HeaderStyle)
                {
                    GridColumn = isLeft ? C1StyleGridSpan._2 : C1StyleGridSpan._1,
                    Display = C1StyleDisplay.Grid, // header icon is always in the first row
                    GridTemplateRows = $"auto 25px",
                    JustifyContent = C1StyleJustifyContent.SpaceBetween // spread all space
                });
                builder.AddAttribute(12, "CheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(13, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                    b.AddContent(14, ExpandIconTemplate(isLeft ? styleIconRight : styleIconLeft));

                }));
                builder.AddAttribute(15, "UncheckedContent", (RenderFragment)((b) =>
                {
                    b.AddContent(16, (HeaderTemplate ?? DefaultHeaderTemplate)(Header));
                    b.AddContent(17, ExpandIconTemplate(isLeft ? styleIconLeft : styleIconRight));
                }));
            }
            builder.AddAttribute(18, "TabIndex", 0);
            builder.AddAttribute(19, "IsFocusable", true);
            builder.AddAttribute(20, "IsChecked", IsExpanded);
            builder.AddAttribute(21, "IsCheckedChanged", EventCallback.Factory.Create<bool?>(this, (bool? __value) => { IsExpanded = __value ?? default(bool); }));
            builder.AddComponentReferenceCapture(22, ComponentReferenceCaptureAction);
            builder.CloseComponent();

            if (IsExpanded)
            {
                // Content takes the column opposite the header and stays in row 1. Its text aligns
                // toward the header: right for Left, left for Right.
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "style", new C1Style
                {
                    GridColumn = isLeft ? C1StyleGridSpan._1 : C1StyleGridSpan._2,
                    GridRow = C1StyleGridSpan._1,
                    TextAlign = isLeft ? C1StyleTextAlign.Right : C1StyleTextAlign.Left
                });
                builder.AddContent(32, ChildContent);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyPropertyEx.Register<C1Expander, bool>(nameof(IsExpanded), false,
            null,
            delegate(C1Expander c, bool o, bool n) { c.OnIsExpandedChanged(o, n); c.IsExpandedChanged.InvokeAsync(c.IsExpanded); },
            null, false);

        /// <summary>
        /// Identifies the <see cref="IsExpandable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandableProperty =
            DependencyPropertyEx.Register<C1Expander, bool>(nameof(IsExpandable), true,
            null,
            delegate(C1Expander c, bool o, bool n) { c.toggleButton?.SetEnable(n); },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ExpandDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandDirectionProperty =
            DependencyPropertyEx.Register<C1Expander, ExpandDirection>(nameof(ExpandDirection), ExpandDirection.Down,
            null,
            delegate(C1Expander c, ExpandDirection o, ExpandDirection n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ExpandIconStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandIconStyleProperty =
            DependencyPropertyEx.Register<C1Expander, C1Style>(nameof(ExpandIconStyle), null,
            null,
            delegate(C1Expander c, C1Style o, C1Style n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ExpandIconTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandIconTemplateProperty =
            DependencyPropertyEx.Register<C1Expander, RenderFragment<C1Style>>(nameof(ExpandIconTemplate), C1IconTemplate.ChevronDown,
            null,
            delegate(C1Expander c, RenderFragment<C1Style> o, RenderFragment<C1Style> n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyPropertyEx.Register<C1Expander, object>(nameof(Header), null,
            null,
            delegate(C1Expander c, object o, object n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="HeaderTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyPropertyEx.Register<C1Expander, RenderFragment<object>>(nameof(HeaderTemplate), null,
            null,
            delegate(C1Expander c, RenderFragment<object> o, RenderFragment<object> n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="HeaderStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderStyleProperty =
            DependencyPropertyEx.Register<C1Expander, C1Style>(nameof(HeaderStyle), null,
            null,
            delegate(C1Expander c, C1Style o, C1Style n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ExpandIconAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandIconAlignmentProperty =
            DependencyPropertyEx.Register<C1Expander, ExpanderIconAlignment>(nameof(ExpandIconAlignment), ExpanderIconAlignment.Right,
            null,
            delegate(C1Expander c, ExpanderIconAlignment o, ExpanderIconAlignment n) { },
            null, false);
    }
}
