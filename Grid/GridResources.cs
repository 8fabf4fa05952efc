/*
 * Exposes the inherited grid resources under this name, adding no members.
 */
namespace C1.Blazor.Grid
{
    public class GridResources : C1.Blazor.Grid.Resources.Resources
    {
        public GridResources()
            : base()
        {
        }
    }
}
