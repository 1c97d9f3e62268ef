using Bunit;
using com.evrivo.lib.parametrages.Back;
using com.evrivo.lib.parametrages.Back.Enum;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;
using System.Net;

namespace Parametrages.Tests;

[ParameterEntity(Addable = true, Deletable = true)]
public class Category : IParametrable
{
    public string Id { get; set; }

    [ParameterColumn("Nom", EParameterType.Text)]
    public string Name { get; set; }
}

[ParameterEntity(Addable = true, Deletable = true)]
public class Item : IParametrable
{
    public string Id { get; set; }

    [ParameterColumn("Nom", EParameterType.Text)]
    public string Name { get; set; }

    [ParameterColumn("Catégorie", EParameterType.Entity, Target = typeof(Category))]
    public string CategoryId { get; set; }

    [ParameterColumn("Couleur", EParameterType.Color)]
    public string Color { get; set; }

    [ParameterColumn("Date", EParameterType.Date)]
    public DateTime? Date { get; set; }

    [ParameterColumn("Actif", EParameterType.CheckBox)]
    public bool Active { get; set; }

    [ParameterColumn("Document", EParameterType.Doc, DocTypes = ".txt")]
    public string Document { get; set; }
}

/// <summary>
/// Not the child of anything, and read-only
/// </summary>
public class Orphan : IParametrable
{
    public string Id { get; set; }

    [ParameterColumn("Nom", EParameterType.Text)]
    public string Name { get; set; }
}

/// <summary>
/// Passes requests on to the back-end, or answers 500 once Fail is set
/// </summary>
public class FailingHandler(HttpMessageHandler inner) : DelegatingHandler(inner)
{
    public bool Fail { get; set; }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        => Fail ? Task.FromResult(new HttpResponseMessage(HttpStatusCode.InternalServerError)) : base.SendAsync(request, cancellationToken);
}

/// <summary>
/// bUnit context wired as a host app wires the library: Radzen, the two services, and the
/// back-end stand-in on a TestServer.
/// </summary>
public class ParameterTestContext : BunitContext
{
    public WebApplication Server { get; }

    public ParameterFrontService Front { get; }

    public FailingHandler Handler { get; }

    public IRenderedComponent<RadzenDialog> Dialogs { get; }

    public string DocumentFolder { get; } = Path.Combine(Path.GetTempPath(), "parametrages-tests", Guid.NewGuid().ToString("N"));

    public ParameterTestContext()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        Server = builder.Build();
        Server.MapParameterBackend(DocumentFolder, typeof(Category), typeof(Item), typeof(Orphan));
        Server.StartAsync().GetAwaiter().GetResult();

        var testServer = Server.GetTestServer();
        Handler = new FailingHandler(testServer.CreateHandler());
        Front = new ParameterFrontService(new HttpClient(Handler) { BaseAddress = testServer.BaseAddress });
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddRadzenComponents();
        Services.AddSingleton(Front);
        Services.AddScoped<ParameterDialogService>();
        Dialogs = Render<RadzenDialog>();
    }

    public T Seed<T>(T entity) => Front.Save(entity).GetAwaiter().GetResult();

    /// <summary>
    /// Clicks the first element that matches and holds the text, once it shows; found and clicked in
    /// one dispatch, so that a render of the grid's reload in between can't leave a stale handler.
    /// </summary>
    public static void Click<TComponent>(IRenderedComponent<TComponent> cut, string selector, string text = "")
        where TComponent : IComponent
    {
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(selector), e => e.TextContent.Contains(text)));
        cut.InvokeAsync(() => cut.FindAll(selector).First(e => e.TextContent.Contains(text)).Click()).Wait();
    }

    /// <summary>
    /// The first cell of each row: the name
    /// </summary>
    public static List<string> Names<TComponent>(IRenderedComponent<TComponent> grid) where TComponent : IComponent
        => grid.FindAll("tbody tr td:first-child").Select(td => td.TextContent.Trim()).ToList();

    /// <summary>
    /// Types into the first text editor of the open dialog
    /// </summary>
    public void TypeInDialog(string text)
    {
        Dialogs.WaitForElement("input.input");
        Dialogs.InvokeAsync(() =>
        {
            var input = Dialogs.Find("input.input");
            input.Input(text);
            input.KeyUp(new KeyboardEventArgs());
        }).Wait();
    }

    protected override void Dispose(bool disposing)
    {
        Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        base.Dispose(disposing);
    }
}
