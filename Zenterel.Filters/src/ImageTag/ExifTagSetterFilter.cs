/*
 * Sets EXIF and Windows-style image tags by attaching one optional string-field option to each of
 * twenty tags in ExifTagSetterOptions. A static table pairs each option property with a key, an
 * ExifFieldTarget made from that same key, a getter, and a with-expression setter. The base class
 * receives the table through PacketFields and gets modified copies through CloneWithOptions.
 * WindowsKeywords is the only entry flagged for delimited-text normalization. The parameterless
 * constructor leaves every field null, so a new filter writes nothing until fields are set.
 */
using System.Text.Json.Serialization;
using Zenterel.Filters.Formatting;
using Zenterel.Models.Filters;
using Zenterel.Models.Tags.Image;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.ImageTag;

[FilterPalette(FilterGroup.ImageTag, "EXIF Tag Setter")]
public sealed record ExifTagSetterFilter(ExifTagSetterOptions Options) : ImageTagSetterFilterBase<ExifTagSetterOptions>(Options)
{
    /// <summary>
    /// Default fields are empty; set each property you need.
    /// </summary>
    public ExifTagSetterFilter()
        : this(new ExifTagSetterOptions(
            Artist: null,
            Copyright: null,
            DateTaken: null,
            DateTime: null,
            DateTimeDigitized: null,
            Comment: null,
            WindowsTitle: null,
            WindowsSubject: null,
            WindowsAuthor: null,
            WindowsKeywords: null,
            WindowsComments: null,
            WindowsRating: null,
            Model: null,
            Software: null,
            ImageNumber: null,
            Exposure: null,
            FNumber: null,
            Iso: null,
            FocalLength: null,
            FocalLength35mm: null))
    {
    }

    public override string Type => "ExifTagSetter";

    /// <summary>
    /// Fixed apply-to label; this filter has no target choice, because its targets come from the
    /// table below.
    /// </summary>
    public override string FixedApplyToLabel => "EXIF tags";

    /// <summary>
    /// The key string and the property touched by its two lambdas must match. _Field uses the key
    /// both as the slot id and as the ExifFieldTarget name, so a mismatched key writes one option's
    /// text into another tag. The lambdas are static, so the shared table captures no filter
    /// instance. A new option property needs its own entry here, or it is left out of PacketFields.
    /// </summary>
    private static readonly IReadOnlyList<ImageTagSetterPacketField<ExifTagSetterOptions>> _PacketFields =
    [
        _Field(
            key: "Artist",
            static o => o.Artist,
            static (o, v) => o with { Artist = v }),

        _Field(
            key: "Copyright",
            static o => o.Copyright,
            static (o, v) => o with { Copyright = v }),

        _Field(
            key: "DateTaken",
            static o => o.DateTaken,
            static (o, v) => o with { DateTaken = v }),

        _Field(
            key: "DateTime",
            static o => o.DateTime,
            static (o, v) => o with { DateTime = v }),

        _Field(
            key: "DateTimeDigitized",
            static o => o.DateTimeDigitized,
            static (o, v) => o with { DateTimeDigitized = v }),

        _Field(
            key: "Comment",
            static o => o.Comment,
            static (o, v) => o with { Comment = v }),

        _Field(
            key: "WindowsTitle",
            static o => o.WindowsTitle,
            static (o, v) => o with { WindowsTitle = v }),

        _Field(
            key: "WindowsSubject",
            static o => o.WindowsSubject,
            static (o, v) => o with { WindowsSubject = v }),

        _Field(
            key: "WindowsAuthor",
            static o => o.WindowsAuthor,
            static (o, v) => o with { WindowsAuthor = v }),

        _Field(
            key: "WindowsKeywords",
            static o => o.WindowsKeywords,
            static (o, v) => o with { WindowsKeywords = v },
            normalizeDelimited: true),

        _Field(
            key: "WindowsComments",
            static o => o.WindowsComments,
            static (o, v) => o with { WindowsComments = v }),

        _Field(
            key: "WindowsRating",
            static o => o.WindowsRating,
            static (o, v) => o with { WindowsRating = v }),

        _Field(
            key: "Model",
            static o => o.Model,
            static (o, v) => o with { Model = v }),

        _Field(
            key: "Software",
            static o => o.Software,
            static (o, v) => o with { Software = v }),

        _Field(
            key: "ImageNumber",
            static o => o.ImageNumber,
            static (o, v) => o with { ImageNumber = v }),

        _Field(
            key: "Exposure",
            static o => o.Exposure,
            static (o, v) => o with { Exposure = v }),

        _Field(
            key: "FNumber",
            static o => o.FNumber,
            static (o, v) => o with { FNumber = v }),

        _Field(
            key: "Iso",
            static o => o.Iso,
            static (o, v) => o with { Iso = v }),

        _Field(
            key: "FocalLength",
            static o => o.FocalLength,
            static (o, v) => o with { FocalLength = v }),

        _Field(
            key: "FocalLength35mm",
            static o => o.FocalLength35mm,
            static (o, v) => o with { FocalLength35mm = v }), ];

    /// <summary>
    /// Returns the single static list, so every instance and every clone share one field table.
    /// </summary>
    private protected override IReadOnlyList<ImageTagSetterPacketField<ExifTagSetterOptions>> PacketFields => _PacketFields;

    /// <summary>
    /// Builds one table entry from a key and accessor pair. normalizeDelimited defaults to false,
    /// so only entries that pass true, here WindowsKeywords alone, are flagged for normalization.
    /// </summary>
    private static ImageTagSetterPacketField<ExifTagSetterOptions> _Field(
        string key,
        Func<ExifTagSetterOptions, ImageTagStringFieldOptions?> getOptions,
        Func<ExifTagSetterOptions, ImageTagStringFieldOptions?, ExifTagSetterOptions> withOptions,
        bool normalizeDelimited = false)
    {
        // The same key fills both the slot id and the EXIF target, which keeps the two in step.
        return new ImageTagSetterPacketField<ExifTagSetterOptions>(
            key,
            new ExifFieldTarget(key),
            getOptions,
            withOptions,
            normalizeDelimited);
    }

    /// <summary>
    /// A with-expression copy keeps every other record member and replaces only Options, so the
    /// original filter is left unchanged.
    /// </summary>
    private protected override ImageTagSetterFilterBase CloneWithOptions(ExifTagSetterOptions options) => this with { Options = options };
}
