/*
 * Renders a Radzen checkbox bound to one boolean property of the edited entity. OnInitialized
 * reads the property into _data, the checkbox's ValueChanged keeps _data current, and its Change
 * callback writes _data back through EntityData.SetPropertyValue, using HeaderData.PropertyName as
 * the key.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Radzen.Blazor;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Services;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs;

public class ParameterInputCheckBox<T> : ComponentBase where T : class, IParametrable, new()
{
    #region Paramètres d'entrée

    [Parameter]
    public ParameterEntityData<T> EntityData { get; set; } = null!;

    [Parameter]
    public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; } = null!;

    #endregion

    #region Données

    /// <summary>
    /// Données affichées
    /// </summary>
    private bool _data { get; set; } = false;

    #endregion

    /// <summary>
    /// Construit l'affichage du composant
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenCheckBox<bool>>(0);
        builder.AddAttribute(1, "Change", EventCallback.Factory.Create<bool>(this, UpdateValue));
        builder.AddAttribute(2, "Value", _data);
        // UpdateValue reads _data rather than the Change argument, so this callback must have
        // stored the new value first.
        builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _data = value));
        builder.AddAttribute(4, "ValueExpression", (Expression<Func<bool>>)(() => _data));
        builder.CloseComponent();
    }

    /// <summary>
    /// Met à jour la valeur de stockage
    /// </summary>
    private void UpdateValue()
    {
        EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
    }

    /// <summary>
    /// Initialisation
    /// </summary>
    protected override void OnInitialized()
    {
        // A null or non-boolean stored value falls back to unchecked; a stored true shows the box
        // checked.
        _data = (EntityData.GetPropertyValue(HeaderData.PropertyName) as bool?) ?? false;
    }
}
