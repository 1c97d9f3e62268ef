// Stand-in for the parametrage server, which can't be had: the endpoints that
// ParameterFrontService calls, over an in-memory store of the entity types the host registers.
// Columns and rights come from the attributes of ParameterAttributes.cs.
using System.Reflection;
using com.evrivo.lib.parametrages.Back.Enum;
using com.evrivo.lib.parametrages.Commons.Enum;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.ViewDatas;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;

namespace com.evrivo.lib.parametrages.Back;

public static class ParameterBackend
{
    /// <summary>
    /// Maps the back-end under ParameterFrontService.ApiPath; uploaded documents go below documentFolder.
    /// </summary>
    public static void MapParameterBackend(this IEndpointRouteBuilder endpoints, string documentFolder,
        params Type[] entityTypes)
    {
        var store = new ParameterStore(entityTypes);
        var api = endpoints.MapGroup("/" + ParameterFrontService.ApiPath.TrimEnd('/'));

        api.MapGet("/{type}/header", (string type) => Answer(() => store.Header(store.Resolve(type))));
        api.MapGet("/{type}/entities", (string type) => Answer(() => store.Entities(store.Resolve(type))));
        api.MapPost("/{type}/entities", async (string type, HttpRequest request) =>
        {
            string json = await new StreamReader(request.Body).ReadToEndAsync();
            return Answer(() => store.Save(store.Resolve(type), json));
        });
        api.MapDelete("/{type}/entities/{id}", (string type, string id) => Answer(() =>
        {
            store.Delete(store.Resolve(type), id);
            return null;
        }));
        api.MapGet("/{type}/select/{column}", (string type, string column) =>
            Answer(() => store.SelectValues(store.Resolve(type), column)));
        api.MapPost("/documents", async (HttpRequest request) =>
        {
            var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files.FirstOrDefault() : null;
            if (file is null)
            {
                return Answer(() => throw new ParameterBackendException(EParameterExceptionType.UploadFailed,
                    "Aucun document n'a été reçu"));
            }

            string folder = Path.Combine(documentFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Path.GetFileName(file.FileName));
            await using (var stream = File.Create(path))
            {
                await file.CopyToAsync(stream);
            }

            return Answer(() => path);
        });
    }

    /// <summary>
    /// The result as JSON, or a refusal as a ParametrableExceptionHandler with status 400
    /// </summary>
    private static IResult Answer(Func<object> action)
    {
        try
        {
            return Results.Content(JsonConvert.SerializeObject(action()), "application/json");
        }
        catch (ParameterBackendException e)
        {
            var handler = new ParametrableExceptionHandler { Type = e.Type, Message = e.Message, StackTrace = e.StackTrace };
            return Results.Content(JsonConvert.SerializeObject(handler), "application/json", statusCode: 400);
        }
    }
}

public class ParameterBackendException : Exception
{
    public ParameterBackendException(EParameterExceptionType type, string message) : base(message)
    {
        Type = type;
    }

    public EParameterExceptionType Type { get; }
}

/// <summary>
/// The records of every registered type, by Id
/// </summary>
public class ParameterStore
{
    private readonly Dictionary<string, Type> _types;
    private readonly Dictionary<Type, Dictionary<string, IParametrable>> _records;
    private readonly object _lock = new();

    public ParameterStore(IEnumerable<Type> entityTypes)
    {
        _types = entityTypes.ToDictionary(t => t.FullName);
        _records = _types.Values.ToDictionary(t => t, _ => new Dictionary<string, IParametrable>());
    }

    public Type Resolve(string typeName)
    {
        return _types.TryGetValue(typeName, out var type)
            ? type
            : throw new ParameterBackendException(EParameterExceptionType.UnknownEntity,
                $"L'entité {typeName} n'est pas paramétrable");
    }

