/*
 * Tests the Parameter<TEntity> grid component through bUnit, checking both the rendered grid and
 * the data that Front reads back. Each test seeds records through the shared context and renders
 * the grid with RenderGrid. It then drives the grid with clicks, or with dialogs answered in the
 * separate Dialogs fragment. Rendering and loading are asynchronous, so grid checks go through
 * WaitForAssertion. Records seeded after the grid has loaded only appear once Reload is invoked.
 */
using AngleSharp.Dom;
using Bunit;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Components;

namespace Parametrages.Tests;

/// <summary>
/// The jobs of Parameter&lt;TEntity&gt;, against the back-end stand-in
/// </summary>
public class ParameterTests : ParameterTestContext
{
    /// <summary>
    /// EntityName is always set to "test" before the caller's own parameters are added, and the
    /// empty-list message quotes that name. With the default null builder, EntityName is the only
    /// parameter passed.
    /// </summary>
    private IRenderedComponent<Parameter<T>> RenderGrid<T>(Action<ComponentParameterCollectionBuilder<Parameter<T>>> parameters = null)
        where T : class, IParametrable, new()
    {
        return Render<Parameter<T>>(p =>
        {
            p.Add(x => x.EntityName, "test");
            parameters?.Invoke(p);
        });
    }

    [Fact]
    public void Lists_the_records_with_one_column_per_header_column()
    {
        Seed(new Item { Name = "Pomme" });
        Seed(new Item { Name = "Poire" });

        var cut = RenderGrid<Item>();

        // Two seeded records give two body rows. The header check drops title cells with empty
        // text, so only the named columns are compared, in display order.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        Assert.Equal(new[] { "Nom", "Catégorie", "Couleur", "Date", "Actif", "Document" },
            cut.FindAll("th .rz-column-title-content").Select(t => t.TextContent).Where(t => t != ""));
    }

    [Fact]
    public void Pages_hold_ten_rows_each()
    {
        // The two-digit format gives C01 to C12. With ten rows per page, C01 to C10 fill page one
        // and the remaining two move to page two.
        for (var i = 1; i <= 12; i++)
        {
            Seed(new Category { Name = $"C{i:00}" });
        }

        var cut = RenderGrid<Category>();
        cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count));

        Click(cut, ".rz-pager-next");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "C11", "C12" }, Names(cut)));
    }

    [Fact]
    public void An_empty_list_says_no_record_is_available()
    {
        var cut = RenderGrid<Item>();

        cut.WaitForAssertion(() => Assert.Contains("Aucun élément test n'est disponible", cut.Markup));
    }

    [Fact]
    public void Cells_show_their_value_by_column_type()
    {
        // Seed returns the stored record, and its Id becomes the item's link to the category.
        var category = Seed(new Category { Name = "Fruits" });
        Seed(new Item
        {
            Name = "Pomme", CategoryId = category.Id, Color = "rgb(255,0,0)", Date = new DateTime(2026, 3, 5),
            Active = true, Document = "/docs/abc/notice.txt"
        });

        var cut = RenderGrid<Item>();

        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tbody tr")));
        // Cell indexes follow the column order checked in the header test. The category cell shows
        // the linked name rather than the Id, and the date reads day/month/year. The document cell
        // shows only the last segment of the stored path.
        var cells = cut.FindAll("tbody tr td");
        Assert.Equal("Pomme", cells[0].TextContent.Trim());
        Assert.Equal("Fruits", cells[1].TextContent.Trim());
        Assert.Contains("background-color: rgb(255,0,0)", cells[2].InnerHtml);
        Assert.Equal("05/03/2026", cells[3].TextContent.Trim());
        Assert.True(cells[4].QuerySelector("input[type=checkbox]").HasAttribute("checked"));
        Assert.Equal("notice.txt", cells[5].TextContent.Trim());
    }

    [Fact]
    public void Add_saves_the_record_reloads_and_raises_Change()
    {
        // changed counts how often Change is raised, and one save must raise it exactly once.
        var changed = 0;
        var cut = RenderGrid<Category>(p => p.Add(x => x.Change, () => changed++));

        Click(cut, "i[title=Ajouter]");
        TypeInDialog("Fruits");
        Click(Dialogs, "button", "Enregistrer");

        cut.WaitForAssertion(() => Assert.Equal(1, changed));
        Assert.Equal(new[] { "Fruits" }, Names(cut));
        // Reading through Front proves the record was stored and not only displayed.
        Assert.Equal("Fruits", Front.GetParameterEntitiesData<Category>().Result.Datas.Single().Data.Name);
    }

    [Fact]
    public void Add_in_a_child_grid_links_the_record_to_the_parent()
    {
        var parent = Seed(new Category { Name = "Fruits" });
        // Setting Parent and ChildPropertyName makes this a child grid. The dialog receives only
        // the name, so the item's CategoryId must come from the parent.
        var cut = RenderGrid<Item>(p => p.Add(x => x.Parent, parent).Add(x => x.ChildPropertyName, nameof(Item.CategoryId)));

        Click(cut, "i[title=Ajouter]");
        TypeInDialog("Pomme");
        Click(Dialogs, "button", "Enregistrer");

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Pomme" }, Names(cut)));
        Assert.Equal(parent.Id, Front.GetParameterEntitiesData<Item>().Result.Datas.Single().Data.CategoryId);
    }

    [Fact]
    public void Edit_saves_on_Enregistrer_and_leaves_the_record_on_Annuler()
    {
        Seed(new Category { Name = "Fruits" });
        var cut = RenderGrid<Category>();
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tbody tr")));

        Click(cut, "i[title=Modifier]");
        TypeInDialog("Légumes");
        // Annuler must leave the record untouched: the grid still shows Fruits before the second
        // edit is saved.
        Click(Dialogs, "button", "Annuler");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Fruits" }, Names(cut)));

        Click(cut, "i[title=Modifier]");
        TypeInDialog("Agrumes");
        Click(Dialogs, "button", "Enregistrer");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Agrumes" }, Names(cut)));
        Assert.Equal("Agrumes", Front.GetParameterEntitiesData<Category>().Result.Datas.Single().Data.Name);
    }

    [Fact]
    public void Delete_asks_first_and_deletes_only_on_confirmation()
    {
        Seed(new Category { Name = "Fruits" });
        var cut = RenderGrid<Category>();
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tbody tr")));

        Click(cut, "i[title=Supprimer]");
        // The confirmation appears in Dialogs, so the test waits for it before answering. After
        // Non, the stored data still holds one record.
        Dialogs.WaitForAssertion(() => Assert.Contains("Attention !", Dialogs.Markup));
        Click(Dialogs, "button", "Non");
        Assert.Single(Front.GetParameterEntitiesData<Category>().Result.Datas);

        Click(cut, "i[title=Supprimer]");
        Click(Dialogs, "button", "Oui");
        cut.WaitForAssertion(() => Assert.Contains("Aucun élément", cut.Markup));
        Assert.Empty(Front.GetParameterEntitiesData<Category>().Result.Datas);
    }

    [Fact]
    public void A_referenced_record_has_a_greyed_delete_icon_and_a_refused_delete_shows_the_error()
    {
        var parent = Seed(new Category { Name = "Fruits" });
        Seed(new Item { Name = "Pomme", CategoryId = parent.Id });
        var cut = RenderGrid<Category>();
        // A category referenced by an item gets the greyed trashOff icon instead of the Supprimer
        // icon.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("i.trashOff")));
        Assert.Empty(cut.FindAll("i[title=Supprimer]"));

        // The grid still offers the delete of a record that became referenced after it loaded.
        var other = Seed(new Category { Name = "Légumes" });
        // Légumes was seeded after the first load, so Reload is needed to show it. It is
        // unreferenced at that point, so its delete icon is active.
        cut.InvokeAsync(() => cut.Instance.Reload()).Wait();
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("i[title=Supprimer]")));
        // Carotte links to Légumes without a reload, so the grid still offers the delete. The back
        // end then refuses it, the error dialog names the record, and both categories remain
        // stored.
        Seed(new Item { Name = "Carotte", CategoryId = other.Id });
        Click(cut, "i[title=Supprimer]");
        Click(Dialogs, "button", "Oui");

        Dialogs.WaitForAssertion(() => Assert.Contains("L'élément Légumes est utilisé par un autre élément", Dialogs.Markup));
        Assert.Equal(2, Front.GetParameterEntitiesData<Category>().Result.Datas.Count());
    }

    [Fact]
    public async Task Clicking_a_row_sets_the_selected_entity_then_raises_OnRowSelected()
    {
        Seed(new Category { Name = "Fruits" });
        Category selected = null;
        // The completion source captures selected?.Name at the moment OnRowSelected fires. Getting
        // "Fruits" therefore proves SelectedEntityChanged ran first.
        var raised = new TaskCompletionSource<string>();
        var cut = RenderGrid<Category>(p => p
            .Add(x => x.AllowSelection, true)
            .Add(x => x.SelectedEntityChanged, e => selected = e)
            .Add(x => x.OnRowSelected, () => raised.SetResult(selected?.Name)));
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tbody tr")));

        Click(cut, "tbody tr");

        // The five-second timeout keeps the test from hanging if OnRowSelected is never raised.
        Assert.Equal("Fruits", await raised.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public void Clicking_a_column_title_sorts_ascending_then_descending()
    {
        foreach (var name in new[] { "Poire", "Abricot", "Mangue" })
        {
            Seed(new Category { Name = name });
        }
        var cut = RenderGrid<Category>();
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tbody tr").Count));

        // The first click on the first column title sorts ascending. The second click on the same
        // title reverses the order.
        Click(cut, "th div");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Abricot", "Mangue", "Poire" }, Names(cut)));
        Click(cut, "th div");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Poire", "Mangue", "Abricot" }, Names(cut)));
    }

    [Fact]
    public void The_custom_filter_keeps_the_rows_whose_ids_it_returns()
    {
        Seed(new Category { Name = "Fruits" });
        Seed(new Category { Name = "Légumes" });

        // The filter returns new Category objects that carry only an Id, and rows are kept by
        // matching Ids. Only Légumes starts with "L".
        var cut = RenderGrid<Category>(p => p.Add(x => x.CustomFilter,
            entities => entities.Where(e => e.Name.StartsWith("L")).Select(e => new Category { Id = e.Id })));

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Légumes" }, Names(cut)));
    }

    [Fact]
    public void A_child_grid_shows_the_children_of_its_parent_and_none_without_parent()
    {
        var fruits = Seed(new Category { Name = "Fruits" });
        var legumes = Seed(new Category { Name = "Légumes" });
        Seed(new Item { Name = "Pomme", CategoryId = fruits.Id });
        Seed(new Item { Name = "Carotte", CategoryId = legumes.Id });

        var cut = RenderGrid<Item>(p => p.Add(x => x.ChildPropertyName, nameof(Item.CategoryId)));
        // A child grid without a Parent lists nothing, even though items exist.
        cut.WaitForAssertion(() => Assert.Contains("Aucun élément", cut.Markup));

        // Setting Parent does not load by itself here, so Reload is invoked explicitly before the
        // check.
        cut.Render(p => p.Add(x => x.Parent, legumes));
        cut.InvokeAsync(() => cut.Instance.Reload()).Wait();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Carotte" }, Names(cut)));
        // The link column is not shown in a child grid.
        Assert.DoesNotContain(cut.FindAll("th .rz-column-title-content"), t => t.TextContent == "Catégorie");
    }

    [Fact]
    public void A_failed_load_shows_the_error_and_leaves_the_loading_state()
    {
        Seed(new Category { Name = "Fruits" });
        var cut = RenderGrid<Category>();
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Fruits" }, Names(cut)));

        // Fail is switched on only after the first successful load, so the request caused by
        // clicking the Nom title is the one that fails. The grid must show the server error and
        // clear its loading indicator.
        Handler.Fail = true;
        Click(cut, ".rz-column-title-content", "Nom");

        Dialogs.WaitForAssertion(() => Assert.Contains("Internal Server Error", Dialogs.Markup));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".rz-datatable-loading")));
    }

    [Fact]
    public void A_back_end_error_becomes_a_front_exception_with_the_server_message()
    {
        // GetAwaiter().GetResult() rethrows the original exception rather than an
        // AggregateException, so Assert.Throws sees ParametrableFrontException. Its message
        // carries the server's text for the unknown id.
        var e = Assert.Throws<ParametrableFrontException>(() => Front.Delete<Category>("inconnu").GetAwaiter().GetResult());

        Assert.Equal("L'élément inconnu n'existe pas", e.Message);
    }
}
