namespace com.evrivo.lib.parametrages.Commons.Enum;

/// <summary>
/// Type d'erreur remontée par le paramétrage
/// </summary>
public enum EParameterExceptionType
{
    MULTIPLE_CHILDS_ENTITY,
    UploadFailed,
    UnknownEntity,
    DeleteRefused
}
