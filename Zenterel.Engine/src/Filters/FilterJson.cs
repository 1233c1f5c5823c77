/*
 * Converts a filter to and from a camelCase JSON object of its settable properties, with enums
 * written as strings. Option values whose declared type is abstract, lies in a Zenterel namespace
 * and is not a filter go through a converter: writing puts the concrete class's simple name under
 * "$type" first, and reading looks up a non-abstract subclass with that name in the loaded
 * Zenterel assemblies and deserializes the remaining properties as that class.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Zenterel.Models.Filters;

namespace Zenterel.Engine.Filters;

/// <summary>
/// A filter's options as JSON: the filter record's settable properties; option values of an abstract type
/// (such as FilterTarget) carry the concrete class name in "$type".
/// </summary>
public static class FilterJson
{
    /// <summary>
    /// IgnoreReadOnlyProperties keeps get-only properties out of the JSON, so only options a
    /// deserialized filter can receive are written.
    /// </summary>
    public static JsonSerializerOptions Options { get; } = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        IgnoreReadOnlyProperties = true,
        IncludeFields = false,
        Converters = { new JsonStringEnumConverter(), new AbstractTypeConverterFactory() },
    };

    /// <summary>
    /// Serializing by the runtime type writes the subclass's own properties, not just those of
    /// BaseFilter.
    /// </summary>
    public static JsonObject ToJson(BaseFilter filter) =>
        JsonSerializer.SerializeToNode(filter, filter.GetType(), Options)!.AsObject();

    public static BaseFilter FromJson(Type filterClass, JsonObject options) =>
        (BaseFilter)options.Deserialize(filterClass, Options)!;

    /// <summary>Reads an abstract (non-BaseFilter) option type as {"$type": class name, ...properties}.</summary>
    private sealed class AbstractTypeConverterFactory : JsonConverterFactory
    {
        /// <summary>
        /// Filters themselves are excluded because ToJson and FromJson always name the concrete
        /// class; interfaces and object keep the serializer's default handling.
        /// </summary>
        public override bool CanConvert(Type typeToConvert) =>
            typeToConvert.IsAbstract && !typeToConvert.IsInterface && typeToConvert != typeof(object)
            && typeToConvert.Namespace?.StartsWith("Zenterel", StringComparison.Ordinal) == true
            && !typeof(BaseFilter).IsAssignableFrom(typeToConvert);

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
            (JsonConverter)Activator.CreateInstance(typeof(AbstractTypeConverter<>).MakeGenericType(typeToConvert))!;
    }

    private sealed class AbstractTypeConverter<T> : JsonConverter<T> where T : class
    {
        private const string TypeKey = "$type";

        public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            JsonObject? node = JsonNode.Parse(ref reader)?.AsObject();
            if (node is null)
            {
                return null;
            }

            // "$type" is required and removed before deserializing, so it is not read as a
            // property of the concrete class.
            string name = node[TypeKey]?.GetValue<string>() ?? throw new JsonException($"{typeof(T).Name} without {TypeKey}.");
            node.Remove(TypeKey);
            // The match is on the simple class name, and the first matching type found wins.
            Type concrete = _Subclasses().FirstOrDefault(t => t.Name == name)
                ?? throw new JsonException($"Unknown {typeof(T).Name} kind '{name}'.");
            // The concrete type is not abstract, so the factory does not pick it up again and the
            // nested call uses normal property handling.
            return (T?)node.Deserialize(concrete, options);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // Serializing by the runtime type avoids re-entering this converter for the same
            // value.
            JsonObject node = JsonSerializer.SerializeToNode(value, value.GetType(), options)?.AsObject() ?? [];
            var tagged = new JsonObject { [TypeKey] = value.GetType().Name };
            // Properties are moved into a new object so "$type" comes first; each is removed from
            // the old parent before being added, and ToList snapshots the keys while the object is
            // changed.
            foreach ((string key, JsonNode? child) in node.ToList())
            {
                node.Remove(key);
                tagged[key] = child;
            }

            tagged.WriteTo(writer, options);
        }

        /// <summary>
        /// Scans the loaded Zenterel assemblies on every read; when some types fail to load, the
        /// ones that did load are still searched.
        /// </summary>
        private static IEnumerable<Type> _Subclasses() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name?.StartsWith("Zenterel", StringComparison.Ordinal) == true)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.OfType<Type>().ToArray(); } })
                .Where(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t));
    }
}
