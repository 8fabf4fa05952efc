/*
 * Hosts the App component with interactive server rendering, static files and antiforgery checks.
 */
using C1.Blazor.Example.Components;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

// Serves static assets from referenced libraries, even outside the Development environment.
builder.WebHost.UseStaticWebAssets();
var app = builder.Build();
app.UseStaticFiles();
app.UseAntiforgery();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
