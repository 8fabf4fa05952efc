/*
 * A generic Blazor list component turns an ItemsSource into a data collection and flattens any
 * groups into one indexed sequence of group headers and items. It renders that sequence virtually
 * inside a C1ScrollViewer through a ListViewVirtualStackPanel, which calls back into
 * PrepareItemStyle and GetItemContent for each visible index. Parameters are stored through
 * DependencyProperty registrations whose change callbacks redraw the panel or rebuild state.
 * Selection is kept as positions in Items by a C1RangeSelectionManager, which is driven by taps,
 * checkboxes, keys, the Selection parameter and collection changes, and which reports changes
 * through SelectionChanged. The scroll viewer's size and viewport events keep the panel's viewport
 * current.
 */
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace C1.Blazor.ListView
{
    public class C1ListView<T> : C1View, IDependencyObject
    {
        #region ctor

        public C1ListView()
        {
            // Without an ItemTemplate, a row shows the value read at DisplayMemberPath as text; a
            // null item or a null value renders as an empty string.
            DefaultItemTemplate = item => builder => builder.AddContent(0, item?.GetPropertyValue<string>(DisplayMemberPath ?? "", new DefaultValueConverter(), null, null) ?? "");
            // The default group header is a bold span holding the group's Group value as text, or
            // nothing when that value is null.
            DefaultGroupTemplate = (group) => builder => { builder.OpenElement(0, "span"); builder.AddAttribute(1, "style", "font-weight:bold"); builder.AddContent(2, group.Group?.ToString() ?? ""); builder.CloseElement(); };
            // The manager must exist and be subscribed before Selection is assigned, because the
            // Selection change callback (OnSelectionChanged) reads _selectionManager.
            _selectionManager = new C1RangeSelectionManager();
            _selectionManager.SelectionChanged += SelectionManagerOnSelectionChanged;
            Selection = new C1OrderedSet();
        }
        #endregion ctor

        #region properties

        /// <summary>
        /// Dependency-backed parameters store their values through these two helpers, so setting
        /// one runs its registered change callback.
        /// </summary>
        private void SetValue(DependencyProperty dp, object value)
        {
            dp.SetValue(this, value, true);
        }

        private object GetValue(DependencyProperty dp)
        {
            return dp.GetValue(this);
        }

        /// <summary>
        /// Used only for non-group rows; the row object is cast to T before it is passed in.
        /// </summary>
        [Parameter]
        public RenderFragment<T> ItemTemplate { get; set; }

        [Parameter]
        public EventCallback<IEnumerable<int>> SelectionChanged { get; set; }

        /// <summary>
        /// Raised before the tapped row's selection changes; setting Cancel on the arguments leaves
        /// the selection and cursor as they are.
        /// </summary>
        [Parameter]
        public EventHandler<ListViewInputEventArgs> ItemTapped { get; set; }

        [Parameter]
        public EventHandler<ListViewInputEventArgs> ItemDoubleTapped { get; set; }

        /// <summary>
        /// Raised once for each row the panel renders, on every redraw, after the base colours are
        /// set and before the selection style is merged.
        /// </summary>
        [Parameter]
        public EventHandler<ListViewItemStyleEventArgs> LoadingItem { get; set; }

        protected virtual void OnItemTapped(ListViewInputEventArgs e)
        {
            ItemTapped?.Invoke(this, e);
        }

        protected virtual void OnItemDoubleTapped(ListViewInputEventArgs e)
        {
            ItemDoubleTapped?.Invoke(this, e);
        }

        protected virtual void OnLoadingItem(ListViewItemStyleEventArgs e)
        {
            LoadingItem?.Invoke(this, e);
        }

        /// <summary>
        /// Read only by the default item template, so it has no effect once ItemTemplate is set.
        /// </summary>
        [Parameter]
        public string DisplayMemberPath { get; set; }

        [Parameter]
        public RenderFragment<IDataCollectionGroup<object, object>> GroupTemplate { get; set; }

        /// <summary>
        /// The changing callback does nothing; the changed callback rebuilds DataCollection and
        /// Items and redraws.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyPropertyEx.Register<C1ListView<T>, IEnumerable>(nameof(ItemsSource), null,
                (listView, o, n) => listView.OnItemsSourceChanging(o, n),
                (s, o, n) => s.OnItemsSourceChanged(o, n));

        [Parameter]
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        [Parameter]
        public C1SelectionMode SelectionMode
        {
            get { return (C1SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// A new mode is pushed to the selection manager and any existing selection is cleared
        /// before the redraw.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1SelectionMode>(nameof(SelectionMode), C1SelectionMode.Single,
                null,
                (listView, o, n) =>
                {
                    listView.OnSelectionModeChanged();
                });

        [Parameter]
        public double SeparatorWidth
        {
            get { return (double)GetValue(SeparatorWidthProperty); }
            set { SetValue(SeparatorWidthProperty, value); }
        }

        /// <summary>
        /// This and the other appearance properties below only call Refresh, so visible rows are
        /// restyled on the next render without rebuilding any data.
        /// </summary>
        public static readonly DependencyProperty SeparatorWidthProperty =
            DependencyPropertyEx.Register<C1ListView<T>, double>(nameof(SeparatorWidth), 1d, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public ScrollBarVisibility ScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(ScrollBarVisibilityProperty); }
            set { SetValue(ScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ScrollBarVisibilityProperty =
            DependencyPropertyEx.Register<C1ListView<T>, ScrollBarVisibility>(nameof(ScrollBarVisibility), ScrollBarVisibility.Auto, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1Style ItemStyle { get; set; }

        [Parameter]
        public C1Color ItemBackgroundColor
        {
            get { return (C1Color)GetValue(ItemBackgroundColorProperty); }
            set { SetValue(ItemBackgroundColorProperty, value); }
        }

        public static readonly DependencyProperty ItemBackgroundColorProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1Color>(nameof(ItemBackgroundColor), ColorEx.Default, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1Color ItemTextColor
        {
            get { return (C1Color)GetValue(ItemTextColorProperty); }
            set { SetValue(ItemTextColorProperty, value); }
        }

        public static readonly DependencyProperty ItemTextColorProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1Color>(nameof(ItemTextColor), ColorEx.Default, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1Color AlternatingItemBackgroundColor
        {
            get { return (C1Color)GetValue(AlternatingItemBackgroundColorProperty); }
            set { SetValue(AlternatingItemBackgroundColorProperty, value); }
        }

        public static readonly DependencyProperty AlternatingItemBackgroundColorProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1Color>(nameof(AlternatingItemBackgroundColor), ColorEx.Default, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1Color AlternatingItemTextColor
        {
            get { return (C1Color)GetValue(AlternatingItemTextColorProperty); }
            set { SetValue(AlternatingItemTextColorProperty, value); }
        }

        public static readonly DependencyProperty AlternatingItemTextColorProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1Color>(nameof(AlternatingItemTextColor), ColorEx.Default, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1Color GroupBackgroundColor
        {
            get { return (C1Color)GetValue(GroupBackgroundColorProperty); }
            set { SetValue(GroupBackgroundColorProperty, value); }
        }

        public static readonly DependencyProperty GroupBackgroundColorProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1Color>(nameof(GroupBackgroundColor), ColorEx.Default, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1Color GroupTextColor
        {
            get { return (C1Color)GetValue(GroupTextColorProperty); }
            set { SetValue(GroupTextColorProperty, value); }
        }

        public static readonly DependencyProperty GroupTextColorProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1Color>(nameof(GroupTextColor), ColorEx.Default, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1Style SelectionStyle
        {
            get { return (C1Style)GetValue(SelectionStyleProperty); }
            set { SetValue(SelectionStyleProperty, value); }
        }

        /// <summary>
        /// The default style object is built once, when the registration runs, from the application
        /// theme's selection brushes; PrepareItemStyle merges it over selected rows.
        /// </summary>
        public static readonly DependencyProperty SelectionStyleProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1Style>(nameof(SelectionStyle), new C1Style()
            {
                BackgroundColor = ThemeEx.ApplicationTheme.SelectionBackgroundBrush,
                Color = ThemeEx.ApplicationTheme.SelectionForegroundBrush
            }, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        [Parameter]
        public C1OrderedSet Selection
        {
            get { return (C1OrderedSet)GetValue(SelectionProperty); }
            set { SetValue(SelectionProperty, value); }
        }

        /// <summary>
        /// Setting this set reconciles the manager's selection with it; see OnSelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty =
            DependencyPropertyEx.Register<C1ListView<T>, C1OrderedSet>(nameof(Selection), null, null,
                (listView, o, n) => listView.OnSelectionChanged());

        internal C1RangeSelectionManager SelectionManager
        {
            get { return _selectionManager; }
        }

        [Parameter]
        public bool ShowCheckboxes
        {
            get { return (bool)GetValue(ShowCheckboxesProperty); }
            set { SetValue(ShowCheckboxesProperty, value); }
        }

        public static readonly DependencyProperty ShowCheckboxesProperty =
            DependencyPropertyEx.Register<C1ListView<T>, bool>(nameof(ShowCheckboxes), false, null,
                (listView, o, n) =>
                {
                    listView.Refresh();
                });

        /// <summary>
        /// DataCollection wraps ItemsSource; Items is the flat sequence that the panel, selection
        /// and keyboard all index, and equals DataCollection when there are no group descriptions.
        /// </summary>
        public IDataCollection<object> DataCollection { get; private set; }
        public IDataCollection<object> Items { get; private set; }
        private ListViewVirtualStackPanel<T> Panel { get; set; }
        /// <summary>
        /// Treated as server-side until the scroll viewer has been captured.
        /// </summary>
        internal bool IsInServer => ScrollViewer?.IsInServer ?? true;
        private C1ScrollViewer ScrollViewer { get; set; }

        /// <summary>
        /// -1 means no cursor yet; an ArrowDown from -1 moves the cursor to index 0.
        /// </summary>
        private int CursorItem { get; set; } = -1;

        #endregion properties

        #region API

        /// <summary>
        /// Does nothing until the scroll viewer reference has been captured by the first render.
        /// </summary>
        public Task ChangeViewAsync(double verticalOffset)
        {
            if (ScrollViewer == null)
                return Task.CompletedTask;
            return ScrollViewer.ChangeViewAsync(null, verticalOffset);
        }

        /// <summary>
        /// Waits for initialization so that the ScrollViewer reference exists before it is focused.
        /// </summary>
        public async override Task<bool> FocusAsync()
        {
            await base.AwaitInitialized();
            return await ScrollViewer.FocusAsync();
        }

        /// <summary>
        /// Toggles the item: a selected index is deselected, any other is selected, with neither
        /// Ctrl nor Shift semantics.
        /// </summary>
        public void Select(int index)
        {
            _selectionManager.HandleSelectionChange(index, !IsItemSelected(index), false, false);
        }

        private RenderFragment<IDataCollectionGroup<object, object>> DefaultGroupTemplate { get; set; }
        #endregion API

        /// <summary>
        /// Only a pixel Size height in ItemStyle is used, for example 32px gives 32; any other kind
        /// or unit, or no ItemStyle, gives 40. The panel's layout, ScrollIntoView and paging all
        /// assume every row has exactly this height.
        /// </summary>
        public double ItemHeight
        {
            get
            {
                var height = ItemStyle?.Height;
                if (height is { Kind: C1StyleLengthKind.Size, Unit: C1StyleLengthUnit.Px })
                    return height.Value.Value;
                return 40;
            }
        }

        public double ViewportHeight => ScrollViewer?.ViewportHeight ?? 0;

        /// <summary>
        /// Pushes the initial viewport to the panel once both references are available.
        /// </summary>
        protected override Task InitializeAsync()
        {
            UpdatePanelViewport();
            return Task.CompletedTask;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            LicenseManager.Validate();
        }

        [Parameter]
        public EventCallback ViewportUpdated { get; set; }

        #region UI
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<C1ScrollViewer>(0);
            builder.AddAttribute(1, nameof(C1ScrollViewer.Class), GetCssClass());
            builder.AddAttribute(2, nameof(C1ScrollViewer.Style), Style);
            builder.AddAttribute(3, nameof(C1ScrollViewer.VerticalScrollBarVisibility), ScrollBarVisibility);
            // Both resizing and scrolling change the visible rectangle, so each recomputes the
            // panel's viewport.
            builder.AddAttribute(4, nameof(C1ScrollViewer.SizeChanged), new Action<C1ScrollViewerSizeChangedEventArgs>((e =>
              {
                  UpdatePanelViewport();
              })));
            builder.AddAttribute(5, nameof(C1ScrollViewer.ViewportChanged), new Action<C1ScrollViewerViewChangedEventArgs>((e =>
              {
                  UpdatePanelViewport();
              })));
            builder.AddAttribute(6, "KeyDown", new Action<KeyboardEventArgs>(OnKeyDown));
            builder.AddAttribute(6, "KeyUp", new Action<KeyboardEventArgs>(OnKeyUp));
            builder.AddAttribute(7, nameof(C1ScrollViewer.ChildContent), new RenderFragment(contentBuilder =>
              {
                  contentBuilder.OpenComponent(8, typeof(ListViewVirtualStackPanel<T>));
                  // The panel is only known after it renders; UpdatePanel links it back to this
                  // list so it can read Items and styles.
                  contentBuilder.AddComponentReferenceCapture(9, r => UpdatePanel(r as ListViewVirtualStackPanel<T>));
                  contentBuilder.CloseComponent();
              }));
            // Captured after render, which is why methods that use ScrollViewer check it for null.
            builder.AddComponentReferenceCapture(10, r => ScrollViewer = r as C1ScrollViewer);
            builder.CloseComponent();

            builder.OpenComponent<RenderSynchronizer>(20);
            builder.CloseComponent();
        }

        /// <summary>
        /// For example, Class "wide" gives "c1view wide"; an empty or null Class gives just
        /// "c1view".
        /// </summary>
        private string GetCssClass()
        {
            string cssClass = $"c1view";
            if (!string.IsNullOrEmpty(Class))
                cssClass += " " + Class;
            return cssClass;
        }

        /// <summary>
        /// The previous panel is detached first so it no longer renders from this list.
        /// </summary>
        private void UpdatePanel(ListViewVirtualStackPanel<T> panel)
        {
            if (Panel != null)
                Panel.ListView = null;
            Panel = panel;
            if (Panel != null)
                Panel.ListView = this;
        }
        #endregion UI

        #region Internal

        /// <summary>
        /// A checkbox click also bubbles to the row's onclick; OnCheckboxChanged sets
        /// isCheckboxClicked, so the bubbled tap is swallowed once instead of toggling the row a
        /// second time.
        /// </summary>
        internal void OnItemTapped(MouseEventArgs originalArgs, int index)
        {
            if (isCheckboxClicked)
            {
                isCheckboxClicked = false;
                return;
            }

            var e = new ListViewInputEventArgs(new C1InputEventArgs(originalArgs), new Range<int>(index, index));
            OnItemTapped(e);
            // Ctrl and Shift are forwarded so the manager can add to or extend the selection; the
            // tapped row becomes the keyboard cursor.
            if (!e.Cancel)
            {
                _selectionManager.HandleSelectionChange(index, !IsItemSelected(index),
                    originalArgs.CtrlKey, originalArgs.ShiftKey);
                CursorItem = index;
            }
            // Focus moves to the list so subsequent arrow keys reach OnKeyDown.
            Focus();
        }

        private bool isCheckboxClicked;

        /// <summary>
        /// Shift-clicks on a checkbox are ignored, and only MultiRange and Single modes react; Ctrl
        /// is passed as true so a checkbox toggles its row while keeping the rest of the selection.
        /// </summary>
        internal void OnCheckboxChanged(MouseEventArgs originalArgs, int index)
        {
            if (originalArgs.ShiftKey)
                return;

            if (SelectionMode == C1SelectionMode.MultiRange || SelectionMode == C1SelectionMode.Single)
            {
                _selectionManager.HandleSelectionChange(index, !IsItemSelected(index), true, false);
                isCheckboxClicked = true;
                CursorItem = index;
                Focus();
            }
        }

        private void OnItemsSourceChanging(IEnumerable o, IEnumerable n)
        {
        }

        /// <summary>
        /// The old collection's GroupChanged handler is removed first so a replaced source no
        /// longer rebuilds Items; a source that is not already an IDataCollection&lt;object&gt; is
        /// wrapped in a C1DataCollection.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (DataCollection is ISupportGrouping oldGrouping)
                oldGrouping.GroupChanged -= OnGroupChanged;
            DataCollection = newSource as IDataCollection<object> ?? new C1DataCollection<object>(newSource);
            if (DataCollection is ISupportGrouping grouping)
                grouping.GroupChanged += OnGroupChanged;
            // Called directly so Items is built for the new source even though no group change
            // occurred.
            OnGroupChanged(DataCollection, EventArgs.Empty);
        }

        private void OnGroupChanged(object sender, EventArgs e)
        {
            // Detach from the old Items before replacing it so its change notifications stop
            // adjusting the selection.
            if (Items != null)
                Items.CollectionChanged -= OnCollectionChanged;

            if (DataCollection.GetGroupDescriptions().Count <= 0)
                Items = DataCollection;
            else
            {
                // Each group expands to its own header row followed by its items. For example,
                // groups A with two items and B with one give Items A, a1, a2, B, b1, so headers
                // sit at indexes 0 and 3 and odd/even colouring follows these flat indexes.
                Items = new C1SelectManyDataCollection<object, object>(DataCollection,
                    (source, index) =>
                    {
                        IDataCollectionGroup<object, object> item = source[index] as IDataCollectionGroup<object, object>;
                        C1SequenceDataCollection<object> result = new C1SequenceDataCollection<object>(null);
                        result.Collections.Add(new C1WrapDataCollection<IDataCollectionGroup<object, object>>(new[] { item }));
                        result.Collections.Add(item);
                        return result;
                    });
            }
            Items.CollectionChanged += OnCollectionChanged;
            Refresh();
        }

        /// <summary>
        /// Selection is stored as positions in Items, so each insertion or removal is reported with
        /// its start and count to keep those positions pointing at the same items; a reset clears
        /// the selection, and Replace and Move only redraw.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    _selectionManager.Shift(e.NewStartingIndex, e.NewItems.Count);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    _selectionManager.Shrink(e.OldStartingIndex, e.OldItems.Count);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    _selectionManager.ClearSelection();
                    break;
            }
            Refresh();
        }

        private void OnSelectionModeChanged()
        {
            _selectionManager.SelectionMode = SelectionMode;
            _selectionManager.ClearSelection();
            Refresh();
        }

        /// <summary>
        /// Indexes that are selected but absent from Selection are deselected first, over a ToList
        /// snapshot because HandleSelectionChange alters SelectedItems; then every index in
        /// Selection is selected with Ctrl set so they accumulate rather than replace each other.
        /// </summary>
        private void OnSelectionChanged()
        {
            foreach (var index in _selectionManager.SelectedItems.Where(i => !Selection.Contains(i)).ToList())
                _selectionManager.HandleSelectionChange(index, false, true, false);
            foreach (var index in Selection)
                _selectionManager.HandleSelectionChange(index, true, true, false);
        }

        /// <summary>
        /// ViewportUpdated is raised only when the panel's viewport really changed.
        /// </summary>
        private void UpdatePanelViewport()
        {
            bool invokeEvent = false;
            if (Panel != null && ScrollViewer != null)
            {
                var oldValue = Panel.Viewport;
                var viewport = new C1Rect(ScrollViewer.HorizontalOffset, ScrollViewer.VerticalOffset, ScrollViewer.ViewportWidth, ScrollViewer.ViewportHeight);
                // On the server the rectangle is grown by the larger of the viewport height and
                // 500, so rows above and below the visible area are already rendered.
                Panel.Viewport = IsInServer ? AugmentViewport(viewport, 0, Math.Max(ScrollViewer.ViewportHeight, 500)) : viewport;
                invokeEvent = oldValue != Panel.Viewport;
            }
            if (invokeEvent && ViewportUpdated.HasDelegate)
                ViewportUpdated.InvokeAsync();
        }

        /// <summary>
        /// Grows the rectangle by the given amounts, split evenly before and after, with left and
        /// top clamped at 0. For example, top 1000, height 400 and augmentHeight 500 give top 750
        /// and height 900; top 100 gives top 0 with height still 900.
        /// </summary>
        private static C1Rect AugmentViewport(C1Rect viewport, double augmentWidth, double augmentHeight)
        {
            double left = Math.Max(0, viewport.Left - augmentWidth / 2);
            double top = Math.Max(0, viewport.Top - augmentHeight / 2);
            double width = viewport.Width + augmentWidth;
            double height = viewport.Height + augmentHeight;
            return new C1Rect(left, top, width, height);
        }

        internal void OnItemDoubleTapped(MouseEventArgs originalArgs, int index)
        {
            var e = new ListViewInputEventArgs(new C1InputEventArgs(originalArgs), new Range<int>(index, index));
            OnItemDoubleTapped(e);
        }

        public void ScrollIntoView(int index)
        {
            ScrollIntoViewAsync(index);
        }

        /// <summary>
        /// Builds the item's rectangle from the fixed row height: index 10 with height 40 gives top
        /// 400 and height 40. Nothing happens before the scroll viewer is captured.
        /// </summary>
        public Task ScrollIntoViewAsync(int index)
        {
            if (ScrollViewer == null)
                return Task.CompletedTask;
            var range = new Range<int>(index, index);
            C1Rect r = new C1Rect(0, range.LowerBound * ItemHeight, 0, (range.UpperBound - range.LowerBound + 1) * ItemHeight);
            return ScrollViewer.ScrollIntoViewAsync(r);
        }

        private bool IsItemSelected(int index)
        {
            return _selectionManager.SelectedItems.Contains(index);
        }

        private C1RangeSelectionManager _selectionManager;

        /// <summary>
        /// Group headers take the group colours; other rows alternate by flat index, so index 3
        /// gets the alternating colours. LoadingItem handlers then see and can change this same
        /// style object, and the selection style is merged last so it takes effect over their
        /// changes.
        /// </summary>
        internal void PrepareItemStyle(int index, C1Style style)
        {
            if (Items[index] is IDataCollectionGroup<object, object>)
            {
                style.BackgroundColor = GroupBackgroundColor;
                style.Color = GroupTextColor;
            }
            else if (index % 2 == 0)
            {
                style.BackgroundColor = ItemBackgroundColor;
                style.Color = ItemTextColor;
            }
            else
            {
                style.BackgroundColor = AlternatingItemBackgroundColor;
                style.Color = AlternatingItemTextColor;
            }
            OnLoadingItem(new ListViewItemStyleEventArgs(new Range<int>(index, index), style));

            if (IsItemSelected(index))
                style.Merge(SelectionStyle);
        }

        private RenderFragment<object> DefaultItemTemplate { get; set; }

        /// <summary>
        /// Returns null for a null item. Non-group items are cast to T when ItemTemplate is set.
        /// </summary>
        internal RenderFragment GetItemContent(int index)
        {
            var item = Items[index];
            if (item == null)
                return null;

            var groupItem = item as IDataCollectionGroup<object, object>;
            RenderFragment element = null;
            if (groupItem != null)
                element = (GroupTemplate ?? DefaultGroupTemplate)(groupItem);
            else
                element = (ItemTemplate != null ? ItemTemplate((T)item) : DefaultItemTemplate(item));

            // With checkboxes the content is wrapped in a div with a checkbox span first; its
            // checked state reflects the selection at render time, and its click goes to
            // OnCheckboxChanged.
            if (ShowCheckboxes)
            {
                return (builder) =>
                {
                    builder.OpenElement(0, "div");
                    builder.OpenElement(1, "span");
                    builder.AddAttribute(2, "class", "list-view-checkbox-wrapper");
                    builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (e) => OnCheckboxChanged(e, index)));

                    builder.OpenElement(4, "input");
                    builder.AddAttribute(5, "type", "checkbox");
                    builder.AddAttribute(6, "class", "list-view-checkbox");
                    builder.AddAttribute(7, "checked", IsItemSelected(index));
                    builder.CloseElement();

                    builder.CloseElement();

                    builder.OpenElement(8, "span");
                    builder.AddContent(9, element);
                    builder.CloseElement();
                    builder.CloseElement();
                };
            }
            return element;
        }

        /// <summary>
        /// Only redraws the panel, and does nothing until the panel has been captured.
        /// </summary>
        public void Refresh()
        {
            Panel?.Invalidate();
        }

        protected virtual async void OnKeyUp(KeyboardEventArgs e)
        {
        }

        protected virtual async void OnKeyDown(KeyboardEventArgs e)
        {
            // Extended keyboard arguments are handled only in their target phase, so a key is not
            // processed twice.
            var argsEx = e as KeyboardEventArgsEx;
            if (argsEx != null && !argsEx.IsTargetPhase)
                return;

            var key = KeyboardEx.GetKey(e);
            bool isShift = KeyboardEx.IsShiftPressed(e);
            bool isCtrl = KeyboardEx.IsCtrlPressed(e);
            // Rows per page, for example a 410px viewport with 40px rows gives 10.
            int pageHeight = (int)Math.Floor(ScrollViewer.ViewportHeight / ItemHeight);

            if (key == "ArrowDown")
                await Navigate(1, isShift, isCtrl);
            else if (key == "ArrowUp")
                await Navigate(-1, isShift, isCtrl);
            else if (key == "Home")
                await Navigate(-1, isShift, true);
            else if (key == "End")
                await Navigate(1, isShift, true);
            else if (key == "PageUp")
                await Navigate(-pageHeight, isShift, false);
            else if (key == "PageDown")
                await Navigate(pageHeight, isShift, false);
        }

        /// <summary>
        /// Ctrl turns the step into plus or minus Items.Count: with 50 items, Home from cursor 20
        /// gives -30, bounded by MathEx.Between to index 0.
        /// </summary>
        private async Task Navigate(int direction, bool shift, bool ctrl)
        {
            if (ctrl)
                direction = Math.Sign(direction) * Items.Count;

            int scrollItem = CursorItem;

            // Shift in MultiRange mode extends the selection without moving the cursor, which
            // stays the anchor of the range.
            if (shift && SelectionMode == C1SelectionMode.MultiRange)
            {
                if (_selectionManager.SelectedItems != null && _selectionManager.SelectedItems.Count > 0)
                {
                    // The range grows at the end away from the cursor: with cursor 5 and selection
                    // 5, 6, 7, ArrowDown targets 8; when the first selected index lies before the
                    // cursor, the step is applied from the first selected index instead.
                    scrollItem = (_selectionManager.SelectedItems.ElementAt(0) >= CursorItem) ?
                        _selectionManager.SelectedItems.Last() + direction :
                        _selectionManager.SelectedItems.First() + direction;
                    scrollItem = MathEx.Between(0, (Items.Count - 1), scrollItem, true);
                }
                _selectionManager.HandleSelectionChange(scrollItem, !IsItemSelected(scrollItem), ctrl, shift);
            }
            else
            {
                // Otherwise the cursor moves, bounded to the item range, and the item now under it
                // is toggled.
                CursorItem = MathEx.Between(0, (Items.Count - 1), CursorItem + direction, true);
                scrollItem = CursorItem;
                _selectionManager.HandleSelectionChange(CursorItem, !IsItemSelected(CursorItem), false, shift);
            }


            // The redraw shows the new selection and cursor before the target item is scrolled
            // into view.
            Refresh();
            await ScrollIntoViewAsync(scrollItem);
        }

        /// <summary>
        /// Forwards the manager's full set of selected indexes on every change, including those
        /// made while reconciling the Selection parameter and clearing after a reset.
        /// </summary>
        private void SelectionManagerOnSelectionChanged(object sender, SelectionChangedEventArgs<int> e)
        {
            var selection = _selectionManager.SelectedItems;
            SelectionChanged.InvokeAsync(selection);
        }

        #endregion Internal
    }
}
