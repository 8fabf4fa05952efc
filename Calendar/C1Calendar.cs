/*
 * A Blazor date picker that keeps each setting as a dependency property and reacts to a change by
 * repainting the child panels it has captured. The render tree is a CSS grid. It holds an optional
 * header panel and one body chosen by ViewMode: a day view, a months panel under a clickable year
 * title, or a years panel under a decade title. The slot generators build the positioned day,
 * weekday, month, year and header cells for those views. They read ActualDisplayDate,
 * ActualMinDate, ActualMaxDate and the calendar system from DateTimeFormat. Selection goes through
 * Select, which rebuilds SelectedDates and SelectedDate under the _changingSelection guard, and
 * the computed slot styles are cached and invalidated together when any appearance property
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Specialized;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using C1.Blazor.Core;
using C1.CodeGeneration;

namespace C1.Blazor.Calendar
{
    /// <summary>
    /// Displays a control used to select a date.
    /// </summary>
    [C1Control(GenerateTheme = true)]
    [C1TemplatePart(Name = "HeadersPanel", Type = typeof(CalendarHeadersPanel))]
    [C1TemplatePart(Name = "DaysPanel", Type = typeof(CalendarDaysPanel))]
    [C1TemplatePart(Name = "MonthsPanel", Type = typeof(CalendarMonthsPanel))]
    [C1TemplatePart(Name = "DaysOfWeekPanel", Type = typeof(CalendarDaysOfWeekPanel))]
    [C1TemplatePart(Name = "YearsPanel", Type = typeof(CalendarYearsPanel))]
    public class C1Calendar : C1View, ICalendarIconCustomization, ICalendarStyle
    {
        #region ctor
        /// <summary>
        /// Sets the shared empty array that ActualSelectedDates compares by reference to tell a
        /// null SelectedDates apart from an empty one.
        /// </summary>
        static C1Calendar()
        {
            NoSelectedDates = Array.Empty<DateTime>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Calendar"/> class.
        /// </summary>
        public C1Calendar()
        {
            // The theme for this instance is resolved only when Theme is first read.
            _getThemeFunc = new Lazy<C1.Blazor.Core.ThemeEx>(() => C1.Blazor.Core.ThemeEx.ForContext(this));
            // The license check runs before the model is set up; OnInitialized runs it again.
            LicenseManager.Validate();
            // After this call Adapter and every style cache are assigned, so later code can read
            // them without null checks.
            InitializeModel();
        }

        /// <summary>
        /// Built once on first use and shared by all calendars. A new CultureInfo made from the
        /// current culture's name gives a writable DateTimeFormatInfo, because the current
        /// culture's own instance can be read-only and reject a Calendar assignment. The culture is
        /// read only when the value is first created, so a later change of the current culture does
        /// not reach this cached format.
        /// </summary>
        private static Lazy<DateTimeFormatInfo> GregorianDateTimeFormat = new Lazy<DateTimeFormatInfo>(() =>
        {
            var gregorianCalendar = new GregorianCalendar();
            var dtf = new CultureInfo(CultureInfo.CurrentCulture.Name).DateTimeFormat;
            dtf.Calendar = gregorianCalendar;
            return dtf;
        });

        /// <summary>
        /// Japanese culture format with JapaneseCalendar applied. Assigning a calendar that the
        /// culture does not list as optional throws. The exception is only traced, and the format
        /// is still returned with the culture's default calendar.
        /// </summary>
        private static Lazy<DateTimeFormatInfo> JapaneseDateTimeFormat = new Lazy<DateTimeFormatInfo>(() =>
        {
            var calendar = new JapaneseCalendar();
            var dtf = new CultureInfo("ja").DateTimeFormat;
            try
            {
                dtf.Calendar = calendar;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            return dtf;
        });

        /// <summary>
        /// Thai culture format with the Thai Buddhist calendar, whose years are 543 ahead of
        /// Gregorian ones; DateTimeFormat returns it when CalendarType is Buddhist.
        /// </summary>
        private static Lazy<DateTimeFormatInfo> BuddhistDateTimeFormat = new Lazy<DateTimeFormatInfo>(() =>
        {
            var calendar = new ThaiBuddhistCalendar();
            var dtf = new CultureInfo("th").DateTimeFormat;
            dtf.Calendar = calendar;
            return dtf;
        });

        #endregion

        #region fields

        /// <summary>
        /// Format strings shared with CalendarAdapter for month and year slot text. The g variant
        /// adds the era name and is chosen wherever the active calendar has more than one era.
        /// </summary>
        internal const string MonthFormat = "MMM";
        internal const string YearFormat = "yyyy";
        internal const string YearFormatWithEra = "gyyyy";

        /// <summary>
        /// Minimum and default pixel size of the calendar grid. BuildRenderTree sets both the size
        /// and the minimum size to these values before merging the user Style.
        /// </summary>
        internal const double PanelMinWidth = 280d;
        internal const double PanelMinHeight = 275d;

        /// <summary>
        /// Shape of the year grids: GetYearSlots lays years out four per row in blocks of three
        /// rows, and GetFirstYear rounds block starts down to a multiple of four to match.
        /// </summary>
        private const int YearColumns = 4;
        private const int YearRows = 3;
        private const int DecadeColumns = 4;
        private const int DecadeRows = 3;

        /// <summary>
        /// Links the calendar to external callers. Because the setter replaces null with a new
        /// adapter, this is never null after construction.
        /// </summary>
        private CalendarAdapter _adapter;
        /// <summary>
        /// Child panels captured by component reference during rendering. Any that are not captured
        /// stay null, which is why Refresh and Dispose use null-conditional calls on them.
        /// </summary>
        private PureCalendar _elementPureCalendar;
        private CalendarHeadersPanel _elementHeadersPanel;
        private CalendarDaysPanel _elementDaysPanel;
        private CalendarMonthsPanel _elementMonthsPanel;
        private CalendarDaysOfWeekPanel _elementDaysOfWeekPanel;
        private CalendarYearsPanel _elementYearsPanel;
        /// <summary>
        /// Identifier returned by the JavaScript initC1Calendar call and passed back on later
        /// script calls; it is null until InitializeAsync completes.
        /// </summary>
        private string _jsComplementId;
        private DateTime? _anchorDate;
        /// <summary>
        /// Backing values for the internal navigation-button flags; changing either one repaints
        /// only the headers panel.
        /// </summary>
        private bool _showNextButton = true;
        private bool _showPrevButton = true;

        /// <summary>
        /// Gets or sets the adapter that allows to interact with the calendar externally.
        /// </summary>
        [Parameter]
        public CalendarAdapter Adapter
        {
            get
            {
                return _adapter;
            }
            set
            {
                // Assigning the same adapter again is a no-op, so the adapter is not detached and
                // reattached.
                if (ReferenceEquals(_adapter, value))
                {
                    return;
                }
                // The previous adapter is unlinked from this calendar by clearing its Calendar.
                if (_adapter != null)
                {
                    Refresh();
                    _adapter.Calendar = null;
                }
                // The new adapter's Calendar is pointed back here, so its SetSelectedDates and
                // SelectDisplayDate reach this instance.
                _adapter = value ?? new CalendarAdapter();
                _adapter.Calendar = this;
            }
        }

        /// <summary>
        /// Internal switches for the header's next and previous buttons. The setter refreshes only
        /// the headers panel, not the whole calendar.
        /// </summary>
        internal bool ShowNextButton 
        {
            get
            {
                return _showNextButton;
            }
            set
            {
                _showNextButton = value;
                UpdateNavigationButtonsVisibility();
            }
        }
        internal bool ShowPrevButton 
        {
            get
            {
                return _showPrevButton;
            }
            set
            {
                _showPrevButton = value;
                UpdateNavigationButtonsVisibility();
            }
        }

        /// <summary>
        /// Icon templates for the today, expand-view and collapse-view buttons. Unlike
        /// PrevIconTemplate and NextIconTemplate these are plain properties, so setting them
        /// triggers no refresh.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> TodayIconTemplate { get; set; }
        [Parameter]
        public RenderFragment<C1Style> ExpandViewIconTemplate { get; set; }
        [Parameter]
        public RenderFragment<C1Style> CollapseViewIconTemplate { get; set; }

        [Parameter, Obsolete]
        public bool IsFullScreen { get; set; }

        /// <summary>
        /// Number of month grids to lay out, never less than one. Example: MonthCount 3 gives three
        /// consecutive months in GetDaysSlots, while MonthCount 0 or -2 gives one.
        /// </summary>
        internal int ActualMonthCount
        {
            get
            {
                return Math.Max(1, MonthCount);
            }
        }
        /// <summary>
        /// Computed styles, one per slot kind. InitializeModel creates them with their Get*Style
        /// factories, and OnAppearanceChanged invalidates them all together.
        /// </summary>
        private CachedValue<C1Style> _actualSlotStyle;
        private CachedValue<C1Style> _actualHeaderStyle;
        private CachedValue<C1Style> _actualDayOfWeekStyle;
        private CachedValue<C1Style> _actualDayStyle;
        private CachedValue<C1Style> _actualBoldDayStyle;
        private CachedValue<C1Style> _actualAdjacentStyle;
        private CachedValue<C1Style> _actualDisabledStyle;
        private CachedValue<C1Style> _actualTodayStyle;
        private CachedValue<C1Style> _actualMonthStyle;
        private CachedValue<C1Style> _actualDisabledMonthStyle;
        private CachedValue<C1Style> _actualYearStyle;
        private CachedValue<C1Style> _actualAdjacentYearStyle;
        private CachedValue<C1Style> _actualDisabledYearStyle;
        private CachedValue<C1Style> _actualSelectionStyle;
        #endregion

        #region public

        /// <summary>
        /// Occurs when selection changes.
        /// </summary>
        [Parameter]
        public EventHandler<CalendarSelectionChangedEventArgs> OnSelectionChanged { get; set; }

        /// <summary>
        /// Occurs when SelectedDate is changed.
        /// </summary>
        [Parameter]
        public EventCallback<DateTime> SelectedDateChanged { get; set; }

        /// <summary>
        /// Raised by OnViewModeChanged only when the mode actually changes. It carries an empty
        /// ViewModeChangedEventArgs, so handlers read ViewMode themselves.
        /// </summary>
        internal EventHandler<ViewModeChangedEventArgs> ViewModeChangedHandler { get; set; }

        /// <summary>
        /// Occurs when DisplayDate is changed.
        /// </summary>
        [Parameter]
        public EventHandler<PropertyChangedEventArgs<DateTime>> DisplayDateChanged { get; set; }

        /// <summary>
        /// Force adapter to recalculate, update and repaint UI.
        /// </summary>
        public void Refresh()
        {
            // Delegates with keepSlots false; both overloads repaint every captured panel.
            Refresh(false);
        }

        /// <summary>
        /// Force adapter to recalculate, update and repaint UI.
        /// </summary>
        private void Refresh(bool keepSlots)
        {
            // Each captured panel repaints itself, and panels not rendered in the current view
            // mode are null and skipped. Invalidate then repaints the calendar's own element.
            _elementPureCalendar?.Refresh(false);
            _elementHeadersPanel?.Refresh(false);
            RefreshDaysPanel();
            _elementMonthsPanel?.Refresh(false);
            _elementYearsPanel?.Refresh(false);
            Invalidate();
        }

        /// <summary>
        /// Whether the previous month, year or decade can be shown. The check compares at the
        /// granularity of the view, so a MinDate in the middle of a month still lets that month be
        /// reached. Example in Month mode: display 2024-03-15 and MinDate 2024-02-20 compare
        /// 2024-03-01 with 2024-02-01, so going back is allowed.
        /// </summary>
        internal virtual bool CanGoBack
        {
            get
            {
                if (ViewMode == CalendarViewMode.Month)
                {
                    return ActualDisplayDate.GetFirstDayOfMonth() > ActualMinDate.GetFirstDayOfMonth();
                }
                else if (ViewMode == CalendarViewMode.Year)
                {
                    return ActualDisplayDate.GetFirstDayOfYear() > ActualMinDate.GetFirstDayOfYear();
                }
                else
                {
                    return ActualDisplayDate.GetFirstDayOfDecade() > ActualMinDate.GetFirstDayOfDecade();
                }
            }
        }

        /// <summary>
        /// Steps the first day of the displayed period forward by one unit and compares it with the
        /// first day of MaxDate's period. Example in Month mode: display 2024-03-15 with MaxDate
        /// 2024-04-10 compares 2024-04-01 &lt;= 2024-04-01, so forward is allowed. With MaxDate
        /// 2024-03-31 the next month start 2024-04-01 is after 2024-03-01, so it is not. Decade
        /// mode steps ten years.
        /// </summary>
        internal virtual bool CanGoForward
        {
            get
            {
                if (ViewMode == CalendarViewMode.Month)
                {
                    return ((InternalDate)ActualDisplayDate.GetFirstDayOfMonth()).AddMonths(1) <= (InternalDate)ActualMaxDate.GetFirstDayOfMonth();
                }
                else if (ViewMode == CalendarViewMode.Year)
                {
                    return ((InternalDate)ActualDisplayDate.GetFirstDayOfYear()).AddYears(1) <= (InternalDate)ActualMaxDate.GetFirstDayOfYear();
                }
                else
                {
                    return ((InternalDate)ActualDisplayDate.GetFirstDayOfDecade()).AddYears(10) <= (InternalDate)ActualMaxDate.GetFirstDayOfDecade();
                }
            }
        }

        /// <summary>
        /// Steps one month, one year or ten years back depending on ViewMode. The step starts from
        /// the bounded ActualDisplayDate, not the raw DisplayDate. CanGoBack is not consulted here,
        /// and assigning DisplayDate runs its registered change callbacks.
        /// </summary>
        internal void GoBack()
        {
            if (ViewMode == CalendarViewMode.Month)
            {
                DisplayDate = ActualDisplayDate.AddMonths(-1);
            }
            else if (ViewMode == CalendarViewMode.Year)
            {
                DisplayDate = ActualDisplayDate.AddYears(-1);
            }
            else
            {
                DisplayDate = ActualDisplayDate.AddYears(-10);
            }
        }

        /// <summary>
        /// Mirror of GoBack. DateTime.AddMonths keeps the day where it can and otherwise uses the
        /// last day of the target month, so 2024-01-31 moved forward in Month mode becomes
        /// 2024-02-29.
        /// </summary>
        internal void GoForward()
        {
            if (ViewMode == CalendarViewMode.Month)
            {
                DisplayDate = ActualDisplayDate.AddMonths(1);
            }
            else if (ViewMode == CalendarViewMode.Year)
            {
                DisplayDate = ActualDisplayDate.AddYears(1);
            }
            else
            {
                DisplayDate = ActualDisplayDate.AddYears(10);
            }
        }

        /// <summary>
        /// Shows today's month, then notifies the JavaScript side with presentRequested, using the
        /// id returned by initC1Calendar.
        /// </summary>
        internal void GoPresent()
        {
            DisplayDate = DateTime.Today;
            JSInteropEx.ComplementSafeInvokeVoidAsync(Js, _jsComplementId, CalendarElementReference, "presentRequested");
        }

        /// <summary>
        /// Turns an absolute year into an offset so that AddYears keeps the month and day. Example:
        /// display 2024-05-15 with GoToYear(2019) adds -5 years and gives 2019-05-15. A 29 February
        /// display date moved to a non-leap year lands on 28 February.
        /// </summary>
        internal void GoToYear(int year)
        {
            var offset = year - ActualDisplayDate.Year;
            DisplayDate = ActualDisplayDate.AddYears(offset);
        }

        /// <summary>
        /// Same offset approach within the year: from May, GoToMonth(12) adds 7 months and gives
        /// December of the same year, and GoToMonth(1) subtracts 4.
        /// </summary>
        internal void GoToMonth(int month)
        {
            var offset = month - ActualDisplayDate.Month;
            DisplayDate = ActualDisplayDate.AddMonths(offset);
        }

        /// <summary>
        /// Gets or sets DotNetObjectRef of this instance.
        /// For interop purposes. Do not use.
        /// </summary>
        private DotNetObjectReference<C1CalendarReference> _componentRef { get; set; }

        /// <summary>
        /// Gets or sets ElementRef of calendar content.
        /// </summary>
        internal ElementReference CalendarElementReference { get; set; }

        /// <summary>
        /// Toggling ShowHeader needs only a full refresh, because the header row is added or
        /// dropped when the tree is rebuilt and CreateCalendarLayout recomputes the grid rows.
        /// </summary>
        private void UpdateHeaderVisibility()
        {
            Refresh();
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The outer element carries the c1-content-part marker attribute and the calendar
            // class. Without a TabIndex it gets -1, so it can be focused from script but is
            // skipped by the Tab key.
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "c1-content-part");
            builder.AddAttribute(3, "tabindex", TabIndex?.ToString() ?? "-1");
            builder.AddAttribute(4, "class", "c1-calendar");
            {
                // The grid rows come from CreateCalendarLayout and must match the children added
                // below in count and order. Width and height start equal to the minimums, and the
                // user Style is merged last so it can change them.
                var style = new C1Style
                {
                    Display = C1StyleDisplay.Grid,
                    ["grid-template-rows"] = CreateCalendarLayout(),
                    MinWidth = PanelMinWidth,
                    MinHeight = PanelMinHeight,
                    Width = PanelMinWidth,
                    Height = PanelMinHeight
                };
                style.Merge(Style);
                builder.AddAttribute(5, "style", style);
            }
            // The header panel is the first grid row and exists only while ShowHeader is true; on
            // capture it is linked back to this calendar.
            if (ShowHeader)
            {
                builder.AddContent(6, (treeBuilder) =>
                {
                    treeBuilder.OpenComponent<CalendarHeadersPanel>(1);
                    treeBuilder.AddComponentReferenceCapture(3, (obj) =>
                    {
                        if (obj is CalendarHeadersPanel panel)
                        {
                            _elementHeadersPanel = panel;
                            _elementHeadersPanel.Calendar = this;
                        }
                    });
                    treeBuilder.CloseComponent();
                });
            }

            // Month mode renders the day view component. Its SlotMovable is the mover that
            // keyboard navigation reaches through SelectMove.
            if (ViewMode == CalendarViewMode.Month)
            {
                builder.AddContent(7, (treeBuilder) =>
                {
                    treeBuilder.OpenComponent<PureCalendar>(1);
                    treeBuilder.AddComponentReferenceCapture(3, (obj) =>
                    {
                        if (obj is PureCalendar panel)
                        {
                            panel.Calendar = this;
                            _elementPureCalendar = panel;
                        }
                    });
                    treeBuilder.CloseComponent();
                });

            }
            else if (ViewMode == CalendarViewMode.Year)
            {
                // Year mode adds its own title row: a slot showing the year that switches to
                // Decade mode when clicked. The months panel follows it.
                builder.AddContent(8, (slotBuilder) =>
                {
                    slotBuilder.OpenComponent<Slot>(0);
                    // The slot width is computed by CalendarPanel from this calendar, so the title
                    // spans the panel beneath it.
                    slotBuilder.AddAttribute(2, "style", new C1Style { ["width"] = CalendarPanel.CalculatePanelWidth(this) });
                    slotBuilder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs mouseEventArgs) =>
                    {
                        ChangeViewMode(CalendarViewMode.Decade);
                    }));
                    slotBuilder.AddAttribute(7, "Content", (RenderFragment)((renderTreeBuilder) =>
                    {
                        renderTreeBuilder.AddContent(0, GetHeaderText(ActualDisplayDate, CalendarViewMode.Year)); }));
                    slotBuilder.CloseComponent();
                });
                builder.AddContent(9, (treeBuilder) =>
                {
                    treeBuilder.OpenComponent<CalendarMonthsPanel>(1);
                    treeBuilder.AddComponentReferenceCapture(3, (obj) =>
                    {
                        if (obj is CalendarMonthsPanel panel)
                        {
                            _elementMonthsPanel = panel;
                            _elementMonthsPanel.Calendar = this;
                        }
                    });
                    treeBuilder.CloseComponent();
                });
            }
            else if (ViewMode == CalendarViewMode.Decade)
            {
                // The Decade mode title shows the ten-year range, taken from the first header with
                // adjacent headers off. This slot has no click handler, so no wider view is
                // reachable from it.
                builder.AddContent(10, (slotBuilder) =>
                {
                    slotBuilder.OpenComponent<Slot>(0);
                    slotBuilder.AddAttribute(2, "style", new C1Style { ["width"] = CalendarPanel.CalculatePanelWidth(this) });
                    slotBuilder.AddAttribute(7, "Content", (RenderFragment)((renderTreeBuilder) =>
                    {
                        renderTreeBuilder.AddContent(0, GetHeaderText(GetHeaders(false).First().Date, CalendarViewMode.Decade)); }));
                    slotBuilder.CloseComponent();
                });
                builder.AddContent(11, (treeBuilder) =>
                {
                    treeBuilder.OpenComponent<CalendarYearsPanel>(1);
                    treeBuilder.AddComponentReferenceCapture(3, (obj) =>
                    {
                        if (obj is CalendarYearsPanel panel)
                        {
                            _elementYearsPanel = panel;
                            _elementYearsPanel.Calendar = this;
                        }
                    });
                    treeBuilder.CloseComponent();
                });
            }
            // The captured element reference is what InitializeAsync hands to the JavaScript init
            // and what GoPresent targets.
            builder.AddElementReferenceCapture(20, (r) => { CalendarElementReference = r; });
            builder.CloseElement();
            // RenderSynchronizer is rendered as a sibling after the calendar element, not inside
            // it.
            builder.OpenComponent<RenderSynchronizer>(100);
            builder.CloseComponent();
        }

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            LicenseManager.Validate();
        }

        /// <inheritdoc/>
        protected override async Task InitializeAsync()
        {
            // Wraps this calendar in a C1CalendarReference that script can call back into;
            // FinalizeUI disposes the reference. The returned string is the complement id later
            // passed to ComplementSafeInvokeVoidAsync.
            _componentRef = DotNetObjectReference.Create(new C1CalendarReference(this));
            _jsComplementId = await Js.InvokeAsync<string>("C1.C1Calendar.initC1Calendar", CalendarElementReference, _componentRef);
        }

        /// <inheritdoc/>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Dispose reads this flag to decide whether FinalizeUI has a script reference to
            // release.
            if (firstRender)
            {
                IsUIInitialized = true;
            }
        }

        /// <summary>
        /// Builds the grid-template-rows value. The header height comes from
        /// ActualHeaderStyle.Height when set, otherwise 35px. Examples: ShowHeader with Month gives
        /// "35px auto", and ShowHeader with Year or Decade gives "35px 35px auto", the extra row
        /// being the title slot. Without a header, Month gives "auto" and Year gives "35px auto".
        /// </summary>
        private string CreateCalendarLayout()
        {
            var layout = new StringBuilder();
            var headerHeight = ActualHeaderStyle?.Height.HasValue == true ? $"{ActualHeaderStyle?.Height}" : "35px";
            if (ShowHeader)
            {
                layout.Append($"{headerHeight} ");
            }
            if (ViewMode == CalendarViewMode.Month)
            {
                layout.Append("auto");
            }
            else if (ViewMode == CalendarViewMode.Year)
            {
                layout.Append($"{headerHeight} auto");
            }
            else if (ViewMode == CalendarViewMode.Decade)
            {
                layout.Append($"{headerHeight} auto");
            }
            return layout.ToString();
        }
        #endregion

        #region static

        /// <summary>
        /// Identifies the BoldedDates dependency property.
        /// </summary>
        public static readonly DependencyProperty BoldedDatesProperty = DependencyPropertyEx.Register<C1Calendar, IEnumerable<DateTime>>(
            nameof(BoldedDates),
            null,
            null,
            (c, o, n) => c.OnBoldedDatesChanged(o, n));

        /// <summary>
        /// Identifies the DayOfWeekFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty DayOfWeekFormatProperty = DependencyPropertyEx.Register<C1Calendar, string>(
            nameof(DayOfWeekFormat), null, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the ViewMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty = DependencyPropertyEx.Register<C1Calendar, CalendarViewMode>(
            nameof(ViewMode),
            CalendarViewMode.Month,
            null,
            (c, o, n) => c.OnViewModeChanged(o, n));

        /// <summary>
        /// Identifies the DisplayDate dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayDateProperty = DependencyPropertyEx.Register<C1Calendar, DateTime>(
            nameof(DisplayDate),
            DateTime.Today,
            (c, o, n) => c.OnDisplayDateChanging(o, n),
            (c, o, n) => c.OnDisplayDateChanged(o, n));

        /// <summary>
        /// Registered as the first DisplayDate callback; it only repaints.
        /// </summary>
        private void OnDisplayDateChanging(DateTime oldValue, DateTime newValue)
        {
            Refresh();
        }
        /// <summary>
        /// Raises DisplayDateChanged with the old value and the property as it now reads, then
        /// records that date in PreviousDisplayDate before repainting. NewValue comes from
        /// DisplayDate, not from the newValue argument.
        /// </summary>
        private void OnDisplayDateChanged(DateTime oldValue, DateTime newValue)
        {

            if (DisplayDateChanged != null)
            {
                DisplayDateChanged(this, new PropertyChangedEventArgs<DateTime>
                {
                    OldValue = oldValue,
                    NewValue = DisplayDate
                });
            }
            PreviousDisplayDate = DisplayDate;
            Refresh();
        }

        /// <summary>
        /// Identifies the FirstDayOfWeek dependency property.
        /// </summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty = DependencyPropertyEx.Register<C1Calendar, DayOfWeek?>(
            nameof(FirstDayOfWeek), default(DayOfWeek?),
            null,
            FirstDayOfWeekPropertyChanged);

        /// <summary>
        /// Static callback for FirstDayOfWeek. Nullable Equals treats two nulls as equal, so
        /// switching between null and the culture's own first day still counts as a change and
        /// repaints.
        /// </summary>
        private static void FirstDayOfWeekPropertyChanged(C1Calendar calendar, DayOfWeek? oldValue, DayOfWeek? newValue)
        {
            if (oldValue.Equals(newValue))
            {
                return;
            }
            calendar.Refresh();
        }

        /// <summary>
        /// Identifies the HeaderMonthFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderMonthFormatProperty = DependencyPropertyEx.Register<C1Calendar, string>(
            nameof(HeaderMonthFormat), null, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the MinDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty = DependencyPropertyEx.Register<C1Calendar, DateTime?>(
            nameof(MinDate), default(DateTime?),
            null,
            (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the MaxDate dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty = DependencyPropertyEx.Register<C1Calendar, DateTime?>(
            nameof(MaxDate), default(DateTime?),
            null,
            (c, o, n) => c.Refresh());

        /// <summary>
        /// Repaints the calendar and then, through UpdateHeaderColors, the headers panel again.
        /// </summary>
        private void OnForegroundChanged(C1Color oldValue, C1Color newValue) { Refresh(); UpdateHeaderColors(); }

        /// <summary>
        /// Button visibility is drawn by the headers panel, so only that panel is repainted.
        /// </summary>
        private void UpdateNavigationButtonsVisibility()
        {
            _elementHeadersPanel?.Refresh(false);
        }

        private void UpdateNavigationButtonsColors() { }

        private void UpdateNavigationButtonsOrientation() { }

        private void UpdateHeaderColors()
        {
            _elementHeadersPanel?.Refresh(false);
            UpdateNavigationButtonsColors();
        }

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyPropertyEx.Register<C1Calendar, CalendarOrientation>(
            nameof(Orientation),
            CalendarOrientation.Horizontal,
            null,
            (c, o, n) => c.OnOrientationChanged(o, n));

        /// <summary>
        /// Identifies the ShowAdjacentDay dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowAdjacentDayProperty = DependencyPropertyEx.Register<C1Calendar, bool>(
            nameof(ShowAdjacentDay), true, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Orientation changes the row and column scheme of every slot generator, so the whole
        /// calendar is repainted.
        /// </summary>
        private void OnOrientationChanged(CalendarOrientation oldValue, CalendarOrientation newValue)
        {
            UpdateNavigationButtonsOrientation();
            Refresh();
        }

        /// <summary>
        /// Repaints only the day cells, for changes such as bolded dates that affect nothing else.
        /// </summary>
        internal void RefreshDaysPanel()
        {
            _elementDaysPanel?.Refresh(false);
        }

        private void RefreshDaysOfWeek()
        {
            _elementDaysOfWeekPanel?.Refresh(false);
        }

        private void RefreshHeader()
        {
            _elementHeadersPanel?.Refresh(false);
        }

        /// <summary>
        /// The guard keeps handlers from firing when ViewMode is set to the value it already holds.
        /// Otherwise ViewModeChangedHandler runs before the repaint, when ViewMode already reads
        /// the new mode.
        /// </summary>
        private void OnViewModeChanged(CalendarViewMode oldViewMode, CalendarViewMode newViewMode)
        {
            if (oldViewMode == newViewMode)
            {
                return;
            }
            ViewModeChangedHandler?.Invoke(this, new ViewModeChangedEventArgs());
            Refresh();
        }

        /// <summary>
        /// Identifies the SelectedDate dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyPropertyEx.Register<C1Calendar, DateTime?>(
            nameof(SelectedDate),
            default(DateTime?),
            null,
            (c, o, n) => c.OnSelectedDateChanged(o, n));

        /// <summary>
        /// Identifies the SelectedDates dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDatesProperty = DependencyPropertyEx.Register<C1Calendar,
            IEnumerable<DateTime>>(nameof(SelectedDates), null, (c, o, n) => c.OnSelectedDatesChanging(o, n), (c, o, n) => c.OnSelectedDatesChanged(o, n));

        /// <summary>
        /// Identifies the ShowNavigationButtons dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowNavigationButtonsProperty = DependencyPropertyEx.Register<C1Calendar, bool>(
            nameof(ShowNavigationButtons), true, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the ShowHeader dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty = DependencyPropertyEx.Register<C1Calendar, bool>(
            nameof(ShowHeader), true, null, (c, o, n) => c.UpdateHeaderVisibility());

        /// <summary>
        /// Identifies the PrevIconTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty PrevIconTemplateProperty = DependencyPropertyEx.Register<C1Calendar, RenderFragment<C1Style>>(
            nameof(PrevIconTemplate), C1IconTemplate.ChevronLeft, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the NextIconTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty NextIconTemplateProperty = DependencyPropertyEx.Register<C1Calendar, RenderFragment<C1Style>>(
            nameof(NextIconTemplate), C1IconTemplate.ChevronRight, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the AdjacentDayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty AdjacentDayStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(AdjacentDayStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DayStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(DayStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the BoldDayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty BoldDayStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(BoldDayStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the MonthStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty MonthStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(MonthStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the YearStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty YearStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(YearStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayOfWeekStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DayOfWeekStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(DayOfWeekStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the HeaderStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(HeaderStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the SelectionStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(SelectionStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the TodayStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(TodayStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DisabledStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(DisabledStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayOfWeekSlotTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty DayOfWeekSlotTemplateProperty = DependencyPropertyEx.Register<C1Calendar, RenderFragment<CalendarDayOfWeekSlotInfo>>(
            nameof(DayOfWeekSlotTemplate), null, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the DaySlotTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty DaySlotTemplateProperty = DependencyPropertyEx.Register<C1Calendar, RenderFragment<CalendarDaySlotInfo>>(
            nameof(DaySlotTemplate), null, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the CalendarType dependency property.
        /// </summary>
        public static readonly DependencyProperty CalendarTypeProperty = DependencyPropertyEx.Register<C1Calendar, CalendarType>(
            nameof(CalendarType), CalendarType.Default, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the SelectionMode dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyPropertyEx.Register<C1Calendar, C1SelectionMode>(
            nameof(SelectionMode), C1SelectionMode.Day, null, (c, o, n) => c.OnSelectionModeChanged());

        /// <summary>
        /// Entering Day mode keeps only the first stored date of the current selection. Example:
        /// SelectedDates {3, 4, 5 May} becomes {3 May}. The date is taken from ActualSelectedDates,
        /// so its time part is dropped.
        /// </summary>
        private void OnSelectionModeChanged()
        {
            if (SelectionMode == C1SelectionMode.Day && SelectedDates != null && SelectedDates.Any())
            {
                SelectedDates = new List<DateTime>() { ActualSelectedDates[0] };
            }
            Refresh();
        }

        /// <summary>
        /// Identifies the MaxSelectionCount dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxSelectionCountProperty = DependencyPropertyEx.Register<C1Calendar, int>(
            nameof(MaxSelectionCount), -1, null, (c, o, n) => c.OnMaxSelectionCountChanged());

        /// <summary>
        /// Trims the selection to the new MaxSelectionCount, keeping the dates stored first; -1
        /// means no limit. Nothing happens while SelectedDates is null.
        /// </summary>
        private void OnMaxSelectionCountChanged()
        {
            if (SelectedDates == null)
            {
                return;
            }
            var updatedSelectedDates = new List<DateTime>(SelectedDates);
            // In Day mode the list is stored again as a new copy even when the limit is -1 and
            // nothing is removed.
            if (SelectionMode == C1SelectionMode.Day)
            {
                // Removes from the end: for Count 5 and MaxSelectionCount 2 the loop runs for i =
                // 4, 3 and 2 and leaves the first two dates.
                for (var i = updatedSelectedDates.Count - 1; i >= MaxSelectionCount && MaxSelectionCount > -1; i--)
                {
                    updatedSelectedDates.RemoveAt(i);
                }
                SelectedDates = updatedSelectedDates;
            }
            else if (SelectionMode == C1SelectionMode.ExtendedRange || SelectionMode == C1SelectionMode.MultipleRange)
            {
                // The range modes leave an unlimited (-1) count untouched; any other selection
                // mode only repaints.
                if (MaxSelectionCount > -1)
                {
                    for (var i = updatedSelectedDates.Count - 1; i >= MaxSelectionCount; i--)
                    {
                        updatedSelectedDates.RemoveAt(i);
                    }
                    SelectedDates = updatedSelectedDates;
                }
            }
            Refresh();
        }

        /// <summary>
        /// Identifies the DayBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty DayBackgroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(DayBackground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty DayForegroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(DayForeground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty DayBorderBrushProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(DayBorderBrush), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty DayBorderThicknessProperty = DependencyPropertyEx.Register<C1Calendar, C1Thickness>(
            nameof(DayBorderThickness), default(C1Thickness), null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty DayPaddingProperty = DependencyPropertyEx.Register<C1Calendar, C1Thickness>(
            nameof(DayPadding), default(C1Thickness), null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayOfWeekPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty DayOfWeekPaddingProperty = DependencyPropertyEx.Register<C1Calendar, C1Thickness>(
            nameof(DayOfWeekPadding), default(C1Thickness), null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayOfWeekBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty DayOfWeekBackgroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(DayOfWeekBackground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DayOfWeekForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty DayOfWeekForegroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(DayOfWeekForeground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the HeaderBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(HeaderBackground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the HeaderForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(HeaderForeground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the SelectionBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(SelectionBackground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the SelectionForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(SelectionForeground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the TodayBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayBackgroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(TodayBackground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the TodayForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayForegroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(TodayForeground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the TodayBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayBorderBrushProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(TodayBorderBrush), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the TodayBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty TodayBorderThicknessProperty = DependencyPropertyEx.Register<C1Calendar, C1Thickness>(
            nameof(TodayBorderThickness), default(C1Thickness), null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the DisabledForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledForegroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(DisabledForeground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the AdjacentDayForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty AdjacentDayForegroundProperty = DependencyPropertyEx.Register<C1Calendar, C1Color>(
            nameof(AdjacentDayForeground), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the MonthCount dependency property.
        /// </summary>
        public static readonly DependencyProperty MonthCountProperty = DependencyPropertyEx.Register<C1Calendar, int>(
           nameof(MonthCount), 1, null, (c, o, n) => c.Refresh());

        /// <summary>
        /// Identifies the SelectedDateStyle dependency property.
        /// </summary>
        [Obsolete]
        public static readonly DependencyProperty SelectedDateStyleProperty = DependencyPropertyEx.Register<C1Calendar, C1Style>(
            nameof(SelectedDateStyle), null, null, (c, o, n) => c.OnAppearanceChanged());

        /// <summary>
        /// Identifies the ItemValidator dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemValidatorProperty = DependencyPropertyEx.Register<C1Calendar, Func<DateTime, bool>>(
            nameof(ItemValidator), null, null, (c, o, n) => c.Refresh());

        #endregion

        #region fields

        /// <summary>
        /// Shared empty array returned by ActualSelectedDates when nothing is selected. Comparing
        /// against this reference tells a null SelectedDates apart from an empty list.
        /// </summary>
        private readonly static DateTime[] NoSelectedDates;

        /// <summary>
        /// Reentrancy guard. Select, NavigateMonth and OnSelectedDateChanged raise it while
        /// rewriting SelectedDate and SelectedDates, so the change callbacks they trigger do not
        /// start another selection round.
        /// </summary>
        private bool _changingSelection;
        private bool _isDragging;
        private bool _selectedDatesChanged;

        #endregion

        #region Parameters

        /// <summary>
        /// Gets or sets a collection of dates to display in boldtype.
        /// </summary>
        [Parameter]
        public IEnumerable<DateTime> BoldedDates
        {
            // Any IEnumerable works, but only an INotifyCollectionChanged collection repaints the
            // days on in-place edits.
            get => (IEnumerable<DateTime>)GetValue(BoldedDatesProperty);
            set => SetValue(BoldedDatesProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that represents the day of week format.
        /// </summary>
        [Parameter]
        public string DayOfWeekFormat
        {
            get => (string)GetValue(DayOfWeekFormatProperty);
            set => SetValue(DayOfWeekFormatProperty, value);
        }

        /// <summary>
        /// Gets or sets the view mode for calendar.
        /// </summary>
        [Parameter]
        public CalendarViewMode ViewMode
        {
            // Month by default. ChangeViewMode and the Year title slot switch it, and each change
            // rebuilds the body of the grid.
            get => (CalendarViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        /// <summary>
        /// Gets or sets the day to be displayed in a calendar.
        /// </summary>
        [Parameter]
        public DateTime DisplayDate
        {
            // Raw value. Layout and navigation read ActualDisplayDate, which bounds it by the
            // allowed and supported range.
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        /// <summary>
        /// Gets or sets the first day of the week in the displayed calendar.
        /// </summary>
        [Parameter]
        public DayOfWeek? FirstDayOfWeek
        {
            // Null means the culture's first day, resolved in ActualFirstDayOfWeek.
            get => (DayOfWeek?)GetValue(FirstDayOfWeekProperty);
            set => SetValue(FirstDayOfWeekProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that represents the month format in the header.
        /// </summary>
        [Parameter]
        public string HeaderMonthFormat
        {
            get => (string)GetValue(HeaderMonthFormatProperty);
            set => SetValue(HeaderMonthFormatProperty, value);
        }

        /// <summary>
        /// Gets or sets the earliest date that can be selected.
        /// </summary>
        [Parameter]
        public DateTime? MinDate
        {
            // Null means no lower bound; ActualMinDate then uses DateTime.MinValue, and any time
            // part is dropped.
            get => (DateTime?)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        /// <summary>
        /// Gets or sets the latest date that can be selected.
        /// </summary>
        [Parameter]
        public DateTime? MaxDate
        {
            // A MaxDate earlier than MinDate is raised to MinDate in ActualMaxDate.
            get => (DateTime?)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        /// <summary>
        /// Gets or sets the orientation of the <see cref="C1Calendar"/> control.
        /// </summary>
        [Parameter]
        public CalendarOrientation Orientation
        {
            // Horizontal by default; it decides the row and column scheme of every slot generator.
            get { return (CalendarOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value indicating whether to show adjacent day.
        /// </summary>
        [Parameter]
        public bool ShowAdjacentDay
        {
            get { return (bool)GetValue(ShowAdjacentDayProperty); }
            set { SetValue(ShowAdjacentDayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        [Parameter]
        public DateTime? SelectedDate
        {
            // Kept in step with SelectedDates. Setting it alone replaces SelectedDates with a
            // one-element list and moves DisplayDate to it.
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        /// <summary>
        /// Gets or sets the collection of selected dates.
        /// </summary>
        [Parameter]
        public IEnumerable<DateTime> SelectedDates
        {
            // Read through ActualSelectedDates, which drops time parts. While it is null,
            // SelectedDate alone stands for the selection.
            get => (IEnumerable<DateTime>)GetValue(SelectedDatesProperty);
            set => SetValue(SelectedDatesProperty, value);
        }

        /// <summary>
        /// Gets or sets the value indicating whether to show navigation buttons.
        /// </summary>
        [Parameter]
        public bool ShowNavigationButtons
        {
            get => (bool)GetValue(ShowNavigationButtonsProperty);
            set => SetValue(ShowNavigationButtonsProperty, value);
        }

        /// <summary>
        /// Gets or sets the value indicating whether to show header.
        /// </summary>
        [Parameter]
        public bool ShowHeader
        {
            // Adds or removes the header grid row; CreateCalendarLayout reads it.
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }        

        /// <summary>
        /// Gets or sets the prev icon template.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> PrevIconTemplate
        {
            get => (RenderFragment<C1Style>)GetValue(PrevIconTemplateProperty);
            set => SetValue(PrevIconTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the next icon template.
        /// </summary>
        [Parameter]
        public RenderFragment<C1Style> NextIconTemplate
        {
            get => (RenderFragment<C1Style>)GetValue(NextIconTemplateProperty);
            set => SetValue(NextIconTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets adjacent day style.
        /// </summary>
        [Parameter]
        public C1Style AdjacentDayStyle
        {
            get => (C1Style)GetValue(AdjacentDayStyleProperty);
            set => SetValue(AdjacentDayStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets day style.
        /// </summary>
        [Parameter]
        public C1Style DayStyle
        {
            get => (C1Style)GetValue(DayStyleProperty);
            set => SetValue(DayStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets bold day style.
        /// </summary>
        [Parameter]
        public C1Style BoldDayStyle
        {
            get => (C1Style)GetValue(BoldDayStyleProperty);
            set => SetValue(BoldDayStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets month style.
        /// </summary>
        [Parameter]
        public C1Style MonthStyle
        {
            get => (C1Style)GetValue(MonthStyleProperty);
            set => SetValue(MonthStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets year style.
        /// </summary>
        [Parameter]
        public C1Style YearStyle
        {
            get => (C1Style)GetValue(YearStyleProperty);
            set => SetValue(YearStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets day of week style.
        /// </summary>
        [Parameter]
        public C1Style DayOfWeekStyle
        {
            get => (C1Style)GetValue(DayOfWeekStyleProperty);
            set => SetValue(DayOfWeekStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets header style.
        /// </summary>
        [Parameter]
        public C1Style HeaderStyle
        {
            get => (C1Style)GetValue(HeaderStyleProperty);
            set => SetValue(HeaderStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets selection style.
        /// </summary>
        [Parameter]
        public C1Style SelectionStyle
        {
            get => (C1Style)GetValue(SelectionStyleProperty);
            set => SetValue(SelectionStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets today style.
        /// </summary>
        [Parameter]
        public C1Style TodayStyle
        {
            get => (C1Style)GetValue(TodayStyleProperty);
            set => SetValue(TodayStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets disabled style.
        /// </summary>
        [Parameter]
        public C1Style DisabledStyle
        {
            get => (C1Style)GetValue(DisabledStyleProperty);
            set => SetValue(DisabledStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets template that renders in the day of week slot.
        /// </summary>
        [Parameter]
        public RenderFragment<CalendarDayOfWeekSlotInfo> DayOfWeekSlotTemplate
        {
            get => (RenderFragment<CalendarDayOfWeekSlotInfo>)GetValue(DayOfWeekSlotTemplateProperty);
            set => SetValue(DayOfWeekSlotTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets template that renders in the day slot.
        /// </summary>
        [Parameter]
        public RenderFragment<CalendarDaySlotInfo> DaySlotTemplate
        {
            get => (RenderFragment<CalendarDaySlotInfo>)GetValue(DaySlotTemplateProperty);
            set => SetValue(DaySlotTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the type of culture or jka for calendar format.
        /// </summary>
        [Parameter]
        public CalendarType CalendarType
        {
            // Picks the DateTimeFormatInfo used for all header and slot text and for the
            // supported-range checks of the slot generators.
            get => (CalendarType)GetValue(CalendarTypeProperty);
            set => SetValue(CalendarTypeProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that represents the selection result by selecting a date when user clicks on it.
        /// When SelectionMode = Day. User can only select one date at a time.
        /// When SelectionMode = ExtendedRange. User can select multiple ranges. Use shortkeys Ctrl, Shift, Ctrl + Shift to complete the selection.
        /// When SelectionMode = MultipleRange. User can select multiple ranges by clicking on the date.
        /// </summary>
        [Parameter] 
        public C1SelectionMode SelectionMode
        {
            // Day by default. Select uses the value to decide how clicks combine with Ctrl, Shift
            // and taps.
            get => (C1SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum number of dates that can be selected.
        /// </summary>
        [Parameter] 
        public int MaxSelectionCount
        {
            // -1 means unlimited. Select caps both single additions and Shift ranges with it, and
            // changing it trims the current list.
            get => (int)GetValue(MaxSelectionCountProperty);
            set => SetValue(MaxSelectionCountProperty, value);
        }

        /// <summary>
        /// Gets or sets day background.
        /// </summary>
        [Parameter]
        public C1Color DayBackground
        {
            get => (C1Color)GetValue(DayBackgroundProperty);
            set => SetValue(DayBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets day foreground.
        /// </summary>
        [Parameter]
        public C1Color DayForeground
        {
            get => (C1Color)GetValue(DayForegroundProperty);
            set => SetValue(DayForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets day border brush.
        /// </summary>
        [Parameter]
        public C1Color DayBorderBrush
        {
            get => (C1Color)GetValue(DayBorderBrushProperty);
            set => SetValue(DayBorderBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets day border thickness.
        /// </summary>
        [Parameter]
        public C1Thickness DayBorderThickness
        {
            get => (C1Thickness)GetValue(DayBorderThicknessProperty);
            set => SetValue(DayBorderThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets day padding.
        /// </summary>
        [Parameter]
        public C1Thickness DayPadding
        {
            get => (C1Thickness)GetValue(DayPaddingProperty);
            set => SetValue(DayPaddingProperty, value);
        }

        /// <summary>
        /// Gets or sets day of week padding.
        /// </summary>
        [Parameter]
        public C1Thickness DayOfWeekPadding
        {
            get => (C1Thickness)GetValue(DayOfWeekPaddingProperty);
            set => SetValue(DayOfWeekPaddingProperty, value);
        }

        /// <summary>
        /// Gets or sets day of week background.
        /// </summary>
        [Parameter]
        public C1Color DayOfWeekBackground
        {
            get => (C1Color)GetValue(DayOfWeekBackgroundProperty);
            set => SetValue(DayOfWeekBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets day of week foreground.
        /// </summary>
        [Parameter]
        public C1Color DayOfWeekForeground
        {
            get => (C1Color)GetValue(DayOfWeekForegroundProperty);
            set => SetValue(DayOfWeekForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets header background.
        /// </summary>
        [Parameter]
        public C1Color HeaderBackground
        {
            get => (C1Color)GetValue(HeaderBackgroundProperty);
            set => SetValue(HeaderBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets header foreground.
        /// </summary>
        [Parameter]
        public C1Color HeaderForeground
        {
            get => (C1Color)GetValue(HeaderForegroundProperty);
            set => SetValue(HeaderForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets selection background.
        /// </summary>
        [Parameter]
        public C1Color SelectionBackground
        {
            get => (C1Color)GetValue(SelectionBackgroundProperty);
            set => SetValue(SelectionBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets selection foreground.
        /// </summary>
        [Parameter]
        public C1Color SelectionForeground
        {
            get => (C1Color)GetValue(SelectionForegroundProperty);
            set => SetValue(SelectionForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets today background.
        /// </summary>
        [Parameter]
        public C1Color TodayBackground
        {
            get => (C1Color)GetValue(TodayBackgroundProperty);
            set => SetValue(TodayBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets today foreground.
        /// </summary>
        [Parameter]
        public C1Color TodayForeground
        {
            get => (C1Color)GetValue(TodayForegroundProperty);
            set => SetValue(TodayForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets today border brush.
        /// </summary>
        [Parameter]
        public C1Color TodayBorderBrush
        {
            get => (C1Color)GetValue(TodayBorderBrushProperty);
            set => SetValue(TodayBorderBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets today border thickness.
        /// </summary>
        [Parameter]
        public C1Thickness TodayBorderThickness
        {
            get => (C1Thickness)GetValue(TodayBorderThicknessProperty);
            set => SetValue(TodayBorderThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets disabled foreground.
        /// </summary>
        [Parameter]
        public C1Color DisabledForeground
        {
            get => (C1Color)GetValue(DisabledForegroundProperty);
            set => SetValue(DisabledForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets adjacent day foreground.
        /// </summary>
        [Parameter]
        public C1Color AdjacentDayForeground
        {
            get => (C1Color)GetValue(AdjacentDayForegroundProperty);
            set => SetValue(AdjacentDayForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets month count.
        /// </summary>
        [Parameter]
        public int MonthCount
        {
            // Values below 1 behave as 1 through ActualMonthCount.
            get => (int)GetValue(MonthCountProperty);
            set => SetValue(MonthCountProperty, value);
        }

        /// <summary>
        /// Gets or sets selected date style.
        /// </summary>
        [Obsolete, Parameter]
        public C1Style SelectedDateStyle
        {
            get => (C1Style)GetValue(SelectedDateStyleProperty);
            set => SetValue(SelectedDateStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the validator function for determining disabled date.
        /// eg: Validate date is even
        /// </summary>
        [Parameter]
        public Func<DateTime, bool> ItemValidator
        {
            get => (Func<DateTime, bool>)GetValue(ItemValidatorProperty);
            set => SetValue(ItemValidatorProperty, value);
        }
        #endregion

        #region Computed
        /// <summary>
        /// Decides which cells count as selected. IsDateSelected delegates here, and the default
        /// strategy tests membership in ActualSelectedDates.
        /// </summary>
        internal IDatesSelectionStrategy DatesSelectionStrategy { get; set; } = new DefaultDatesSelectionStrategy();

        /// <summary>
        /// Moves the CollectionChanged subscription from the old bolded collection to the new one.
        /// Adding or removing a date in an observable collection then repaints the days without
        /// reassigning the property. Dispose removes the last subscription.
        /// </summary>
        private void OnBoldedDatesChanged(IEnumerable<DateTime> oldValue, IEnumerable<DateTime> newValue)
        {
            if (oldValue is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged -= OnBoldedDatesCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged notifyNewCollectionChanged)
            {
                notifyNewCollectionChanged.CollectionChanged += OnBoldedDatesCollectionChanged;
            }
            RefreshDaysPanel();
        }

        /// <summary>
        /// An in-place edit of the bolded collection repaints only the day cells.
        /// </summary>
        private void OnBoldedDatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshDaysPanel();
        }

        /// <summary>
        /// Updates the enabled/disabled states of navigation buttons.
        /// </summary>
        internal void UpdateNavigationButtonStates()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets selected dates.
        /// </summary>
        internal IReadOnlyList<DateTime> ActualSelectedDates
        {
            // The selection normalised to date parts. A non-null SelectedDates wins even when it
            // is empty, because only the sentinel reference falls back to SelectedDate, and that
            // fallback keeps its time part. Example: SelectedDates null with SelectedDate
            // 2024-05-03 10:00 gives one element at 10:00, while an empty SelectedDates gives
            // none.
            get
            {
                var selectedDates = SelectedDates != null ? SelectedDates.Select(d => d.Date).ToArray() : NoSelectedDates;
                if (selectedDates == NoSelectedDates)
                {
                    if (SelectedDate.HasValue)
                    {
                        return new[] { SelectedDate.Value };
                    }
                }
                return selectedDates;
            }
        }

        /// <summary>
        /// Outside a selection round, a new SelectedDate replaces SelectedDates with just that date
        /// under the guard, while null leaves SelectedDates as it was. Whenever a value is present
        /// DisplayDate follows it. The repaint here happens only outside a selection round, because
        /// Select repaints at its own end.
        /// </summary>
        private void OnSelectedDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            // Captured before the guard is raised below, so it reflects whether a caller already
            // holds the guard.
            var refresh = !_changingSelection;
            if (!_changingSelection)
            {
                try
                {
                    _changingSelection = true;
                    if (SelectedDate.HasValue)
                    {
                        SelectedDates = new List<DateTime>() { SelectedDate.Value };
                    }
                }
                finally
                {
                    _changingSelection = false;
                }
            }

            if (SelectedDate.HasValue)
            {
                DisplayDate = SelectedDate.Value;
                if (refresh)
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Re-derives SelectedDate from the first selected date while the guard is raised, so
        /// SelectedDates is not collapsed to one element, and DisplayDate still moves to that date.
        /// An empty selection makes SelectedDate null. The body has no await and completes
        /// synchronously.
        /// </summary>
        internal async Task NavigateMonth()
        {
            try
            {
                _changingSelection = true;
                // ActualSelectedDates[0] is the first stored date, not necessarily the earliest
                // one.
                SelectedDate = ActualSelectedDates.Count > 0 ? ActualSelectedDates[0] : default(DateTime?);
            }
            finally
            {
                _changingSelection = false;
            }
        }

        private void OnSelectedDatesChanging(IEnumerable<DateTime> oldValue, IEnumerable<DateTime> newValue)
        {
        }

        /// <summary>
        /// Any assignment of SelectedDates repaints; the callers build the list.
        /// </summary>
        private void OnSelectedDatesChanged(IEnumerable<DateTime> oldValue, IEnumerable<DateTime> newValue)
        {
            Refresh();
        }

        private void UpdateActualSelectedDates(IEnumerable<DateTime> newValue)
        {
        }

        /// <summary>
        /// Adapter entry point; it moves only the view and leaves the selection untouched.
        /// </summary>
        internal void SelectDisplayDate(DateTime displayDate)
        {
            DisplayDate = displayDate;
        }

        /// <summary>
        /// Adapter entry point. It stores the list as given, with no trimming to MaxSelectionCount
        /// and no change to SelectedDate.
        /// </summary>
        internal void SetSelectedDates(IReadOnlyList<DateTime> selectedDates)
        {
            SelectedDates = selectedDates;
        }

        /// <summary>
        /// Programmatic selection: a date goes through the full Select path with no modifier keys.
        /// </summary>
        internal void Select(DateTime? date)
        {
            if (date != null)
            {
                Select(date.Value, false, false, false);
            }
            else
            {
                // SelectedDate is cleared first. OnSelectedDateChanged leaves SelectedDates alone
                // for null, so that list is cleared explicitly.
                SelectedDate = default(DateTime?);
                SelectedDates = null;
            }
        }

        /// <summary>
        /// Mouse clicks count as taps, so in ExtendedRange mode a click adds to the selection even
        /// without Ctrl.
        /// </summary>
        internal void Select(DateTime date, MouseEventArgs arg)
        {
            Select(date, arg.IsMouseCtrlPressed(), arg.IsMouseShiftPressed(), true);
        }

        /// <summary>
        /// Keyboard selection is never a tap, so ExtendedRange mode needs Ctrl to add a date.
        /// </summary>
        internal void Select(DateTime date, KeyboardEventArgs arg)
        {
            Select(date, arg.IsCtrlPressed(), arg.IsShiftPressed(), false);
        }

        /// <summary>
        /// Anchor for Shift ranges: the last date clicked with Shift or added by a toggle. Select
        /// uses it to decide which end of the range a later Shift click moves.
        /// </summary>
        private DateTime? _oldSelectedDate;

        /// <summary>
        /// Central selection routine shared by clicks, keys, programmatic calls and keyboard slot
        /// movement. It derives three flags from SelectionMode and the modifiers, then builds a new
        /// list either from scratch or from the current SelectedDates. It applies a Shift range or
        /// a toggle, stores SelectedDates and then SelectedDate, raises the events and repaints. A
        /// call that arrives while a selection round is running is ignored.
        /// </summary>
        internal void Select(DateTime date, bool isCtrlPressed = false, bool isShiftPressed = false, bool isTapped = false)
        {
            if (!_changingSelection)
            {
                try
                {
                    _changingSelection = true;
                    // multiselect is ExtendedRange with Ctrl or a tap, or MultipleRange with Ctrl.
                    // toSelectRange is any non-Day mode with Shift. clearBeforeSelect is set in
                    // Day mode, or when neither of the other two applies. Example: in
                    // MultipleRange mode a plain click sets only clearBeforeSelect, so it replaces
                    // the selection.
                    var multiselect = (SelectionMode == C1SelectionMode.ExtendedRange && (isCtrlPressed || isTapped)) ||
                        (SelectionMode == C1SelectionMode.MultipleRange && isCtrlPressed);
                    var toSelectRange = (SelectionMode != C1SelectionMode.Day) && isShiftPressed;
                    var clearBeforeSelect = (SelectionMode == C1SelectionMode.Day) || (!multiselect && !toSelectRange);

                    var newlySelectedDates = new List<DateTime>();

                    // A range or a cleared start uses an empty list; only the additive case copies
                    // the current dates.
                    if (clearBeforeSelect || toSelectRange)
                    {
                        newlySelectedDates = new List<DateTime>();
                    }
                    else
                    {
                        if (SelectedDates == null)
                        {
                            // An empty SelectedDates is stored through the property first, so the
                            // copy below never starts from null.
                            SelectedDates = new List<DateTime>();
                        }
                        newlySelectedDates = new List<DateTime>(SelectedDates);
                    }

                    if (toSelectRange)
                    {
                        // The range ends are the first and last entries of the current list in
                        // stored order. Without a list they fall back to SelectedDate, or to the
                        // clicked date when nothing is selected.
                        var dateStart = SelectedDates == null || !SelectedDates.Any() ? (SelectedDate ?? date) :
                            ActualSelectedDates.First();
                        var dateEnd = SelectedDates == null || !SelectedDates.Any() ? (SelectedDate ?? date) :
                            ActualSelectedDates.Last();

                        // The anchor is set to the range start only when no earlier click has set
                        // it.
                        if (_oldSelectedDate == null)
                        {
                            _oldSelectedDate = dateStart;
                        }

                        // There are three cases. A click before the start extends the range
                        // backwards; if the anchor was after the start, the old start becomes the
                        // fixed end and dates are added in descending order. A click after the end
                        // moves the end. A click inside trims: past the anchor it moves the start,
                        // otherwise, when before the end, it moves the end. Example: range 5 to 10
                        // May with anchor 10 May and a Shift click on 2 May gives the list 5, 4,
                        // 3, 2 May.
                        var shouldReverseDate = false;
                        if (date < dateStart)
                        {
                            if (_oldSelectedDate > dateStart)
                            {
                                dateEnd = dateStart;
                                shouldReverseDate = true;
                            }
                            dateStart = date;
                        }
                        else if (date > dateEnd)
                        {
                            dateEnd = date;
                        }
                        else
                        {
                            if (date > _oldSelectedDate)
                            {
                                dateStart = date;
                            }
                            else if (date < dateEnd)
                            {
                                dateEnd = date;
                            }
                        }
                        // The clicked date becomes the anchor for the next Shift click.
                        _oldSelectedDate = date;
                        // Whole days between the ends. The loop adds offsetDate + 1 dates, capped
                        // at MaxSelectionCount. Example: 3 May to 10 May gives an offset of 7 and
                        // eight dates; with MaxSelectionCount 5 the loop stops at i == 5 and keeps
                        // 3 to 7 May.
                        var offsetDate = (int)(dateEnd - dateStart).TotalDays;
                        var maxSelectionCount = MaxSelectionCount == -1 ? int.MaxValue : MaxSelectionCount;
                        for (var i = 0; i <= offsetDate; i++)
                        {
                            if (i == maxSelectionCount)
                            {
                                break;
                            }    
                            if (shouldReverseDate)
                            {
                                newlySelectedDates.Add(dateEnd.AddDays(-i));
                            }
                            else
                            {
                                newlySelectedDates.Add(dateStart.AddDays(i));
                            }
                        }
                    }
                    else
                    {
                        // Toggle: a date already in the list is removed; otherwise it is added if
                        // the limit allows. After a clear the list is empty, so a plain click
                        // always selects the date, except with MaxSelectionCount 0, where nothing
                        // is added and the selection ends up empty.
                        if (newlySelectedDates.Contains(date))
                        {
                            newlySelectedDates.Remove(date);
                        }
                        else if (newlySelectedDates.Count < MaxSelectionCount || MaxSelectionCount == -1)
                        {
                            newlySelectedDates.Add(date);
                            // Adding a date by toggle also moves the anchor; a removal leaves it
                            // in place.
                            _oldSelectedDate = date;
                        }
                    }

                    // SelectedDate is set after SelectedDates and inside the guard, so
                    // OnSelectedDateChanged only moves DisplayDate and does not collapse the list.
                    // It takes the clicked date whenever the list is non-empty, even when that
                    // click removed the date, and null when the list is empty.
                    SelectedDates = newlySelectedDates;
                    SelectedDate = SelectedDates.Any() ? date : default(DateTime?);
                    // OnSelectionChanged fires only for a non-empty result. SelectedDateChanged
                    // fires whenever it has a delegate, with the clicked date, and is started
                    // without waiting for its task.
                    if (OnSelectionChanged != null && newlySelectedDates.Any())
                    {
                        OnSelectionChanged(this, new CalendarSelectionChangedEventArgs(date));
                    }
                    if (SelectedDateChanged.HasDelegate)
                    {
                        SelectedDateChanged.InvokeAsync(date);
                    }

                    Refresh();
                }
                finally
                {
                    _changingSelection = false;
                }
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Formats header text with the active DateTimeFormat. Month mode uses HeaderMonthFormat
        /// when it is set. Otherwise it uses the culture's year-month pattern, prefixed with g for
        /// multi-era calendars so the era shows; with en-US and the default calendar, 2024-05-15
        /// becomes May 2024. Year mode prints the year, with the era where the calendar has
        /// several.
        /// </summary>
        internal string GetHeaderText(DateTime date, CalendarViewMode viewMode)
        {
            var headerText = "";
            if (viewMode == CalendarViewMode.Month)
            {
                var monthHeaderFormat = !string.IsNullOrWhiteSpace(HeaderMonthFormat) ? HeaderMonthFormat :
                    DateTimeFormat.Calendar.Eras.Length > 1 ? $"g{DateTimeFormat.YearMonthPattern}" : DateTimeFormat.YearMonthPattern;
                headerText = date.ToString(monthHeaderFormat, DateTimeFormat);
            }
            else if (viewMode == CalendarViewMode.Year)
            {
                var yearFormatString = DateTimeFormat.Calendar.Eras.Length > 1 ? YearFormatWithEra : YearFormat;
                headerText = date.ToString(yearFormatString, DateTimeFormat);
            }
            else if (viewMode == CalendarViewMode.Decade)
            {
                var yearFormatString = DateTimeFormat.Calendar.Eras.Length > 1 ? YearFormatWithEra : YearFormat;
                var format = "{0}-{1}";
                // The decade end is the last year of the decade that contains the date: for 2024,
                // (2024 / 10) * 10 + 9 = 2029, so a decade title starting at 2020-01-01 reads
                // 2020-2029.
                var endDate = (DateTime)GetValidDateInYearIfPossible((date.Year / 10) * 10 + 9);
                headerText = string.Format(format, date.ToString(yearFormatString, DateTimeFormat), endDate.ToString(yearFormatString, DateTimeFormat));
            }
            return headerText;
        }

        #endregion

        #region Dispose
        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard makes repeated calls skip the cleanup, while base.Dispose still
            // runs each time.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // Only a rendered calendar holds a script object reference to release.
                    if (IsUIInitialized)
                    {
                        FinalizeUI();
                        IsUIInitialized = false;
                    }

                    // Child panels captured from the render tree are disposed and released here.
                    _elementHeadersPanel?.Dispose();
                    _elementDaysPanel?.Dispose();
                    _elementMonthsPanel?.Dispose();
                    _elementDaysOfWeekPanel?.Dispose();
                    _elementYearsPanel?.Dispose();

                    _elementHeadersPanel = null;
                    _elementDaysPanel = null;
                    _elementMonthsPanel = null;
                    _elementDaysOfWeekPanel = null;
                    _elementYearsPanel = null;

                    // Removes the handler added in OnBoldedDatesChanged, so an observable
                    // collection that outlives the calendar no longer calls into it.
                    if (BoldedDates is INotifyCollectionChanged notifyCollectionChanged)
                    {
                        notifyCollectionChanged.CollectionChanged -= OnBoldedDatesCollectionChanged;
                    }

                    // The theme is disposed only if Theme was ever read. The Lazy is then cleared,
                    // so Theme cannot be read after disposal.
                    if (_getThemeFunc != null && _getThemeFunc.IsValueCreated)
                    {
                        _getThemeFunc.Value.Dispose();
                    }
                    _getThemeFunc = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Assigning Adapter through its setter links the new adapter to this calendar. The style
        /// factories depend on each other. The header, weekday and day styles merge
        /// ActualSlotStyle, the adjacent, today, disabled, month and year styles merge
        /// ActualDayStyle, and the disabled month, adjacent year and disabled year styles merge the
        /// month or year style. OnAppearanceChanged invalidates all of them together, so no cache
        /// keeps a stale base.
        /// </summary>
        private void InitializeModel()
        {
            Adapter = new CalendarAdapter();
            // Starts at today, like the DisplayDate default, and OnDisplayDateChanged updates it
            // after each change.
            PreviousDisplayDate = DateTime.Today;
            _actualSlotStyle = new CachedValue<C1Style>(GetSlotStyle);
            _actualHeaderStyle = new CachedValue<C1Style>(GetHeaderStyle);
            _actualDayOfWeekStyle = new CachedValue<C1Style>(GetDayOfWeekStyle);
            _actualDayStyle = new CachedValue<C1Style>(GetDayStyle);
            _actualBoldDayStyle = new CachedValue<C1Style>(GetBoldDayStyle);
            _actualAdjacentStyle = new CachedValue<C1Style>(GetAdjacentStyle);
            _actualDisabledStyle = new CachedValue<C1Style>(GetDisabledStyle);
            _actualTodayStyle = new CachedValue<C1Style>(GetTodayStyle);
            _actualMonthStyle = new CachedValue<C1Style>(GetMonthStyle);
            _actualDisabledMonthStyle = new CachedValue<C1Style>(GetDisabledMonthStyle);
            _actualYearStyle = new CachedValue<C1Style>(GetYearStyle);
            _actualAdjacentYearStyle = new CachedValue<C1Style>(GetAdjacentYearStyle);
            _actualDisabledYearStyle = new CachedValue<C1Style>(GetDisabledYearStyle);
            _actualSelectionStyle = new CachedValue<C1Style>(GetSelectionStyle);
        }

        /// <summary>
        /// Releases the .NET object reference handed to script in InitializeAsync.
        /// </summary>
        private void FinalizeUI()
        {
            _componentRef?.Dispose();
        }

        // A style, colour or border parameter changed: the computed styles are built again on the next render.
        private void OnAppearanceChanged()
        {
            foreach (var style in new[] { _actualSlotStyle, _actualHeaderStyle, _actualDayOfWeekStyle, _actualDayStyle, _actualBoldDayStyle,
                _actualAdjacentStyle, _actualDisabledStyle, _actualTodayStyle, _actualMonthStyle, _actualDisabledMonthStyle, _actualYearStyle,
                _actualAdjacentYearStyle, _actualDisabledYearStyle, _actualSelectionStyle })
            {
                style?.Invalidate();
            }
            Refresh();
        }

        private void SetValue(DependencyProperty dp, object value) => dp.SetValue(this, value, preserveExistingValue: true);
        private object GetValue(DependencyProperty dp) => dp.GetValue(this);
        private void ClearValue(DependencyProperty dp) => dp.ClearValue(this);

        #endregion

        #region slots
        private C1Style ActualSlotStyle
        {
            get
            {
                return _actualSlotStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual header style.
        /// </summary>
        public C1Style ActualHeaderStyle
        {
            get
            {
                // CreateCalendarLayout reads its Height for the header rows of the grid.
                return _actualHeaderStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual day of week style.
        /// </summary>
        public C1Style ActualDayOfWeekStyle
        {
            get
            {
                return _actualDayOfWeekStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual day style.
        /// </summary>
        public C1Style ActualDayStyle
        {
            get
            {
                return _actualDayStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual bold day style.
        /// </summary>
        public C1Style ActualBoldDayStyle
        {
            get
            {
                return _actualBoldDayStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual adjacent style.
        /// </summary>
        public C1Style ActualAdjacentStyle
        {
            get
            {
                return _actualAdjacentStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual disabled style.
        /// </summary>
        public C1Style ActualDisabledStyle
        {
            get
            {
                return _actualDisabledStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual today style.
        /// </summary>
        public C1Style ActualTodayStyle
        {
            get
            {
                return _actualTodayStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual month style.
        /// </summary>
        public C1Style ActualMonthStyle
        {
            get
            {
                return _actualMonthStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual disabled month style.
        /// </summary>
        public C1Style ActualDisabledMonthStyle
        {
            get
            {
                return _actualDisabledMonthStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual year style.
        /// </summary>
        public C1Style ActualYearStyle
        {
            get
            {
                return _actualYearStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual adjacent year style.
        /// </summary>
        public C1Style ActualAdjacentYearStyle
        {
            get
            {
                return _actualAdjacentYearStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual disabled year style.
        /// </summary>
        public C1Style ActualDisabledYearStyle
        {
            get
            {
                return _actualDisabledYearStyle.Value;
            }
        }

        /// <summary>
        /// Gets the actual selection style.
        /// </summary>
        public C1Style ActualSelectionStyle
        {
            get
            {
                return _actualSelectionStyle.Value;
            }
        }

        /// <summary>
        /// Root of the style chain. It starts from a new style for the view type and copies the
        /// view's Background and Foreground only into properties that style leaves empty.
        /// </summary>
        private C1Style GetSlotStyle()
        {
            var result = new C1Style(typeof(C1View));

            if (result.GetBackground() == null && Background != null)
            {
                result.SetBackground(Background);
            }
            if (result.GetForeground() == null && Foreground != null)
            {
                result.SetForeground(Foreground);
            }
            return result;
        }

        /// <summary>
        /// Header style: the slot style, then HeaderStyle. HeaderBackground and HeaderForeground
        /// are set last, when they are present, so they take precedence over both.
        /// </summary>
        private C1Style GetHeaderStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualSlotStyle);
            result.Merge(HeaderStyle);
            if (HeaderBackground != null)
            {
                result.SetBackground(HeaderBackground);
            }
            if (HeaderForeground != null)
            {
                result.SetForeground(HeaderForeground);
            }
            return result;
        }

        /// <summary>
        /// Weekday style: the slot style, DayOfWeekStyle, then the weekday colors. DayOfWeekPadding
        /// is applied only when non-zero, so the default zero thickness keeps whatever padding the
        /// merged styles carry.
        /// </summary>
        private C1Style GetDayOfWeekStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualSlotStyle);
            result.Merge(DayOfWeekStyle);
            if (DayOfWeekBackground != null)
            {
                result.SetBackground(DayOfWeekBackground);
            }
            if (DayOfWeekForeground != null)
            {
                result.SetForeground(DayOfWeekForeground);
            }
            if (!DayOfWeekPadding.IsZero())
            {
                result.SetPadding(DayOfWeekPadding);
            }
            return result;
        }

        /// <summary>
        /// Day style, the base of the adjacent, today, disabled, month and year styles: the slot
        /// style, DayStyle, then each day color, border and padding property that is set. Zero
        /// thicknesses are skipped.
        /// </summary>
        private C1Style GetDayStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualSlotStyle);
            result.Merge(DayStyle);
            if (DayBackground != null)
            {
                result.SetBackground(DayBackground);
            }
            if (DayForeground != null)
            {
                result.SetForeground(DayForeground);
            }
            if (DayBorderBrush != null)
            {
                result.SetBorderBrush(DayBorderBrush);
            }
            if (!DayBorderThickness.IsZero())
            {
                result.SetBorderThickness(DayBorderThickness);
            }
            if (!DayPadding.IsZero())
            {
                result.SetPadding(DayPadding);
            }
            return result;
        }

        /// <summary>
        /// The bold style does not start from the slot style. It is BoldDayStyle with the font
        /// weight forced to bold afterwards, so a weight inside BoldDayStyle cannot undo the
        /// bolding.
        /// </summary>
        private C1Style GetBoldDayStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(BoldDayStyle);
            result.FontWeight = C1StyleFontWeight.Bold;
            return result;
        }

        /// <summary>
        /// Adjacent-day style: the day style plus AdjacentDayStyle, with AdjacentDayForeground
        /// applied last.
        /// </summary>
        private C1Style GetAdjacentStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualDayStyle);
            result.Merge(AdjacentDayStyle);
            if (AdjacentDayForeground != null)
            {
                result.SetForeground(AdjacentDayForeground);
            }
            return result;
        }

        /// <summary>
        /// Today style: the day style plus TodayStyle, then today's colors and a non-zero border
        /// thickness.
        /// </summary>
        private C1Style GetTodayStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualDayStyle);
            result.Merge(TodayStyle);
            if (TodayBackground != null)
            {
                result.SetBackground(TodayBackground);
            }
            if (TodayForeground != null)
            {
                result.SetForeground(TodayForeground);
            }
            if (TodayBorderBrush != null)
            {
                result.SetBorderBrush(TodayBorderBrush);
            }
            if (!TodayBorderThickness.IsZero())
            {
                result.SetBorderThickness(TodayBorderThickness);
            }
            return result;
        }

        /// <summary>
        /// Disabled day style: the day style plus DisabledStyle and DisabledForeground; the same
        /// two settings are reused for disabled months and years.
        /// </summary>
        private C1Style GetDisabledStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualDayStyle);
            result.Merge(DisabledStyle);
            if (DisabledForeground != null)
            {
                result.SetForeground(DisabledForeground);
            }
            return result;
        }

        /// <summary>
        /// Month and year styles start from the computed day style, so the day colors, borders and
        /// padding carry over unless MonthStyle or YearStyle sets them.
        /// </summary>
        private C1Style GetMonthStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualDayStyle);
            result.Merge(MonthStyle);
            return result;
        }

        private C1Style GetDisabledMonthStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualMonthStyle);
            result.Merge(DisabledStyle);
            if (DisabledForeground != null)
            {
                result.SetForeground(DisabledForeground);
            }
            return result;
        }

        private C1Style GetYearStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualDayStyle);
            result.Merge(YearStyle);
            return result;
        }

        /// <summary>
        /// Adjacent years reuse the adjacent-day settings on top of the year style.
        /// </summary>
        private C1Style GetAdjacentYearStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualYearStyle);
            result.Merge(AdjacentDayStyle);
            if (AdjacentDayForeground != null)
            {
                result.SetForeground(AdjacentDayForeground);
            }
            return result;
        }

        private C1Style GetDisabledYearStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(ActualYearStyle);
            result.Merge(DisabledStyle);
            if (DisabledForeground != null)
            {
                result.SetForeground(DisabledForeground);
            }
            return result;
        }

        /// <summary>
        /// The selection style skips the slot and day chain: SelectionStyle, then the obsolete
        /// SelectedDateStyle, then the selection colors.
        /// </summary>
        private C1Style GetSelectionStyle()
        {
            var result = new C1Style(typeof(C1View));
            result.Merge(SelectionStyle);
            result.Merge(SelectedDateStyle);
            if (SelectionBackground != null)
            {
                result.SetBackground(SelectionBackground);
            }
            if (SelectionForeground != null)
            {
                result.SetForeground(SelectionForeground);
            }
            return result;
        }

        #endregion

        #region Inner slots logic

        /// <summary>
        /// Passes the normalised selection to the strategy, so the test compares date-only values.
        /// </summary>
        internal bool IsDateSelected(DateTime date)
        {
            return DatesSelectionStrategy.IsDateSelected(ActualSelectedDates, date);
        }

        /// <summary>
        /// A date is usable only if InternalDate accepts it and it lies in the active calendar's
        /// supported range. The slot generators skip any cell that fails this check.
        /// </summary>
        private bool IsValidDate(InternalDate date)
        {
            return date.IsValid() && (DateTime)date >= DateTimeFormat.Calendar.MinSupportedDateTime && (DateTime)date <= DateTimeFormat.Calendar.MaxSupportedDateTime;
        }

        /// <summary>
        /// First day of the month, except in the earliest supported month of the active calendar,
        /// where day 1 may come before the supported start and the start day is used instead.
        /// </summary>
        private InternalDate GetValidDateInMonthIfPossible(int year, int month)
        {
            if (year == DateTimeFormat.Calendar.MinSupportedDateTime.Year)
            {
                if (month == DateTimeFormat.Calendar.MinSupportedDateTime.Month)
                {
                    return new InternalDate(year, month, DateTimeFormat.Calendar.MinSupportedDateTime.Day);
                }
            }
            return new InternalDate(year, month, 1);
        }

        /// <summary>
        /// January 1 of the year, or the earliest supported date when the year is the first
        /// supported year.
        /// </summary>
        private InternalDate GetValidDateInYearIfPossible(int year)
        {
            if (year == DateTimeFormat.Calendar.MinSupportedDateTime.Year)
            {
                return new InternalDate(year, DateTimeFormat.Calendar.MinSupportedDateTime.Month, DateTimeFormat.Calendar.MinSupportedDateTime.Day);
            }
            return new InternalDate(year, 1, 1);
        }

        /// <summary>
        /// decade is a year divided by ten. Normally the result is January 1 of decade * 10. For
        /// the decade that contains the first supported year but starts before it, the earliest
        /// supported date is returned instead. Example with a calendar starting in year 1: decade 0
        /// would mean year 0, so 0001-01-01 is used.
        /// </summary>
        private InternalDate GetValidDateInDecadeIfPossible(int decade)
        {
            if (decade * 10 < DateTimeFormat.Calendar.MinSupportedDateTime.Year)
            {
                if ((decade + 1) * 10 >= DateTimeFormat.Calendar.MinSupportedDateTime.Year)
                {
                    return (InternalDate)DateTimeFormat.Calendar.MinSupportedDateTime;
                }
            }
            return new InternalDate(decade * 10, 1, 1);
        }

        /// <summary>
        /// Weekday cells. Vertical orientation gives one row of seven names starting at
        /// ActualFirstDayOfWeek. Horizontal gives three runs of seven in columns -7 to 13, dated in
        /// the previous, current and next month, and a run whose month date is invalid is left out.
        /// The weekday is (first + i + 7) % 7; with Monday first, column -7 gives (1 - 7 + 7) % 7 =
        /// 1, Monday.
        /// </summary>
        internal IEnumerable<CalendarDayOfWeekSlotInfo> GetDayOfWeekSlots()
        {
            var firstDayOfWeek = ActualFirstDayOfWeek;
            if (Orientation == CalendarOrientation.Vertical)
            {
                for (var i = 0; i < 7; i++)
                {
                    yield return new CalendarDayOfWeekSlotInfo(this)
                    {
                        Row = 0,
                        Column = i,
                        DayOfWeek = (DayOfWeek)(((int)firstDayOfWeek + i) % 7),
                        Date = ActualDisplayDate
                    };
                }
            }
            else
            {
                var prevMonth = ((InternalDate)ActualDisplayDate).AddMonths(-1);
                var nextMonth = ((InternalDate)ActualDisplayDate).AddMonths(1);
                for (var i = -7; i < 14; i++)
                {
                    var customDate = i < 0 ? prevMonth : i >= 7 ? nextMonth : (InternalDate)ActualDisplayDate;
                    if (IsValidDate(customDate))
                    {
                        yield return new CalendarDayOfWeekSlotInfo(this)
                        {
                            Row = 0,
                            Column = i,
                            DayOfWeek = (DayOfWeek)(((int)firstDayOfWeek + i + 7) % 7),
                            Date = (DateTime)customDate
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Day cells for each displayed month, starting at the display month. Each month's cells
        /// come from the private overload without adjacent blocks. They are tagged with MainRow
        /// (vertical) or MainColumn (horizontal) set to the month index + 1, so with MonthCount 2
        /// and horizontal orientation the second month has MainColumn 2.
        /// </summary>
        protected internal virtual IEnumerable<CalendarDaySlotInfo> GetDaysSlots()
        {
            var pointer = (InternalDate)ActualDisplayDate;
            for (var i = 0; i < ActualMonthCount; i++)
            {
                var mainCol = 0;
                var mainRow = 0;
                if (Orientation == CalendarOrientation.Vertical)
                {
                    mainRow = i + 1;
                }
                else if (Orientation == CalendarOrientation.Horizontal)
                {
                    mainCol = i + 1;
                }

                foreach (var daySlot in GetDaysSlots(pointer.Year, pointer.Month, false))
                {
                    daySlot.MainRow = mainRow;
                    daySlot.MainColumn = mainCol;
                    yield return daySlot;
                }
                pointer = pointer.AddMonths(1);
            }
        }

        /// <summary>
        /// Builds the day cells of one month. A cell is adjacent when its month differs from its
        /// block's month, bolded when BoldedDates contains its value, and enabled between
        /// ActualMinDate and ActualMaxDate. Cells outside the supported range are skipped, but the
        /// walk still advances, so positions stay aligned.
        /// </summary>
        private IEnumerable<CalendarDaySlotInfo> GetDaysSlots(int currentYear, int currentMonth, bool includeAdjacentMonths = true)
        {
            var firstDayOfWeek = ActualFirstDayOfWeek;
            var currentDate = new InternalDate(currentYear, currentMonth, 1);
            bool IsDateBolded(DateTime date)
            {
                // Contains compares whole DateTime values, so a bolded date with a time part
                // matches a cell date only if the times agree.
                return BoldedDates?.Contains(date) ?? false;
            }
            // The grid starts on the week that contains the 1st; May 2024 with Sunday first starts
            // at 28 April.
            var start = GetFirstDateOfWeek(currentDate, firstDayOfWeek);

            var prevMonth = currentDate.AddMonths(-1);
            var nextMonth = currentDate.AddMonths(1);
            var startPrevMonth = GetFirstDateOfWeek(new InternalDate(prevMonth.Year, prevMonth.Month, 1), firstDayOfWeek);
            var nextMonthStart = new InternalDate(nextMonth.Year, nextMonth.Month, 1);
            var startNextMonth = GetFirstDateOfWeek(nextMonthStart, firstDayOfWeek);

            int totalWeeks;
            InternalDate current;
            // Vertical layout. Without adjacent months, as the public overload requests, prevRows
            // and currentRows are 0, so the loop yields six weeks (42 days) from start. With
            // adjacent months the walk starts at the previous month's grid start, and rows before
            // start get negative numbers.
            if (Orientation == CalendarOrientation.Vertical)
            {
                var prevRows = includeAdjacentMonths ? (int)((start - startPrevMonth).TotalDays / 7) : 0;
                var currentRows = includeAdjacentMonths ? (int)((startNextMonth - start).TotalDays / 7) : 0;
                totalWeeks = currentRows + 6;
                current = includeAdjacentMonths ? startPrevMonth : start;
                for (var i = -prevRows; i < totalWeeks; i++)
                {
                    for (var j = 0; j < 7; j++)
                    {
                        if (IsValidDate(current))
                        {
                            var daySlotInfo = new CalendarDaySlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)current,
                                IsAdjacent = current.Month != currentMonth,
                                IsBolded = IsDateBolded((DateTime)current),
                                IsEnabled = (DateTime)current >= ActualMinDate && (DateTime)current <= ActualMaxDate
                            };
                            yield return daySlotInfo;
                        }
                        current = current.AddDays(1);
                    }
                }
            }
            else
            {
                //get all previous, current and forecasting days - needed for horizontal view to prevent jumping for days
                current = startPrevMonth;
                // Horizontal layout: three separate 6x7 blocks, each starting at its own month's
                // first grid day. The previous month uses columns -7 to -1, the current month 0 to
                // 6 and the next month 7 to 13. The adjacent blocks are added only when
                // includeAdjacentMonths is true.
                if (includeAdjacentMonths)
                {
                    for (var i = 0; i < 6; i++)
                    {
                        for (var j = -7; j < 0; j++)
                        {
                            if (IsValidDate(current))
                            {
                                var daySlotInfo = new CalendarDaySlotInfo(this)
                                {
                                    Row = i,
                                    Column = j,
                                    Date = (DateTime)current,
                                    IsAdjacent = current.Month != prevMonth.Month,
                                    IsBolded = IsDateBolded((DateTime)current),
                                    IsEnabled = (DateTime)current >= ActualMinDate && (DateTime)current <= ActualMaxDate
                                };
                                yield return daySlotInfo;
                            }
                            current = current.AddDays(1);
                        }
                    }
                }

                // current month
                current = start;
                for (var i = 0; i < 6; i++)
                {
                    for (var j = 0; j < 7; j++)
                    {
                        if (IsValidDate(current))
                        {
                            var daySlotInfo = new CalendarDaySlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)current,
                                IsAdjacent = current.Month != currentMonth,
                                IsBolded = IsDateBolded((DateTime)current),
                                IsEnabled = (DateTime)current >= ActualMinDate && (DateTime)current <= ActualMaxDate
                            };
                            yield return daySlotInfo;
                        }
                        current = current.AddDays(1);
                    }
                }

                if (includeAdjacentMonths)
                {
                    current = startNextMonth;
                    for (var i = 0; i < 6; i++)
                    {
                        for (var j = 7; j < 14; j++)
                        {
                            if (IsValidDate(current))
                            {
                                var daySlotInfo = new CalendarDaySlotInfo(this)
                                {
                                    Row = i,
                                    Column = j,
                                    Date = (DateTime)current,
                                    IsAdjacent = current.Month != nextMonth.Month,
                                    IsBolded = IsDateBolded((DateTime)current),
                                    IsEnabled = (DateTime)current >= ActualMinDate && (DateTime)current <= ActualMaxDate
                                };
                                yield return daySlotInfo;
                            }
                            current = current.AddDays(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks back one day at a time until the weekday matches, at most six steps; a date
        /// already on that weekday is returned unchanged.
        /// </summary>
        private static InternalDate GetFirstDateOfWeek(InternalDate date, DayOfWeek firstDayOfWeek)
        {
            for (; date.DayOfWeek != firstDayOfWeek; date = date.AddDays(-1))
            {
            }
            return date;
        }

        /// <summary>
        /// Month cells for three years of twelve. Vertical: rows -3 to 5 of four months, rows below
        /// 0 in the previous year and rows from 3 in the next; month = ((i + 3) % 3) * 4 + j + 1,
        /// so rows -3 and 0 both hold January to April. Horizontal: rows 0 to 2 and columns -4 to
        /// 7, each block with its own year; row 1, column 5 gives June of the next year. A month is
        /// enabled when its first day lies between the first days of the MinDate and MaxDate
        /// months.
        /// </summary>
        protected internal virtual IEnumerable<CalendarMonthSlotInfo> GetMonthsSlots()
        {
            if (Orientation == CalendarOrientation.Vertical)
            {
                for (var i = -3; i < 6; i++)
                {
                    for (var j = 0; j < 4; j++)
                    {
                        var month = ((i + 3) % 3) * 4 + j + 1;
                        var year = ActualDisplayDate.Year + (i < 0 ? -1 : i >= 3 ? 1 : 0);
                        var customDate = GetValidDateInMonthIfPossible(year, month);
                        if (IsValidDate(customDate))
                        {
                            var isEnabled = (DateTime)customDate >= ActualMinDate.GetFirstDayOfMonth() && (DateTime)customDate <= ActualMaxDate.GetFirstDayOfMonth();
                            yield return new CalendarMonthSlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)customDate,
                                IsEnabled = isEnabled
                            };
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < 3; i++)
                {
                    for (var j = -4; j < 8; j++)
                    {
                        var column = (j + 4) % 4;
                        var month = i * 4 + column + 1;
                        var year = ActualDisplayDate.Year + (j < 0 ? -1 : j >= 4 ? 1 : 0);
                        var customDate = GetValidDateInMonthIfPossible(year, month);
                        if (IsValidDate(customDate))
                        {
                            var isEnabled = (DateTime)customDate >= ActualMinDate.GetFirstDayOfMonth() && (DateTime)customDate <= ActualMaxDate.GetFirstDayOfMonth();
                            yield return new CalendarMonthSlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)customDate,
                                IsEnabled = isEnabled
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Year cells around the display year's decade. Example for 2024: decade 2020, start 2020,
        /// previous start GetFirstYear(2010) = 2008, next start GetFirstYear(2030) = 2028. Vertical
        /// gives prevRows (2020 - 2008) / 4 = 3 and totalRows (2028 - 2020) / 4 + 3 = 5, so rows -3
        /// to 4 hold 2008 to 2039 in one run, with IsInDecade true for 2020 to 2029. Enabled
        /// compares years only.
        /// </summary>
        protected internal virtual IEnumerable<CalendarYearSlotInfo> GetYearSlots()
        {
            var pointer = ActualDisplayDate;

            var currentYear = pointer.Year;
            var currentDecade = GetDecade(currentYear);
            var start = GetFirstYear(currentDecade);
            var prevRowStart = GetFirstYear(currentDecade - 10);
            var nextRowStart = GetFirstYear(currentDecade + 10);
            if (Orientation == CalendarOrientation.Vertical)
            {
                var prevRows = (start - prevRowStart) / YearColumns;
                var totalRows = (nextRowStart - start) / YearColumns + DecadeRows;
                var current = prevRowStart;
                for (var i = -prevRows; i < totalRows; i++)
                {
                    for (var j = 0; j < YearColumns; j++)
                    {
                        var customDate = GetValidDateInYearIfPossible(current);
                        if (IsValidDate(customDate))
                        {
                            yield return new CalendarYearSlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)customDate,
                                IsInDecade = GetDecade(current) == currentDecade,
                                IsEnabled = current >= ActualMinDate.Year && current <= ActualMaxDate.Year
                            };
                        }
                        current++;
                    }
                }
            }
            else
            {
                // Horizontal: three 3x4 blocks in columns -4 to -1, 0 to 3 and 4 to 7. For 2024
                // they start at 2008, 2020 and 2028, so 2028 to 2031 appear in both the middle and
                // right blocks. IsInDecade is checked against each block's own decade: 2010, 2020
                // and 2030.
                var current = prevRowStart;
                for (int i = 0; i < DecadeRows; i++)
                {
                    for (int j = -DecadeColumns; j < 0; j++)
                    {
                        var customDate = GetValidDateInYearIfPossible(current);
                        if (IsValidDate(customDate))
                        {
                            yield return new CalendarYearSlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)customDate,
                                IsInDecade = GetDecade(current) == currentDecade - 10,
                                IsEnabled = current >= ActualMinDate.Year && current <= ActualMaxDate.Year
                            };
                        }
                        current++;
                    }
                }
                current = start;
                for (int i = 0; i < DecadeRows; i++)
                {
                    for (int j = 0; j < DecadeColumns; j++)
                    {
                        var customDate = GetValidDateInYearIfPossible(current);
                        if (IsValidDate(customDate))
                        {
                            yield return new CalendarYearSlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)customDate,
                                IsInDecade = GetDecade(current) == currentDecade,
                                IsEnabled = current >= ActualMinDate.Year && current <= ActualMaxDate.Year
                            };
                        }
                        current++;
                    }
                }
                current = nextRowStart;
                for (int i = 0; i < DecadeRows; i++)
                {
                    for (int j = DecadeColumns; j < DecadeColumns * 2; j++)
                    {
                        var customDate = GetValidDateInYearIfPossible(current);
                        if (IsValidDate(customDate))
                        {
                            yield return new CalendarYearSlotInfo(this)
                            {
                                Row = i,
                                Column = j,
                                Date = (DateTime)customDate,
                                IsInDecade = GetDecade(current) == currentDecade + 10,
                                IsEnabled = current >= ActualMinDate.Year && current <= ActualMaxDate.Year
                            };
                        }
                        current++;
                    }
                }
            }
        }

        /// <summary>
        /// Rounds down to a multiple of four so each block of year rows starts on a column
        /// boundary: 2010 gives 2008, and 2020 stays 2020.
        /// </summary>
        private int GetFirstYear(int currentYear)
        {
            return currentYear - (currentYear % 4);
        }

        /// <summary>
        /// Integer division truncates, so 2024 gives 2020.
        /// </summary>
        private static int GetDecade(int currentYear)
        {
            return (currentYear / 10) * 10;
        }

        /// <summary>
        /// Header cells for the current period and, unless includeAdjacentHeaders is false, the
        /// previous and next periods where they are valid. Periods step by month, by year, or by
        /// decade through GetValidDateInDecadeIfPossible with the index Year / 10. Vertical
        /// orientation places them at rows -1, 0 and 1, horizontal at columns -1, 0 and 1. With
        /// adjacent headers off, the first header is the current period, which the decade title
        /// relies on.
        /// </summary>
        internal IEnumerable<CalendarHeaderSlotInfo> GetHeaders(bool includeAdjacentHeaders = true)
        {
            InternalDate previousDate, nextDate, currentDate;
            if (ViewMode == CalendarViewMode.Month)
            {
                currentDate = GetValidDateInMonthIfPossible(ActualDisplayDate.Year, ActualDisplayDate.Month);
                previousDate = GetValidDateInMonthIfPossible(ActualDisplayDate.Year, ActualDisplayDate.Month - 1);
                nextDate = GetValidDateInMonthIfPossible(ActualDisplayDate.Year, ActualDisplayDate.Month + 1);
            }
            else if (ViewMode == CalendarViewMode.Year)
            {
                currentDate = GetValidDateInYearIfPossible(ActualDisplayDate.Year);
                previousDate = GetValidDateInYearIfPossible(ActualDisplayDate.Year - 1);
                nextDate = GetValidDateInYearIfPossible(ActualDisplayDate.Year + 1);
            }
            else
            {
                var currentDecadeIndex = ActualDisplayDate.Year / 10;
                currentDate = GetValidDateInDecadeIfPossible(currentDecadeIndex);
                previousDate = GetValidDateInDecadeIfPossible(currentDecadeIndex - 1);
                nextDate = GetValidDateInDecadeIfPossible(currentDecadeIndex + 1);
            }

            if (Orientation == CalendarOrientation.Vertical)
            {
                if (includeAdjacentHeaders && IsValidDate(previousDate))
                {
                    yield return new CalendarHeaderSlotInfo(this, ViewMode) { Row = -1, Column = 0, Date = (DateTime)previousDate };
                }
                yield return new CalendarHeaderSlotInfo(this, ViewMode) { Row = 0, Column = 0, Date = (DateTime)currentDate };
                if (includeAdjacentHeaders && IsValidDate(nextDate))
                {
                    yield return new CalendarHeaderSlotInfo(this, ViewMode) { Row = 1, Column = 0, Date = (DateTime)nextDate };
                }
            }
            else
            {
                if (includeAdjacentHeaders && IsValidDate(previousDate))
                {
                    yield return new CalendarHeaderSlotInfo(this, ViewMode) { Row = 0, Column = -1, Date = (DateTime)previousDate };
                }
                yield return new CalendarHeaderSlotInfo(this, ViewMode) { Row = 0, Column = 0, Date = (DateTime)currentDate };
                if (includeAdjacentHeaders && IsValidDate(nextDate))
                {
                    yield return new CalendarHeaderSlotInfo(this, ViewMode) { Row = 0, Column = 1, Date = (DateTime)nextDate };
                }
            }
        }

        /// <summary>
        /// Falls back to the UI culture's first day of the week, while text formatting uses
        /// CurrentCulture or the fixed calendar formats.
        /// </summary>
        internal DayOfWeek ActualFirstDayOfWeek
        {
            get
            {
                return FirstDayOfWeek ??  CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
            }
        }

        /// <summary>
        /// The time of day is dropped, so a MinDate of 5 May at 15:00 still enables all of 5 May.
        /// </summary>
        internal DateTime ActualMinDate
        {
            get
            {
                if (MinDate == null)
                {
                    return DateTime.MinValue;
                }
                return MinDate.Value.Date;
            }
        }

        /// <summary>
        /// MaxDate's date part, or DateTime.MaxValue, raised to ActualMinDate when it is earlier:
        /// MinDate 10 May with MaxDate 1 May gives 10 May.
        /// </summary>
        internal DateTime ActualMaxDate
        {
            get
            {
                return MathEx.Max(ActualMinDate, MaxDate.HasValue ? MaxDate.Value.Date : DateTime.MaxValue);
            }
        }

        internal DateTime ActualDisplayDate
        {
            get
            {
                return GetValidDate(DisplayDate);
            }
        }

        /// <summary>
        /// The bounds are the later of the calendar's first supported date and ActualMinDate, and
        /// the earlier of ActualMaxDate and the calendar's last supported date. MathEx.Between
        /// receives them with the date, which keeps display and navigation within what the chosen
        /// calendar system can represent.
        /// </summary>
        private DateTime GetValidDate(DateTime dateTime)
        {
            var minDate = MathEx.Max(DateTimeFormat.Calendar.MinSupportedDateTime, ActualMinDate);
            var maxDate = ActualMaxDate < DateTimeFormat.Calendar.MaxSupportedDateTime ? ActualMaxDate : DateTimeFormat.Calendar.MaxSupportedDateTime;
            return MathEx.Between(minDate, maxDate, dateTime, true);
        }

        /// <summary>
        /// Set by OnDisplayDateChanged to the display date after each change; it starts at today.
        /// </summary>
        internal DateTime PreviousDisplayDate { get; set; }

        internal void ChangeViewMode(CalendarViewMode mode)
        {
            ViewMode = mode;
        }

        #endregion

        #region Key press for navigation

        /// <summary>
        /// Arrow keys move the selected day through the current SlotMove. Ctrl combinations are
        /// left alone and other keys do nothing. Outside Month mode SelectMove returns null, so the
        /// arrows have no effect there.
        /// </summary>
        internal void HandleSlotMoving(KeyboardEventArgs e)
        {
            var key = e.GetKey();
            if (e.IsCtrlPressed())
            {
                return;
            }
            if (key == Key.ArrowDown)
            {
                SelectMove()?.MoveDown();
                return;
            }
            if (key == Key.ArrowUp)
            {
                SelectMove()?.MoveUp();
                return;
            }
            if (key == Key.ArrowLeft)
            {
                SelectMove()?.MoveLeft();
                return;
            }
            if (key == Key.ArrowRight)
            {
                SelectMove()?.MoveRight();
                return;
            }
        }

        /// <summary>
        /// On key release the move is submitted, and the mover returned by Submit is reset.
        /// </summary>
        internal void HandleSlotMoved(KeyboardEventArgs e)
        {
            SelectMove()?.Submit(e).Reset();
        }

        /// <summary>
        /// Leaving focus discards any pending move.
        /// </summary>
        internal void HandleFocusOut()
        {
            SelectMove()?.Reset();
        }

        /// <summary>
        /// Only Month mode has a slot mover: the one owned by the captured day view component.
        /// </summary>
        internal SlotMove SelectMove()
        {
            if (ViewMode == CalendarViewMode.Month)
            {
                return _elementPureCalendar.SlotMovable;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Calendar system and culture for all formatting and range checks. Gregorian, Japanese and
        /// Buddhist use the shared lazily built formats. Default reads the current culture's format
        /// on every access, so it follows culture changes.
        /// </summary>
        internal DateTimeFormatInfo DateTimeFormat
        {
            get
            {
                var currentCulture = CultureInfo.CurrentCulture;
                switch (CalendarType)
                {
                    case CalendarType.Gregorian:
                        return GregorianDateTimeFormat.Value;
                    case CalendarType.Japanese:
                        return JapaneseDateTimeFormat.Value;
                    case CalendarType.Buddhist:
                        return BuddhistDateTimeFormat.Value;
                    default:
                        return currentCulture.DateTimeFormat;
                }
            }
        }

        #region NEW UX & API

        private bool IsUIInitialized { get; set; }

        /// <summary>
        /// Created for this instance through ThemeEx.ForContext on first read.
        /// </summary>
        internal C1.Blazor.Core.ThemeEx Theme
        {
            get
            {
                return _getThemeFunc.Value;
            }
        }

        private Lazy<C1.Blazor.Core.ThemeEx> _getThemeFunc;
        #endregion
    }
}
