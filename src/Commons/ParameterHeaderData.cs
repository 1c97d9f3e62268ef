using com.evrivo.lib.parametrages.Back.Enum;

namespace com.evrivo.lib.parametrages.Commons.ViewDatas;

/// <summary>
/// Description d'une entité paramétrable : ses colonnes, ses droits et ses entités filles
/// </summary>
public class ParameterHeaderData
{
    public List<ParameterHeaderColumn> EntityHeaders { get; set; } = new();

    public bool Addable { get; set; }

    public bool Deletable { get; set; }

    /// <summary>
    /// Nom complet du type fils → nom de sa propriété qui pointe sur le parent
    /// </summary>
    public Dictionary<string, string> ChildsData { get; set; } = new();

    /// <summary>
    /// Une colonne de l'entité
    /// </summary>
    public class ParameterHeaderColumn
    {
        public string PropertyName { get; set; }

        public string Name { get; set; }

        public EParameterType EParameterType { get; set; }

        /// <summary>
        /// Types de documents acceptés pour une colonne Doc (".pdf,.png")
        /// </summary>
        public string DocTypes { get; set; }
    }
}
