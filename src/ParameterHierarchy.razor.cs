using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using com.evrivo.lib.parametrages.Front.Services;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Enum;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;

namespace com.evrivo.lib.parametrages.Front.Components;

/// <summary>
/// Composant graphique permettant l'affichage et la modification valeurs paramétrables hiérarchisées.<br />
/// </summary>
public partial class ParameterHierarchy<TPrimaryEntity, TSecondaryEntity> : ComponentBase 
    where TPrimaryEntity : class, IParametrable, new()
    where TSecondaryEntity : class, IParametrable, new()
{        
    /// <summary>
    /// Service de gestion des parametres front
    /// </summary>
    [Inject] private ParameterFrontService ParameterFrontService { get; set; }
    
    /// <summary>
    /// Service de gestion des fenêtres modals de paramètres front
    /// </summary>
    [Inject] private ParameterDialogService ParameterDialogService { get; set; }

    /// <summary>
    /// Class css
    /// </summary>
    [Parameter] public string Class { get; set; } = "";

    /// <summary>
    /// Hauteur du contrôle<br />
    /// Default : "100%"
    /// </summary>
    [Parameter] public string Height { get; set; } = "100%";
    
    /// <summary>
    /// Largeur du contrôle<br />
    /// Default : "100%"
    /// </summary>
    [Parameter] public string Width { get; set; } = "100%";
    
    /// <summary>
    /// Action de changement de valeur
    /// </summary>
    [Parameter] public EventCallback Change { get; set; }

    /// <summary>
    /// URL du contrôleur de l'entité
    /// </summary>
    [Parameter] public string ControllerURL { get; set; }

    /// <summary>
    /// Nom du champs utilisé pour l'affichage dans la grid du paramètre primaire
    /// </summary>
    [Parameter] public string PrimaryEntityName { get; set; } = "";
    
    /// <summary>
    /// Nom du champs utilisé pour l'affichage dans la grid du paramètre secondaire
    /// </summary>
    [Parameter] public string SecondaryEntityName { get; set; } = "";
    
    /// <summary>
    /// Entité primaire sélectionnée
    /// </summary>
    private TPrimaryEntity _selectedEntity { get; set; }
    
    /// <summary>
    /// Le composant correspondant au paramètre fils
    /// </summary>
    private Parameter<TSecondaryEntity> _secondaryParameter { get; set; }

    /// <summary>
    /// Headers datas du paramètre courant
    /// </summary>
    private ParameterHeaderData _headerData { get; set; }
    
    /// <summary>
    /// Nom de la propriété pointant sur le parent
    /// </summary>
    private string _childPropertyName { get; set; }
    
    /// <summary>
    /// Loads the header data for TPrimaryEntity and looks up the property that links
    /// TSecondaryEntity rows to their parent. If setup fails, the error is shown in a dialog and
    /// _childPropertyName stays null, so the child list gets no link property.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            _headerData = await ParameterFrontService.GetParameterHeaderData<TPrimaryEntity>();

            var SecondaryEntityType = typeof(TSecondaryEntity).FullName;

            // ChildsData is keyed by the full type name of the child entity. A missing key means
            // TSecondaryEntity is not declared as a child of TPrimaryEntity.
            if (!_headerData.ChildsData.TryGetValue(SecondaryEntityType, out var childProperty))
            {
                // The exception is caught below in the same method, so it never reaches the host
                // page. It only opens the error dialog.
                throw new ParametrableFrontException(new ParametrableExceptionHandler()
                {
                    Type = EParameterExceptionType.MULTIPLE_CHILDS_ENTITY,
                    Message = $"L'entité {typeof(TPrimaryEntity).FullName} n'est pas configuré comme parente de {SecondaryEntityType}",
                    StackTrace = new StackTrace().ToString()
                });
            }
            
            _childPropertyName = childProperty;
        }
        catch (ParametrableFrontException e)
        {
            // Only ParametrableFrontException is caught here. Any other exception from
            // GetParameterHeaderData passes through to the caller.
            await ParameterDialogService.ErrorDialog(e);
        }
    }

    /// <summary>
    /// The child list is reloaded before Change is raised, so the host page is notified only after
    /// the child entries match the edited parent.
    /// </summary>
    private async Task OnPrimaryChange()
    {
        // _secondaryParameter is assigned by @ref only after the first render. This method relies
        // on being called from the primary list's events, which can only fire once the page has
        // rendered.
        await _secondaryParameter.Reload();

        await Onchange();
    }

    /// <summary>
    /// Called when a parent row is selected, so the child list shows the entries that belong to the
    /// new selection.
    /// </summary>
    private async Task ReloadSecondaryParameter()
    {
        await _secondaryParameter.Reload();
    }

    private async Task Onchange()
    {
        await Change.InvokeAsync();
    }
}
