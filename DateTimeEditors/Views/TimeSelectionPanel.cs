/*
 * Renders a time picker as side-by-side scrolling columns (hour, minute and, for a 12-hour clock,
 * AM/PM) and turns the picked cells back into a DateTime. Each column is a TimeListView paired
 * with a TimeCellMediator that owns its cells and remembers which one is selected. A tap, or an
 * arrow key followed by its key-up, selects a cell; UpdateValue then joins the selected texts of
 * all columns into a time string and parses it. Setting Value fires the dependency-property
 * callback, which pushes the new time back into every column and refreshes them. A
 * TimeListViewMediator keeps the columns in order so that left and right arrows move focus between
 * them, wrapping at the ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using C1.Blazor.Core;
using C1.Blazor.ListView;
using System.Globalization;

namespace C1.Blazor.DateTimeEditors.Views
{
    internal class TimeSelectionPanel : C1View, IDependencyObject
    {
        /// <summary>
        /// Column mediators are created in OnInitialized. _designator stays null for a 24-hour
        /// clock, and that null is what selects the two-column layout and a parse without AM/PM.
        /// </summary>
        private TimeCellMediator _hour;
        private TimeCellMediator _minute;
        private TimeCellMediator _designator;
        /// <summary>
        /// Filled through the component reference capture of each rendered column, so it only knows
        /// about columns that have already rendered.
        /// </summary>
        private TimeListViewMediator _listViewMediator;

        private void SetValue(DependencyProperty dp, object value)
        {
            // Writes through the dependency-property system so that the change callback registered
            // on ValueProperty runs.
            dp.SetValue(this, value, true);
        }

        private object GetValue(DependencyProperty dp) => dp.GetValue(this);

        #region Properties
        [Parameter]
        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            // Assigning here, including from UpdateValue, runs the ValueProperty callback, which
            // reselects and scrolls every column and then refreshes.
            set => SetValue(ValueProperty, value);
        }

        [Parameter] 
        public DateTime? Min { get; set; }

        [Parameter]
        public DateTime? Max { get; set; }

        [Parameter]
        public ClockType ClockType { get; set; } = ClockType.Type24;

        [Parameter]
        public bool IsFullScreen { get; set; }

        [Parameter]
        public EventCallback<DateTime> ValueChanged { get; set; }

        [Parameter]
        public C1Style ColumnStyle { get; set; }
        #endregion


        #region ** DependencyProperty

        /// <summary>
        /// The default is DateTime.Today. The callback keeps the columns in step with Value: a
        /// non-null time selects the matching cell in each column, null clears every selection, and
        /// either way the panel refreshes.
        /// </summary>
        private static readonly DependencyProperty ValueProperty = DependencyPropertyEx.Register<TimeSelectionPanel, DateTime?>(
            nameof(Value),
            DateTime.Today,
            (TimeSelectionPanel component, DateTime? oldVal, DateTime? newVal) =>
            {
                if(newVal != null)
                {
                    component.SetValue(newVal.Value);
                }
                else
                {
                    component.Clear();
                }

                component.Refresh();
            });
        #endregion


        /// <summary>
        /// Mediators are seeded from Value here, so the first render already shows the selected
        /// cells. A ClockType other than Type12 or Type24 leaves _hour null, and that column is
        /// skipped when rendering.
        /// </summary>
        protected override void OnInitialized()
        {
            if (ClockType == ClockType.Type12)
            {
                _hour = Value != null ? new Hour12Mediator(Value.Value) : new Hour12Mediator();
            }
            else if (ClockType == ClockType.Type24)
            {
                _hour = Value != null ? new Hour24Mediator(Value.Value) : new Hour24Mediator();
            }

            if (ClockType == ClockType.Type12)
            {
                _designator = Value != null ? new DesignatorMediator(Value.Value) : new DesignatorMediator();
            }

            _minute = Value != null ? new MinuteMediator(Value.Value) : new MinuteMediator();

            _listViewMediator = new TimeListViewMediator();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers in this method are constants so that Blazor can diff successive
            // renders; they only need to stay unique and in the same order.
            builder.OpenElement(1, "div");
            builder.AddAttribute(3, "class", "c1-time-panel");

            var divStyle = new C1Style()
            {
                Display = C1StyleDisplay.Grid
            };

            if(_designator != null)
            {
                // 100 / 3 is 33.33…; the "##,###" format has no decimal places, so it gives "33"
                // and every column gets 33%.
                var percent = $"{((double)100 / 3):##,###}%".Replace(",", ".");
                divStyle["grid-template-columns"] = $"{percent} {percent} {percent}";
            }
            else
            {
                divStyle["grid-template-columns"] = "50% 50%";
            }

            // The caller's Style is merged in after the grid settings have been set.
            divStyle.Merge(Style);
            builder.AddAttribute(4, "style", divStyle);

            if (_hour != null)
            {
                builder.AddContent(5, TimeListContentFragment(_hour));
            }

            if(_minute != null)
            {
                builder.AddContent(6, TimeListContentFragment(_minute));
            }

            if(_designator != null)
            {
                builder.AddContent(7, TimeListContentFragment(_designator));
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Selecting the cell first matters: the lookups below read every column's selected cell,
        /// and the chosen cell has to be among them.
        /// </summary>
        private void UpdateValue(TimeCell cell)
        {
            cell.Select();

            // A column with nothing selected counts as "00", so a first tap on a minute gives an
            // hour of 00.
            var hour = _hour.GetSelectedCell()?.DisplayValue ?? "00";
            var minute = _minute.GetSelectedCell()?.DisplayValue ?? "00";
            var designator = (_designator?.GetSelectedCell() as DesignatorCell)?.InvariantDesignator;
            // For example, hour "07", minute "30" and designator "PM" on today's date give
            // "year-month-day 07:30 PM", which the invariant culture parses as 19:30. With no
            // designator, TrimEnd drops the trailing space and the text reads as 24-hour time.
            var value = $@"{Value?.Year ?? DateTime.Today.Year}-{Value?.Month ?? DateTime.Today.Month}-{Value?.Day ?? DateTime.Today.Day} {hour}:{minute} {designator}".TrimEnd();
            
            // The new Value re-enters SetValue(DateTime) through the property callback, so every
            // column's selection is made to match the parsed time.
            Value = Convert.ToDateTime(value, CultureInfo.InvariantCulture.DateTimeFormat);
            NotifyChange();
        }

        /// <summary>
        /// Builds one column. Each column shares Value, Min, Max and the current AM/PM choice, so a
        /// cell's enabled state can depend on what is selected in the other columns.
        /// </summary>
        private RenderFragment TimeListContentFragment(TimeCellMediator cellMediator) => builder =>
        {
            builder.OpenComponent<TimeListView>(0);

            var listStyle = new C1Style()
            {
                MaxHeight = IsFullScreen ? new C1StyleLength(95, C1StyleLengthUnit.Percent) : 200.0,
                Width = C1StyleLength.FitParent,
                ["overscroll-behavior"] = "none"
            };

            // ColumnStyle is merged last, after the default column settings.
            listStyle.Merge(ColumnStyle);

            builder.AddAttribute(1, "Style", listStyle);
            builder.AddAttribute(2, "Class", "c1-time-container");

            builder.AddAttribute(3, "SeparatorWidth", 0.0);
            builder.AddAttribute(4, "ItemsSource", cellMediator.GetCells());
            // Each item is drawn as disabled or available by asking the cell's IsDisabled, using
            // today when Value is null and the selected AM/PM as the designator.
            builder.AddAttribute(5, "ItemTemplate", (RenderFragment<TimeCell>)(cell =>
                builder =>
                {
                    builder.OpenElement(1, "div");
                    builder.AddAttribute(3, "class",
                        (cell.IsDisabled(Value ?? DateTime.Today, Min, Max,
                            (_designator?.GetSelectedCell() as DesignatorCell)?.InvariantDesignator))
                            ? "c1-time-item c1-time-disabled-item"
                            : "c1-time-item c1-time-available-item");
                    builder.AddContent(6, cell.DisplayValue);
                    builder.CloseElement();
                }));

            var selectedCell = cellMediator.GetSelectedCell();
            // A range of (-1, -1) is used for a column that has no selected cell.
            builder.AddAttribute(7, "Selection", selectedCell == null? new C1OrderedSet (-1, -1) : new C1OrderedSet(selectedCell.Index, selectedCell.Index));
            // The tap path. It makes this column the keyboard cursor, ignores taps on the cell
            // that is already selected, and refreshes instead of committing when the cell is
            // disabled, so the earlier selection is drawn again.
            builder.AddAttribute(8, "ItemTapped", (EventHandler<ListViewInputEventArgs>)((object sender, ListViewInputEventArgs e) =>
            {
                cellMediator.ListView.Select();
                // UpperBound of the tapped range is taken as the row index into this column's
                // cells.
                var cell = cellMediator.GetCell(e.Items.UpperBound);

                if(cell.IsSelected())
                {
                    return;
                }

                if (cell.IsDisabled(Value ?? DateTime.Today, Min, Max,
                    (_designator?.GetSelectedCell() as DesignatorCell)?.InvariantDesignator))
                {
                    Refresh();
                    return;
                }

                UpdateValue(cell);
            }));

            // Raised on arrow key-down with the target row. It only moves the local selection and
            // leaves Value alone, so the list highlights the row while the key is held.
            builder.AddAttribute(9, "ItemMoving", EventCallback.Factory.Create<int>(this, (row) =>
            {
                var cell = cellMediator.GetCell(row);
                if (cell.IsSelected())
                {
                    return;
                }

                if (cell.IsDisabled(Value ?? DateTime.Today, Min, Max,
                    (_designator?.GetSelectedCell() as DesignatorCell)?.InvariantDesignator))
                {
                    Refresh();
                    return;
                }

                // The cell is selected here but not committed; ItemMoved on key-up commits it.
                cell.Select();
            }));

            // Raised on key-up with the selected row. Because ItemMoving already selected that
            // cell, IsSelected is true here and the time is committed. A row that was refused as
            // disabled never becomes selected, so it is not committed.
            builder.AddAttribute(10, "ItemMoved", EventCallback.Factory.Create<int>(this, (row) =>
            {
                var cell = cellMediator.GetCell(row);
                if (cell.IsSelected())
                {
                    UpdateValue(cell);
                    Refresh();
                }
            }));

            // Re-scrolls the selected cell into view when the list reports a new viewport height.
            builder.AddAttribute(11, "ViewportUpdated", EventCallback.Factory.Create(this, () => {
                cellMediator.OnViewportHeightUpdated(cellMediator.ListView.ViewportHeight);
            }));

            // Links the rendered list and its mediator in both directions and registers the list
            // for left/right navigation. Registration ignores lists it already holds, because the
            // capture runs again on re-render.
            builder.AddComponentReferenceCapture(12, (obj) =>
            {
                if (obj is TimeListView timeListView)
                {
                    cellMediator.ListView = timeListView;
                    _listViewMediator.Add(timeListView, cellMediator);
                }
            });

            builder.CloseComponent();
        };

        /// <summary>
        /// Only non-null values are reported, and the callback is started but not awaited.
        /// </summary>
        private void NotifyChange()
        {
            if (ValueChanged.HasDelegate)
            {
                if(Value.HasValue)
                {
                    ValueChanged.InvokeAsync(Value.Value);
                }
            }
        }

        /// <summary>
        /// Invalidate re-renders this panel and its item classes. The list refreshes that follow
        /// also update the columns' own rendering.
        /// </summary>
        internal void Refresh()
        {
            Invalidate();
            RefreshTimeList();
        }

        internal void RefreshTimeList()
        {
            _minute?.ListView.Refresh();
            _hour?.ListView.Refresh();
            _designator?.ListView.Refresh();
        }

        /// <summary>
        /// Selections are set in every column first and only then scrolled, so that no scroll runs
        /// while the other columns still hold the old selection. The scroll tasks are started but
        /// not awaited.
        /// </summary>
        internal void SetValue(DateTime value)
        {
            _designator?.SetSelectedCell(value);
            _minute?.SetSelectedCell(value);
            _hour?.SetSelectedCell(value);

            _hour?.TryGotoSelectedCellAsync();
            _minute?.TryGotoSelectedCellAsync();
            _designator?.TryGotoSelectedCellAsync();
        }

        /// <summary>
        /// Used when Value becomes null. The cells stay in place and only the selections are
        /// dropped.
        /// </summary>
        internal void Clear()
        {
            _designator?.ClearSelectedCell();
            _minute?.ClearSelectedCell();
            _hour?.ClearSelectedCell();
        }

        /*
         * ListView for cells
         */
        private class TimeListView : C1ListView<TimeCell>
        {
            /// <summary>
            /// Set by TimeListViewMediator.Add from the reference capture. The key handlers below
            /// rely on it being set.
            /// </summary>
            public TimeCellMediator TimeCellMediator { get; set; }

            public TimeListViewMediator TimeListMediator { get; set; }

            /// <summary>
            /// Event triggered when time item moving to another position.
            /// </summary>

            [Parameter]
            public EventCallback<int> ItemMoving { get; set; }

            /// <summary>
            /// Event triggered when time item moved to another position.
            /// </summary>

            [Parameter]
            public EventCallback<int> ItemMoved { get; set; }

            /// <summary>
            /// Events whose IsTargetPhase is false are ignored, so a key is handled only by the
            /// list it was aimed at. Up and down pass the wrapped target row to ItemMoving; left
            /// and right first mark this list as the cursor so that navigation starts from here.
            /// </summary>
            protected override async void OnKeyDown(KeyboardEventArgs e)
            {
                if (e is KeyboardEventArgsEx exArg)
                {
                    if(!exArg.IsTargetPhase)
                    {
                        return;
                    }
                }

                var key = KeyboardEx.GetKey(e);
                if (key == "ArrowDown")
                {
                    var row = TimeCellMediator.MoveDown();
                    await ItemMoving.InvokeAsync(row);
                }
                else if (key == "ArrowUp")
                {
                    var row = TimeCellMediator.MoveUp();
                    await ItemMoving.InvokeAsync(row);
                }
                else if (key == "ArrowLeft")
                {
                    Select();
                    TimeListMediator?.MoveLeft();
                }
                else if (key == "ArrowRight")
                {
                    Select();
                    TimeListMediator?.MoveRight();
                }
            }

            /// <summary>
            /// Commits the row that ItemMoving selected during key-down, using the same
            /// target-phase check.
            /// </summary>
            protected override async void OnKeyUp(KeyboardEventArgs e)
            {
                if (e is KeyboardEventArgsEx exArg)
                {
                    if (!exArg.IsTargetPhase)
                    {
                        return;
                    }
                }

                var selectedIndex = TimeCellMediator.GetSelectedCell()?.Index;
                if (ItemMoved.HasDelegate && selectedIndex.HasValue)
                {
                    await ItemMoved.InvokeAsync(selectedIndex.Value);
                }
            }

            /// <summary>
            /// Makes this list the navigation cursor. It assumes TimeListMediator has been set,
            /// which the reference capture does.
            /// </summary>
            public void Select()
            {
                TimeListMediator.Select(this);
            }
        }

        /*
         * The mediator for the time lists, used for keyboard navigation between them.
         * The mediator stores a list of time lists; based on list movement it decides which
         * list should be next in the list for focus.
         */
        private class TimeListViewMediator
        {
            /// <summary>
            /// The order of insertion follows the order in which columns are first captured, and
            /// that order decides which column left and right move to.
            /// </summary>
            readonly IList<TimeListView> _listViews = new List<TimeListView>();
            /// <summary>
            /// Starts at the first list added and is moved by Select and by the arrow keys.
            /// </summary>
            TimeListView _listViewCursor;

            public void Add(TimeListView listView, TimeCellMediator timeCellMediator)
            {
                listView.TimeCellMediator = timeCellMediator;
                listView.TimeListMediator = this;
                if(_listViewCursor == null)
                {
                    _listViewCursor = listView;
                }

                if(_listViews.Contains(listView))
                {
                    return;
                }

                _listViews.Add(listView);
            }

            /// <summary>
            /// Wraps around. With hour, minute and AM/PM lists and the cursor on AM/PM (index 2),
            /// the next index would be 3, so focus goes back to the first list.
            /// </summary>
            public void MoveRight()
            {
                int idx = _listViews.IndexOf(_listViewCursor);
                _listViewCursor = (_listViews.Count - 1 == idx) ? _listViews.First() : _listViews[idx + 1];
                _listViewCursor.Focus();
            }

            /// <summary>
            /// The mirror of MoveRight: from the first list, focus moves to the last.
            /// </summary>
            public void MoveLeft()
            {
                int idx = _listViews.IndexOf(_listViewCursor);
                _listViewCursor = (idx == 0) ? _listViews.Last() : _listViews[idx - 1];
                _listViewCursor.Focus();
            }

            public void Select(TimeListView listView)
            {
                _listViewCursor = listView;
            }
        }

        /// <summary>
        /// One selectable entry in a column. Index is its row in the list, Value is the number it
        /// stands for, and DisplayValue is the text shown and used when parsing a time.
        /// </summary>
        private abstract class TimeCell
        {
            readonly TimeCellMediator _mediator;
            public int Index { get; set; }

            public int Value { get; set; }

            public string DisplayValue { get; set; }

            protected TimeCell(TimeCellMediator mediator)
            {
                _mediator = mediator;
            }

            /// <summary>
            /// Compares by reference with the mediator's selection, so only the exact instance held
            /// by the mediator counts as selected.
            /// </summary>
            public virtual bool IsSelected()
            {
                return _mediator.GetSelectedCell() == this;
            }

            /// <summary>
            /// Cells with no range rule are never disabled.
            /// </summary>
            public virtual bool IsDisabled(DateTime current, DateTime? min, DateTime? max, string invariantDesignator)
            {
                return false;
            }

            public void Select()
            {
                _mediator.SetSelectedCell(this);
            }
        }

        private class Hour24Cell : TimeCell
        {
            public Hour24Cell(TimeCellMediator mediator) : base(mediator)
            {
                
            }

            /// <summary>
            /// The hour is disabled only when it lies wholly outside the range. With Min at 09:30,
            /// cell 9 gives 09:00, which is before Min, but its hour is not below 9, so it stays
            /// enabled; cell 8 is disabled.
            /// </summary>
            public override bool IsDisabled(DateTime current, DateTime? min, DateTime? max, string invariantDesignator)
            {
                var cellValue = new DateTime(current.Year, current.Month, current.Day, Value, 0, 0);
                if (min != null && cellValue < min)
                {
                    if (cellValue.Hour < min.Value.Hour)
                    {
                        return true;
                    }
                }

                if (max != null && cellValue > max)
                {
                    if (cellValue.Hour > max.Value.Hour)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private class Hour12Cell : TimeCell
        {
            public Hour12Cell(TimeCellMediator mediator) : base(mediator)
            {

            }

            public override bool IsDisabled(DateTime current, DateTime? min, DateTime? max, string invariantDesignator)
            {
                // The hour text is parsed together with the selected invariant designator, so "12"
                // with "AM" becomes hour 0 and "03" with "PM" becomes hour 15 before being
                // compared with the bounds.
                var cellValue = Convert.ToDateTime($@"{current.Year:0000}-{current.Month:00}-{current.Day:00} {DisplayValue}:00 {invariantDesignator}", CultureInfo.InvariantCulture.DateTimeFormat);
                if (min != null && cellValue < min)
                {
                    if (cellValue.Hour < min.Value.Hour)
                    {
                        return true;
                    }
                }

                if (max != null && cellValue > max)
                {
                    if (cellValue.Hour > max.Value.Hour)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private class MinuteCell : TimeCell
        {
            public MinuteCell(TimeCellMediator mediator) : base(mediator)
            {

            }

            public override bool IsDisabled(DateTime current, DateTime? min, DateTime? max, string invariantDesignator)
            {
                
                // The hour comes from the current time, with the selected designator when there is
                // one. An hour above 12 is written as hour % 12, so 15 with "PM" becomes "03:mm
                // PM"; other hours are written as they are.
                var currDate = !string.IsNullOrEmpty(invariantDesignator) ?
                    current.Hour > 12 ? $@"{current.Year:0000}-{current.Month:00}-{current.Day:00} {current.Hour % 12:00}:{DisplayValue} {invariantDesignator}" : $@"{current.Year:0000}-{current.Month:00}-{current.Day:00} {current.Hour:00}:{DisplayValue} {invariantDesignator}" :
                    $@"{current.Year:0000}-{current.Month:00}-{current.Day:00} {current.Hour:00}:{DisplayValue}";
                // Unlike the hour cells, the check here is to the minute: with Min at 09:30 and
                // the current hour at 9, minute 29 is disabled and minute 30 is enabled.
                var cellValue = Convert.ToDateTime(currDate, CultureInfo.InvariantCulture.DateTimeFormat);

                var result = false;
                if (min != null && cellValue < min)
                {
                    result = true;
                }
                else if(max != null && cellValue > max)
                {
                    result = true;
                }

                return result;
            }
        }

        private class DesignatorCell : TimeCell
        {
            public DesignatorCell(TimeCellMediator mediator) : base(mediator)
            {

            }

            /// <summary>
            /// Cultures whose AM text is empty or only whitespace fall back to the invariant "AM",
            /// so the cell always has visible text.
            /// </summary>
            public static string AMDesignatorDisplayValue => string.IsNullOrEmpty(CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator.Trim()) ? 
                CultureInfo.InvariantCulture.DateTimeFormat.AMDesignator : 
                CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator;

            /// <summary>
            /// The same fallback for the PM text.
            /// </summary>
            public static string PMDesignatorDisplayValue => string.IsNullOrEmpty(CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator.Trim()) ? 
                CultureInfo.InvariantCulture.DateTimeFormat.PMDesignator : 
                CultureInfo.CurrentCulture.DateTimeFormat.PMDesignator;

            public static readonly int AMDesignatorValue = 1;
            public static readonly int PMDesignatorValue = 2;

            /// <summary>
            /// Always the invariant "AM" or "PM", whatever the display culture, because the time
            /// strings built from it are parsed with the invariant culture.
            /// </summary>
            public string InvariantDesignator
            {
                get
                {
                    var dfi = CultureInfo.InvariantCulture.DateTimeFormat;
                    return Value == AMDesignatorValue ? dfi.AMDesignator : dfi.PMDesignator;
                }
            }

            /// <summary>
            /// Each bound is compared with noon of the current date. If both bounds are at or after
            /// noon, AM is disabled; if the range spans noon, neither is disabled; if both are
            /// before noon, PM is disabled. With only one bound, a Min at or after noon disables AM
            /// and a Max before noon disables PM.
            /// </summary>
            public override bool IsDisabled(DateTime current, DateTime? min, DateTime? max, string invariantDesignator)
            {
                var date = new DateTime(current.Year, current.Month, current.Day, 12, 0, 0);
                if(min != null && max != null)
                {
                    if(min >= date && max >= date)
                    {
                        return Value == AMDesignatorValue;
                    }

                    if (min <= date && max >= date)
                    {
                        return false;
                    }

                    if (min < date && max < date)
                    {
                        return Value == PMDesignatorValue;
                    }
                }
                else if(min != null && min >= date)
                {
                    return Value == AMDesignatorValue;
                }
                else if(max != null && max < date)
                {
                    return Value == PMDesignatorValue;
                }

                return false;
            }
        }

        private abstract class TimeCellMediator
        {
            /// <summary>
            /// The last height reported, so that a re-scroll happens only when the height actually
            /// changes.
            /// </summary>
            double _viewportHeight;
            TimeCell _selectedTimeCell;

            readonly IList<TimeCell> _cells;

            public TimeListView ListView { get; set; }

            public abstract void SetSelectedCell(DateTime value);

            public void OnViewportHeightUpdated(double height)
            {
                if(_viewportHeight == height)
                {
                    return;
                }

                _viewportHeight = height;
                // Not awaited; the scroll runs in the background.
                TryGotoSelectedCellAsync();
            }

            /// <summary>
            /// Does nothing when no cell is selected. It uses ListView, which is set by the
            /// reference capture.
            /// </summary>
            public async Task TryGotoSelectedCellAsync()
            {
                var cell = GetSelectedCell();
                if(cell != null)
                {
                    await ListView.ScrollIntoViewAsync(cell.Index);
                }
            }

            public abstract IList<TimeCell> InitCells();

            /// <summary>
            /// InitCells and SetSelectedCell are virtual calls made from this base constructor, so
            /// they run before any code in the derived constructor and must not depend on state
            /// that code would set up.
            /// </summary>
            protected TimeCellMediator(DateTime value)
            {
                _cells = InitCells();
                SetSelectedCell(value);
            }

            protected TimeCellMediator()
            {
                _cells = InitCells();
            }
     
            public void ClearSelectedCell()
            {
                _selectedTimeCell = null;
            }

            public void SetSelectedCell(TimeCell cell)
            {
                _selectedTimeCell = cell;
            }

            public TimeCell GetSelectedCell()
            {
                return _selectedTimeCell;
            }

            public IList<TimeCell> GetCells()
            {
                return _cells;
            }

            /// <summary>
            /// The index is used directly as a position in _cells, which matches each cell's Index
            /// because InitCells numbers the cells from 0 in list order.
            /// </summary>
            public TimeCell GetCell(int index)
            {
                return _cells[index];
            }

            /// <summary>
            /// Returns the row above the selection and wraps from the top to the bottom. For the
            /// 12-hour list, row 0 ("12") goes to row 11. It does not change the selection itself.
            /// </summary>
            public int MoveUp()
            {
                int min = _cells.Min(i => i.Index);
                int max = _cells.Max(i => i.Index);
                // No cell was selected
                if (_selectedTimeCell == null)
                {
                    // Select first item if no time item was selected
                    return min;
                }
                else
                {
                    // With no selection the method returns the first row; otherwise it takes one
                    // step up and wraps.
                    int index = _selectedTimeCell.Index - 1;
                    if (index < min)
                        index = max;
                    return index;
                }
            }

            /// <summary>
            /// Returns the row below the selection and wraps from the bottom to the top, for
            /// example minute row 59 to row 0.
            /// </summary>
            public int MoveDown()
            {
                int max = _cells.Max(i => i.Index);
                int min = _cells.Min(i => i.Index);
                // No cell was selected
                if (_selectedTimeCell == null)
                {
                    // Select first item if no time item was selected
                    return min;
                }
                else
                {
                    // One step down, back to the first row after the last one.
                    int index = _selectedTimeCell.Index + 1;
                    if (index > max)
                        index = min;
                    return index;
                }
            }
        }

        private class Hour12Mediator : TimeCellMediator
        {
            /// <summary>
            /// Maps a 24-hour value onto the 12-hour list: 15 selects 3, 0 selects 12, and 12 stays
            /// 12. AM or PM is chosen separately by DesignatorMediator.
            /// </summary>
            public override void SetSelectedCell(DateTime value)
            {
                if(value.Hour > 12)
                {
                    var actualValue = value.Hour - 12;
                    // FirstOrDefault with ?. leaves the selection as it was if no cell matches.
                    GetCells().FirstOrDefault(i => i.Value == actualValue)?.Select();
                }
                else
                {
                    var actualValue = value.Hour;
                    if(actualValue == 0)
                    {
                        actualValue = 12;
                    }

                    GetCells().FirstOrDefault(i => i.Value == actualValue)?.Select();
                }
            }

            public override IList<TimeCell> InitCells()
            {
                return new List<TimeCell>()
                {
                    new Hour12Cell(this)
                    {
                        // "12" comes first (index 0), followed by 01 to 11, in the order a 12-hour
                        // clock runs.
                        Index = 0,
                        Value = 12,
                        DisplayValue = "12"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 1,
                        Value = 1,
                        DisplayValue = "01"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 2,
                        Value = 2,
                        DisplayValue = "02"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 3,
                        Value = 3,
                        DisplayValue = "03"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 4,
                        Value = 4,
                        DisplayValue = "04"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 5,
                        Value = 5,
                        DisplayValue = "05"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 6,
                        Value = 6,
                        DisplayValue = "06"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 7,
                        Value = 7,
                        DisplayValue = "07"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 8,
                        Value = 8,
                        DisplayValue = "08"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 9,
                        Value = 9,
                        DisplayValue = "09"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 10,
                        Value = 10,
                        DisplayValue = "10"
                    },
                    new Hour12Cell(this)
                    {
                        Index = 11,
                        Value = 11,
                        DisplayValue = "11"
                    }

                };
            }

            public Hour12Mediator(DateTime value) : base(value)
            {

            }

            public Hour12Mediator()
            {
                
            }
        }

        private class DesignatorMediator : TimeCellMediator
        {
            public override void SetSelectedCell(DateTime value)
            {
                // Hours 12 to 23 select PM and hours 0 to 11 select AM.
                if(value.Hour >= 12)
                {
                    GetCells().FirstOrDefault(i => i.Value == DesignatorCell.PMDesignatorValue)?.Select();
                    return;
                }

                GetCells().FirstOrDefault(i => i.Value == DesignatorCell.AMDesignatorValue)?.Select();
            }

            public override IList<TimeCell> InitCells()
            {
                return new List<TimeCell>()
                {
                    new DesignatorCell(this)
                    {
                        // AM is row 0 and PM is row 1. Value is what InvariantDesignator and
                        // IsDisabled check; DisplayValue is the text for the current culture.
                        Value = DesignatorCell.AMDesignatorValue,
                        Index = 0,
                        DisplayValue = DesignatorCell.AMDesignatorDisplayValue
                    },
                    new DesignatorCell(this)
                    {
                        Value = DesignatorCell.PMDesignatorValue,
                        Index = 1,
                        DisplayValue = DesignatorCell.PMDesignatorDisplayValue
                    }
                };
            }

            public DesignatorMediator(DateTime value) : base(value)
            {
                
            }

            public DesignatorMediator()
            {
                
            }
        }

        private class Hour24Mediator : TimeCellMediator
        {
            public override void SetSelectedCell(DateTime value)
            {
                // Index and Value are equal for every hour cell, so the selected cell is simply
                // the one for the hour.
                int actualValue = value.Hour;
                GetCells().FirstOrDefault(i => i.Value == actualValue)?.Select();
            }

            public override IList<TimeCell> InitCells()
            {
                IEnumerable<TimeCell> InternalCells()
                {
                    // Builds 24 cells, 00 to 23, with Index equal to Value.
                    for (int i = 0; i <= 23; i++)
                    {
                        yield return new Hour24Cell(this)
                        {
                            Index = i,
                            Value = i,
                            DisplayValue = i.ToString("00")
                        };
                    }
                }

                // ToList materializes the cells once, so every lookup sees the same instances and
                // the reference comparison in IsSelected holds.
                return InternalCells().ToList();
            }

            public Hour24Mediator(DateTime value) : base(value)
            {
                
            }

            public Hour24Mediator()
            {
                
            }
        }

        private class MinuteMediator : TimeCellMediator
        {
            public override void SetSelectedCell(DateTime value)
            {
                // Selects the cell for the exact minute; the list holds all 60 minutes.
                int actualValue = value.Minute;
                GetCells().FirstOrDefault(i=> i.Value == actualValue)?.Select();
            }

            public override IList<TimeCell> InitCells()
            {
                IEnumerable<TimeCell> InternalCells()
                {
                    // Builds 60 cells, 00 to 59, each with Index equal to Value.
                    for (int i = 0; i <= 59; i++)
                    {
                        yield return new MinuteCell(this)
                        {
                            Index = i,
                            Value = i,
                            DisplayValue = i.ToString("00")
                        };
                    }
                }

                // Materialized once for the same reason as the hour list: selection is checked by
                // reference.
                return InternalCells().ToList();
            }

            public MinuteMediator(DateTime value) : base(value)
            {

            }

            public MinuteMediator()
            {

            }
        }
    }
}
