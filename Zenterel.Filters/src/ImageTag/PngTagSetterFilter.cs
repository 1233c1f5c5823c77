using Zenterel.Models.Filters;

namespace Zenterel.Filters.ImageTag;

/// <summary>
/// Configures optional PNG tEXt metadata tags.
/// </summary>
[FilterPalette(FilterGroup.ImageTag, "PNG Tag Setter")]
public sealed record PngTagSetterFilter(PngTagSetterOptions Options) : ImageTagSetterFilterBase<PngTagSetterOptions>(Options) {
    /// <summary>
    /// The default options leave all five fields null, so a new filter configures no tags.
    /// </summary>
    public PngTagSetterFilter() : this(new PngTagSetterOptions()) { }
    public override string Type => "PngTagSetter";
    public override string FixedApplyToLabel => "PNG tags";
    private protected override IReadOnlyList<ImageTagSetterPacketField<PngTagSetterOptions>> PacketFields => _PacketFields;
    private protected override ImageTagSetterFilterBase CloneWithOptions(
        PngTagSetterOptions options) => this with { Options = options };

    /// <summary>
    /// List order sets the order in which configured fields are enumerated. Each key is the C#
    /// property name, such as "Title", not the JSON name "title".
    /// </summary>
    private static readonly IReadOnlyList<ImageTagSetterPacketField<PngTagSetterOptions>>
        _PacketFields = [
            _Field(
                nameof(PngTagSetterOptions.Title),
                o => o.Title,
                (o, v) => o with { Title = v }),
            _Field(
                nameof(PngTagSetterOptions.Author),
                o => o.Author,
                (o, v) => o with { Author = v }),
            _Field(
                nameof(PngTagSetterOptions.Copyright),
                o => o.Copyright,
                (o, v) => o with { Copyright = v }),
            _Field(
                nameof(PngTagSetterOptions.Comment),
                o => o.Comment,
                (o, v) => o with { Comment = v }),
            _Field(
                nameof(PngTagSetterOptions.DateTaken),
                o => o.DateTaken,
                (o, v) => o with { DateTaken = v }),
        ];

    /// <summary>
    /// The same key names both the packet field and its PngTextFieldTarget. NormalizeDelimited
    /// keeps its default of false for every PNG field.
    /// </summary>
    private static ImageTagSetterPacketField<PngTagSetterOptions> _Field(
        string key,
        Func<PngTagSetterOptions, ImageTagStringFieldOptions?> getOptions,
        Func<PngTagSetterOptions, ImageTagStringFieldOptions?, PngTagSetterOptions> withOptions) =>
        new(
            key,
            new PngTextFieldTarget(key),
            getOptions,
            withOptions);
}
