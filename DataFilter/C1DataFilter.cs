using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using C1.Blazor.Accordion;
using C1.Blazor.Core;
using C1.CodeGeneration;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.DataFilter
{
	/// <summary>
	/// C1DataFilter
	/// </summary>
	[C1Control]
	public class C1DataFilter : C1Accordion
	{
		#region Fields

		/// <summary>
		/// One factory per control, used for every filter presenter on each render.
		/// </summary>
		private readonly FilterPresenterFactory _filterPresenterFactory = new FilterPresenterFactory();

		internal C1DataFilter _dataFilter;

		internal DataFilterModel _model;

		/// <summary>
		/// These defaults match those passed to Register below; keep them in step.
		/// </summary>
		[C1DependencyProperty(OnChangedEvent = true)]
		private bool _autoGenerateFilters = true;

		[C1DependencyProperty(OnChangedEvent = true)]
		private bool _autoApply = true;

		[C1DependencyProperty]
		private EmptyFilterBehavior _checklistEmptyFilterBehavior = EmptyFilterBehavior.None;

		#endregion

		#region Properties

		/// <summary>
		/// The model exists from OnInitialized until Dispose. Members that may run outside that
		/// span must check this first.
		/// </summary>
		private bool ModelInitialized
		{
			get { return _model != null; }
		}

		#endregion

		#region Accordion

		/// <inheritdoc /> 
		protected override void OnInitialized()
		{
			// Runs after the first parameters are set, so these values replace any passed for
			// ExpandIconStyle or Class. The 16 is the right margin.
			ExpandIconStyle = new C1Style
			{
				Width = 14d,
				Height = 14d,
				Margin = new C1Thickness(4d, 4d, 16d, 4d)
			};

			Class = "c1-datafilter";

			// The model is created here rather than in the constructor, so ItemsSource and the
			// settings already hold their parameter values when they are copied in.
			InitializeDataFilterModel();
		}

		private void InitializeDataFilterModel()
		{
			// Every handler attached here is detached in FinalizeModel; add any new subscription
			// to both places.
			_model = new DataFilterModel();
			_model.FilterValueChanged += ModelOnFilterValueChanged;
			_model.FilterAutoGenerating += ModelOnFilterAutoGenerating;
			_model.FilterChanged += ModelOnFilterChanged;
			_model.FilterChanging += ModelOnFilterChanging;
			_model.Filters.CollectionChanged += FiltersOnCollectionChanged;

			// The settings are copied before SetItemSource, so they are in place when the model
			// receives the items.
			_model.ChecklistEmptyFilterBehavior = ChecklistEmptyFilterBehavior;
			_model.AutoGenerateFilters = AutoGenerateFilters;
			_model.AutoApply = AutoApply;

			_model.SetItemSource(ItemsSource);
		}

		#endregion

		#region C1DataFilter

		/// <inheritdoc />
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Template tags in DataFilters get the model's collection as a cascading value named
			// "FilterCollection". IsFixed is used because it is the same collection object for the
			// model's lifetime.
			if (DataFilters != null)
			{
				builder.OpenComponent<CascadingValue<FilterCollection>>(sequence: 0);
				builder.AddAttribute(sequence: 11, name: "Name", value: "FilterCollection");
				builder.AddAttribute(sequence: 12, name: "Value", value: _model.Filters);
				builder.AddAttribute(sequence: 13, name: "IsFixed", value: true);
				builder.AddAttribute(sequence: 14, name: nameof(ChildContent), value: DataFilters);
				builder.CloseComponent();
			}

			// ChildContent is reassigned on every render, replacing any passed content with one
			// AccordionItem per filter. The fixed sequence numbers let the renderer diff the items
			// in a loop.
			ChildContent = itemsBuilder =>
			{
				foreach (var filter in Filters)
				{
					itemsBuilder.OpenComponent<AccordionItem>(sequence: 20);
					itemsBuilder.AddAttribute(sequence: 21, name: nameof(ChildContent), value: _filterPresenterFactory.CreateFilterPresenter(filter));
					itemsBuilder.AddAttribute(sequence: 22, name: nameof(AccordionItem.Header), value: filter.ActualHeaderText);
					itemsBuilder.CloseComponent();
				}
			};

			// The region keeps the base control's sequence numbers apart from those above.
			builder.OpenRegion(sequence: 100);
			base.BuildRenderTree(builder);
			builder.CloseRegion();
		}

		/// <inheritdoc />
		protected override void OnItemsSourceChangedProtected(IEnumerable oldValue)
		{
			// ItemsSource can be set before the model exists; InitializeDataFilterModel picks up
			// that first value.
			if (!ModelInitialized)
				return;
			_model.SetItemSource(ItemsSource);
		}
		
		/// <summary>
		/// Gets the filter collection.
		/// </summary>
		public FilterCollection Filters
		{
			// Needs the model: only valid between OnInitialized and Dispose.
			get { return _model.Filters; }
		}

		/// <summary>
		/// Gets or sets the filter templates through C1DataFilterTemplate tags.
		/// </summary>
		[Parameter]
		public RenderFragment DataFilters { get; set; }

		/// <summary>
		/// Gets in the DataCollection which can be used to filter the ItemsSource.
		/// </summary>
		public IDataCollection<object> DataCollection
		{
			get { return _model.DataCollection; }
		}

		/// <summary>
		/// Generates filters.
		/// </summary>
		/// <param name="forced">
		/// A value which indicates whether to regenerate filters on UI if it is already generated before.
		/// </param>
		public void GenerateFilters(bool forced = false)
		{
			if (!ModelInitialized)
				return;
			_model.GenerateFilters(forced);
		}

		/// <summary>
		/// Apply filter expressions asynchronously along with the rendering.
		/// </summary>
		public async Task ApplyFilterAsync()
		{
			if (!ModelInitialized)
				return;
			await _model.ApplyFilterAsync();
		}

		/// <summary>
		/// Deserializes FilterExpression from XML string.
		/// </summary>
		/// <param name="xmlContent"></param>
		public void DeserializeFilterExpression(string xmlContent)
		{
			// Unlike the methods above, this has no initialization check and needs the model to
			// exist.
			_model.DeserializeFilterExpression(xmlContent);
		}

		/// <summary>
		/// Serializes FilterExpression as XML string.
		/// </summary>
		public string SerializeFilterExpression()
		{
			return _model.SerializeFilterExpression();
		}

		/// <summary>
		/// Resets all the properties of child filters.
		/// </summary>
		public void Reset()
		{
			foreach (var filter in Filters)
			{
				filter.Reset(true);
			}
		}

		private bool IsUIInitialized { get; set; }

		#endregion

		#region Events

		/// <summary>
		/// Occurs when a filter value is changed.
		/// </summary>
		[Parameter]
		public EventHandler<FilterChangedEventArgs> FilterValueChanged { get; set; }

		/// <summary>Raises the <see cref="E:FilterValueChanged" /> event.</summary>
		/// <param name="e"></param>
		protected virtual void OnFilterValueChanged(FilterChangedEventArgs e)
		{
			FilterValueChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Occurs when filters are generated.
		/// Use this event to customize filter options.
		/// </summary>
		[Parameter]
		public EventHandler<FilterAutoGeneratingEventArgs> FilterAutoGenerating { get; set; }

		/// <summary>Raises the <see cref="E:FilterAutoGenerating" /> event.</summary>
		protected void OnFilterAutoGenerating(FilterAutoGeneratingEventArgs e)
		{
			FilterAutoGenerating?.Invoke(this, e);
		}

		/// <summary>
		/// Occurs when a change to filters is committed.
		/// </summary>
		[Parameter]
		public EventHandler<CancelEventArgs> FilterChanging { get; set; }

		/// <summary>Raises the <see cref="E:FilterChanging" /> event.</summary>
		protected void OnFilterChanging(CancelEventArgs e)
		{
			FilterChanging?.Invoke(this, e);
		}

		/// <summary>
		/// Occurs when a change to filters is committed.
		/// </summary>
		[Parameter]
		public EventHandler FilterChanged { get; set; }

		/// <summary>Raises the <see cref="E:FilterChanged" /> event.</summary>
		/// <param name="e"></param>
		protected void OnFilterChanged(EventArgs e)
		{
			FilterChanged?.Invoke(this, e);
		}

		private void ModelOnFilterValueChanged(object sender, FilterChangedEventArgs e)
		{
			OnFilterValueChanged(e);
		}

		private void ModelOnFilterAutoGenerating(object sender, FilterAutoGeneratingEventArgs e)
		{
			OnFilterAutoGenerating(e);
		}

		private void ModelOnFilterChanging(object sender, CancelEventArgs e)
		{
			OnFilterChanging(e);
		}

		private void FiltersOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Adding or removing a filter re-renders, so the accordion items are rebuilt to match.
			Invalidate();
		}

		private void ModelOnFilterChanged(object sender, EventArgs e)
		{
			// The expressions are refreshed before FilterChanged handlers run, so the handlers see
			// the updated state.
			_model.SetExpressionsFromFilterExpression();
			OnFilterChanged(e);
		}

		#endregion //Events

		#region IComponent

		/// <inheritdoc />
		public C1DataFilter() : base()
		{
            // The licence check runs for every instance, before any lifecycle method.
            C1.Blazor.Core.LicenseManager.Validate();
        }

		/// <inheritdoc />
		protected override void OnAfterRender(bool firstRender)
		{
			base.OnAfterRender(firstRender);

			if (firstRender)
			{
				IsUIInitialized = true;
			}
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// A repeated Dispose skips the model cleanup, but base.Dispose is still called each
			// time.
			if (!IsDisposed)
			{
				if (disposing)
				{
					if (IsUIInitialized)
					{
						IsUIInitialized = false;
					}

					//Model
					FinalizeModel();
				}
			}

			base.Dispose(disposing);
		}
		
		/// <summary>
		/// After this, _model is null, so every guarded member becomes a no-op.
		/// </summary>
		private void FinalizeModel()
		{
			if (!ModelInitialized)
				return;
			//Model
			_model.FilterValueChanged -= ModelOnFilterValueChanged;
			_model.FilterAutoGenerating -= ModelOnFilterAutoGenerating;
			_model.FilterChanged -= ModelOnFilterChanged;
			_model.FilterChanging -= ModelOnFilterChanging;
			_model.Filters.CollectionChanged -= FiltersOnCollectionChanged;

			_model.Dispose();
			_model = null;
		}

		#endregion //IComponent

		#region Dependency Properties

		private void SetValue(DependencyProperty dp, object value)
		{
			dp.SetValue(this, value, true);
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
		/// Gets or sets whether filters are generated automatically from the items source.
		/// </summary>
		[Parameter]
		public bool AutoGenerateFilters
		{
			get { return (bool)GetValue(AutoGenerateFiltersProperty); }
			set { SetValue(AutoGenerateFiltersProperty, value); }
		}

		/// <summary>
		/// The setter can run during the first parameter set, before the model exists. The value is
		/// then copied in by InitializeDataFilterModel.
		/// </summary>
		private void OnAutoGenerateFiltersChanged()
		{
			if (!ModelInitialized)
				return;
			_model.AutoGenerateFilters = AutoGenerateFilters;
		}

		/// <summary>
		/// Occurs when <see cref="AutoGenerateFilters"/> is changed.
		/// </summary>
		[Parameter]
		public EventCallback<bool> AutoGenerateFiltersChanged { get; set; }

		/// <summary>
		/// Gets or sets whether filter changes are applied automatically.
		/// </summary>
		[Parameter]
		public bool AutoApply
		{
			get { return (bool)GetValue(AutoApplyProperty); }
			set { SetValue(AutoApplyProperty, value); }
		}

		private void OnAutoApplyChanged()
		{
			if (!ModelInitialized)
				return;
			_model.AutoApply = AutoApply;
		}

		/// <summary>
		/// Occurs when <see cref="AutoApply"/> is changed.
		/// </summary>
		[Parameter]
		public EventCallback<bool> AutoApplyChanged { get; set; }

		/// <summary>
		/// Gets or sets the behavior of checklist filters when no item is selected.
		/// </summary>
		[Parameter]
		public EmptyFilterBehavior ChecklistEmptyFilterBehavior
		{
			get { return (EmptyFilterBehavior)GetValue(ChecklistEmptyFilterBehaviorProperty); }
			set { SetValue(ChecklistEmptyFilterBehaviorProperty, value); }
		}

		private void OnChecklistEmptyFilterBehaviorChanged()
		{
			if (!ModelInitialized)
				return;
			_model.ChecklistEmptyFilterBehavior = ChecklistEmptyFilterBehavior;
		}

		/// <summary>
		/// Identifies the <see cref="AutoGenerateFilters"/> property.
		/// </summary>
		public static readonly DependencyProperty AutoGenerateFiltersProperty = DependencyPropertyEx.Register<C1DataFilter, bool>(nameof(AutoGenerateFilters), true, null, (c, o, n) =>
		{
			// The value goes to the model first, then AutoGenerateFiltersChanged is raised for
			// two-way binding without waiting for it.
			c.OnAutoGenerateFiltersChanged();
			c.AutoGenerateFiltersChanged.InvokeAsync(c.AutoGenerateFilters);
		}, null, false);

		/// <summary>
		/// Identifies the <see cref="AutoApply"/> property.
		/// </summary>
		public static readonly DependencyProperty AutoApplyProperty = DependencyPropertyEx.Register<C1DataFilter, bool>(nameof(AutoApply), true, null, (c, o, n) =>
		{
			// Same order as above: the model is updated, then AutoApplyChanged is raised without
			// waiting.
			c.OnAutoApplyChanged();
			c.AutoApplyChanged.InvokeAsync(c.AutoApply);
		}, null, false);

		/// <summary>
		/// Identifies the <see cref="ChecklistEmptyFilterBehavior"/> property.
		/// </summary>
		public static readonly DependencyProperty ChecklistEmptyFilterBehaviorProperty = DependencyPropertyEx.Register<C1DataFilter, EmptyFilterBehavior>(nameof(ChecklistEmptyFilterBehavior), EmptyFilterBehavior.None, null, (c, o, n) =>
		{
			// The new value is passed only to the model; this property has no change callback
			// parameter.
			c.OnChecklistEmptyFilterBehaviorChanged();
		}, null, false);

		#endregion //Dependency Properties
	}
}
