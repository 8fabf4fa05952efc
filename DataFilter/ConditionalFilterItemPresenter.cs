/*
 * Renders one editable condition row of a conditional data filter as a Blazor component. The row
 * has an operation drop-down menu, a value editor, a remove button and And/Or radio buttons.
 * Subclasses supply the menu tree through GetConditionMenuOptions, which is called once in
 * OnInitialized, and the value editor through GetValueFragment. The base class keeps the root menu
 * entry's Operation in step with the expression's current operation. Choosing an operation,
 * setting a value or picking And/Or writes into the row's CombinationExpression and then reapplies
 * the filter, either at once or through the filter's delayed path. After the first render the
 * component re-renders on the expression's PropertyChanged until FinalizeUI detaches it.
 */
#nullable disable
using C1.Blazor.Core;
using C1.Blazor.DataFilter.Resources;
using C1.Blazor.Menu;
using C1.CodeGeneration;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace C1.Blazor.DataFilter
{
    [C1Control]
    public partial class ConditionalFilterItemPresenter<T> : C1View, IFilterPresenter where T : ConditionalFilter
    {    
        /// <summary>
        /// The ConditionalFilter this row reads from and writes to; every handler below reaches it
        /// to find operation expressions, apply filtering and add or remove rows.
        /// </summary>
        [C1DependencyProperty]
        public T _filter = null;

        /// <summary>
        /// The combination expression edited by this row. It is looked up in the filter's
        /// CombinationExpressions list, so its position there decides the radio group name and
        /// whether And/Or appends a new row.
        /// </summary>
        [C1DependencyProperty]
        private CombinationExpression _expression = null;
        /// <summary>
        /// Helpers that each build a menu tree with exactly one root. The root shows the passed
        /// operation as the current choice, and its children are the operations the user can pick.
        /// </summary>
        private protected static class ConditionalFiltersMenuOptions
        {
            /// <summary>
            /// Six comparison operations under one root, the same set the numeric helper builds.
            /// For example, passing FilterOperation.LessThan gives a root labelled LessThan with
            /// Equal through LessThanOrEqual beneath it.
            /// </summary>
            public static HierarchicalConditionMenuOption[] GetTemporalFilterMenuOptions(FilterOperation operation)
            {
                return new[]
                {
                    new HierarchicalConditionMenuOption() { Operation = operation,
                        SubItems = new[]
                        {
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.Equal },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.NotEqual },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.GreaterThan },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.GreaterThanOrEqual },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.LessThan },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.LessThanOrEqual }
                        }    
                    }
                };
            }

            /// <summary>
            /// The root node's Operation starts as the caller's argument and is later overwritten
            /// whenever the user picks a child or the expression already holds a value.
            /// </summary>
            internal static HierarchicalConditionMenuOption[] GetNumericFilterMenuOptions(FilterOperation operation)
            {
                return new[]
                {
                    new HierarchicalConditionMenuOption()
                    { 
                        Operation = operation,
                        SubItems = new[]
                        {
                            new HierarchicalConditionMenuOption()
                            {
                                Operation = FilterOperation.Equal
                            },
                            new HierarchicalConditionMenuOption()
                            {
                                Operation = FilterOperation.NotEqual
                            },
                            new HierarchicalConditionMenuOption()
                            {
                                Operation = FilterOperation.GreaterThan
                            },
                            new HierarchicalConditionMenuOption()
                            {
                                Operation = FilterOperation.GreaterThanOrEqual
                            },
                            new HierarchicalConditionMenuOption()
                            {
                                Operation = FilterOperation.LessThan
                            },
                            new HierarchicalConditionMenuOption()
                            {
                                Operation = FilterOperation.LessThanOrEqual
                            }
                        }   
                    }
                };
            }    

            /// <summary>
            /// Text rows get five string operations and no ordering comparisons, so the children
            /// here never include GreaterThan or LessThan.
            /// </summary>
            internal static HierarchicalConditionMenuOption[] GetTextFilterMenuOptions(FilterOperation operation)
            {
                return new[]
                {
                    new HierarchicalConditionMenuOption() { Operation = operation,
                        SubItems = new[]
                        {
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.EqualText },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.NotEqualText },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.Contains },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.StartsWith },
                            new HierarchicalConditionMenuOption() { Operation = FilterOperation.EndsWith }
                        }    
                    }
                };
            }
        }

        /// <summary>
        /// Node type fed to C1Menu. The menu finds children through the property named in
        /// ChildItemsPaths, and top-level nodes are reported as master items in the item template.
        /// </summary>
        protected class HierarchicalConditionMenuOption
        {
            /// <summary>
            /// Settable so the root node can be relabelled in place to show the operation currently
            /// in effect.
            /// </summary>
            public FilterOperation Operation { get; set; }
            /// <summary>
            /// Null on leaf nodes; only roots carry child options in the trees built above.
            /// </summary>
            public HierarchicalConditionMenuOption[] SubItems { get; set; }
        }

        /// <summary>
        /// Pairs an operation with its localized title and the path geometry handed to C1PathIcon
        /// in the menu template.
        /// </summary>
        private class FilterOperationDescription
        {
            public FilterOperationDescription(string title, string pathIcon )
            {
                PathIcon = pathIcon;
                Title = title;
            }

            public string PathIcon { get; }

            public string Title { get; }

            /// <summary>
            /// This expression-bodied getter builds a fresh dictionary on every access, so each
            /// menu item render allocates all eleven entries. An operation not listed here makes
            /// the indexer in the item template throw KeyNotFoundException.
            /// </summary>
            public static Dictionary<FilterOperation, FilterOperationDescription> Data => new()
            {
                { FilterOperation.Equal, new FilterOperationDescription(Resources.Resources.Equal, "M0,3 L9,3 L9,4 L0,4 z M0,0 L9,0 L9,1 L0,1 z") },
                { FilterOperation.NotEqual, new FilterOperationDescription(Resources.Resources.NotEqual, "M7.4017529,0 L8.2238379,0.5693655 L6.1053042,3.628232 L9.1119194,3.628232 L9.1119194,4.628232 L5.4127164,4.628232 L4.0275412,6.628232 L9.1119194,6.628232 L9.1119194,7.628232 L3.3349528,7.628232 L0.82208443,11.256463 L0,10.687098 L2.1185329,7.628232 L0.11191942,7.628232 L0.11191942,6.628232 L2.8111207,6.628232 L4.1962962,4.628232 L0.11191942,4.628232 L0.11191942,3.628232 L4.8888841,3.628232 z") },
                { FilterOperation.GreaterThan, new FilterOperationDescription(Resources.Resources.GreaterThan, "M0.55020022,0 L7.9856791,5.0411739 L0.64353067,9.9105482 L0.083696708,8.9408865 L5.9971938,5.0190067 L0,0.95297456 z") },    
                { FilterOperation.GreaterThanOrEqual, new FilterOperationDescription(Resources.Resources.GreaterThanOrEqual, "M8.4145832,5.987 L8.9829979,6.9714007 L1.6804563,11.824 L1.1749984,10.818309 z M0.55018914,0 L7.9860001,5.0417147 L0.61127293,9.9330006 L0.35682535,9.4922562 L0.081100516,8.943634 L5.9975553,5.019547 L0,0.95301503 z") },
                { FilterOperation.LessThan, new FilterOperationDescription(Resources.Resources.LessThan, "M7.3424435,0 L7.9022999,0.96980381 L1.9885654,4.8922582 L7.9860001,8.9588861 L7.4357777,9.9120007 L0,4.8700876 z") },
                { FilterOperation.LessThanOrEqual, new FilterOperationDescription(Resources.Resources.LessThanOrEqual, "M0.56841469,5.9869995 L7.808001,10.818308 L7.3025432,11.823999 L0,6.9714003 z M8.4328108,0 L8.9829998,0.95301509 L2.9854431,5.0195465 L8.9018993,8.943634 L8.6261749,9.4922562 L8.371727,9.9330006 L0.99699783,5.0417142 z") },
                { FilterOperation.Contains, new FilterOperationDescription(Resources.Resources.Contains, "M3.5,0 L3.5310001,0.00049030781 L3.5310001,0 L9,0 L9,1.0000002 L8,1.0000002 L3.5310001,1 L3.5310001,1.0006859 L3.5,0.99999982 C2.1192882,0.99999994 1.0000001,2.119288 1.0000001,3.4999998 C1.0000001,4.8807116 2.1192882,6 3.5,6 L3.5310001,5.9993138 L3.5310001,6 L4,6 L8,6 L9,6 L9,7 L3.5310001,7 L3.5310001,6.9995098 L3.5,7 C1.5670034,7 -2.3179584E-08,5.4329967 2.5715952E-16,3.5 C-2.3179584E-08,1.5670035 1.5670034,1.7715826E-07 3.5,0 z") },
                { FilterOperation.StartsWith, new FilterOperationDescription(Resources.Resources.StartsWith,  "M421.88,431.427h56.614V390.54h-108.25v461.305h108.25v-40.888H421.88V431.427z M600.286,491.712      c-37.044,0-69.719,8.387-98.028,25.162v53.208c25.688-22.017,54.519-33.025,86.496-33.025c36.346,0,54.516,19.134,54.516,57.402      l-79.678,11.271c-58.363,8.387-87.544,37.918-87.544,88.591c0,23.59,7.425,42.549,22.365,56.877      c14.94,14.329,35.646,21.493,62.031,21.493c35.822,0,62.993-16.075,81.517-48.228h1.048v41.937h58.975V591.836      C701.983,525.087,668.083,491.712,600.286,491.712z M643.27,657.888c0,19.745-6.114,36.126-18.258,49.145      c-12.146,13.017-27.435,19.526-45.956,19.526c-13.63,0-24.55-3.625-32.677-10.877c-8.125-7.253-12.144-16.557-12.144-27.915      c0-15.552,4.368-26.429,13.194-32.632c8.823-6.203,22.017-10.441,39.488-12.713l56.353-7.862V657.888z M714.957,431.427h56.614      v379.53h-56.614v40.888h108.248V390.54H714.957V431.427z M1111.829,527.752c-19.135-24.027-45.651-36.04-79.551-36.04      c-40.015,0-70.419,17.823-91.213,53.47h-1.048V369.046H879.21v397.352h60.808v-38.792h1.048      c17.824,30.055,44.209,45.083,79.157,45.083c37.22,0,66.574-13.498,88.067-40.496c21.493-26.997,32.238-62.948,32.238-107.856      C1140.528,583.973,1130.962,551.777,1111.829,527.752z M1058.882,698.12c-12.843,17.562-30.535,26.342-53.076,26.342      c-19.221,0-35.076-6.814-47.571-20.444c-12.494-13.63-18.74-30.229-18.74-49.8v-33.287c0-23.066,6.597-42.287,19.788-57.664      c13.193-15.377,30.623-23.065,52.29-23.065c20.445,0,36.652,7.47,48.62,22.41c11.971,14.94,17.956,35.603,17.956,61.988      C1078.148,656.052,1071.728,680.56,1058.882,698.12z") },
                { FilterOperation.EndsWith, new FilterOperationDescription(Resources.Resources.EndsWith, "M626.75598,550.59198 C589.04999,550.59198 560.40198,567.38599 540.80701,600.97498 L539.82001,600.97498 L539.82001,435.008 L482.522,435.008 L482.522,809.422 L539.82001,809.422 L539.82001,772.87 L540.80701,772.87 C557.60199,801.19 582.46399,815.349 615.39301,815.349 C650.46399,815.349 678.125,802.63098 698.37598,777.19299 C718.62799,751.75403 728.75598,717.87701 728.75598,675.56201 C728.75598,637.52802 719.73999,607.19202 701.711,584.552 C683.68402,561.91199 658.69598,550.59198 626.75598,550.59198 z M651.82397,745.08502 C639.71997,761.63202 623.05103,769.90503 601.81,769.90503 C583.69897,769.90503 568.75598,763.48401 556.98297,750.64203 C545.21198,737.79901 539.32703,722.15802 539.32703,703.716 L539.32703,672.35101 C539.32703,650.61798 545.53998,632.505 557.97302,618.01703 C570.40503,603.52802 586.828,596.28302 607.24402,596.28302 C626.50897,596.28302 641.77899,603.32202 653.05701,617.39899 C664.33698,631.47601 669.97601,650.94702 669.97601,675.80798 C669.97699,705.44501 663.92603,728.53802 651.82397,745.08502 z M787.91229,889.93597 L889.91333,889.93597 L889.91333,851.40997 L836.56628,851.40997 L836.56628,493.789 L889.91333,493.789 L889.91333,455.26099 L787.91229,455.26099 L787.91229,889.93597 z M1071.0612,747.92499 C1052.7861,762.57898 1049.7051,769.90503 1029.1244,769.90503 C1004.5913,769.90503 985.03931,762.33301 970.46729,747.18402 C955.89734,732.03699 948.61029,711.37201 948.61029,685.19397 C948.61029,658.68402 956.34833,637.23999 971.82733,620.85699 C987.30328,604.47302 1007.1443,596.28302 1031.3474,596.28302 C1051.2711,596.28302 1070.0391,602.86902 1087.6591,616.04102 L1087.6591,562.69397 C1070.04,554.62701 1049.707,550.59198 1026.6564,550.59198 C985.16528,550.59198 952.02728,563.229 927.24829,588.50299 C902.46832,613.77698 890.07831,647.242 890.07831,688.89697 C890.07831,726.27301 901.60431,756.69202 924.65533,780.15503 C947.7063,803.61798 978.00232,815.34802 1015.5423,815.34802 C1043.2031,815.34802 1067.1591,809.50299 1087.41,797.81403 L1087.41,747.92499 z M1102.6733,455.26099 L1102.6733,493.789 L1156.0204,493.789 L1156.0204,851.40997 L1102.6733,851.40997 L1102.6733,889.93597 L1204.6724,889.93597 L1204.6724,455.26099 L1102.6733,455.26099 z")},
                { FilterOperation.EqualText, new FilterOperationDescription(Resources.Resources.EqualText, "M0,13.022498 L8.999999,13.022498 L8.999999,14.022498 L0,14.022498 z M0,10.022498 L8.999999,10.022498 L8.999999,11.022498 L0,11.022498 z M0.99300045,0 L7.9930005,0 L7.98488,2.1157303 L6.9866161,2.1157303 L6.9866161,1.0535448 L4.9941478,1.0535448 L4.9941478,7.0224996 L5.993001,7.0224996 L5.993001,8.0224991 L2.9930007,8.0224991 L2.9930007,7.0224996 L3.9958837,7.0224996 L3.9958837,1.0535448 L2.0034151,1.0535448 L2.0034151,2.1157303 L1.0051819,2.1157303 z") },
                { FilterOperation.NotEqualText, new FilterOperationDescription(Resources.Resources.NotEqualText, "M6.6919012,7.9999995 L7.8934965,7.9999995 L6.5250888,10.000083 L6.5207553,10.006417 L9,10.006417 L9,11.004813 L5.837677,11.004813 L4.4726472,12.999959 L4.4715219,13.001604 L9,13.001604 L9,14 L3.7884431,14 L2.4200928,15.999999 L1.218497,15.999999 L2.5868475,14 L0,14 L0,13.001604 L3.2699258,13.001604 L3.2710514,12.999959 L4.6360807,11.004813 L0,11.004813 L0,10.006417 L5.3191595,10.006417 L5.3234935,10.000083 z M0.99300045,0 L7.9930015,0 L7.9848809,2.1123357 L6.9866171,2.1123357 L6.9866171,1.0518543 L4.9941483,1.0518543 L4.9941483,7.0112324 L5.9930015,7.0112324 L5.9930015,8.0096273 L2.993001,8.0096273 L2.993001,7.0112324 L3.9958842,7.0112324 L3.9958842,1.0518543 L2.0034153,1.0518543 L2.0034153,2.1123357 L1.005182,2.1123357 z") }
            };
        }

        /// <summary>
        /// True only when the first child is an OperationExpression whose Value is not null. An
        /// empty Expressions list, or a nested CombinationExpression in first place, gives false.
        /// It drives the disabled state of the remove button and both radio buttons.
        /// </summary>
        protected bool IsExpressionHasValue => Expression.Expressions.Count > 0 && Expression.Expressions[0] is OperationExpression { Value: not null };

        /// <summary>
        /// True when any child is a nested CombinationExpression. Without one, neither radio button
        /// is rendered as checked, whatever FilterCombination holds.
        /// </summary>
        private bool IsExpressionHasCombinationExpression => Expression.Expressions.FirstOrDefault(item => item is CombinationExpression) != null;

        protected override void OnInitialized()
        {
            // The options are built before base initialization. OnParametersSet and the
            // item-selected handler index element 0, so an override must return at least one root
            // whenever those paths run.
            _menuOperations = GetConditionMenuOptions();
            base.OnInitialized();
        }

        protected override void OnParametersSet()
        {
            // The root label is updated only when the operation expression already has a value.
            // Otherwise it keeps the operation chosen in GetConditionMenuOptions.
            OperationExpression operationExpresionForView = Filter.FindOrCreateOperationExpression(Expression);

            if(operationExpresionForView.Value is null)
            {
                return;
            }

            _menuOperations[0].Operation = operationExpresionForView.FilterOperation;
        }

        public ConditionalFilterItemPresenter()
        {
            // Validates the library license on every construction, before any lifecycle method
            // runs.
            C1.Blazor.Core.LicenseManager.Validate();
        }

        /// <summary>
        /// Starts as an empty array rather than null so the field is never null before
        /// OnInitialized replaces it.
        /// </summary>
        protected HierarchicalConditionMenuOption[] _menuOperations = Array.Empty<HierarchicalConditionMenuOption>();

        /// <summary>
        /// Any property change on the expression schedules a re-render. It is attached in
        /// InitializeUI and detached in FinalizeUI.
        /// </summary>
        private void ExpressionsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
            => InvalidateView();

        /// <summary>
        /// Lets the owner detach the PropertyChanged handler through the interface without
        /// disposing the component.
        /// </summary>
        void IFilterPresenter.FinalizeUI()
        {
            FinalizeUI();
        }

        /// <summary>
        /// A null value clears every child of the row's expression. Otherwise the value is stored
        /// on the row's operation expression; for example, SetValue&lt;int&gt;(5) stores 5. Either
        /// way the filter is then reapplied, using the delay if one is set.
        /// </summary>
        private protected async Task SetValue<TExpressionValueType>(TExpressionValueType? value) where TExpressionValueType : struct
        {
            if (value is null)
            {
                Expression.ClearExpressions();
            }
            else 
            {
                Filter.FindOrCreateOperationExpression(Expression).Value = value;
            }
            await ApplyFilterWithDelay();
        }
        /// <summary>
        /// Thin wrapper so the PropertyChanged handler and subclasses share one re-render entry
        /// point.
        /// </summary>
        protected void InvalidateView()
        {
            Invalidate();
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals, one per call site, so Blazor's diffing can
            // match elements across renders even when conditional attributes are skipped.
            builder.OpenElement(sequence: 9, elementName: "div");

            if (!string.IsNullOrEmpty(Class))
            {
                builder.AddAttribute(sequence: 10, name: "class", value: Class);
            }

            // A three-column grid puts the menu, value editor and remove button in row one, while
            // the radio div is placed explicitly in row two. The caller's Style is appended after
            // the defaults so it can override them; a null Style adds nothing.
            builder.AddAttribute(sequence: 11, name: "style", value: "display: grid; grid-template-columns: auto auto auto; align-items: start; " + Style?.ToString());
            builder.OpenComponent<C1Menu>(sequence: 20);
            builder.AddAttribute(sequence: 21, name: "style", value: (C1Style)"justify-self: start;");
            builder.AddAttribute(sequence: 23, name: "OpenOnClick", value: true);
            // Tells C1Menu to read child nodes from HierarchicalConditionMenuOption.SubItems.
            builder.AddAttribute(sequence: 24, name: "ChildItemsPaths", value: "SubItems");
            builder.AddAttribute(sequence: 26, name: "ItemsSource", value: _menuOperations);

            builder.AddAttribute(
                sequence: 27,
                name: "ItemTemplate",
                value: (RenderFragment<C1MenuItem>)(
                (C1MenuItem mi) => (RenderFragment)(
                    (RenderTreeBuilder menubuilder) =>
                    {
                        // DataItem is the option node from _menuOperations or its SubItems; the
                        // cast relies on the menu only holding those nodes.
                        var operation = ((HierarchicalConditionMenuOption)mi.DataItem).Operation;
                        var description = FilterOperationDescription.Data[operation];

                        // The root shows only the title of the current operation. Children show an
                        // 18px path icon followed by the title.
                        if (mi.IsMaster)
                        {
                            menubuilder.AddMarkupContent(sequence: 30, markupContent: $"<span>{description.Title}</span>");
                        }
                        else
                        {
                            menubuilder.OpenElement(sequence: 31, "span");
                            menubuilder.OpenComponent<C1PathIcon>(sequence: 32);
                            menubuilder.AddAttribute(sequence: 33, name: "Style", value: (C1Style)"height: 18px; width: 18px; vertical-align: middle;");
                            menubuilder.AddAttribute(sequence: 34, name: "Data", value: description.PathIcon);
                            menubuilder.CloseComponent();
                            menubuilder.AddMarkupContent(sequence: 36, markupContent: $"<span style='margin-left: 12px; vertical-align: middle;'>{description.Title}</span>");
                            menubuilder.CloseElement();
                        }
                    }
                ))
            );


            // Selecting the root is ignored, since it only opens the submenu. ApplyFilterOperation
            // is started before the root label changes, so its synchronous part sets the
            // operation, or seeds a default value, before the label is updated and any delayed
            // filtering is awaited.
            builder.AddAttribute(
                37,
                "OnItemSelected",
                EventCallback.Factory.Create(
                    this,
                    new Func<C1MenuItem, Task>(async mi =>
                    {
                        if (mi.IsMaster) return;
                        var operation = ((HierarchicalConditionMenuOption)mi.DataItem).Operation;
                        var applying = ApplyFilterOperation(operation);
                        _menuOperations[0].Operation = operation;
                        await applying;
                    })));
            builder.CloseComponent();

            builder.OpenElement(sequence: 50, elementName: "div");
            builder.AddAttribute(sequence: 51, name: "style", value: "justify-self: end; margin-left: 16px;");
            builder.AddContent(sequence: 52, fragment: GetValueFragment());
            builder.CloseElement();
            builder.OpenComponent<C1Button>(sequence: 60);
            builder.AddAttribute(sequence: 61, name: "Style", value: (C1Style)"justify-self: end; margin-left: 16px; padding:0; height: 32px;");
            builder.AddAttribute(sequence: 62, name: "ChildContent", value: C1IconTemplate.Close.Invoke((C1Style)"height:24px; width: 24px; vertical-align: middle;"));
            builder.AddAttribute(sequence: 63, name: "Click", value: EventCallback.Factory.Create<MouseEventArgs>(
                this,
                new Action(
                    () =>
                    {
                        // Removes this row's expression from the filter and reapplies at once,
                        // bypassing any Delay.
                        Filter.RemoveCombinationExpression(Expression);
                        Filter.ApplyFilter(true);
                    })));
            // The remove button stays disabled until the row holds a value, matching the radio
            // buttons below.
            builder.AddAttribute(sequence: 64, name: "Disabled", value: !IsExpressionHasValue);

            if (IsExpressionHasValue)
            {
                builder.AddAttribute(sequence: 65, name: "TabIndex", value: 0);
            }
            builder.AddAttribute(sequence: 66, name: "Tag", value: "destroy");
            builder.AddAttribute(sequence: 67, name: "TabIndex", value: 0);
            builder.AddAttribute(sequence: 68, name: "Class", value: "btn btn-default");
            builder.CloseComponent();

            // The radio group name is the property name plus this row's index. For example,
            // "Price" at index 0 gives "Price0", so the And/Or pair is exclusive within a row
            // only. An expression not in the list yields index -1, giving "Price-1".
            string group = Filter.PropertyName + Filter.CombinationExpressions.IndexOf(Expression);

            builder.OpenElement(sequence: 80, elementName: "div");
            builder.AddAttribute(sequence: 81, name: "style", value: "grid-column-start: 1; grid-column-end: 2; grid-row-start: 2; grid-row-end: 3;");
            builder.OpenElement(sequence: 82, elementName: "label");
            builder.AddAttribute(sequence: 83, name: "style", value: "padding: 8px;");
            builder.OpenElement(sequence: 84, elementName: "input");
            builder.AddAttribute(sequence: 85, name: "style", value: "margin-right: 8px;");
            builder.AddAttribute(sequence: 86, name: "type", value: "radio");
            builder.AddAttribute(sequence: 87, name: "name", value: @group);
            // Picking And records the combination and either appends a new row or reapplies, as
            // decided in ConditionClick.
            builder.AddAttribute(sequence: 88, name: "onchange", value: EventCallback.Factory.Create(
                this,
                () => ConditionClick(FilterCombination.And)));
            // Checked only when a nested expression exists and the stored combination is And;
            // otherwise the radio renders unchecked.
            if (IsExpressionHasCombinationExpression && Expression.FilterCombination == FilterCombination.And)
            {
                builder.AddAttribute(sequence: 89, name: "checked", value: true);
            }
            builder.AddAttribute(sequence: 90, name: "tabindex", value: 0);

            // The radio is disabled until this row has a value, so rows cannot be combined before
            // their condition is set.
            if (!IsExpressionHasValue)
            {
                builder.AddAttribute(sequence: 91, name: "disabled", value: true);
            }
            builder.CloseElement();
            builder.AddContent(sequence: 92, textContent: Resources.Resources.And);
            builder.CloseElement();
            builder.OpenElement(sequence: 100, elementName: "label");
            builder.AddAttribute(sequence: 101, name: "style", value: "padding: 8px;");
            builder.OpenElement(sequence: 102, elementName: "input");
            builder.AddAttribute(sequence: 103, name: "style", value: "margin-right: 8px;");
            builder.AddAttribute(sequence: 104, name: "type", value: "radio");
            builder.AddAttribute(sequence: 105, name: "name", value: @group);
            // Same flow as the And radio, with FilterCombination.Or.
            builder.AddAttribute(sequence: 106, name: "onchange", value: EventCallback.Factory.Create(this, () =>
            {
                return ConditionClick(FilterCombination.Or);
            }));
            // Mirrors the And check, for Or.
            if (IsExpressionHasCombinationExpression && Expression.FilterCombination == FilterCombination.Or)
            {
                builder.AddAttribute(sequence: 107, name: "checked", value: true);
            }
            builder.AddAttribute(sequence: 108, name: "tabindex", value: 0);

            if (!IsExpressionHasValue)
            {
                builder.AddAttribute(sequence: 109, name: "disabled", value: true);
            }
            builder.CloseElement();
            builder.AddContent(sequence: 110, textContent: Resources.Resources.Or);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<RenderSynchronizer>(200);
            builder.CloseComponent();

        }

        /// <summary>
        /// Base rows have no operations; subclasses return a tree such as one built by
        /// ConditionalFiltersMenuOptions.
        /// </summary>
        protected virtual HierarchicalConditionMenuOption[] GetConditionMenuOptions()
        {
            return Array.Empty<HierarchicalConditionMenuOption>();
        }

        /// <summary>
        /// The default fragment renders nothing, leaving the middle grid column empty.
        /// </summary>
        protected virtual RenderFragment GetValueFragment()
        {
            return (RenderTreeBuilder builder) => { };
        }

        /// <summary>
        /// With a positive Delay, the task is kept in _ongoingFilteringTask so ConditionClick can
        /// wait for it. With zero or negative Delay, filtering runs synchronously and the field
        /// keeps its previous task.
        /// </summary>
        protected async Task ApplyFilterWithDelay()
        {
            if (Filter.Delay > TimeSpan.Zero)
            {
                _ongoingFilteringTask = Filter.ApplyFilterWithDelayAsync(true);
                await _ongoingFilteringTask;
            }
            else
            {
                Filter.ApplyFilter(true);
            }
        }

        /// <summary>
        /// The combination is stored first so both branches see it. On the last row, the code waits
        /// for any pending delayed filtering and then appends a new expression without reapplying.
        /// On any other row it reapplies the filter.
        /// </summary>
        private async Task ConditionClick(FilterCombination type)
        {
            Expression.FilterCombination = type;
            if (CanAdd())
            {
                await _ongoingFilteringTask;
                Filter.AddCombinationExpression();
            }
            else
                await ApplyFilterWithDelay();
        }

        /// <summary>
        /// True only for the last row. For example, with Count 3, index 2 gives true and index 0
        /// gives false. An expression absent from an empty list also gives true, since -1 equals
        /// -1.
        /// </summary>
        private bool CanAdd() => Filter.CombinationExpressions.Count - 1 == Filter.CombinationExpressions.IndexOf(Expression);

        /// <summary>
        /// Sets the chosen operation on the row's operation expression. An empty row is seeded with
        /// Filter.DefaultValue without filtering; a row that already has a value reapplies the
        /// filter.
        /// </summary>
        protected async Task ApplyFilterOperation(FilterOperation operation)
        {
            var operationExpresion = Filter.FindOrCreateOperationExpression(Expression);
            operationExpresion.FilterOperation = operation;

            if(operationExpresion.Value is null)
            {
                operationExpresion.Value = Filter.DefaultValue;
            }
            else
            {
                await ApplyFilterWithDelay();
            }
        }

        /// <summary>
        /// Records whether InitializeUI ran, so Dispose detaches the handler only after it was
        /// attached.
        /// </summary>
        private bool IsUIInitialized { get; set; } = false;

        /// <summary>
        /// Starts as a completed task, so awaiting it before any delayed filtering has run returns
        /// immediately.
        /// </summary>
        private Task _ongoingFilteringTask = Task.CompletedTask;

        /// <summary>
        /// The handler is attached after the first render only, so repeated renders never subscribe
        /// twice.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if(firstRender)
            {
                IsUIInitialized = true;
                InitializeUI();
            }
        }

        /// <summary>
        /// Detaching happens once, on a managed dispose, and only if InitializeUI ran. The base
        /// Dispose is called every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing && IsUIInitialized)
                {
                    FinalizeUI();
                    IsUIInitialized = false;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Subscribes to whichever Expression is set at first render. FinalizeUI detaches from the
        /// Expression it finds at that later time.
        /// </summary>
        private void InitializeUI()
        {
            Expression.PropertyChanged += ExpressionsOnPropertyChanged;
        }

        /// <summary>
        /// Removes the handler added in InitializeUI; it is called from Dispose and through
        /// IFilterPresenter.FinalizeUI.
        /// </summary>
        private void FinalizeUI()
        {
            Expression.PropertyChanged -= ExpressionsOnPropertyChanged;
        }
    }
}
