/*
 * Holds the children of a menu or menu item and can populate them from any enumerable source.
 * Elements that are already C1MenuItem are adopted; other elements are wrapped in a new C1MenuItem
 * that keeps the element as DataItem, reads its header through a display path and builds its
 * children recursively through a child path. The resulting items are exposed through a cache keyed
 * by data item.
 */
using C1.Blazor.Core;
using C1.DataCollection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace C1.Blazor.Menu
{
    /// <summary>
    /// Represents the collection of the <see cref="C1MenuItem"/> objects.
    /// </summary>
    public class MenuItemsCollection : C1DataCollectionList<C1MenuItem>
    {
        internal C1MenuList MenuList { get; }

        internal MenuItemsCollection(C1MenuList menuList) : base(null)
        {
            MenuList = menuList;
        }

        /// <summary>
        /// Gets or sets a <see cref="C1MenuItem"/> object for which this object is a child element.
        /// </summary>
        public C1MenuItem Parent { get; internal set; }

        /// <inheritdoc/>
        protected override IDataCollection<C1MenuItem> DataCollection => new ObservableCollection<C1MenuItem>().ToDataCollection();

        internal void CreateMenu(IEnumerable itemsSource, IEnumerable<string> childItemsPaths, IEnumerable<string> displayMemberPaths, IValueConverter converter)
        {
            // The select collection produces a menu item for a source element from its index.
            var itemList = new C1SelectDataCollection<object, C1MenuItem>(
                itemsSource, 
                (source, index) =>
            {
                var item = source[index];
                if (item is C1MenuItem mi)
                {
                    mi.ParentCollection = this;
                    return mi;
                }

                mi = new C1MenuItem
                {
                    DataItem = item,
                    ParentCollection = this
                };


                // A null displayMemberPaths passes a null path to GetPropertyValue.
                mi.Header = item.GetPropertyValue<string>(displayMemberPaths?.FirstOrDefault(), converter);
                var childPath = childItemsPaths.FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(childPath))
                {
                    var childData = item.GetPropertyValue<IEnumerable>(childPath);
                    // Each level consumes one path until only one remains, which then applies to
                    // all deeper levels; for example, ["Items","Children"] passes ["Children"] to
                    // the children and to every level after that.
                    mi.MenuItems.CreateMenu(childData, childItemsPaths.Count() > 1 ? childItemsPaths.Skip(1) : childItemsPaths, displayMemberPaths.Count() > 1 ? displayMemberPaths.Skip(1) : displayMemberPaths, converter);
                    mi.MenuItems.Parent = mi;
                }

                return mi;
            });
            // The cache key is the source data item, or the menu item itself when the source
            // supplied C1MenuItem objects directly.
            SetSource(new C1CacheDataCollection<C1MenuItem>(itemList, mi => mi.DataItem ?? mi as object));
        }
    }
}
