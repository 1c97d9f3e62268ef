namespace com.evrivo.lib.parametrages.Commons.ViewDatas;

/// <summary>
/// Un enregistrement et ce que le serveur en dit
/// </summary>
public class ParameterEntityData<T> where T : class, new()
{
    public T Data { get; set; } = new T();

    public bool CanBeDeleted { get; set; } = true;

    /// <summary>
    /// Nom de colonne → texte affiché pour les colonnes Entity et Doc
    /// </summary>
    public Dictionary<string, string> ForeignData { get; set; } = new();

    public object GetPropertyValue(string propertyName)
    {
        return typeof(T).GetProperty(propertyName)?.GetValue(Data);
    }

    public void SetPropertyValue(string propertyName, object value)
    {
        typeof(T).GetProperty(propertyName).SetValue(Data, value);
    }
}

/// <summary>
/// Les enregistrements d'une entité
/// </summary>
public class ParameterEntitiesData<T> where T : class, new()
{
    public IEnumerable<ParameterEntityData<T>> Datas { get; set; } = new List<ParameterEntityData<T>>();
}
