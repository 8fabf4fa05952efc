using Bunit;

namespace C1.Blazor.Tests;

/// <summary>
/// bUnit context the tests render in: JS interop answers in loose mode, as no browser runs here.
/// </summary>
public abstract class C1TestContext : BunitContext
{
    static C1TestContext()
    {
        // the machine may be busy: give renders more time than bUnit's default second
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
    }

    /// <summary>
    /// Set for each test context, so every test starts in loose mode with its own recorded
    /// invocations.
    /// </summary>
    protected C1TestContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
    }
}
