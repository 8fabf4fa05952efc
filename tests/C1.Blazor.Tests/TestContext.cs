using Bunit;

namespace C1.Blazor.Tests;

/// <summary>
/// bUnit context the tests render in: JS interop answers in loose mode, as no browser runs here.
/// </summary>
public abstract class C1TestContext : BunitContext
{
    protected C1TestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
    }
}
