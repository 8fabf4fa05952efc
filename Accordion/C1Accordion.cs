using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.Blazor.Core;
using C1.CodeGeneration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace C1.Blazor.Accordion
{
    /// <summary>
    /// A stack of <see cref="AccordionItem"/> expanders. <see cref="ExpandMode"/> decides how many of them stay expanded.
    /// </summary>
    /// <remarks>
    /// The items are the <see cref="AccordionItem"/> components of <see cref="ChildContent"/>.
    /// </remarks>
    [C1Control]
    public class C1Accordion : C1ItemsControl, IDependencyObject
    {
        /// <summary>
        /// Holds the registered items and is used only to enforce ExpandMode.
        /// </summary>
        private readonly List<AccordionItem> _items = new List<AccordionItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Accordion"/> class.
        /// </summary>
        public C1Accordion() : base()
        {
            LicenseManager.Validate();
        }

        /// <summary>
        /// Gets or sets the items of the accordion (<see cref="AccordionItem"/> components).
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the source of the data the control works on; <see cref="OnItemsSourceChangedProtected"/> is called when it changes.
        /// </summary>
        [Parameter]
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets how many items may be expanded at a time.
        /// </summary>
        [Parameter]
        public ExpandMode ExpandMode
        {
            get { return (ExpandMode)GetValue(ExpandModeProperty); }
            // The default is Collapsible. Changing the mode touches no item: the new rule applies
            // from the next expand or collapse, so items already expanded stay expanded.
            set { SetValue(ExpandModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a style which applies to the expander icon of every item that sets none of its own.
        /// </summary>
        [Parameter]
        public C1Style ExpandIconStyle
        {
            get { return (C1Style)GetValue(ExpandIconStyleProperty); }
            set { SetValue(ExpandIconStyleProperty, value); }
        }

        /// <summary>
        /// Called when <see cref="ItemsSource"/> changes.
        /// </summary>
        /// <param name="oldValue">The previous items source.</param>
        protected virtual void OnItemsSourceChangedProtected(IEnumerable oldValue)
        {
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // A custom Class is appended after the fixed c1-accordion class and never replaces it.
            builder.AddAttribute(1, "class", string.IsNullOrEmpty(Class) ? "c1-accordion" : "c1-accordion " + Class);
            builder.AddAttribute(2, "style", Style);
            builder.OpenComponent<CascadingValue<C1Accordion>>(3);
            builder.AddAttribute(4, "Value", this);
            // IsFixed holds because the cascaded value is always this instance, so Blazor need not
            // track subscribers for changes.
            builder.AddAttribute(5, "IsFixed", true);
            builder.AddAttribute(6, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Items add themselves on initialization and remove themselves on dispose, and nothing
        /// checks for duplicates.
        /// </summary>
        internal void Register(AccordionItem item)
        {
            _items.Add(item);
        }

        internal void Unregister(AccordionItem item)
        {
            _items.Remove(item);
        }

        /// <summary>
        /// Applies <see cref="ExpandMode"/> when an item expands or collapses: in <see cref="ExpandMode.One"/> the other items
        /// collapse; in <see cref="ExpandMode.One"/> and <see cref="ExpandMode.Any"/> the last expanded item may not collapse.
        /// </summary>
        /// <returns><c>false</c> when the change is refused.</returns>
        internal bool OnItemExpandedChanged(AccordionItem item, bool isExpanded)
        {
            if (!isExpanded)
            {
                // A collapse always passes in Collapsible mode. Otherwise it needs another
                // expanded item, so in One or Any mode the last open item stays open.
                return ExpandMode == ExpandMode.Collapsible || _items.Any(i => i != item && i.IsExpanded);
            }
            if (ExpandMode == ExpandMode.One)
            {
                // The matches are copied first because each collapse below calls back into this
                // method. Those calls pass, since the triggering item's new value is already
                // stored and it counts as expanded.
                foreach (AccordionItem other in _items.Where(i => i != item && i.IsExpanded).ToList())
                {
                    other.IsExpanded = false;
                }
            }
            return true;
        }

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
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyPropertyEx.Register<C1Accordion, IEnumerable>(nameof(ItemsSource), null,
            null,
            delegate (C1Accordion c, IEnumerable o, IEnumerable n) { c.OnItemsSourceChangedProtected(o); },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ExpandMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandModeProperty =
            DependencyPropertyEx.Register<C1Accordion, ExpandMode>(nameof(ExpandMode), ExpandMode.Collapsible,
            null,
            delegate (C1Accordion c, ExpandMode o, ExpandMode n) { },
            null, false);

        /// <summary>
        /// Identifies the <see cref="ExpandIconStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandIconStyleProperty =
            DependencyPropertyEx.Register<C1Accordion, C1Style>(nameof(ExpandIconStyle), null,
            null,
            delegate (C1Accordion c, C1Style o, C1Style n) { },
            null, false);
    }
}
