/*
 * Renders a conditional filter as a scroll viewer holding one item presenter per combination
 * expression, with a render synchronizer placed after it. Filter and FilterPresenterFactory must
 * both be set before the first render, because BuildRenderTree reads both. After that render the
 * presenter subscribes to the filter's expression list and re-renders on any change to it. If
 * Filter is replaced later, the change callback moves that subscription to the new filter. Dispose
 * removes the subscription.
 */
using System.Collections.Specialized;
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.DataFilter
{
	/// <summary>
	/// Specifies C1FilterPresenter control which has apperance of conditional filtering.
	/// </summary>
	[C1Control]
	public class ConditionalFilterPresenter : C1ItemsControl, IFilterPresenter
	{
		[C1DependencyProperty]
		private ConditionalFilter _filter;

		/// <summary>
		/// BuildRenderTree calls this for every expression on every render, so it has to be
		/// assigned before the presenter is first rendered.
		/// </summary>
		internal FilterPresenterFactory FilterPresenterFactory { get; set; }

		private void CombinationExpressionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// An add, remove, replace or reset in the expression list schedules a re-render, so
			// the item presenters stay in step with the list.
			Invalidate();
		}

		#region IComponent

		/// <inheritdoc />
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<C1ScrollViewer>(sequence: 0);
			// The lambda is cast to RenderFragment so that the scroll viewer renders it with its
			// own builder. The sequence numbers inside it therefore belong to a separate frame
			// range.
			builder.AddAttribute(sequence: 3, name: "ChildContent", value: (RenderFragment)(contentBuilder =>
			{
				//Start of no-template content
				contentBuilder.OpenElement(sequence: 10, elementName: "div");
				contentBuilder.AddAttribute(sequence: 11, name: "class", value: Class);
				// The style attribute is written only when some style is set.
				if (!Style.IsEmpty)
					contentBuilder.AddAttribute(sequence: 12, name: "style", value: Style.ToString());
				foreach (var expression in Filter.CombinationExpressions)
				{
					// Each presenter is built from both the filter and one of its expressions. The
					// loop reuses sequence 13 for every expression.
					contentBuilder.AddContent(sequence: 13, FilterPresenterFactory.CreateConditionalFilterItemPresenter(Filter, expression));
				}
				contentBuilder.CloseElement();
				//End of no-template content
			}));
			// The capture receives the created scroll viewer instance and gives it an empty key
			// list.
			builder.AddComponentReferenceCapture(sequence: 20, (r) =>
			{
				((C1ScrollViewer)r).PreventDefaultBehaviorKeysList = new string[] { };
			});
			builder.CloseComponent();

			builder.OpenComponent<C1.Blazor.Core.C1View.RenderSynchronizer>(sequence: 100);
			builder.CloseComponent();
		}

		/// <summary>
		/// This forwards to the private FinalizeUI but leaves IsUIInitialized set. Dispose
		/// therefore detaches the handler again, and removing a handler that is no longer attached
		/// does nothing.
		/// </summary>
		void IFilterPresenter.FinalizeUI()
		{
			FinalizeUI();
		}

		/// <summary>
		/// This becomes true on the first render and false on disposal. Dispose and the Filter
		/// change callback check it to know whether a handler is attached.
		/// </summary>
		private bool IsUIInitialized { get; set; }

		/// <inheritdoc />
		public ConditionalFilterPresenter() : base()
		{
            LicenseManager.Validate();
            InitializeModel();
		}

		/// <inheritdoc />
		protected override void OnAfterRender(bool firstRender)
		{
			base.OnAfterRender(firstRender);

			if (firstRender)
			{
				IsUIInitialized = true;

				// Subscribing only after the first render means a presenter that never renders
				// never attaches a handler. It also means Dispose detaches only when a handler was
				// attached.
				InitializeUI();
			}
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				if (disposing)
				{
					if (IsUIInitialized)
					{
						FinalizeUI();
						IsUIInitialized = false;
					}
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeModel()
		{
			Class = "c1-filter-presenter c1-conditional-filter-presenter";
		}

		private void InitializeUI()
		{
			Filter.CombinationExpressions.CollectionChanged += CombinationExpressionsOnCollectionChanged;
		}

		private void FinalizeUI()
		{
			Filter.CombinationExpressions.CollectionChanged -= CombinationExpressionsOnCollectionChanged;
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
		/// Gets or sets the conditional filter shown by this presenter.
		/// </summary>
		[Parameter]
		public ConditionalFilter Filter
		{
			get { return (ConditionalFilter)GetValue(FilterProperty); }
			set { SetValue(FilterProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="Filter"/> property.
		/// </summary>
		public static readonly DependencyProperty FilterProperty = DependencyPropertyEx.Register<ConditionalFilterPresenter, ConditionalFilter>(nameof(Filter), null, null, (c, o, n) =>
		{
			// Before the first render nothing is attached, and InitializeUI later subscribes to
			// whichever filter is current. After it, the handler moves from the old list to the
			// new one, so changes to a replaced filter no longer cause re-renders.
			if (c.IsUIInitialized)
			{
				o.CombinationExpressions.CollectionChanged -= c.CombinationExpressionsOnCollectionChanged;
				n.CombinationExpressions.CollectionChanged += c.CombinationExpressionsOnCollectionChanged;
			}
		}, null, false);

		#endregion //Dependency Properties
	}
}
