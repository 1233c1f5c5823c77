/*
 * Declares the XMP tag setter filter. Its options record holds one optional settings object per
 * XMP field. A static list pairs each field name with a getter, a record updater and an
 * XmpFieldTarget keyed by the same name. The shared base reads and replaces field options through
 * PacketFields and produces changed copies through CloneWithOptions. Creator and Keywords are the
 * only fields marked for delimited normalization.
 */
using Zenterel.Models.Filters;

namespace Zenterel.Filters.ImageTag;

/// <summary>
/// Configures optional XMP tags (JPEG and PNG). The packet keys are the XMP catalog keys.
/// </summary>
[FilterPalette(FilterGroup.ImageTag, "XMP Tag Setter")]
public sealed record XmpTagSetterFilter(XmpTagSetterOptions Options) : ImageTagSetterFilterBase<XmpTagSetterOptions>(Options) {
    public XmpTagSetterFilter() : this(new XmpTagSetterOptions()) { }
    public override string Type => "XmpTagSetter";
    public override string FixedApplyToLabel => "XMP tags";
    private protected override IReadOnlyList<ImageTagSetterPacketField<XmpTagSetterOptions>> PacketFields => _PacketFields;
    /// <summary>
    /// The with expression returns a copy of this record that differs only in Options, leaving the
    /// original untouched.
    /// </summary>
    private protected override ImageTagSetterFilterBase CloneWithOptions(
        XmpTagSetterOptions options) => this with { Options = options };

    /// <summary>
    /// Each entry's key comes from nameof, so renaming an options property also renames the key the
    /// base and the XMP target see.
    /// </summary>
    private static readonly IReadOnlyList<ImageTagSetterPacketField<XmpTagSetterOptions>>
        _PacketFields = [
            _Field(
                nameof(XmpTagSetterOptions.Title),
                o => o.Title,
                (o, v) => o with { Title = v }),
            _Field(
                nameof(XmpTagSetterOptions.Creator),
                o => o.Creator,
                (o, v) => o with { Creator = v },
                normalizeDelimited: true),
            _Field(
                nameof(XmpTagSetterOptions.Keywords),
                o => o.Keywords,
                (o, v) => o with { Keywords = v },
                normalizeDelimited: true),
            _Field(
                nameof(XmpTagSetterOptions.Comment),
                o => o.Comment,
                (o, v) => o with { Comment = v }),
            _Field(
                nameof(XmpTagSetterOptions.Copyright),
                o => o.Copyright,
                (o, v) => o with { Copyright = v }),
            _Field(
                nameof(XmpTagSetterOptions.DateTaken),
                o => o.DateTaken,
                (o, v) => o with { DateTaken = v }),
            _Field(
                nameof(XmpTagSetterOptions.Rating),
                o => o.Rating,
                (o, v) => o with { Rating = v }),
        ];

    /// <summary>
    /// One key feeds both the field entry and its XmpFieldTarget, keeping the two names identical;
    /// normalizeDelimited defaults to false.
    /// </summary>
    private static ImageTagSetterPacketField<XmpTagSetterOptions> _Field(
        string key,
        Func<XmpTagSetterOptions, ImageTagStringFieldOptions?> getOptions,
        Func<XmpTagSetterOptions, ImageTagStringFieldOptions?, XmpTagSetterOptions> withOptions,
        bool normalizeDelimited = false) =>
        new(
            key,
            new XmpFieldTarget(key),
            getOptions,
            withOptions,
            normalizeDelimited);
}
