using System;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.Core
{
    /// <summary>
    /// This is a base class for component behavior.       
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class C1Behavior<T>: ComponentBase, IDisposable where T: ComponentBase
    {
        /// <summary>
        /// Attaches the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void Attach(T view)
        {
            OnAttachedTo(view);
        }
        /// <summary>
        /// Detaches the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void Detach(T view)
        {
            OnDetachingFrom(view);
        }

        /// <summary>
        /// Should be implemented in derived classes.
        /// </summary>
        /// <param name="view"></param>
        protected virtual void OnAttachedTo(T view)
        {
        }
        /// <summary>
        /// Should be implemented in derived classes.
        /// </summary>
        /// <param name="view"></param>
        protected virtual void OnDetachingFrom(T view)
        {
        }

        /// <summary>
        /// Comes from an enclosing cascading value of type T; with none it stays null, and Attach
        /// and Detach receive null.
        /// </summary>
        [CascadingParameter]
        protected T AssociatedObject { get; set; }

        /// <summary>
        /// Runs after the first parameters, the cascading one included, have been set.
        /// </summary>
        protected override void OnInitialized()
        {
            Attach(AssociatedObject);
        }

        /// <summary>
        /// The renderer calls this when the component leaves the tree, so this detach pairs with
        /// the attach in OnInitialized.
        /// </summary>
        public void Dispose()
        {
            Detach(AssociatedObject);
        }
    }
}
