/*
 * Tests ParameterHierarchy against the back-end on the test server. Records are seeded through the
 * front service before rendering, and clicking a parent row must narrow the child grid to that
 * parent's items. A child type none of whose columns point at Category must raise the error dialog
 * instead.
 */
using Bunit;
using com.evrivo.lib.parametrages.Front.Components;

namespace Parametrages.Tests;

public class HierarchyTests : ParameterTestContext
{
    [Fact]
    public void Selecting_a_parent_shows_its_children_and_a_parent_change_reloads_them_before_Change()
    {
        var fruits = Seed(new Category { Name = "Fruits" });
        var legumes = Seed(new Category { Name = "Légumes" });
        Seed(new Item { Name = "Pomme", CategoryId = fruits.Id });
        Seed(new Item { Name = "Carotte", CategoryId = legumes.Id });
        // Filled inside the Change callback, so it holds the child names at the moment Change
        // fires; the last assertion thereby proves the reload came first.
        string childrenOnChange = null;
        // Assigned only after Render returns; the Change lambda reads it later, when the event
        // fires.
        IRenderedComponent<Parameter<Item>> children = null;
        var cut = Render<ParameterHierarchy<Category, Item>>(p => p.Add(x => x.Change,
            () => { childrenOnChange = string.Join(",", Names(children)); }));
        children = cut.FindComponent<Parameter<Item>>();
        var parents = cut.FindComponent<Parameter<Category>>();

        Click(parents, "tbody tr", "Légumes");
        children.WaitForAssertion(() => Assert.Equal(new[] { "Carotte" }, Names(children)));

        // A child added elsewhere shows once the parent grid changes, before Change is raised.
        Seed(new Item { Name = "Navet", CategoryId = legumes.Id });
        Click(parents, "i[title=Modifier]");
        Click(Dialogs, "button", "Enregistrer");
        cut.WaitForAssertion(() => Assert.Equal("Carotte,Navet", childrenOnChange));
    }

    [Fact]
    public void A_child_type_not_declared_as_a_child_of_the_parent_shows_the_error_dialog()
    {
        Render<ParameterHierarchy<Category, Orphan>>();

        Dialogs.WaitForAssertion(() => Assert.Contains(
            $"L'entité {typeof(Category).FullName} n'est pas configuré comme parente de {typeof(Orphan).FullName}",
            Dialogs.Markup));
    }
}
