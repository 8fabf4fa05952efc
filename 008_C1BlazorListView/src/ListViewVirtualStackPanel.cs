using C1.Blazor.Core;
using C1.DataCollection;
using Microsoft.AspNetCore.Components;

namespace C1.Blazor.ListView
{
}
