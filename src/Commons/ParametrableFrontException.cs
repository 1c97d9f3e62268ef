using com.evrivo.lib.parametrages.Commons.Handler;

namespace com.evrivo.lib.parametrages.Commons.Exceptions;

/// <summary>
/// Erreur du paramétrage côté front, construite depuis l'erreur renvoyée par le serveur
/// </summary>
public class ParametrableFrontException : Exception
{
    public ParametrableExceptionHandler Handler { get; }

    public ParametrableFrontException(ParametrableExceptionHandler handler) : base(handler.Message)
    {
        Handler = handler;
    }
}
