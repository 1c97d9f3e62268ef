/*
 * Lets the user upload one document for a string property of the edited entity and shows its file
 * name with a clear button. Choosing a file starts the upload at once; Progress calls UpdateName,
 * which records the name and raises _loading so an overlay covers the control, and Complete calls
 * UpdateValue, which lowers _loading, reads the server's JSON string reply into _data and writes
 * it to the entity. OnError resets the local state and shows an error dialog, and ClearData reuses
 * both handlers with null to empty the field.
 */
using com.evrivo.lib.parametrages.Commons.Enum;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs;

public class ParameterInputDoc<T> : ComponentBase where T : class, IParametrable, new()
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

    /// <summary>
    /// Used only by OnError to show the upload failure dialog.
    /// </summary>
    [Inject] private ParameterDialogService DialogService { get; set; } = null!;

    #endregion

    #region Données

    /// <summary>
    /// Composant graphique
    /// </summary>
    private RadzenUpload? _upload { get; set; } = null!;

    /// <summary>
    /// Chemin du document
    /// </summary>
    private string _data { get; set; } = null!;

    /// <summary>
    /// Nom du fichier
    /// </summary>
    private string _fileName = null!;

    /// <summary>
    /// Etat du chargement du fichier
    /// </summary>
    private bool _loading { get; set; } = false;


    #endregion

    /// <summary>
    /// Construit l'affichage du composant
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "ParameterInputDoc_container");
        // The overlay is absolutely placed over the whole container, whose style is position:
        // relative, with a higher z-index, so it blocks clicks on the clear and upload buttons
        // while a transfer runs.
        if (_loading)
        {
            builder.AddMarkupContent(2, "<div class=\"ParameterInputDoc_loadingContainer\"></div>");
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "ParameterInputDoc_nameContainer");
        // The file name is hidden while loading, although UpdateName has already set it.
        if (!_loading)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "ParameterInputDoc_fileName");
            builder.AddContent(7, _fileName);
            builder.CloseElement();
        }

        // The clear button appears whenever a file name is known, including one read from
        // ForeignData at start-up; a null name from a failed lookup hides it.
        if (!string.IsNullOrEmpty(_fileName))
        {
            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "ParameterInputDoc_button");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearData));
            builder.AddContent(11, "x");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(12, "\n    ");
        builder.OpenComponent<RadzenUpload>(13);
        builder.AddAttribute(14, "class", "ParameterInputDoc_input");
        builder.AddAttribute(15, "Auto", true);
        builder.AddAttribute(16, "Multiple", false);
        builder.AddAttribute(17, "ChooseText", "Choisir un fichier");
        // The upload target comes from a static call on ParameterFrontService rather than an
        // injected instance.
        builder.AddAttribute(18, "Url", ParameterFrontService.GetDocumentControllerAddUrl());
        builder.AddAttribute(19, "Complete", EventCallback.Factory.Create<UploadCompleteEventArgs>(this, UpdateValue));
        builder.AddAttribute(20, "Progress", EventCallback.Factory.Create<UploadProgressArgs>(this, UpdateName));
        builder.AddAttribute(21, "Error", EventCallback.Factory.Create<UploadErrorEventArgs>(this, OnError));
        // DocTypes is passed as the file picker's Accept filter, limiting which files can be
        // chosen.
        builder.AddAttribute(22, "Accept", HeaderData.DocTypes);
        builder.AddComponentReferenceCapture(23, component => _upload = (RadzenUpload)component);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(24, "\n\n\n");
        builder.AddMarkupContent(25, "<style>\n    .ParameterInputDoc_input > .rz-fileupload-buttonbar {\n        background-color: transparent !important;\n    }\n    .ParameterInputDoc_input > .rz-fileupload-files {\n        border-radius: .625rem;\n    }\n    .ParameterInputDoc_input .rz-button-text {\n        white-space: nowrap;\n    }\n    .ParameterInputDoc_input > .rz-fileupload-choose {\n        color: #fff;\n        background-color: #138496;\n        border-color: #117a8b;\n        user-select: none;\n        border: .063px solid transparent;\n        padding: .375rem .75rem;\n        border-radius: .25rem;\n        white-space: nowrap;\n    }\n\n    .ParameterInputDoc_input .rz-fileupload-buttonbar {\n        padding: 0;\n    }\n\n    .ParameterInputDoc_container {\n        display: flex;\n        flex-direction: row;\n        gap: .5rem;\n        align-items: center;\n        height: 2rem;\n        position: relative;\n    }\n\n    .ParameterInputDoc_loadingContainer {\n        background-color: #80808087;\n        z-index: 10;\n        cursor: progress;\n        width: 100%;\n        height: 100%;\n        position: absolute;\n        top: 0;\n        left: 0;\n    }\n\n    .ParameterInputDoc_nameContainer {\n        white-space: nowrap;\n        text-overflow: ellipsis;\n        background-color: #CCDDDC;\n        border: 0.063rem solid #ced4da;\n        border-radius: .625rem;\n        display: flex;\n        flex-direction: row;\n        gap: .5rem;\n        align-items: center;\n        justify-content: space-between;\n        height: 100%;\n        width: 60%;\n    }\n\n    .ParameterInputDoc_button {\n        color: #fff;\n        background-color: #CCDDDC;\n        border: 0.063rem solid #ced4da;\n        user-select: none;\n        border: .063px solid transparent;\n        border-radius: .25rem;\n        white-space: nowrap;\n    }\n\n    .ParameterInputDoc_fileName {\n        text-overflow: ellipsis;\n        white-space: nowrap;\n        overflow: hidden;\n    }\n</style>");
    }

    /// <summary>
    /// Met à jour le nom du fichier lors du chargement
    /// </summary>
    private void UpdateName(UploadProgressArgs? args)
    {
        _loading = true;
        // Progress can fire several times per upload; each call simply re-reads the first file's
        // name. A null args, as passed by ClearData, gives an empty name.
        _fileName = args?.Files.FirstOrDefault()?.Name ?? "";
    }

    /// <summary>
    /// Traite une erreur lors du chargement du fichier.
    /// </summary>
    /// <param name="args">Arguments d'erreur du téléchargement</param>
    private async void OnError(UploadErrorEventArgs args)
    {
        // Local state is reset before the await; the entity property is not changed here and keeps
        // its earlier value.
        _fileName = "";
        _data = "";
        _loading = false;
        // The upload's error message is carried in the StackTrace field, next to a fixed user
        // message and the UploadFailed type.
        await DialogService.ErrorDialog(new ParametrableFrontException(new ParametrableExceptionHandler()
        {
            Type = EParameterExceptionType.UploadFailed,
            Message = "Une erreur s'est produite lors de l'envoi du document",
            StackTrace = args.Message
        }));
    }

    /// <summary>
    /// Met à jour la valeur du chemin du document
    /// </summary>
    /// <param name="args"></param>
    private void UpdateValue(UploadCompleteEventArgs args)
    {
        _loading = false;
        // The server reply must be a JSON string literal; deserializing removes its quotes, so a
        // reply holding a quoted path stores the bare path. A null args, from ClearData, stores
        // null.
        _data = args != null ? JsonConvert.DeserializeObject<string>(args.RawResponse) : null;
        EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
    }

    /// <summary>
    /// Initialisation du composant.
    /// </summary>
    protected override void OnInitialized()
    {
        _data = (EntityData.GetPropertyValue(HeaderData.PropertyName) as string) ?? "";
        // The displayed file name comes from ForeignData keyed by the column Name, not
        // PropertyName; on a missing key TryGetValue leaves _fileName null, which shows no name
        // and no clear button.
        EntityData.ForeignData.TryGetValue(HeaderData.Name, out _fileName!);
    }

    /// <summary>
    /// Efface le chemin du document
    /// </summary>
    private void ClearData()
    {
        // Order matters: UpdateName(null) empties the name but sets _loading, and
        // UpdateValue(null) then clears _loading and stores null in the entity; reversed, the
        // overlay would stay up.
        UpdateName(null);
        UpdateValue(null!);
    }
}
