/*
 * Lists a component's children by delegating to C1View.GetChildren with the same flags; any other
 * component yields an empty sequence.
 */
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace C1.Blazor.Core
{
    internal static class ComponentBaseEx
    {
        internal static IEnumerable<ComponentBase> GetChildren(this ComponentBase view, bool includeSelf = true, bool recursive = true)
        {
            if (!(view is C1View))
            {
                // As an iterator, this check runs when enumeration starts, not when the method is
                // called.
                yield break;
            }
            foreach (var child in (view as C1View).GetChildren(includeSelf, recursive))
            {
                yield return child;
            }
        }
    }
}
