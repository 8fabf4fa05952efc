using System;
using System.Collections.Generic;
using C1.Blazor.Core;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Grid
{
    /// <summary>
    /// Represents a <see cref="GridCellFactory"/> which allows to wrap another one.
    /// It simply delegates all calls to internal <see cref="GridCellFactory"/>.
    /// </summary>
    public class GridWrapCellFactory : GridCellFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridWrapCellFactory"/> class.
        /// </summary>
        /// <param name="cellFactory">Wrapped <see cref="GridCellFactory"/>.</param>
        public GridWrapCellFactory(GridCellFactory cellFactory) : base()
        {
            // cellFactory must not be null, because Parent is set on it right away.
            InnerFactory = cellFactory;
            // The inner factory's Parent points back to this wrapper.
            InnerFactory.Parent = this;
        }

        /// <summary>
        /// Gets the wrapped <see cref="GridCellFactory"/>.
        /// </summary>
        public GridCellFactory InnerFactory { get; private set; }

        /// <summary>
        /// Checks whether a <see cref="GridCellFactory"/> is contained inside.
        /// It will delegate the call to internal <see cref="GridCellFactory"/>.
        /// </summary>
        protected internal override bool Contains(GridControlAdapter cellFactory)
        {
            // True for the wrapper itself. Otherwise the question goes down the inner chain, which
            // can pass through nested wrappers.
            if (this != cellFactory)
                return InnerFactory?.Contains(cellFactory) ?? false;
            return true;
        }

        /// <summary>
        /// Gets cell css classes.
        /// It will delegate the call to internal <see cref="GridCellFactory"/>.
        /// </summary>
        public override IEnumerable<string> GetCellCssClasses(GridCellType cellType, GridCellRange range, C1Thickness internalBorders)
        {
            // Every member passes its arguments through unchanged; a derived wrapper overrides
            // only what it needs to alter.
            return InnerFactory.GetCellCssClasses(cellType, range, internalBorders);
        }

        /// <summary>
        /// Prepares cell style.
        /// It will delegate the call to internal <see cref="GridCellFactory"/>.
        /// </summary>
        public override void PrepareCellStyle(GridCellType cellType, GridCellRange range, C1Style style, C1Thickness internalBorders)
        {
            InnerFactory.PrepareCellStyle(cellType, range, style, internalBorders);
        }

        /// <summary>
        /// Gets a cell content fragment.
        /// It will delegate the call to internal <see cref="GridCellFactory"/>.
        /// </summary>
        public override RenderFragment GetCellContentRenderFragment(GridCellType cellType, GridCellRange range)
        {
            return InnerFactory.GetCellContentRenderFragment(cellType, range);
        }

        /// <summary>
        /// Checks whether a cell can be edited.
        /// It will delegate the call to internal <see cref="GridCellFactory"/>.
        /// </summary>
        public override bool AllowEditing(GridCellRange range)
        {
            return InnerFactory.AllowEditing(range);
        }

        /// <summary>
        /// Gets a cell editor fragment.
        /// It will delegate the call to internal <see cref="GridCellFactory"/>.
        /// </summary>
        protected internal override RenderFragment GetCellEditorFragment(GridCellRange range, Action<ComponentBase> editorCreated)
        {
            // Returns null if there is no inner factory.
            return InnerFactory?.GetCellEditorFragment(range, editorCreated);
        }

        /// <summary>
        /// Notifies about editing ended.
        /// It will delegate the call to internal <see cref="GridCellFactory"/>.
        /// </summary>
        public override void OnEditEnded(GridCellRange range, ComponentBase editor, bool editCancelled)
        {
            InnerFactory.OnEditEnded(range, editor, editCancelled);
        }
    }
}