    public ParameterHeaderData Header(Type type)
    {
        var entity = type.GetCustomAttribute<ParameterEntityAttribute>() ?? new ParameterEntityAttribute();
        return new ParameterHeaderData
        {
            Addable = entity.Addable,
            Deletable = entity.Deletable,
            EntityHeaders = Columns(type).Select(c => new ParameterHeaderData.ParameterHeaderColumn
            {
                PropertyName = c.Property.Name,
                Name = c.Column.Name,
                EParameterType = c.Column.Type,
                DocTypes = c.Column.DocTypes
            }).ToList(),
            // A type is a child of this one when one of its Entity columns points here.
            ChildsData = _types.Values
                .SelectMany(child => References(child, type).Select(c => (child, c.Property.Name)))
                .GroupBy(r => r.child.FullName)
                .ToDictionary(g => g.Key, g => g.First().Name)
        };
    }

    public object Entities(Type type)
    {
        lock (_lock)
        {
            return new
            {
                Datas = _records[type].Values.Select(record => new
                {
                    Data = record,
                    CanBeDeleted = !IsReferenced(type, record.Id),
                    ForeignData = Columns(type)
                        .Where(c => c.Column.Type is EParameterType.Entity or EParameterType.Doc)
                        .ToDictionary(c => c.Column.Name, c => ForeignText(c, c.Property.GetValue(record) as string))
                }).ToList()
            };
        }
    }

    /// <summary>
    /// Adds the record when its Id is empty, else replaces the stored one
    /// </summary>
    public object Save(Type type, string json)
    {
        var record = (IParametrable)JsonConvert.DeserializeObject(json, type);
        lock (_lock)
        {
            if (string.IsNullOrEmpty(record.Id))
            {
                record.Id = Guid.NewGuid().ToString();
            }

            _records[type][record.Id] = record;
        }

        return record;
    }

    public void Delete(Type type, string id)
    {
        lock (_lock)
        {
            if (!_records[type].ContainsKey(id))
            {
                throw new ParameterBackendException(EParameterExceptionType.DeleteRefused,
                    $"L'élément {id} n'existe pas");
            }

            if (IsReferenced(type, id))
            {
                throw new ParameterBackendException(EParameterExceptionType.DeleteRefused,
                    $"L'élément {Text(type, id)} est utilisé par un autre élément");
            }

            _records[type].Remove(id);
        }
    }

    /// <summary>
    /// Id → text of the records that an Entity column can point at
    /// </summary>
    public Dictionary<string, string> SelectValues(Type type, string columnName)
    {
        var target = Columns(type).FirstOrDefault(c => c.Column.Name == columnName).Column?.Target
                     ?? throw new ParameterBackendException(EParameterExceptionType.UnknownEntity,
                         $"La colonne {columnName} ne référence aucune entité");
        lock (_lock)
        {
            return _records[target].Keys.ToDictionary(id => id, id => Text(target, id));
        }
    }

    private static IEnumerable<(PropertyInfo Property, ParameterColumnAttribute Column)> Columns(Type type)
    {
        return type.GetProperties()
            .Select(p => (p, p.GetCustomAttribute<ParameterColumnAttribute>()))
            .Where(c => c.Item2 is not null);
    }

    private static IEnumerable<(PropertyInfo Property, ParameterColumnAttribute Column)> References(Type type, Type target)
    {
        return Columns(type).Where(c => c.Column.Type == EParameterType.Entity && c.Column.Target == target);
    }

    private bool IsReferenced(Type type, string id)
    {
        return _types.Values.Any(other => References(other, type)
            .Any(c => _records[other].Values.Any(r => c.Property.GetValue(r) as string == id)));
    }

    private string ForeignText((PropertyInfo Property, ParameterColumnAttribute Column) column, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return "";
        }

        return column.Column.Type == EParameterType.Doc ? Path.GetFileName(value) : Text(column.Column.Target, value);
    }

    /// <summary>
    /// A record's text is its first Text column, else its Id
    /// </summary>
    private string Text(Type type, string id)
    {
        if (!_records[type].TryGetValue(id, out var record))
        {
            return id;
        }

        var text = Columns(type).FirstOrDefault(c => c.Column.Type == EParameterType.Text).Property;
        return text?.GetValue(record)?.ToString() ?? id;
    }
}
