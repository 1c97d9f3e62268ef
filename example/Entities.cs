/*
 * Declares the three record types that Program.cs registers with MapParameterBackend. Each
 * implements IParametrable and is marked addable and deletable. Each ParameterColumn attribute
 * gives a property its French column title and editor type, while Id carries none.
 */
using com.evrivo.lib.parametrages.Back;
using com.evrivo.lib.parametrages.Back.Enum;
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace Example;

[ParameterEntity(Addable = true, Deletable = true)]
public class Product : IParametrable
{
    public string Id { get; set; }

    [ParameterColumn("Nom", EParameterType.Text)]
    public string Name { get; set; }

    [ParameterColumn("Couleur", EParameterType.Color)]
    public string Color { get; set; }

    [ParameterColumn("Date", EParameterType.Date)]
    public DateTime? Date { get; set; }

    [ParameterColumn("Actif", EParameterType.CheckBox)]
    public bool Active { get; set; }

    [ParameterColumn("Document", EParameterType.Doc, DocTypes = ".pdf,.txt,.png")]
    public string Document { get; set; }
}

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

    /// <summary>
    /// Stores the Id of a Category record, not its name; Target names the entity whose records this
    /// column may point at.
    /// </summary>
    [ParameterColumn("Catégorie", EParameterType.Entity, Target = typeof(Category))]
    public string CategoryId { get; set; }
}
