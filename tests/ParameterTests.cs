using Bunit;
using com.evrivo.lib.parametrages.Front.Components;

namespace Parametrages.Tests;

public class ParameterTests : ParameterTestContext
{
    [Fact]
    public void Lists_the_records_with_one_column_per_header_column()
    {
        Seed(new Item { Name = "Pomme" });
        Seed(new Item { Name = "Poire" });

        var cut = Render<Parameter<Item>>();

        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        Assert.Equal(new[] { "Nom", "Catégorie", "Couleur", "Date", "Actif", "Document" },
            cut.FindAll("th .rz-column-title-content").Select(t => t.TextContent).Where(t => t != ""));
    }
}
