/*
 * Defines an image-tag setter filter with eight optional string-option slots, one per tag field,
 * and the base records that turn those slots into formatters and tag writes. The concrete filter
 * supplies a static table of packet fields. Each entry pairs a field key and target with a getter
 * and a `with`-based setter on the options record. The generic base uses that table to read
 * options, write them back by cloning, and enumerate configured slots. `_Setup` builds one
 * formatter per configured slot, keyed by field key. `ApplyCore` then hands both the slots and
 * that formatter map to an apply helper.
 */
using System.Text;

using Zenterel.Filters.Formatting;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters.ImageTag;

/// <summary>
/// Per-field configuration: <see cref="FieldKey" /> is the image tag field's key, paired with its
/// writable target, string options and whether values are normalized as a delimited list.
/// </summary>
internal sealed record ImageTagSetterConfiguredField(
    string FieldKey,
    IImageOverlayFilterTarget Target,
    ImageTagStringFieldOptions Options,
    bool NormalizeDelimited = false
);

/// <summary>
/// Composed configuration for tag writes: eight optional slots, one per
/// <see cref="ImageTagField" /> value, serialized under camelCase JSON property names.
/// Slots are declared in palette order — Title, Caption, Comment, Author, Keywords,
/// Copyright, DateTaken, Rating.
/// </summary>
public sealed record ImageTagSetterOptions(
    [property: System.Text.Json.Serialization.JsonPropertyName("title")]
    ImageTagStringFieldOptions? Title = null,
    [property: System.Text.Json.Serialization.JsonPropertyName("caption")]
    ImageTagStringFieldOptions? Caption = null,
    [property: System.Text.Json.Serialization.JsonPropertyName("comment")]
    ImageTagStringFieldOptions? Comment = null,
    [property: System.Text.Json.Serialization.JsonPropertyName("author")]
    ImageTagStringFieldOptions? Author = null,
    [property: System.Text.Json.Serialization.JsonPropertyName("keywords")]
    ImageTagStringFieldOptions? Keywords = null,
    [property: System.Text.Json.Serialization.JsonPropertyName("copyright")]
    ImageTagStringFieldOptions? Copyright = null,
    [property: System.Text.Json.Serialization.JsonPropertyName("dateTaken")]
    ImageTagStringFieldOptions? DateTaken = null,
    [property: System.Text.Json.Serialization.JsonPropertyName("rating")]
    ImageTagStringFieldOptions? Rating = null
);

