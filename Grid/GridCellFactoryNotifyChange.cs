using System;
using System.Collections.Generic;
using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a change notification to <see cref="GridCellFactory"/>.
    /// </summary>
    public class GridCellFactoryNotifyChange
    {
        /// <summary>
        /// The constructor is private, so instances only come from the Create methods below. Each
        /// sets just the fields its action uses, and every other index, count or flag stays at its
        /// default of zero or false.
        /// </summary>
        private GridCellFactoryNotifyChange()
        {
        }

        /// <summary>
        /// Gets the change action.
        /// </summary>
        public GridControlAdapterNotifyChangeAction Action { get; private set; }

        /// <summary>
        /// Gets the row/column type.
        /// </summary>
        public GridRowColType Type { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a row/column is visible.
        /// </summary>
        public bool IsVisible { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a change is allowed to animate.
        /// </summary>
        public bool IsAnimated { get; private set; }

        /// <summary>
        /// Gets a new item count.
        /// </summary>
        public int NewItemsCount { get; private set; }

        /// <summary>
        /// Gets a new starting index.
        /// </summary>
        public int NewStartingIndex { get; private set; }

        /// <summary>
        /// Gets a old item count.
        /// </summary>
        public int OldItemsCount { get; private set; }

        /// <summary>
        /// Gets a old starting index.
        /// </summary>
        public int OldStartingIndex { get; private set; }

        /// <summary>
        /// Creates a add change.
        /// </summary>
        public static GridCellFactoryNotifyChange CreateAddChange(GridRowColType type, int newStartingIndex, int count, bool isAnimated)
        {
            return new GridCellFactoryNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Add,
                IsAnimated = isAnimated,
                Type = type,
                NewStartingIndex = newStartingIndex,
                NewItemsCount = count,
            };
        }

        /// <summary>
        /// Creates a remove change.
        /// </summary>
        public static GridCellFactoryNotifyChange CreateRemoveChange(GridRowColType type, int oldStartingIndex, int count, bool isAnimated)
        {
            return new GridCellFactoryNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Remove,
                IsAnimated = isAnimated,
                Type = type,
                OldStartingIndex = oldStartingIndex,
                OldItemsCount = count,
            };
        }

        /// <summary>
        /// Creates a replace change.
        /// </summary>
        public static GridCellFactoryNotifyChange CreateReplaceChange(GridRowColType type, int startingIndex, int oldItemsCount, int newItemsCount)
        {
            var change = new GridCellFactoryNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Replace,
                Type = type,
            };
            // A replace shares one starting index for the old and new spans, but the counts may
            // differ. For example, 2 items replaced by 3 at index 5 gives Old 5/2 and New 5/3.
            // IsAnimated is never set here, so it stays false.
            change.OldStartingIndex = change.NewStartingIndex = startingIndex;
            change.OldItemsCount = oldItemsCount;
            change.NewItemsCount = newItemsCount;
            return change;
        }

        /// <summary>
        /// Creates a move change.
        /// </summary>
        public static GridCellFactoryNotifyChange CreateMoveChange(GridRowColType type, int oldStartingIndex, int newStartingIndex, int count, bool isAnimated)
        {
            // A move never changes the item count, so both counts carry the same value and only
            // the starting index differs.
            return new GridCellFactoryNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Move,
                IsAnimated = isAnimated,
                Type = type,
                OldStartingIndex = oldStartingIndex,
                NewStartingIndex = newStartingIndex,
                OldItemsCount = count,
                NewItemsCount = count,
            };
        }

        /// <summary>
        /// Creates a reset change.
        /// </summary>
        public static GridCellFactoryNotifyChange CreateResetChange(GridRowColType type)
        {
            // A reset carries no index or count; all of them stay zero.
            return new GridCellFactoryNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Reset,
                Type = type,
            };
        }

        /// <summary>
        /// Creates a visibility change.
        /// </summary>
        public static GridCellFactoryNotifyChange CreateVisibilityChange(GridRowColType type, int startingIndex, int count, bool isVisible, bool isAnimated)
        {
            // Visibility reports its span through the New* fields only; the Old* fields stay zero.
            return new GridCellFactoryNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Visibility,
                IsAnimated = isAnimated,
                Type = type,
                IsVisible = isVisible,
                NewStartingIndex = startingIndex,
                NewItemsCount = count,
            };
        }
        
        /// <summary>
        /// Creates a dimension change.
        /// </summary>
        public static GridCellFactoryNotifyChange CreateDimensionChange(GridRowColType type, int index)
        {
            // A dimension change always covers exactly one row or column, the one at index.
            return new GridCellFactoryNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Dimension,
                Type = type,
                NewStartingIndex = index,
                NewItemsCount = 1,
            };
        }
    }
}
