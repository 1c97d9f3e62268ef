/*
 * Renders a filterable Radzen dropdown for choosing one related entity, storing the chosen key in
 * a string property of the edited entity. OnInitializedAsync first reads the current key, then
 * loads the key-to-label choices for this column from ParameterFrontService; ValueChanged keeps
 * _data current and Change writes it back under HeaderData.PropertyName.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Radzen.Blazor;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Services;
using SelectValues = System.Collections.Generic.Dictionary<string,string>;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs;

public class ParameterInputEntity<T> : ComponentBase where T : class, IParametrable, new()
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

    #region Services

    [Inject] private ParameterDialogService ParameterDialogService { get; set; } = null!;

    [Inject] private ParameterFrontService ParameterFrontService { get; set; } = null!;

    #endregion

    #region Données

    private string _data { get; set; } = "";
    /// <summary>
    /// Starts empty so the dropdown renders with no options until the load in OnInitializedAsync
    /// completes.
    /// </summary>
    private SelectValues _selectDatas { get; set; } = new SelectValues();

    #endregion

    /// <summary>
    /// Construit l'affichage du composant.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenDropDown<string>>(0);
        builder.AddAttribute(1, "AllowClear", true);
        builder.AddAttribute(2, "AllowFiltering", true);
        builder.AddAttribute(3, "Multiple", false);
        builder.AddAttribute(4, "Data", _selectDatas);
        // Each option is a dictionary entry: its Key is the stored value and its Value is the
        // shown label.
        builder.AddAttribute(5, "ValueProperty", "Key");
        builder.AddAttribute(6, "TextProperty", "Value");
        // UpdateValue ignores the object argument and reads _data, relying on ValueChanged having
        // stored the selection first.
        builder.AddAttribute(7, "Change", EventCallback.Factory.Create<object>(this, UpdateValue));
        builder.AddAttribute(8, "class", "ParameterInputEnity_select");
        builder.AddAttribute(9, "Value", _data);
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _data = value));
        builder.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => _data));
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\n\n\n");
        builder.AddMarkupContent(13, "<style>\n    .ParameterInputEnity_select {\n        display: block;\n        border: 0px solid #ced4da;\n        border-radius: 1rem 1rem 1rem 1rem;\n        padding-left: 1rem;\n        width: 100%;\n        padding-top: .3rem;\n        padding-bottom: .3rem;\n        background-image: url('/media/arrowdown.svg'),linear-gradient(to bottom, #CCDDDC 0%,#CCDDDC 100%);\n    }\n</style>");
    }

    /// <summary>
    /// Met à jour la valeur de stockage dans les données d'entrée.
    /// </summary>
    private void UpdateValue()
    {
        EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
    }

    /// <summary>
    /// Initialise le composant avec les données de l'entité de paramétrage.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // _data is set before the await, so the first render already holds the current key
            // even though the options are still empty; a missing value becomes an empty string.
            _data = (EntityData.GetPropertyValue(HeaderData.PropertyName) as string) ?? "";
            // Choices are requested by the column Name; when the task completes the framework
            // renders again with the filled list.
            _selectDatas = await ParameterFrontService.GetSelectValues<T>(HeaderData.Name);
        }
        catch (ParametrableFrontException e)
        {
            // Only ParametrableFrontException is turned into an error dialog, leaving the list
            // empty; any other exception escapes initialization.
            await ParameterDialogService.ErrorDialog(e);
        }
    }
}
