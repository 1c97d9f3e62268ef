using com.evrivo.lib.parametrages.Commons.Enum;

namespace com.evrivo.lib.parametrages.Commons.Handler;

/// <summary>
/// Erreur telle que le serveur la renvoie en JSON
/// </summary>
public class ParametrableExceptionHandler
{
    public EParameterExceptionType Type { get; set; }

    public string Message { get; set; }

    public string StackTrace { get; set; }
}