/// <summary>Eight independently enabled image tag setters on one filter.</summary>
[FilterPalette(FilterGroup.ImageTag, "Image Tag Setter")]
public sealed record ImageTagSetterFilter(ImageTagSetterOptions Options)
    : ImageTagSetterFilterBase<ImageTagSetterOptions>(Options)
{
    /// <summary>
    /// One table shared by every instance, in palette order. Only Keywords passes
    /// `normalizeDelimited: true`, so it is the only field whose values are normalized as a
    /// delimited list. Each setter uses `with`, so writing a slot yields a new options record and
    /// leaves the source unchanged.
    /// </summary>
    private static readonly IReadOnlyList<ImageTagSetterPacketField<ImageTagSetterOptions>> _PacketFields =
    [
        _Field(ImageTagField.Title, o => o.Title, (o, v) => o with
        {
            Title = v,
        }),
        _Field(ImageTagField.Caption, o => o.Caption, (o, v) => o with
        {
            Caption = v,
        }),
        _Field(ImageTagField.Comment, o => o.Comment, (o, v) => o with
        {
            Comment = v,
        }),
        _Field(ImageTagField.Author, o => o.Author, (o, v) => o with
        {
            Author = v,
        }),
        _Field(ImageTagField.Keywords, o => o.Keywords, (o, v) => o with
        {
            Keywords = v,
        }, normalizeDelimited: true),
        _Field(ImageTagField.Copyright, o => o.Copyright, (o, v) => o with
        {
            Copyright = v,
        }),
        _Field(ImageTagField.DateTaken, o => o.DateTaken, (o, v) => o with
        {
            DateTaken = v,
        }),
        _Field(ImageTagField.Rating, o => o.Rating, (o, v) => o with
        {
            Rating = v,
        }),
    ];
    /// <summary>
    /// Starts with all eight slots null.
    /// </summary>
    public ImageTagSetterFilter() : this(new ImageTagSetterOptions())
    {
    }

    public override string Type => "ImageTagSetter";

    public override string FixedApplyToLabel => "Image tags";

    private protected override IReadOnlyList<ImageTagSetterPacketField<ImageTagSetterOptions>> PacketFields =>
        _PacketFields;

    /// <summary>
    /// Overrides the base apply path to go through `ImageTagNamedSetterApply` rather than
    /// `ImageTagSetterApply`. It still uses the same slot enumeration and the formatter map built
    /// by `_Setup`.
    /// </summary>
    protected internal override void ApplyCore(RenameItem item) =>
        ImageTagNamedSetterApply.Apply(item, EnumerateConfiguredSlots(), FieldKeyToFormatter);

    /// <summary>
    /// A record `with` copy keeps every other field of this filter, including the current formatter
    /// map. That map reflects the old options until `_Setup` runs on the clone.
    /// </summary>
    private protected override ImageTagSetterFilterBase CloneWithOptions(ImageTagSetterOptions options) =>
        this with
        {
            Options = options,
        };

    /// <summary>
    /// The key comes from `ImageTagFields.For(field).Key`, and the target wraps the same enum
    /// value. Table entries therefore cannot disagree on which field they address.
    /// </summary>
    private static ImageTagSetterPacketField<ImageTagSetterOptions> _Field(
        ImageTagField field,
        Func<ImageTagSetterOptions, ImageTagStringFieldOptions?> getOptions,
        Func<ImageTagSetterOptions, ImageTagStringFieldOptions, ImageTagSetterOptions> withOptions,
        bool normalizeDelimited = false
    ) =>
        new ImageTagSetterPacketField<ImageTagSetterOptions>(
            ImageTagFields.For(field).Key,
            new ImageTagFieldTarget(field),
            getOptions,
            withOptions,
            normalizeDelimited
        );
}

/// <summary>
/// Internal structural contract shared by eight-slot image-tag setter filters.
/// </summary>
public abstract record ImageTagSetterFilterBase : BaseFilter, IFixedApplyToFilter
{
    /// <summary>
    /// One shared empty ordinal map. It is used both as the constructor default and when no slot is
    /// configured, so the empty case allocates nothing.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Formatter> _EmptyFieldFormatters =
        new Dictionary<string, Formatter>(StringComparer.Ordinal);

    private IReadOnlyDictionary<string, Formatter> fieldKeyToFormatter;

    /// <summary>
    /// Fixed label describing what this setter applies to, used instead of a normal filter
    /// <c>applyTo</c> query.
    /// </summary>
    public abstract string FixedApplyToLabel { get; }

    public abstract IReadOnlyList<string> PacketFieldKeys { get; }

    public abstract IReadOnlyDictionary<string, ImageTagStringFieldOptions> ReadPacketOptions();

    public abstract ImageTagSetterFilterBase WithPacketOptions(
        IReadOnlyDictionary<string, ImageTagStringFieldOptions> specs
    );

    /// <summary>
    /// Enumerates every configured slot (string options, writable target, delimited-list
    /// normalization).
    /// </summary>
    internal abstract IEnumerable<ImageTagSetterConfiguredField> EnumerateConfiguredSlots();

    protected override void _Setup()
    {
        // Materialized once, so the sequence is enumerated a single time for both the emptiness
        // check and the loop.
        ImageTagSetterConfiguredField[] slots = EnumerateConfiguredSlots().ToArray();
        if (slots.Length == 0)
        {
            FieldKeyToFormatter = _EmptyFieldFormatters;
            return;
        }

        Dictionary<string, Formatter> map = new Dictionary<string, Formatter>(StringComparer.Ordinal);
        foreach (ImageTagSetterConfiguredField slot in slots)
        {
            // Indexer assignment rather than `Add`, so a repeated `FieldKey` keeps the last slot's
            // formatter instead of throwing.
            map[slot.FieldKey] = ImageTagSetterApply.CreateFormatter(slot.Options);
        }

        FieldKeyToFormatter = map;
    }

