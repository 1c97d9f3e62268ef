// Stand-in for the parametrage server, which can't be had: how an entity declares its columns
// to the in-memory back-end of ParameterBackend.cs.
using com.evrivo.lib.parametrages.Back.Enum;

namespace com.evrivo.lib.parametrages.Back;

/// <summary>
/// Droits sur les enregistrements d'une entité
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ParameterEntityAttribute : Attribute
{
    public bool Addable { get; set; }

    public bool Deletable { get; set; }
}

/// <summary>
/// Propriété affichée et éditée comme une colonne
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ParameterColumnAttribute : Attribute
{
    public ParameterColumnAttribute(string name, EParameterType type)
    {
        Name = name;
        Type = type;
    }

    public string Name { get; }

    public EParameterType Type { get; }

    /// <summary>
    /// Types de documents acceptés par une colonne Doc (".pdf,.png")
    /// </summary>
    public string DocTypes { get; set; }

    /// <summary>
    /// Entité référencée par une colonne Entity, dont la propriété porte l'Id
    /// </summary>
    public Type Target { get; set; }
}
