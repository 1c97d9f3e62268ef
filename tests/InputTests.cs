/*
 * Renders one ParameterInputFactory<Item> editor per column, looked up in the header the back-end
 * returns and bound to the shared record, then checks what each editor writes into Item. Text and
 * check box are driven by DOM events, while colour and date are driven through their Radzen
 * callbacks. The entity dropdown lists seeded categories, and the document editor takes the answer
 * of a real upload to the test server. Further tests cover the dialog on a failed upload and the
 * exception for a type with no editor.
 */
using System.Net.Http.Headers;
using Bunit;
using Microsoft.AspNetCore.TestHost;
using com.evrivo.lib.parametrages.Back.Enum;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Components.Inputs;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;

namespace Parametrages.Tests;

/// <summary>
/// Each editor, as the edit dialog builds it through ParameterInputFactory, writes into the record
/// </summary>
public class InputTests : ParameterTestContext
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from an empty Item and
    /// values written by one editor never reach another test.
    /// </summary>
    private readonly ParameterEntityData<Item> _record = new();

    /// <summary>
    /// Columns are matched by displayed title, not property name; Single throws when the title
    /// matches no column or several.
    /// </summary>
    private IRenderedComponent<ParameterInputFactory<Item>> RenderEditor(string columnName)
    {
        var column = Front.GetParameterHeaderData<Item>().Result.EntityHeaders.Single(c => c.Name == columnName);
        return Render<ParameterInputFactory<Item>>(p => p.Add(x => x.EntityData, _record).Add(x => x.HeaderData, column));
    }

    /// <summary>
    /// Raises ValueChanged and then Change with the same value on the renderer's dispatcher, in
    /// place of driving the picker's own markup.
    /// </summary>
    private static Task Raise<TValue>(IRenderedComponent<ParameterInputFactory<Item>> cut, EventCallback<TValue> valueChanged,
        EventCallback<TValue> change, TValue value)
        => cut.InvokeAsync(async () =>
        {
            await valueChanged.InvokeAsync(value);
            await change.InvokeAsync(value);
        });

    [Fact]
    public void Text_and_check_box_write_what_the_user_enters()
    {
        var text = RenderEditor("Nom");
        text.Find("input").Input("Pomme");
        text.Find("input").KeyUp(new Microsoft.AspNetCore.Components.Web.KeyboardEventArgs());
        Assert.Equal("Pomme", _record.Data.Name);

        var check = RenderEditor("Actif");
        check.Find(".rz-chkbox-box").Click();
        Assert.True(_record.Data.Active);
    }

    [Fact]
    public async Task Colour_and_date_write_their_defaults_at_once_then_the_picked_value()
    {
        // MinValue stands for no date here; the assertion below expects the editor to replace it
        // with today's date as soon as it renders.
        _record.Data.Date = DateTime.MinValue;

        var colour = RenderEditor("Couleur");
        // A new Item has a null Color, so rendering alone must write white into the record.
        Assert.Equal("rgb(255,255,255)", _record.Data.Color);
        var picker = colour.FindComponent<RadzenColorPicker>().Instance;
        await Raise(colour, picker.ValueChanged, picker.Change, "rgb(1,2,3)");
        Assert.Equal("rgb(1,2,3)", _record.Data.Color);

        var date = RenderEditor("Date");
        Assert.Equal(DateTime.Today, _record.Data.Date?.Date);
        var datePicker = date.FindComponent<RadzenDatePicker<DateTime?>>().Instance;
        await Raise(date, datePicker.ValueChanged, datePicker.Change, new DateTime(2026, 3, 5));
        Assert.Equal(new DateTime(2026, 3, 5), _record.Data.Date);
    }

    [Fact]
    public void Entity_offers_the_back_end_records_and_writes_the_chosen_id()
    {
        // Two categories are seeded, so the dropdown must list exactly two items, each showing the
        // category's Nom.
        var fruits = Seed(new Category { Name = "Fruits" });
        Seed(new Category { Name = "Légumes" });

        var cut = RenderEditor("Catégorie");

        Click(cut, ".rz-dropdown-item", "Fruits");
        // Choosing by the shown text must store the category's Id, not the text.
        Assert.Equal(fruits.Id, _record.Data.CategoryId);
        Assert.Equal(2, cut.FindAll(".rz-dropdown-item").Count);
    }

    [Fact]
    public async Task Doc_stores_the_path_the_server_answers_for_the_upload_and_x_clears_it()
    {
        // Posts straight to the document endpoint through the test server's client to get a real
        // stored path and the raw JSON answer that the editor receives next.
        using var client = Server.GetTestClient();
        using var form = new MultipartFormDataContent();
        var file = new ByteArrayContent("contenu"u8.ToArray());
        file.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
        form.Add(file, "file", "notice.txt");
        var response = await client.PostAsync(ParameterFrontService.GetDocumentControllerAddUrl(), form);
        var rawResponse = await response.Content.ReadAsStringAsync();
        // The endpoint answers the path as a JSON string, so it is deserialized before the file is
        // read back.
        var path = JsonConvert.DeserializeObject<string>(rawResponse);
        Assert.Equal("contenu", File.ReadAllText(path));

        var cut = RenderEditor("Document");
        var upload = cut.FindComponent<RadzenUpload>().Instance;
        // Progress carries the file name and Complete the server's answer; the assertions expect
        // the path from Complete in the record and the name from Progress on screen.
        await cut.InvokeAsync(() => upload.Progress.InvokeAsync(new UploadProgressArgs { Files = new[] { new Radzen.FileInfo { Name = "notice.txt" } } }));
        await cut.InvokeAsync(() => upload.Complete.InvokeAsync(new UploadCompleteEventArgs { RawResponse = rawResponse }));
        Assert.Equal(path, _record.Data.Document);
        Assert.Contains("notice.txt", cut.Find(".ParameterInputDoc_fileName").TextContent);

        // The x button must set the document back to null, not to an empty string.
        Click(cut, "button", "x");
        Assert.Null(_record.Data.Document);
    }

    [Fact]
    public async Task A_failed_upload_shows_the_error_dialog()
    {
        var cut = RenderEditor("Document");
        var upload = cut.FindComponent<RadzenUpload>().Instance;

        // No request is made: raising Error alone must open the dialog.
        await cut.InvokeAsync(() => upload.Error.InvokeAsync(new UploadErrorEventArgs { Message = "500" }));

        Dialogs.WaitForAssertion(() => Assert.Contains("Une erreur s'est produite lors de l'envoi du document", Dialogs.Markup));
    }

    [Fact]
    public void The_factory_refuses_a_type_it_has_no_editor_for()
    {
        // Casting 99 gives a value that no EParameterType member names; the factory must throw
        // while rendering, with the raw number in its message.
        var column = new ParameterHeaderData.ParameterHeaderColumn { PropertyName = "Name", EParameterType = (EParameterType)99 };

        var e = Assert.ThrowsAny<Exception>(() =>
            Render<ParameterInputFactory<Item>>(p => p.Add(x => x.EntityData, _record).Add(x => x.HeaderData, column)));

        Assert.Contains("Aucun composant graphique n'implémente la gestion du type 99", e.Message);
    }
}