    /// <summary>
    /// Default apply path for subclasses that do not override it. Formatters are looked up by the
    /// same field keys used in `_Setup`.
    /// </summary>
    protected internal override void ApplyCore(RenameItem item) =>
        ImageTagSetterApply.Apply(item, EnumerateConfiguredSlots(), FieldKeyToFormatter);

    /// <summary>
    /// Record `ToString` calls this. The separator is written only when the base printed at least
    /// one member.
    /// </summary>
    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("FixedApplyToLabel = ");
        builder.Append(FixedApplyToLabel);
        builder.Append(", PacketFieldKeys = ");
        builder.Append(PacketFieldKeys);
        return true;
    }

    /// <summary>
    /// Per-field formatters built in <see cref="_Setup" />, keyed by field key.
    /// </summary>
    private protected IReadOnlyDictionary<string, Formatter> FieldKeyToFormatter
    {
        get => fieldKeyToFormatter;
        private set => fieldKeyToFormatter = value;
    }

    /// <summary>
    /// Guarantees a non-null formatter map before `_Setup` has run, so an early lookup sees an
    /// empty map instead of null.
    /// </summary>
    protected ImageTagSetterFilterBase()
    {
        fieldKeyToFormatter = _EmptyFieldFormatters;
    }
}

/// <summary>
/// Open generic base for image-tag setter filters, subclassed once per concrete payload.
/// </summary>
public abstract record ImageTagSetterFilterBase<TOptions>(TOptions Options) : ImageTagSetterFilterBase
    where TOptions : class
{
    /// <summary>
    /// A static field in a generic type, so there is one cache per closed `TOptions`. It is filled
    /// from whichever instance asks first, which holds only while every instance for that
    /// `TOptions` returns the same `PacketFields`.
    /// </summary>
    private static IReadOnlyList<string>? _packetFieldKeys;
    private protected abstract IReadOnlyList<ImageTagSetterPacketField<TOptions>> PacketFields { get; }

    /// <summary>Construct a clone of the concrete derived filter with new options.</summary>
    private protected abstract ImageTagSetterFilterBase CloneWithOptions(TOptions options);

    /// <summary>
    /// `Distinct` with ordinal comparison drops repeated keys, so two table entries sharing a key
    /// expose it once.
    /// </summary>
    public override IReadOnlyList<string> PacketFieldKeys =>
        _packetFieldKeys ??= [.. Enumerable
            .Select(PacketFields, packet => packet.Key)
            .Distinct(StringComparer.Ordinal)];

    /// <summary>
    /// Reads the current `Options` through each packet field's getter.
    /// </summary>
    public override IReadOnlyDictionary<string, ImageTagStringFieldOptions> ReadPacketOptions() =>
        ImageTagSetterPacket.Read(Options, PacketFields);

    /// <summary>
    /// Merges `specs` into a copy of the current `Options` via the packet fields' setters, then
    /// wraps the result in a new filter through `CloneWithOptions`. This filter is left untouched.
    /// </summary>
    public override ImageTagSetterFilterBase WithPacketOptions(
        IReadOnlyDictionary<string, ImageTagStringFieldOptions> specs
    ) =>
        CloneWithOptions(ImageTagSetterPacket.Write(Options, specs, PacketFields));

    /// <summary>
    /// Slot enumeration is driven by the current `Options` and the packet table. Both `_Setup` and
    /// `ApplyCore` depend on it yielding the same slots each time.
    /// </summary>
    internal override IEnumerable<ImageTagSetterConfiguredField> EnumerateConfiguredSlots() =>
        ImageTagSetterPacket.EnumerateConfigured(Options, PacketFields);

    /// <summary>
    /// Appends `Options` after the base members, so the printed form lists `FixedApplyToLabel`,
    /// `PacketFieldKeys`, then `Options`.
    /// </summary>
    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("Options = ");
        builder.Append(Options);
        return true;
    }
}
