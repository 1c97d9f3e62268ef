namespace com.evrivo.lib.parametrages.Back.Enum;

/// <summary>
/// Type d'une colonne paramétrable, qui choisit son éditeur et son rendu
/// </summary>
public enum EParameterType
{
    Text,
    Color,
    Date,
    Entity,
    CheckBox,
    Doc
}
