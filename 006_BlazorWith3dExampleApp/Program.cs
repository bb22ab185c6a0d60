using BlazorWith3d.ExampleApp.Components;

var builder = WebApplication.CreateBuilder(args);
// Serves the parts' wwwroot files from the build output in every environment, not only Development.
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
