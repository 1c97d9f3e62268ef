using com.evrivo.lib.parametrages.Back;
using com.evrivo.lib.parametrages.Front.Services;
using Example;
using Example.Components;
using Microsoft.Extensions.FileProviders;
using Radzen;

var builder = WebApplication.CreateBuilder(args);
// Serves Radzen's theme and script from the package when run from the sources, in any environment.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddRadzenComponents();
// The back-end is the stand-in mapped below into this same app, at the address of the settings.
builder.Services.AddScoped(_ => new ParameterFrontService(new HttpClient
{
    BaseAddress = new Uri(builder.Configuration["ParameterBackendUrl"]!)
}));
builder.Services.AddScoped<ParameterDialogService>();

var app = builder.Build();

app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath,
        "node_modules", "@fortawesome", "fontawesome-free")),
    RequestPath = "/fontawesome"
});
app.UseAntiforgery();

app.MapStaticAssets();
app.MapParameterBackend(Path.Combine(Path.GetTempPath(), "parametrages-documents"),
    typeof(Product), typeof(Category), typeof(Item));
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
