/*
 * Describes the editable fields of the four image-tag setter filter types and moves packet options
 * between a setter filter and its editor rows. For picks one of four static instances by filter
 * type. Each instance is built once, when the class is initialized, by mapping a field catalog
 * (ImageTagFields.All, or the PacketFieldKeys of a new setter) into ImageTagSetterEditorField
 * entries with a tip, a watermark and flags. Load reads the setter's packet and reports each
 * field's stored options. WithOptions builds a new packet from every field and returns the filter
 * produced by the setter's WithPacketOptions. Tips drop the wording that the instance's
 * FileTypeHint already states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Filters;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;

/// <summary>Shared image-tag packet-path field mapping and copy (image-tag setter VMs).</summary>
internal sealed class ImageTagSetterPacketAdapter
{
    private ImageTagSetterPacketAdapter(
        string fileTypeHint,
        IReadOnlyList<ImageTagSetterEditorField> fields,
        string extraHint = "")
    {
        FileTypeHint = fileTypeHint;
        ExtraHint = extraHint;
        Fields = fields;
    }

    public string FileTypeHint { get; }

    public string ExtraHint { get; }

    public IReadOnlyList<ImageTagSetterEditorField> Fields { get; }

    /// <summary>
    /// Any other filter type throws ArgumentException, including other subclasses of
    /// ImageTagSetterFilterBase.
    /// </summary>
    public static ImageTagSetterPacketAdapter For(BaseFilter filter) =>
        filter switch
        {
            ImageTagSetterFilter => _ImageTag,
            XmpTagSetterFilter => _Xmp,
            ExifTagSetterFilter => _Exif,
            PngTagSetterFilter => _Png,
            _ => throw new ArgumentException(
                $"Unsupported image-tag setter '{filter.GetType().Name}'.",
                nameof(filter)),
        };

    public void Load(BaseFilter filter, Action<string, ImageTagStringFieldOptions?> loadRow)
    {
        ArgumentNullException.ThrowIfNull(filter);
        ArgumentNullException.ThrowIfNull(loadRow);

        // _Setter throws ArgumentException if the filter does not derive from
        // ImageTagSetterFilterBase.
        var packet = _Setter(filter).ReadPacketOptions();
        foreach (var editor in Fields)
        {
            // When the packet has no entry for the key, TryGetValue leaves spec null, so loadRow
            // is still called once per field and gets null for a field with no stored options.
            packet.TryGetValue(editor.FieldKey, out var spec);
            loadRow(editor.FieldKey, spec);
        }
    }

    public BaseFilter WithOptions(
        BaseFilter filter,
        Func<string, ImageTagStringFieldOptions> toSpec)
    {
        ArgumentNullException.ThrowIfNull(filter);
        ArgumentNullException.ThrowIfNull(toSpec);

        // The packet gets exactly one entry per field in Fields, keyed case-sensitively. Nothing
        // is read from the filter's current packet, so its entries are not copied into the new
        // one.
        var packet = new Dictionary<string, ImageTagStringFieldOptions>(StringComparer.Ordinal);
        foreach (var editor in Fields)
            packet[editor.FieldKey] = toSpec(editor.FieldKey);
        return _Setter(filter).WithPacketOptions(packet);
    }

    /// <summary>
    /// Only TagKeyword and Comment allow multi-line input, and only String-kind fields allow
    /// truncation at whitespace.
    /// </summary>
    static ImageTagSetterEditorField _ImageTagEditorField(ImageTagFieldInfo field)
    {
        var tip = _ImageTagEditorTip(field);
        var watermark = _ImageTagWatermark(field.Field);

        return new ImageTagSetterEditorField(
            field.Key,
            field.Label,
            tip,
            watermark,
            supportsMultiLine: field.Field is ImageTagField.TagKeyword or ImageTagField.Comment,
            supportsTruncateAtWhitespace: field.Kind == ImageTagFieldKind.String,
            isDateField: field.Kind == ImageTagFieldKind.DateTime);
    }

    static ImageTagSetterEditorField _XmpEditorField(string fieldKey)
    {
        // These builders run during static initialization, so a key missing from the catalog
        // surfaces as a TypeInitializationException on first use of this class.
        if (!XmpTagFields.TryGet(fieldKey, out var field))
            throw new InvalidOperationException(
                $"XMP setter field '{fieldKey}' is not in XmpTagFields.");

        var tip = _EditorTip(field.Tip, "Read and write on JPEG and PNG.");
        if (field.Key == "Title")
            tip = _TrimTrailingSentence(tip, _ExplorerShowsXmpTitleAhead);

        return new ImageTagSetterEditorField(
            field.Key,
            field.Label,
            tip,
            _XmpWatermark(field.Key),
            supportsMultiLine: field.Key == "Comment",
            supportsTruncateAtWhitespace: field.Kind == XmpTagFieldKind.String,
            isDateField: field.Kind == XmpTagFieldKind.DateTime);
    }

    static ImageTagSetterEditorField _ExifEditorField(string fieldKey)
    {
        if (!ExifTagFields.TryGet(fieldKey, out var field))
            throw new InvalidOperationException(
                $"EXIF setter field '{fieldKey}' is not in ExifTagFields.");

        return new ImageTagSetterEditorField(
            field.Key,
            field.Label,
            _EditorTip(field.Tip, "Read on JPEG, PNG, TIFF, WebP, and HEIF/HEIC. Write on JPEG."),
            _ExifWatermark(field.Key),
            supportsMultiLine: field.Key is "Comment" or "WindowsComments",
            supportsTruncateAtWhitespace: false,
            isDateField: field.Kind == ExifTagFieldKind.DateTime);
    }

    static ImageTagSetterEditorField _PngEditorField(string fieldKey)
    {
        if (!PngTextFields.TryGet(fieldKey, out var field))
            throw new InvalidOperationException(
                $"PNG setter field '{fieldKey}' is not in PngTextFields.");

        return new ImageTagSetterEditorField(
            field.Key,
            field.Label,
            _EditorTip(field.Tip, "Read and write on PNG."),
            _PngWatermark(field.Key),
            supportsMultiLine: field.Key == "Comment",
            supportsTruncateAtWhitespace: false,
            isDateField: field.Key == "DateTaken");
    }

    static string _ImageTagEditorTip(ImageTagFieldInfo field)
    {
        // DateTaken keeps its catalog tip unchanged. Any ImageTagField value not listed here
        // throws, and because _ImageTag maps all of ImageTagFields.All, that throw happens when
        // the class is initialized.
        string tip = field.Field switch
        {
            ImageTagField.TagKeyword => _EditorTip(field.Tip, "Read and write on JPEG, GIF, and PNG."),
            ImageTagField.DateTaken => field.Tip,
            ImageTagField.Title
                or ImageTagField.Rating
                or ImageTagField.Comment
                or ImageTagField.People
                or ImageTagField.WindowsKeywords
                or ImageTagField.WidthHeight => _EditorTip(field.Tip, "Read and write on JPEG and PNG."),
            _ => throw new ArgumentOutOfRangeException(nameof(field), field.Field, null),
        };

        if (field.Field == ImageTagField.Title)
            tip = _TrimTrailingSentence(tip, _ExplorerShowsXmpTitleFirstCatalog);

        return tip;
    }

    /// <summary>
    /// Removes sentence only when it is the whole tip or ends the tip after a single space. For
    /// example, tip "Sets the title. X." with sentence "X." matches the suffix " X." and returns
    /// "Sets the title.". Null or empty tips are returned as they are.
    /// </summary>
    static string _TrimTrailingSentence(string tip, string sentence)
    {
        if (string.IsNullOrEmpty(tip))
            return tip;

        if (tip.Equals(sentence, StringComparison.Ordinal))
            return string.Empty;

        var suffix = $" {sentence}";
        if (tip.EndsWith(suffix, StringComparison.Ordinal))
            return tip[..^suffix.Length];

        return tip;
    }

    /// <summary>
    /// Both arguments must be non-blank, otherwise ArgumentException. An exact match returns an
    /// empty string. Otherwise the prefix is removed only when a space follows it: "Read and write
    /// on PNG. Stores text." with prefix "Read and write on PNG." gives "Stores text.".
    /// </summary>
    static string _EditorTip(string catalogTip, string redundantPrefix)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(catalogTip);
        ArgumentException.ThrowIfNullOrWhiteSpace(redundantPrefix);

        if (catalogTip.Equals(redundantPrefix, StringComparison.Ordinal))
            return string.Empty;

        var withSpace = $"{redundantPrefix} ";
        return catalogTip.StartsWith(withSpace, StringComparison.Ordinal)
            ? catalogTip[withSpace.Length..]
            : catalogTip;
    }

    static string _ImageTagWatermark(ImageTagField field) =>
        field switch
        {
            ImageTagField.Title => "<file-name>",
            ImageTagField.TagKeyword or ImageTagField.Comment => "Tagged via ZENTEREL",
            ImageTagField.WindowsKeywords => "Holiday; keyword",
            ImageTagField.DateTaken => "yyyy-MM-dd HH:mm:ss",
            ImageTagField.Rating => "0-5",
            ImageTagField.People or ImageTagField.WidthHeight => string.Empty,
            _ => throw new ArgumentOutOfRangeException(nameof(field), field, null),
        };

    static string _XmpWatermark(string fieldKey) =>
        fieldKey switch
        {
            "Title" => "<file-name>",
            "Keywords" => "Holiday; keyword",
            "DateTaken" => "yyyy-MM-dd HH:mm:ss",
            "Rating" => "0-5",
            "Comment" => "Tagged via ZENTEREL",
            _ => string.Empty,
        };

    static string _ExifWatermark(string fieldKey)
    {
        // Non-string kinds get a format hint. An Integer field with range 0 and 5 shows "0-5",
        // unless its camera style is the focal-length one, which shows "50 mm". Unknown styles or
        // kinds throw.
        if (ExifTagFields.TryGet(fieldKey, out var field) && field.Kind != ExifTagFieldKind.String)
        {
            return field.Kind switch
            {
                ExifTagFieldKind.CameraNumber => field.CameraNumberStyle switch
                {
                    ExifCameraNumberStyle.ExposureSeconds => "1/60",
                    ExifCameraNumberStyle.F8FNumber => "f/8",
                    ExifCameraNumberStyle.Focal50Millimeter => "50 mm",
                    _ => throw new ArgumentOutOfRangeException("spec", field.CameraNumberStyle, "Unrecognized camera number style."),
                },
                ExifTagFieldKind.Integer => field.CameraNumberStyle == ExifCameraNumberStyle.Focal50Millimeter
                    ? "50 mm"
                    : $"{field.IntegerMin}-{field.IntegerMax}",
                ExifTagFieldKind.DateTime => "yyyy-MM-dd HH:mm:ss",
                _ => throw new ArgumentOutOfRangeException("spec", field.Kind, "Unrecognized EXIF field kind."),
            };
        }

        // String-kind fields and keys not in the catalog fall back to a hint chosen by key, which
        // is empty for any key not listed.
        return fieldKey switch
        {
            "WindowsTitle" => "<file-name>",
            "WindowsKeywords" => "Holiday; keyword",
            "Comment" or "WindowsComments" => "Tagged via ZENTEREL",
            _ => string.Empty,
        };
    }

    static string _PngWatermark(string fieldKey) =>
        fieldKey switch
        {
            "Title" => "<file-name>",
            "DateTaken" => "yyyy-MM-dd HH:mm:ss",
            "Comment" => "Tagged via ZENTEREL",
            _ => string.Empty,
        };

    /// <summary>
    /// Load and WithOptions depend on this cast to reach ReadPacketOptions and WithPacketOptions.
    /// </summary>
    static ImageTagSetterFilterBase _Setter(BaseFilter filter) =>
        filter as ImageTagSetterFilterBase
        ?? throw new ArgumentException(
            $"Unsupported image-tag setter '{filter.GetType().Name}'.",
            nameof(filter));

    /// <summary>
    /// The first constant is appended to file-type hints. The other two are removed from the ends
    /// of Title tips by _TrimTrailingSentence.
    /// </summary>
    const string _ExplorerShowsXmpTitleFirst = "Explorer shows XMP Title first if the photo has one.";
    const string _SupportsImageTag = $"Read and write on JPEG and PNG. Comment also on GIF. {_ExplorerShowsXmpTitleFirst}";
    const string _ExplorerShowsXmpTitleFirstCatalog = "Explorer shows XMP Title first.";
    const string _ExplorerShowsXmpTitleAhead = "Explorer shows this as Title (ahead of Windows Title).";

    /// <summary>
    /// Static field initializers run in textual order. The const strings they use are compile-time
    /// constants, so they are ready first. Only this instance sets ExtraHint; the other three keep
    /// the empty default.
    /// </summary>
    static readonly ImageTagSetterPacketAdapter _ImageTag = new(
        fileTypeHint: _SupportsImageTag,
        fields: [.. ImageTagFields.All.Select(_ImageTagEditorField)],
        extraHint: "Updates every place the photo already stores a field; adds the main place when none.");

    static readonly ImageTagSetterPacketAdapter _Xmp = new(
        fileTypeHint: $"Read and write on JPEG and PNG. {_ExplorerShowsXmpTitleFirst}",
        fields: [.. new XmpTagSetterFilter().PacketFieldKeys.Select(_XmpEditorField)]);

    static readonly ImageTagSetterPacketAdapter _Exif = new(
        fileTypeHint: $"Read on JPEG, PNG, TIFF, WebP, and HEIF/HEIC. Write on JPEG. {_ExplorerShowsXmpTitleFirst}",
        fields: [.. new ExifTagSetterFilter().PacketFieldKeys.Select(_ExifEditorField)]);

    static readonly ImageTagSetterPacketAdapter _Png = new(
        fileTypeHint: "Read and write on PNG.",
        fields: [.. new PngTagSetterFilter().PacketFieldKeys.Select(_PngEditorField)]);
}
