using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Radzen.Blazor;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using System.Globalization;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs;

/// <summary>
/// Classe représentant un composant d'entrée pour les couleurs.
/// </summary>
/// <typeparam name="T">Type de données associé à la couleur.</typeparam>
public class ParameterInputColor<T> : ComponentBase where T : class, IParametrable, new()
{
    #region Paramètres d'entrée

    /// <summary>
    /// Données de l'entité paramétrée.
    /// </summary>
    [Parameter]
    public ParameterEntityData<T> EntityData { get; set; } = null!;

    /// <summary>
    /// Données d'en-tête pour la colonne de paramètres.
    /// </summary>
    [Parameter]
    public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; } = null!;

    #endregion

    #region Données

    /// <summary>
    /// Données de couleur affichées dans le champ de saisie.
    /// </summary>
    private string _data { get; set; } = null!;

    #endregion

    /// <summary>
    /// Construit l'affichage du composant.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenColorPicker>(0);
        // The picker formats its values with the current culture of the user's session.
        builder.AddAttribute(1, "Culture", CultureInfo.CurrentCulture);
        builder.AddAttribute(2, "class", "input");
        builder.AddAttribute(3, "ShowHSV", true);
        builder.AddAttribute(4, "ShowRGBA", true);
        builder.AddAttribute(5, "ShowColors", false);
        builder.AddAttribute(6, "Change", EventCallback.Factory.Create<string>(this, UpdateValue));
        builder.AddAttribute(7, "Value", _data);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _data = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => _data));
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\n\n\n");
        // The inline style block defines the "input" class globally; other editors define the same
        // class name, so whichever block renders last decides its rules.
        builder.AddMarkupContent(11, "<style>\n    .input {\n        width: 100%;\n        background-color: #CCDDDC;\n        border: 0px solid #ced4da;\n        border-radius: 1rem 1rem 1rem 1rem;\n        padding-left: 1rem;\n        padding-top: .3rem;\n        padding-bottom: .3rem;\n    }\n</style>");
    }

    /// <summary>
    /// Met à jour la valeur de couleur dans les données associées.
    /// </summary>
    private void UpdateValue()
    {
        EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
    }

    /// <summary>
    /// Initialise la valeur de couleur lors de l'initialisation du composant.
    /// </summary>
    protected override void OnInitialized()
    {
        // A missing or non-string value falls back to white, and that default is written to the
        // record at once, so opening the editor changes the record even if the user never touches
        // the picker.
        _data = (EntityData.GetPropertyValue(HeaderData.PropertyName) as string) ?? "rgb(255,255,255)";
        this.UpdateValue();
    }
}
