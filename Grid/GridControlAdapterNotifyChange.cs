/*
 * Immutable record of one change to a grid's rows or columns: which kind of change, where it
 * starts, how many items it covers, and whether it is visible or animated. The private constructor
 * and private setters mean an instance can only come from the static factories and cannot change
 * afterwards. Each factory fills only the fields that matter for its action, and every other
 * number stays 0 and every other flag false. GridControlEditHandler builds a Dimension change
 * through CreateDimensionChange when an edit ends.
 */
using System;
using System.Collections.Generic;

namespace C1.Blazor.Grid
{
    public class GridControlAdapterNotifyChange
    {
        /// <summary>
        /// Private, so instances come only from the Create methods below.
        /// </summary>
        private GridControlAdapterNotifyChange() { }

        public GridControlAdapterNotifyChangeAction Action { get; private set; }

        public bool IsVisible { get; private set; }

        public bool IsAnimated { get; private set; }

        public int NewItemsCount { get; private set; }

        public int NewStartingIndex { get; private set; }

        public int OldItemsCount { get; private set; }

        public int OldStartingIndex { get; private set; }

        /// <summary>
        /// Only the New* fields are set, so OldStartingIndex and OldItemsCount stay 0 for an add.
        /// </summary>
        public static GridControlAdapterNotifyChange CreateAddChange(int newStartingIndex, int count, bool isAnimated) =>
            new GridControlAdapterNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Add,
                IsAnimated = isAnimated,
                NewStartingIndex = newStartingIndex,
                NewItemsCount = count
            };

        /// <summary>
        /// Only the Old* fields are set, since removed items exist only at their former position.
        /// </summary>
        public static GridControlAdapterNotifyChange CreateRemoveChange(int oldStartingIndex, int count, bool isAnimated) =>
            new GridControlAdapterNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Remove,
                IsAnimated = isAnimated,
                OldStartingIndex = oldStartingIndex,
                OldItemsCount = count
            };

        /// <summary>
        /// Old and new positions share one start index, and the counts may differ, e.g. (4, 2, 3)
        /// replaces rows 4..5 with rows 4..6; IsAnimated is never set here, so it stays false.
        /// </summary>
        public static GridControlAdapterNotifyChange CreateReplaceChange(int startingIndex, int oldItemsCount, int newItemsCount) =>
            new GridControlAdapterNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Replace,
                OldStartingIndex = startingIndex,
                NewStartingIndex = startingIndex,
                OldItemsCount = oldItemsCount,
                NewItemsCount = newItemsCount
            };

        /// <summary>
        /// The same count goes into both OldItemsCount and NewItemsCount because moved items keep
        /// their number.
        /// </summary>
        public static GridControlAdapterNotifyChange CreateMoveChange(int oldStartingIndex, int newStartingIndex, int count, bool isAnimated) =>
            new GridControlAdapterNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Move,
                IsAnimated = isAnimated,
                OldStartingIndex = oldStartingIndex,
                NewStartingIndex = newStartingIndex,
                OldItemsCount = count,
                NewItemsCount = count
            };

        /// <summary>
        /// Carries only the action: both indexes, both counts and both flags keep their defaults.
        /// </summary>
        public static GridControlAdapterNotifyChange CreateResetChange() =>
            new GridControlAdapterNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Reset
            };

        /// <summary>
        /// The affected span is stored in the New* fields; IsVisible tells whether those items are
        /// being shown or hidden.
        /// </summary>
        public static GridControlAdapterNotifyChange CreateVisibilityChange(int startingIndex, int count, bool isVisible, bool isAnimated) =>
            new GridControlAdapterNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Visibility,
                IsAnimated = isAnimated,
                IsVisible = isVisible,
                NewStartingIndex = startingIndex,
                NewItemsCount = count
            };

        /// <summary>
        /// Count defaults to 1, so CreateDimensionChange(5) yields NewStartingIndex 5 and
        /// NewItemsCount 1.
        /// </summary>
        public static GridControlAdapterNotifyChange CreateDimensionChange(int index, int count = 1) =>
            new GridControlAdapterNotifyChange()
            {
                Action = GridControlAdapterNotifyChangeAction.Dimension,
                NewStartingIndex = index,
                NewItemsCount = count
            };
    }
}
