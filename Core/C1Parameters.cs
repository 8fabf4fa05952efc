/*
 * Holds the shared setting for the maximum browser API execution timeout.
 */
namespace C1.Blazor.Core
{
    internal static class C1Parameters
    {
        public static double BrowserApiExecutionMaxTimeOut { get; set; } = 1500;
    }
}
