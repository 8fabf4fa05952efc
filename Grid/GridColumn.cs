using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using C1.Blazor.Core;
using C1.Blazor.DataFilter;
using C1.Blazor.Input;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a column of a <see cref="FlexGrid"/>. Declare columns in markup inside <c>FlexGridColumns</c>,
    /// or let the grid generate them from the properties of the items.
    /// </summary>
    public class GridColumn : GridRowCol, IDisposable
    {
        /// <summary>
        /// The default width of the columns.
        /// </summary>
        public const double DEFAULT_COLUMN_WIDTH = 150;

        private GridLength _width = GridLengthEx.Default;
        private Type _dataType;
        /// <summary>
        /// Set only when a property was found, so DataType keeps trying until the grid has items or
        /// an item type to inspect.
        /// </summary>
        private bool _dataTypeResolved;
        private GridColumnCollection _declaringColumns;

        /// <summary>
        /// Gets the collection a declared column adds itself to.
        /// </summary>
        [CascadingParameter]
        private GridColumnCollection DeclaringColumns { get; set; }

        /// <summary>
        /// Gets the grid the column belongs to.
        /// </summary>
        public FlexGrid Grid => Columns?.Grid;

        /// <summary>
        /// Gets the collection the column belongs to.
        /// </summary>
        public GridColumnCollection Columns { get; internal set; }

        /// <summary>
        /// Gets the index of the column in <see cref="Columns"/>, or -1.
        /// </summary>
        public int Index => Columns != null ? IndexCore : -1;

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        [Parameter]
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the path of the property of the items shown in the column.
        /// </summary>
        [Parameter]
        public string Binding
        {
            get => _binding;
            set
            {
                _binding = value;
                InvalidateDataType();
            }
        }
        private string _binding;

        /// <summary>
        /// Gets or sets the text of the column header.
        /// </summary>
        [Parameter]
        public string Header { get; set; }

        /// <summary>
        /// Gets the text of the column header (<see cref="Header"/>, or else <see cref="Binding"/>).
        /// </summary>
        public string ActualHeader => Header ?? Binding ?? ColumnName ?? string.Empty;

        /// <summary>
        /// Gets or sets the .NET format string of the values (for example "N2" or "d").
        /// </summary>
        [Parameter]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets whether the user can sort by the column.
        /// </summary>
        [Parameter]
        public bool AllowSorting { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the user can filter the column.
        /// </summary>
        [Parameter]
        public bool AllowFiltering { get; set; } = true;

        /// <summary>
        /// Gets or sets the path used to sort by the column (null: <see cref="Binding"/>).
        /// </summary>
        [Parameter]
        public string SortMemberPath { get; set; }

        /// <summary>
        /// Gets the path used to sort by the column.
        /// </summary>
        public string ActualSortMemberPath => SortMemberPath ?? Binding;

        /// <summary>
        /// Gets whether the user can sort by the column.
        /// </summary>
        public bool ActualAllowSorting => AllowSorting && (Grid?.AllowSorting ?? false) && !string.IsNullOrEmpty(ActualSortMemberPath);

        /// <summary>
        /// Gets whether the user can resize the column.
        /// </summary>
        public bool ActualAllowResizing
            => AllowResizing && Grid != null
               && (Grid.AllowResizing == GridAllowResizing.Columns || Grid.AllowResizing == GridAllowResizing.Both);

        /// <summary>
        /// Gets whether the cells of the column are read-only.
        /// </summary>
        public bool ActualIsReadOnly
        {
            get
            {
                // An unbound column is always read-only. When the property cannot be found, for
                // example with no grid data yet or a missing path segment, the column counts as
                // writable here.
                if (IsReadOnly || (Grid?.IsReadOnly ?? false) || string.IsNullOrEmpty(Binding))
                {
                    return true;
                }
                var property = GetProperty();
                return property != null && !property.CanWrite;
            }
        }

        /// <summary>
        /// Gets or sets the aggregate shown in group and summary rows.
        /// </summary>
        [Parameter]
        public GridAggregate Aggregate { get; set; }

        /// <summary>
        /// Gets or sets the width of the column.
        /// </summary>
        [Parameter]
        public GridLength Width
        {
            get => _width;
            set
            {
                // _keepWidth is true only while markup parameters are applied, so an unchanged
                // markup width does not overwrite a width set since, such as a dragged one. The
                // factory is told only once the column has a grid and an index.
                if (!_width.IsSame(value) && !_keepWidth)
                {
                    _width = value;
                    if (Grid != null && Index >= 0)
                    {
                        Grid.CellFactory.OnColumnsChanged(GridCellFactoryNotifyChange.CreateDimensionChange(ColumnType, Index));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum width of the column (negative: the grid's).
        /// </summary>
        [Parameter]
        public double MinWidth { get; set; } = -1;

        /// <summary>
        /// Gets or sets the maximum width of the column (negative: the grid's).
        /// </summary>
        [Parameter]
        public double MaxWidth { get; set; } = -1;

        /// <summary>
        /// Gets the width of the column, or the default width of its collection.
        /// </summary>
        public GridLength ActualDefaultWidth
            => GridLengthEx.Cascade(() => Width, () => Columns?.ActualDefaultSize ?? new GridLength(DEFAULT_COLUMN_WIDTH));

        /// <summary>
        /// Gets the minimum width of the column.
        /// </summary>
        public double ActualMinWidth => MinWidth >= 0 ? MinWidth : Columns?.ActualMinWidth ?? 0;

        /// <summary>
        /// Gets the maximum width of the column.
        /// </summary>
        public double ActualMaxWidth => MaxWidth >= 0 ? MaxWidth : Columns?.ActualMaxWidth ?? double.PositiveInfinity;

        /// <summary>
        /// Gets or sets the horizontal alignment of the header.
        /// </summary>
        [Parameter]
        public C1HorizontalAlignment HeaderHorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the horizontal alignment of the cells.
        /// </summary>
        [Parameter]
        public C1HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the map from values to display texts.
        /// </summary>
        [Parameter]
        public GridDataMap DataMap { get; set; }

        /// <summary>
        /// Gets the data collection whose filter applies to this column.
        /// </summary>
        public IDataCollection<object> FilterDataCollection => Grid?.DataCollection;

        /// <summary>
        /// Columns in the grid's row header collection are header columns. Every other column,
        /// including one with no grid, is a cell column.
        /// </summary>
        internal GridRowColType ColumnType => Grid != null && Columns == Grid.RowHeaderColumns ? GridRowColType.Header : GridRowColType.Cell;

        /// <summary>
        /// Gets the type of the values of the column (null while unknown).
        /// </summary>
        public Type DataType
        {
            get
            {
                if (!_dataTypeResolved)
                {
                    var property = GetProperty();
                    _dataType = property?.PropertyType;
                    // A failed lookup is not cached, so the type is looked up again on the next
                    // read.
                    _dataTypeResolved = property != null;
                }
                return _dataType;
            }
        }

        internal void InvalidateDataType()
        {
            _dataType = null;
            _dataTypeResolved = false;
        }

        // the property at the end of the binding path, for the items of the grid
        private PropertyInfo GetProperty()
        {
            var collection = Grid?.DataCollection;
            if (string.IsNullOrEmpty(Binding) || collection == null)
            {
                return null;
            }
            Type type = null;
            // The item type comes from the first non-null, non-group item among the first 10. Only
            // if none is found does the source's item type apply.
            for (int i = 0; i < collection.Count && i < 10 && type == null; i++)
            {
                type = collection[i] is IDataCollectionGroup<object, object> ? null : collection[i]?.GetType();
            }
            type ??= collection.GetSource()?.GetItemType();
            PropertyInfo property = null;
            // Each segment is looked up on the declared type of the one before: for "Address.City"
            // the result is City on the property type of Address. A missing segment yields null.
            foreach (var part in Binding.Split('.'))
            {
                property = type?.GetProperty(part);
                type = property?.PropertyType;
            }
            return property;
        }

        /// <inheritdoc/>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            // a width given in markup applies when it changes: the grid re-renders its declarations, and a width the
            // user set by dragging the column border must stay
            if (parameters.TryGetValue<GridLength>(nameof(Width), out var width))
            {
                // Example: markup passes 100, then 100 again on a re-render. The second pass sets
                // _keepWidth, and the setter leaves the current width alone. A later 120 applies.
                _keepWidth = _markupWidth is GridLength last && last.IsSame(width);
                _markupWidth = width;
            }
            try
            {
                // the properties are set before the first await
                return base.SetParametersAsync(parameters);
            }
            finally
            {
                // Reset even if the base call throws, so sets made later from code are not
                // blocked.
                _keepWidth = false;
            }
        }

        private GridLength? _markupWidth;
        private bool _keepWidth;

        /// <inheritdoc/>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Registers at most once per instance, with the collection that cascades to it.
            if (DeclaringColumns != null && _declaringColumns == null && Owner != DeclaringColumns)
            {
                _declaringColumns = DeclaringColumns;
                var generated = _declaringColumns.FirstOrDefault(c => c.IsAutoGenerated && Binding != null && c.Binding == Binding);
                if (generated != null)
                {
                    _declaringColumns.Remove(generated);
                }
                _declaringColumns.Add(this);
            }
        }

        /// <summary>
        /// Removes a declared column from its collection.
        /// </summary>
        public void Dispose()
        {
            // Only a column that added itself removes itself. A second Dispose does nothing more.
            _declaringColumns?.Remove(this);
            _declaringColumns = null;
        }

        private protected override void OnVisibilityChanged()
        {
            if (Grid != null && Index >= 0)
            {
                // The same change object goes to both notifications, the changing one first. The
                // count is 1 because only this column changes.
                var change = GridCellFactoryNotifyChange.CreateVisibilityChange(ColumnType, Index, 1, IsVisible, false);
                Grid.CellFactory.OnColumnsChanging(change);
                Grid.CellFactory.OnColumnsChanged(change);
            }
        }

        #region values

        /// <summary>
        /// Gets whether a cell of the column in the specified row can be edited.
        /// </summary>
        public bool AllowEditing(GridRow row)
        {
            return !ActualIsReadOnly && !row.IsReadOnly;
        }

        /// <summary>
        /// Gets the value of the column for a data item.
        /// </summary>
        public object GetCellValue(object item)
        {
            if (item == null || string.IsNullOrEmpty(Binding))
            {
                return null;
            }
            foreach (var part in Binding.Split('.'))
            {
                // Segments resolve on the runtime type of each value. A null value or a missing
                // segment makes the whole path null.
                item = item?.GetType().GetProperty(part)?.GetValue(item);
            }
            return item;
        }

        /// <summary>
        /// Sets the value of the column for a data item; texts are converted to the type of the property.
        /// </summary>
        public void SetCellValue(object item, object value)
        {
            if (item == null || string.IsNullOrEmpty(Binding))
            {
                return;
            }
            var parts = Binding.Split('.');
            // All segments but the last are read to reach the owner of the property: for
            // "Address.City", City is set on the Address value. A null along the way, a missing
            // property or a read-only one makes the call do nothing.
            for (int i = 0; i < parts.Length - 1 && item != null; i++)
            {
                item = item.GetType().GetProperty(parts[i])?.GetValue(item);
            }
            var property = item?.GetType().GetProperty(parts[parts.Length - 1]);
            if (property == null || !property.CanWrite)
            {
                return;
            }
            property.SetValue(item, ConvertValue(value, property.PropertyType));
        }

        private object ConvertValue(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (value is string text)
            {
                // Display text from DataMap is mapped back to its value first. Text the map does
                // not know goes on as text.
                if (DataMap != null)
                {
                    value = DataMap.GetValue(text) ?? value;
                }
                // Blank text clears a non-string target instead of failing to parse.
                if (value is string && type != typeof(string) && string.IsNullOrWhiteSpace(text))
                {
                    value = null;
                }
            }
            if (value == null)
            {
                // Null becomes the default of a non-nullable value type (0 for int, false for
                // bool) and null for anything else.
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            var target = underlying ?? type;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            // Parsing uses the current culture. Bad text throws FormatException, and enum names
            // match without regard to case.
            if (value is string s)
            {
                if (target == typeof(DateTime))
                {
                    return DateTime.Parse(s, CultureInfo.CurrentCulture);
                }
                if (target == typeof(DateTimeOffset))
                {
                    return DateTimeOffset.Parse(s, CultureInfo.CurrentCulture);
                }
                if (target == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(s, CultureInfo.CurrentCulture);
                }
                if (target.IsEnum)
                {
                    return Enum.Parse(target, s, true);
                }
                if (target == typeof(Guid))
                {
                    return Guid.Parse(s);
                }
                if (IsNumeric(target))
                {
                    // Numbers are parsed as decimal with NumberStyles.Any, which also accepts
                    // thousands separators, a currency symbol and an exponent, and are then
                    // converted. A number beyond the target's range throws OverflowException.
                    return Convert.ChangeType(decimal.Parse(s, NumberStyles.Any, CultureInfo.CurrentCulture), target, CultureInfo.CurrentCulture);
                }
            }
            // Any other value goes through IConvertible, and one that does not implement it throws
            // InvalidCastException.
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }

        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the text shown for a value (through <see cref="DataMap"/> and <see cref="Format"/>).
        /// </summary>
        public string GetCellDisplayValue(object value)
        {
            if (DataMap != null)
            {
                // DataMap text takes precedence over Format. A value the map does not know falls
                // through to formatting.
                var text = DataMap.GetDisplayValue(value);
                if (text != null)
                {
                    return text;
                }
            }
            if (value == null)
            {
                return string.Empty;
            }
            // Format applies only to IFormattable values: with "N2", 1234.5 shows as 1,234.50
            // under an English culture.
            if (!string.IsNullOrEmpty(Format) && value is IFormattable formattable)
            {
                return formattable.ToString(Format, CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Gets the value of a cell of the column: the bound value for cells, the header text for column headers.
        /// </summary>
        public virtual object GetCellValue(GridCellType cellType, GridRow row)
        {
            switch (cellType)
            {
                case GridCellType.Cell:
                    return GetCellValue(row.DataItem);
                case GridCellType.ColumnHeader:
                    return ActualHeader;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the value of a cell of the column.
        /// </summary>
        public virtual void SetCellValue(GridCellType cellType, GridRow row, object value)
        {
            switch (cellType)
            {
                case GridCellType.Cell:
                    SetCellValue(row.DataItem, value);
                    break;
                case GridCellType.ColumnHeader:
                    Header = value?.ToString();
                    break;
            }
        }

        #endregion

        #region cells

        /// <summary>
        /// Gets the range of merged cells that contains a cell of the column.
        /// </summary>
        protected internal virtual GridCellRange GetMergedRange(GridCellType cellType, GridCellRange range, GridRow row)
        {
            return range;
        }

        /// <summary>
        /// Prepares the style of a cell of the column (its alignment).
        /// </summary>
        protected internal virtual void PrepareCellStyle(GridCellType cellType, GridRow row, C1Style style, C1Thickness internalBorders)
        {
            if (cellType == GridCellType.ColumnHeader)
            {
                style.JustifyContent = HeaderHorizontalAlignment.ToJustifyContent();
            }
            else if (cellType == GridCellType.Cell)
            {
                style.JustifyContent = HorizontalAlignment.ToJustifyContent();
            }
        }

        /// <summary>
        /// Gets the content of a cell of the column: the text of the value, or the column header cell.
        /// </summary>
        protected internal virtual RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridRow row)
        {
            if (cellType == GridCellType.ColumnHeader)
            {
                return GetColumnHeaderFragment(row);
            }
            var text = row.GetCellText(cellType, this);
            return builder => builder.AddContent(0, text);
        }

        private RenderFragment GetColumnHeaderFragment(GridRow row)
        {
            var grid = Grid;
            var title = row.GetCellText(GridCellType.ColumnHeader, this);
            // The sort state and the options visibility are read when the fragment is built, not
            // when it renders. The first sort description with this column's path decides the
            // state.
            SortDirection? sortState = null;
            if (grid?.DataCollection is ISupportSorting sorting && ActualSortMemberPath != null)
            {
                sortState = sorting.SortDescriptions?.FirstOrDefault(sd => sd.SortPath == ActualSortMemberPath)?.Direction;
            }
            var optionsVisibility = grid?.ColumnOptionsMenuVisibility ?? GridColumnOptionsMenuVisibility.Collapsed;
            return builder =>
            {
                builder.OpenComponent<GridColumnHeaderCell>(0);
                builder.AddAttribute(1, nameof(GridColumnHeaderCell.Title), title);
                builder.AddAttribute(2, nameof(GridColumnHeaderCell.SortState), sortState);
                builder.AddAttribute(3, nameof(GridColumnHeaderCell.ShowSort), grid?.ShowSort ?? true);
                builder.AddAttribute(4, nameof(GridColumnHeaderCell.TitleAlignment), HeaderHorizontalAlignment);
                if (grid != null)
                {
                    builder.AddAttribute(5, nameof(GridColumnHeaderCell.SortIconPosition), grid.SortIconPosition);
                    builder.AddAttribute(6, nameof(GridColumnHeaderCell.SortAscendingIconTemplate), grid.SortAscendingIconTemplate);
                    builder.AddAttribute(7, nameof(GridColumnHeaderCell.SortDescendingIconTemplate), grid.SortDescendingIconTemplate);
                    builder.AddAttribute(8, nameof(GridColumnHeaderCell.SortIndeterminateIconTemplate), grid.SortIndeterminateIconTemplate);
                    // Only the first column gets the outline levels, and only when the outline bar
                    // is shown. -1 hides them in the other headers.
                    builder.AddAttribute(9, nameof(GridColumnHeaderCell.MaxOutline), grid.ShowOutlineBar && Index == 0 ? grid.MaxGroupLevel : -1);
                    builder.AddAttribute(10, nameof(GridColumnHeaderCell.OutlineTapped), EventCallback.Factory.Create<GridOutlineEventArgs>(grid, e => grid.CollapseGroups(e.Level)));
                    builder.AddAttribute(11, nameof(GridColumnHeaderCell.OptionsMenuVisibility), optionsVisibility);
                    builder.AddAttribute(12, nameof(GridColumnHeaderCell.OptionsIconTemplate), grid.ColumnOptionsIconTemplate);
                    if (optionsVisibility != GridColumnOptionsMenuVisibility.Collapsed)
                    {
                        // The options menu is built and passed to OnColumnOptionsLoading on every
                        // render of the header, so a handler can replace its content each time.
                        var args = new GridColumnOptionsLoadingEventArgs(this, GridColumnOptionsMenu.Create(this));
                        grid.OnColumnOptionsLoading(args);
                        builder.AddAttribute(13, nameof(GridColumnHeaderCell.OptionsDropDownContent), args.Content);
                    }
                }
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Gets the editor of a cell of the column: a check box for booleans, a text box otherwise.
        /// </summary>
        protected internal virtual RenderFragment GetCellEditorFragment(GridRow row, Action<ComponentBase> editorCreated)
        {
            var value = GetCellValue(GridCellType.Cell, row);
            // With no known DataType, the runtime type of the value decides. A null value of
            // unknown type gets a text box.
            var type = DataType ?? value?.GetType();
            if (type == typeof(bool) || type == typeof(bool?))
            {
                // an open editor keeps its state until the edit ends
                if (Grid?.ActiveEditor is C1CheckBox checkBox)
                {
                    value = checkBox.IsChecked;
                }
                return builder =>
                {
                    builder.OpenComponent<C1CheckBox>(0);
                    // a check box of its own, not the one the cell showed
                    builder.SetKey(this);
                    builder.AddAttribute(1, nameof(C1CheckBox.IsChecked), (bool?)value);
                    builder.AddComponentReferenceCapture(2, editor => editorCreated?.Invoke((ComponentBase)editor));
                    builder.CloseComponent();
                };
            }
            // An open text box keeps its typed text across re-renders. With a DataMap the editor
            // shows display text, which SetCellValue maps back through the map.
            string text = Grid?.ActiveEditor is C1TextBox textBox ? textBox.Text
                : value == null ? string.Empty
                : DataMap != null ? GetCellDisplayValue(value)
                : Convert.ToString(value, CultureInfo.CurrentCulture);
            return builder =>
            {
                builder.OpenComponent<C1TextBox>(0);
                builder.AddAttribute(1, nameof(C1TextBox.Text), text);
                builder.AddAttribute(2, nameof(C1TextBox.Style), new C1Style { Width = C1StyleLength.FitParent, Height = C1StyleLength.FitParent, BackgroundColor = Grid?.EditorBackground, Color = Grid?.EditorForeground });
                builder.AddComponentReferenceCapture(3, editor => editorCreated?.Invoke((ComponentBase)editor));
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Gets the filter editor of the column: a <see cref="C1DataFilter"/> over the grid's data, with the filter of this column.
        /// </summary>
        internal GridColumnFilterLoadingEventArgs GetFilter()
        {
            // Completes with the filter component once its reference is captured. TrySetResult
            // ignores later captures from re-renders instead of throwing.
            var source = new TaskCompletionSource<C1DataFilter>();
            RenderFragment fragment = builder =>
            {
                builder.OpenComponent<C1DataFilter>(0);
                builder.AddAttribute(1, "ItemsSource", (IEnumerable)FilterDataCollection);
                builder.AddAttribute(2, nameof(C1DataFilter.AutoApply), false);
                builder.AddAttribute(3, nameof(C1DataFilter.FilterAutoGenerating), (EventHandler<FilterAutoGeneratingEventArgs>)((s, e) =>
                {
                    // Only the property whose name equals Binding is offered in the filter.
                    e.Cancel = e.Property?.Name != Binding;
                }));
                builder.AddComponentReferenceCapture(4, filter => source.TrySetResult((C1DataFilter)filter));
                builder.CloseComponent();
            };
            return new GridColumnFilterLoadingEventArgs(fragment, source.Task, true, true);
        }

        #endregion
    }
}
