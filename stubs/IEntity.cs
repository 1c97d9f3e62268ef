// Stand-in for the maker's IocUtils library (not served by any registry): only the IEntity
// interface that the components use, compiled into the library by src/Parametrages.csproj.
namespace com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;

/// <summary>
/// Entité identifiée par une chaîne
/// </summary>
public interface IEntity
{
    string Id { get; set; }
}
