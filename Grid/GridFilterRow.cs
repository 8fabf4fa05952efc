using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.Blazor.Input;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a <see cref="GridRow"/> that contains <see cref="C1GridControl"/> filter controls.
    /// </summary>
    public class GridFilterRow : GridRow
    {
        /// <summary>
        /// Maps each column Binding to the text typed in its filter cell. PerformFiltering compares
        /// snapshots of this map to detect newer input.
        /// </summary>
        private Dictionary<string, string> Filters { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets the amount of time to delay before autofiltering rows by filter text.
        /// The default value is 0.40 seconds.
        /// </summary>
        [Parameter]
        public TimeSpan Delay { get; set; } = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// A count of one lets only one filtering pass build and apply its expression at a time.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Creates instance of <see cref="GridFilterRow"/>.
        /// </summary>
        public GridFilterRow() : base()
        {
            AllowDragging = false;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the search text filters rows in a case-sensitive context.
        /// The default is false.
        /// </summary>
        [Parameter]
        public bool MatchCase { get; set; } = false;

        /// <summary>
        /// Gets or sets a value that indicates whether the search text filters rows in a context 
        /// that takes into account the full contents of a cell.
        /// The default is false.
        /// </summary>
        [Parameter]
        public bool MatchWholeWord { get; set; } = false;

        /// <summary>
        /// Gets or sets a value that indicates whether the text box will suggest text from the
        /// available items based on the text entered.
        /// </summary>
        [Parameter]
        public bool AutoComplete { get; set; } = false;

        /// <summary>
        /// Gets or sets a value that indicates whether the <see cref="GridFilterRow"/> is currently filtering its items.
        /// </summary>
        public bool IsFiltering { get; private set; }

        /// <summary>
        /// Gets or sets the text to display in text boxes when they have no content and do not have focus.
        /// </summary>
        [Parameter]
        public string Placeholder { get; set; }

        /// <summary>
        /// Raises the <see cref="GridRow.Attached"/> event.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is removed again in OnDetached, so a detached row no longer reacts to
            // the grid's filter changes.
            Grid.FilterChanged += OnFilterChanged;
        }

        /// <summary>
        /// Raises the <see cref="GridRow.Detached"/> event.
        /// </summary>
        protected override void OnDetached()
        {
            base.OnDetached();
            Grid.FilterChanged -= OnFilterChanged;
        }

        /// <summary>
        /// When the filter changes from elsewhere, the stored texts are resynced from the
        /// collection's expression. Changes raised during this row's own filtering are skipped,
        /// because IsFiltering is true then. Only columns already in Filters are visited, and an
        /// entry is removed when its column has no matching expression left.
        /// </summary>
        private void OnFilterChanged(object sender, EventArgs e)
        {
            if (!IsFiltering)
            {
                var filter = Grid.DataCollection.GetFilterExpression();
                foreach (var kvp in Filters.ToList())
                {
                    var expFilter = GetFilterString(kvp.Key, filter);
                    if (expFilter == null)
                    {
                        Filters.Remove(kvp.Key);
                    }
                    else
                    {
                        Filters[kvp.Key] = expFilter;
                    }
                }
            }
            Refresh(GridRowColType.Cell);
        }

        /// <summary>
        /// Searches And lists recursively for this column. A Contains expression yields its value;
        /// for an EqualToAny expression on a data-mapped column the typed text cannot be recovered
        /// from the values, so the stored text is kept. Callers pass only keys already in Filters,
        /// so that lookup finds its entry.
        /// </summary>
        private string GetFilterString(string filterPath, FilterExpression expression)
        {
            if (expression is FilterNaryExpression naryExpression && naryExpression.FilterCombination == FilterCombination.And)
            {
                foreach (var exp in naryExpression.Expressions)
                {
                    var result = GetFilterString(filterPath, exp);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            else if (expression is FilterOperationExpression opExp)
            {
                if (opExp.FilterOperation == FilterOperation.Contains && opExp.FilterPath == filterPath)
                {
                    return opExp.Value?.ToString();
                }
                if (opExp.FilterOperation == FilterOperation.EqualToAny && opExp.FilterPath == filterPath && Grid.Columns[filterPath]?.DataMap != null)
                {
                    return Filters[filterPath];
                }
            }
            return null;
        }

        /// <summary>
        /// Prepares cell style for gven <see cref="GridCellType"/>.
        /// </summary>
        /// <param name="cellType"><see cref="GridCellType"/>.</param>
        /// <param name="column"><see cref="GridColumn"/>.</param>
        /// <param name="style"><see cref="C1Style"/>.</param>
        /// <param name="internalBorders"><see cref="C1Thickness"/>.</param>
        protected internal override void PrepareCellStyle(GridCellType cellType, GridColumn column, C1Style style, C1Thickness internalBorders)
        {
            base.PrepareCellStyle(cellType, column, style, internalBorders);
            // Puts the header icon at the end of the cell and removes cell padding so the filter
            // cell fills its cell.
            if (cellType.GetColumnType() == GridRowColType.Header)
            {
                style.JustifyContent = C1StyleJustifyContent.FlexEnd;
            }
            else if (cellType == GridCellType.Cell)
            {
                style.Padding = 0;
            }
        }

        /// <summary>
        /// Gets cell content render fragment for a given <see cref="GridCellType"/>.
        /// </summary>
        /// <param name="cellType"><see cref="GridCellType"/>.</param>
        /// <param name="column"><see cref="GridColumn"/>.</param>
        /// <returns><see cref="RenderFragment"/>.</returns>
        protected internal override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridColumn column)
        {
            if (cellType.GetColumnType() == GridRowColType.Header)
            {
                if (IsFiltering)
                {
                    return builder =>
                    {
                        builder.OpenComponent<C1ActivityIndicator>(0);
                        builder.AddAttribute(1, nameof(C1ActivityIndicator.Style), new C1Style() { Width = C1GridControl.DefaultIconSize, Height = C1GridControl.DefaultIconSize });
                        builder.CloseComponent();
                    };
                }
                else
                {
                    return C1IconTemplate.Funnel(new C1Style() { Width = C1GridControl.DefaultIconSize, Height = C1GridControl.DefaultIconSize, Color = ActualRowHeaderForeground });
                }
            }
            if (column.Binding == null || !AllowFilteringColumn(column))
            {
                // no filter box for a column that cannot be filtered
                return builder => { };
            }
            return builder =>
            {
                // Read when the fragment renders, not when it is created, so a re-render shows the
                // current text. A column with no entry gets null.
                Filters.TryGetValue(column.Binding, out string filter);
                builder.OpenComponent<GridFilterCell>(0);
                builder.AddAttribute(11, nameof(GridFilterCell.Column), column);
                builder.AddAttribute(12, nameof(GridFilterCell.Text), filter);
                builder.AddAttribute(13, nameof(GridFilterCell.Delay), Delay);
                builder.AddAttribute(14, nameof(GridFilterCell.Placeholder), Placeholder);
                builder.AddAttribute(15, nameof(GridFilterCell.UseAutoComplete), AutoComplete);
                builder.AddAttribute(16, nameof(GridFilterCell.AutoComplete), new EventHandler<TextBoxAutoCompleteEventArgs>(OnAutoComplete));
                builder.AddAttribute(17, nameof(GridFilterCell.Foreground), ActualRowHeaderForeground);
                builder.AddAttribute(18, nameof(GridFilterCell.OptionsIconTemplate), IsFiltered(column.Binding, column.FilterDataCollection.GetFilterExpression()) ? Grid.FilterIconTemplate : Grid.ColumnOptionsIconTemplate);
                builder.AddAttribute(19, nameof(GridFilterCell.Padding), Grid.CellPadding);
                builder.CloseComponent();
            };
        }

        internal override bool IsDataRow()
        {
            return false;
        }

        // whether the filter holds an expression in the scope of the column (at the top level or in the top-level And list)
        private static bool IsFiltered(string filterPath, FilterExpression expression)
        {
            // A column counts as filtered if removing its scope changes the expression.
            return expression is FilterNaryExpression naryExpression && naryExpression.FilterCombination == FilterCombination.And
                ? naryExpression.Expressions.Any(exp => IsFiltered(filterPath, exp))
                : expression.RemoveExpressionInScope(filterPath) != expression;
        }

        private bool AllowFilteringColumn(GridColumn col)
        {
            return col.AllowFiltering && col.FilterDataCollection.CanFilter();
        }

        /// <inheritdoc></inheritdoc>
        protected internal override bool AllowEditing(GridColumn column)
        {
            return false;
        }

        /// <summary>
        /// An async void event handler. The deferral holds the text box until Text and AutoComplete
        /// are final and is completed in finally even if the lookup throws. PerformFiltering starts
        /// after that and is not awaited.
        /// </summary>
        private async void OnAutoComplete(object sender, TextBoxAutoCompleteEventArgs e)
        {
            var deferral = e.GetDeferral();

            try
            {
                var cell = sender as GridFilterCell;
                var column = cell.Column;

                string filter = e.Text;
                if (AutoComplete && e.Text.Length > 0)
                {
                    // Yields before scanning the values, so the handler returns to its caller
                    // first.
                    await Task.Yield();

                    string autoCompleteSuggestion = "";
                    if (column.DataMap != null)
                    {
                        autoCompleteSuggestion = column.DataMap.DisplayValues.FirstOrDefault(item =>
                            item.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase));
                    }
                    else
                    {
                        var source = Grid.DataCollection.GetSource();
                        // The source is scanned only when its item type matches the collection's,
                        // so GetCellValue applies to its items. Values are made distinct before
                        // display formatting, and any exception leaves the suggestion empty.
                        if (source?.GetItemType() == Grid.DataCollection.GetItemType())
                        {
                            try
                            {
                                autoCompleteSuggestion = source.Cast<object>()
                                    .Select(item => column.GetCellValue(item))
                                    .Distinct()
                                    .Select(item => column.GetCellDisplayValue(item))
                                    .Where(text => text?.StartsWith(e.Text, StringComparison.InvariantCultureIgnoreCase) ?? false)
                                    .FirstOrDefault();
                            }
                            catch
                            {

                            }
                        }
                    }

                    // Example: typing "ab" with the suggestion "Abcde" sets the filter and text to
                    // "Ab" and the completion to "cde". The filter therefore takes the
                    // suggestion's casing.
                    if (!string.IsNullOrWhiteSpace(autoCompleteSuggestion))
                    {
                        // If we have an auto-complete candidate, we'll set the real filter value to the typed
                        // letters since that is what we want to filter by, and then also update the text to fill
                        // in the auto-complete suggestion to complete the word.
                        filter = autoCompleteSuggestion.Substring(0, e.Text.Length);
                        // In order to not trigger filtering twice, since e.Text is used in a 2-way binding to the
                        // text property, we store the new auto-complete text first in the local value, and then
                        // when we change e.Text, it doesn't actually trigger filtering later. Setting the Text
                        // property first, and then the auto-completed part, instead, re-triggered the event
                        // causing filtering with the same letter twice.
                        e.Text = filter;
                        e.AutoComplete = autoCompleteSuggestion.Substring(e.Text.Length);
                    }
                }
                // Stored even when empty; an empty value later removes the column's expression
                // from the filter.
                Filters[column.Binding] = filter;
            }
            finally
            {
                deferral.Complete();
            }

            PerformFiltering();
        }

        /// <summary>
        /// Debounces typing. For example, with Delay at 400 ms and keys at 0 and 200 ms, the first
        /// pass wakes at 400 ms, sees a changed map and does nothing; the second applies the filter
        /// at 600 ms.
        /// </summary>
        private async Task PerformFiltering()
        {
            var grid = Grid;

            try
            {
                var filters = Filters.ToArray();

                await Task.Delay(Delay);

                // The lock is taken after the delay, so passes that survive the debounce apply
                // their filters one after another.
                await _semaphore.WaitAsync();

                // abort if the filters were touched while waiting
                if (filters.SequenceEqual(Filters.ToArray()))
                {
                    // Starts from the current expression so filters set elsewhere stay in place;
                    // only each column's own scope is replaced or removed.
                    var filter = Grid.DataCollection.GetFilterExpression();
                    foreach (var pair in filters)
                    {
                        var column = grid.Columns[pair.Key];
                        if (string.IsNullOrEmpty(pair.Value))
                        {
                            filter = filter.RemoveExpressionInScope(pair.Key);
                        }
                        else
                        {
                            if (column.DataMap != null)
                            {
                                // Data-mapped columns match on display text but filter on the
                                // mapped values. If nothing matches, the list is empty.
                                var objs = column.DataMap.DataCollection.Where(item =>
                                {
                                    return Match(pair.Value, MatchCase, MatchWholeWord, item.GetPropertyValue<string>(column.DataMap.DisplayMemberPath) ?? string.Empty);
                                }).Select(item => item.GetPropertyValue<object>(column.DataMap.SelectedValuePath)).ToArray();
                                filter = filter.ReplaceExpressionInScope(pair.Key, new FilterOperationExpression(pair.Key, FilterOperation.EqualToAny, objs));
                            }
                            else
                            {
                                filter = filter.ReplaceExpressionInScope(pair.Key, new FilterTextExpression(pair.Key, FilterOperation.Contains, pair.Value, MatchCase, MatchWholeWord));
                            }
                        }
                    }

                    // Set before FilterAsync so that OnFilterChanged, raised by this pass, leaves
                    // Filters untouched; the header shows the activity indicator meanwhile.
                    IsFiltering = true;
                    Refresh(GridRowColType.Header);

                    if (grid.DataCollection != null)
                    {
                        await grid.DataCollection.FilterAsync(filter);
                    }
                }
            }
            catch
            {
                // ignore exceptions
            }
            finally
            {
                // Runs whether the pass was applied, skipped or failed, so the header icon and the
                // lock are always restored.
                IsFiltering = false;
                Refresh(GridRowColType.Header);
                _semaphore.Release();
            }
        }

        /// <summary>
        /// With whole-word matching the escaped query is wrapped in word boundaries, so "ab"
        /// matches "x ab y" but not "abc". Otherwise it is a substring search using the invariant
        /// culture.
        /// </summary>
        private static bool Match(string query, bool matchCase, bool matchWholeWord, string value)
        {
            if (matchWholeWord)
            {
                var expression = $@"\b{System.Text.RegularExpressions.Regex.Escape(query)}\b";
                var regex = System.Text.RegularExpressions.Regex.IsMatch(value, expression, matchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return regex;
            }
            else
            {
                var index = value.IndexOf(query, matchCase ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase);
                return index >= 0;
            }
        }
    }
}
