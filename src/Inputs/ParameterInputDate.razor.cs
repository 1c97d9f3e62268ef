/*
 * Renders a Radzen date picker for one nullable date property of the edited entity. OnInitialized
 * reads the stored value, replaces DateTime.MinValue with the current time and writes the result
 * straight back, so the entity holds that value even if the user never touches the picker.
 * Afterwards ValueChanged keeps _data current and Change pushes it to the entity under
 * HeaderData.PropertyName.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Radzen.Blazor;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs;

public class ParameterInputDate<T> : ComponentBase where T : class, IParametrable, new()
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
    /// Date affichée dans le champ de saisie.
    /// </summary>
    private DateTime? _data { get; set; } = null!;

    #endregion

    /// <summary>
    /// Construit l'affichage du composant.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
        builder.AddAttribute(1, "Style", "width: 100%");
        builder.AddAttribute(2, "InputClass", "input");
        // With clearing allowed the picker can yield null, which UpdateValue stores as is.
        builder.AddAttribute(3, "AllowClear", true);
        builder.AddAttribute(4, "AllowInput", true);
        // Shown and typed dates put a two-digit day first, then a two-digit month, then a
        // four-digit year.
        builder.AddAttribute(5, "DateFormat", "dd/MM/yyyy");
        builder.AddAttribute(6, "Change", EventCallback.Factory.Create<DateTime?>(this, UpdateValue));
        builder.AddAttribute(7, "Value", _data);
        builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => _data = value));
        builder.AddAttribute(9, "ValueExpression", (Expression<Func<DateTime?>>)(() => _data));
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\n\n\n");
        // The !important flags make these rules take precedence over the picker's own input
        // styling for the class passed as InputClass.
        builder.AddMarkupContent(11, "<style>\n    .input {\n        width: 100% !important;\n        background-color: #CCDDDC !important;\n        border: 0px solid #ced4da !important;\n        border-radius: 1rem 1rem 1rem 1rem !important;\n        padding-left: 1rem !important;\n        padding-top: .3rem !important;\n        padding-bottom: .3rem !important;\n    }\n</style>");
    }

    /// <summary>
    /// Met à jour la date dans les données associées.
    /// </summary>
    private void UpdateValue()
    {
        EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
    }
    
    /// <summary>
    /// Initialise la date lors de l'initialisation du composant.
    /// </summary>
    protected override void OnInitialized()
    {
        // A null or non-date stored value leaves _data null and the picker empty.
        _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as DateTime?;

        // Only the default DateTime.MinValue is swapped for the current time; a null value is
        // kept.
        if (_data == DateTime.MinValue)
        {
            _data = DateTime.Now;
        }
        
        this.UpdateValue();
    }
}
