using com.evrivo.NetStandardLib.IocUtils.Data.Interfaces;

namespace com.evrivo.lib.parametrages.Commons.Interfaces;

/// <summary>
/// Entité gérée par les composants de paramétrage
/// </summary>
public interface IParametrable : IEntity
{
}
