using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Internal;
using Radzen;

namespace com.evrivo.lib.parametrages.Front.Services;

/// <summary>
/// Fenêtres modales du paramétrage, sur le DialogService de Radzen
/// </summary>
public class ParameterDialogService
{
    private readonly DialogService _dialogService;

    public ParameterDialogService(DialogService dialogService)
    {
        _dialogService = dialogService;
    }

    /// <summary>
    /// Affiche le message de l'erreur
    /// </summary>
    public async Task ErrorDialog(ParametrableFrontException e)
    {
        await _dialogService.Alert(e.Message, "Erreur");
    }

    /// <summary>
    /// Demande une confirmation ; vrai seulement si elle est donnée
    /// </summary>
    public async Task<bool> Ask(string title, string message)
    {
        return await _dialogService.Confirm(message, title,
            new ConfirmOptions { OkButtonText = "Oui", CancelButtonText = "Non" }) == true;
    }

    /// <summary>
    /// Ouvre l'édition de l'enregistrement, un éditeur par colonne ; se termine à la fermeture
    /// </summary>
    public async Task EditDialog<T>(string title, ParameterHeaderData header, ParameterEntityData<T> entityData)
        where T : class, IParametrable, new()
    {
        await _dialogService.OpenAsync<ParameterEditDialog<T>>(title, new Dictionary<string, object>
        {
            { nameof(ParameterEditDialog<T>.Header), header },
            { nameof(ParameterEditDialog<T>.EntityData), entityData }
        });
    }
}
