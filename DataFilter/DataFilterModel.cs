/*
 * Connects a data source to the filter model and saves or loads filter expressions as XML. Setting
 * ItemSources turns binding-list views and DataTables into data collections, passes any other
 * enumerable through unchanged, and then reapplies the filter expression against the new
 * collection. DataRow items are read by column name rather than by reflection. The data
 * collection's virtualization state decides which filter initializer is built.
 */
using C1.DataCollection;
using C1.DataCollection.BindingList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace C1.Blazor.DataFilter
{
    internal class DataFilterModel : DataFilterModelBase
    {
        #region private field
        /// <summary>
        /// Holds the object exactly as the caller supplied it. The base ItemsSource may hold a
        /// wrapped data collection instead.
        /// </summary>
        private object _itemsSource = null;
        #endregion

        /// <summary>
        /// A DataRow exposes its columns through its indexer, not as CLR properties, so the value
        /// is looked up in the column whose name matches the property.
        /// </summary>
        protected override object GetItemValue(PropertyInfo pi, object item)
        {
            if (item is DataRow dr)
            {
                return dr[pi.Name];
            }
            return base.GetItemValue(pi, item);
        }

        #region properties
        /// <summary>
        /// Gets or sets the data source - either a C1BindingListDataCollection, DataTable or IEnumerable collection.
        /// </summary>
        public object ItemSources
        {
            get => _itemsSource;
            set
            {
                // The check compares references, so assigning the same object again skips the
                // rewrap and the expression refresh, while a different but equal collection still
                // triggers both.
                if (!object.ReferenceEquals(value, _itemsSource))
                {
                    _itemsSource = value;
                    SetItemSource(_itemsSource);
                }
            }
        }
        #endregion

        #region methods
        internal void SetItemSource(object source)
        {
            // A binding-list view is also enumerable, so it must be matched here first to be
            // wrapped rather than passed through as a plain enumerable.
            if (source is IBindingListView ibl)
            {
                this.ItemsSource = ibl.AsDataCollection();
            }
            else if (source is DataTable dt)
            {
                ItemsSource = dt.AsDataCollection();
            }else if(source is IEnumerable enumerable)
            {
                ItemsSource = enumerable;
            }
            else
            {
                // Null, or any other object that is not enumerable, clears the source.
                ItemsSource = null;
            }
            // This runs only after ItemsSource has been replaced, so it works against the new
            // collection.
            SetExpressionsFromFilterExpression();
        }

        protected override FilterInitializerBase GetFilterInitializer(PropertyDescriptor property)
        {
            // The flag is true only when the collection supports virtualization and is
            // virtualizing right now.
            return new FilterInitializer(property, ItemsSource is DataCollection.ISupportVirtualization svc && svc.IsVirtualizing);
        }

        /// <summary>
        /// Deserializes FilterExpressions from an XML.
        /// </summary>
        /// <param name="xmlContent">A string containing the serialized representation of <see cref="FilterExpression"/> to deserialize.</param>
        public void DeserializeFilterExpression(string xmlContent)
        {
            // These extra types must match the list used in SerializeFilterExpression, or the
            // derived expression elements cannot be read back.
            Type[] extraTypes = new Type[] { typeof(object[]), typeof(OperationExpression), typeof(CombinationExpression), typeof(TextExpression) };
            XmlSerializer ser = new XmlSerializer(typeof(List<Expression>), extraTypes);
            List<Expression> exps = new();
            using (StringReader stringReader = new StringReader(xmlContent))
            {
                exps = (List<Expression>)ser.Deserialize(stringReader);
            }
            SetExpressions(exps);
        }

        /// <summary>
        /// Serializes a FilterExpressions to an XML.
        /// </summary>
        /// <returns>
        /// A string containing the serialized representation of <see cref="FilterExpression"/>.
        /// </returns>
        public string SerializeFilterExpression()
        {
            // Each property may have at most one filter, because expressions are written without
            // their owner. For example, filters on A, A and B give 3 filters but 2 groups, so the
            // method throws before writing anything.
            if (Filters.Count != Filters.GroupBy(x => x.PropertyName).Count()) { throw new InvalidOperationException(Resources.Resources.False); }
            Type[] extraTypes = new Type[] { typeof(object[]), typeof(OperationExpression), typeof(CombinationExpression), typeof(TextExpression) };
            XmlSerializer ser = new XmlSerializer(typeof(List<Expression>), extraTypes);
            // Expressions are written in the same order as Filters.
            List<Expression> expressions = Filters.Select(x => x.Expression).ToList();
            using (StringWriter textWriter = new StringWriter())
            {
                ser.Serialize(textWriter, expressions);
                return textWriter.ToString();
            }
        }
        #endregion
    }
}
