/*
 * Binds each tag field of an options record to a getter and a `with`-style setter, so tag setter
 * filters can process their fields by list instead of one by one. A field list is walked in order
 * by every method here. EnumerateConfigured yields only the fields that hold options. Read copies
 * all fields into a dictionary, and Write rebuilds the options from such a dictionary through each
 * setter.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Filters.ImageTag;

/// <summary>One configured string packet field for an image-tag setter filter.</summary>
internal sealed record ImageTagSetterPacketField<TOptions>(
    string Key,
    IImageOverlayFilterTarget Target,
    Func<TOptions, ImageTagStringFieldOptions?> GetOptions,
    Func<TOptions, ImageTagStringFieldOptions?, TOptions> WithOptions,
    bool NormalizeDelimited = false)
{
    /// <summary>
    /// A field with null options gives null, so unset tags produce no configured entry. Otherwise
    /// the Key, Target and NormalizeDelimited values are passed on with the options.
    /// </summary>
    internal ImageTagSetterConfiguredField? ToConfigured(TOptions options) {
        ImageTagStringFieldOptions? field = this.GetOptions(options);
        return field is null
            ? null
            : new ImageTagSetterConfiguredField(
                this.Key,
                this.Target,
                field,
                this.NormalizeDelimited);
    }
}

/// <summary>Shared ordered-field binder for metadata tag setter filters.</summary>
internal static class ImageTagSetterPacket {
    /// <summary>
    /// This is an iterator, so the null checks run when enumeration starts, not at the call.
    /// Results keep the list order, with unset fields skipped.
    /// </summary>
    internal static IEnumerable<ImageTagSetterConfiguredField> EnumerateConfigured<TOptions>(
        TOptions options,
        IReadOnlyList<ImageTagSetterPacketField<TOptions>> fields)
        where TOptions : class
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(fields);
        foreach (ImageTagSetterPacketField<TOptions> field in fields) {
            ImageTagSetterConfiguredField? configured = field.ToConfigured(options);
            if (configured is not null)
                yield return configured;
        }
    }

    internal static IReadOnlyDictionary<string, ImageTagStringFieldOptions?> Read<TOptions>(
        TOptions options,
        IReadOnlyList<ImageTagSetterPacketField<TOptions>> fields)
        where TOptions : class
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(fields);
        // Keys compare ordinally, so "Title" and "title" are different entries.
        var specs = new Dictionary<string, ImageTagStringFieldOptions?>(StringComparer.Ordinal);
        foreach (ImageTagSetterPacketField<TOptions> field in fields)
            specs[field.Key] = field.GetOptions(options);
        return specs;
    }

    internal static TOptions Write<TOptions>(
        TOptions options,
        IReadOnlyDictionary<string, ImageTagStringFieldOptions?> specs,
        IReadOnlyList<ImageTagSetterPacketField<TOptions>> fields)
        where TOptions : class
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(specs);
        ArgumentNullException.ThrowIfNull(fields);
        foreach (ImageTagSetterPacketField<TOptions> field in fields) {
            // A key missing from specs leaves spec null, so Write clears that field. Extra keys in
            // specs are ignored.
            specs.TryGetValue(field.Key, out ImageTagStringFieldOptions? spec);
            // Each setter gets the result of the previous one, so the changes build up in one
            // options value.
            options = field.WithOptions(options, spec);
        }
        return options;
    }
}
