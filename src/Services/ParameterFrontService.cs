using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using Newtonsoft.Json;
using System.Text;

namespace com.evrivo.lib.parametrages.Front.Services;

/// <summary>
/// Dialogue en HTTP (JSON) avec le serveur de paramétrage. Une entité y est nommée par le nom
/// complet de son type.
/// </summary>
public class ParameterFrontService
{
    /// <summary>
    /// Chemin de l'api de paramétrage, relatif à l'adresse du serveur
    /// </summary>
    public const string ApiPath = "api/parameters/";

    /// <summary>
    /// Adresse du serveur, celle du client HTTP donné à l'enregistrement du service
    /// </summary>
    private static Uri _baseAddress;

    private readonly HttpClient _httpClient;

    /// <param name="httpClient">Client dont BaseAddress est l'adresse du serveur de paramétrage</param>
    public ParameterFrontService(HttpClient httpClient)
    {
        _httpClient = httpClient;
        _baseAddress = httpClient.BaseAddress;
    }

    /// <summary>
    /// Adresse à laquelle le navigateur envoie un document ; le serveur répond son chemin stocké
    /// </summary>
    public static string GetDocumentControllerAddUrl()
    {
        return new Uri(_baseAddress, ApiPath + "documents").ToString();
    }

    public Task<ParameterHeaderData> GetParameterHeaderData<T>()
    {
        return Send<ParameterHeaderData>(HttpMethod.Get, Route<T>("header"));
    }

    public Task<ParameterEntitiesData<T>> GetParameterEntitiesData<T>() where T : class, new()
    {
        return Send<ParameterEntitiesData<T>>(HttpMethod.Get, Route<T>("entities"));
    }

    /// <summary>
    /// Valeurs proposées pour une colonne Entity : Id → texte
    /// </summary>
    public Task<Dictionary<string, string>> GetSelectValues<T>(string columnName)
    {
        return Send<Dictionary<string, string>>(HttpMethod.Get, Route<T>("select/" + Uri.EscapeDataString(columnName)));
    }

    /// <summary>
    /// Enregistre l'entité : ajout si son Id est vide, sinon remplacement
    /// </summary>
    public Task<T> Save<T>(T entity)
    {
        return Send<T>(HttpMethod.Post, Route<T>("entities"), entity);
    }

    public Task Delete<T>(string id)
    {
        return Send<object>(HttpMethod.Delete, Route<T>("entities/" + Uri.EscapeDataString(id)));
    }

    private static string Route<T>(string action)
    {
        return ApiPath + Uri.EscapeDataString(typeof(T).FullName) + "/" + action;
    }

    /// <summary>
    /// Envoie la requête ; une réponse en erreur devient une ParametrableFrontException
    /// </summary>
    private async Task<TResult> Send<TResult>(HttpMethod method, string route, object body = null)
    {
        using var request = new HttpRequestMessage(method, route);
        if (body is not null)
        {
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        using var response = await _httpClient.SendAsync(request);
        string json = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            throw new ParametrableFrontException(JsonConvert.DeserializeObject<ParametrableExceptionHandler>(json)
                ?? new ParametrableExceptionHandler { Message = response.ReasonPhrase });
        }

        return JsonConvert.DeserializeObject<TResult>(json);
    }
}
