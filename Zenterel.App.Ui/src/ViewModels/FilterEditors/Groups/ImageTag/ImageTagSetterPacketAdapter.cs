/*
 * Turns each image-tag setter filter into the rows of a shared packet-grid editor: a file-type
 * hint, an optional extra hint and an ordered list of editable fields. Five adapters are built
 * once as static singletons, and For picks one by the filter's runtime type. Load reads the
 * setter's current packet options and reports them row by row, and WithOptions collects a value
 * for every catalog field and passes the whole packet back to the setter. Each row's tip is
 * trimmed of sentences the editor already shows elsewhere, and a per-field watermark gives a
 * sample value.
 */
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;

// Maps a typed image-tag setter to the shared packet-grid shape. Each supported setter
// keeps its own catalog so XMP rows stay XMP and embedded EXIF rows stay embedded EXIF.
internal sealed class ImageTagSetterPacketAdapter
{
  /// <summary>
  /// Appended to the image-tag, XMP and EXIF file-type hints so all three end with the same note.
  /// </summary>
  private const string _ExplorerShowsXmpTitleFirst = "Explorer shows XMP Title first if the photo has one.";

  private const string _ImageTagFileTypeHint =
    "Read and write on JPEG and PNG. Comment also on GIF. " + _ExplorerShowsXmpTitleFirst;

  /// <summary>
  /// Shorter form of the note that catalog tips carry; _ImageTagEditorTip cuts it from the end of
  /// the Title tip because the file-type hint already says it.
  /// </summary>
  private const string _ExplorerShowsXmpTitleFirstCatalog =
    "Explorer shows XMP Title first.";

  /// <summary>
  /// Cut from the end of the XMP Title tip by _XmpEditorField.
  /// </summary>
  private const string _ExplorerShowsXmpTitleAhead =
    "Explorer shows this as Title (ahead of Windows Title).";

  /// <summary>
  /// Static initializers run when the type is first used, and the row builders throw when a key or
  /// enum value is unknown, so a catalog mismatch surfaces as a TypeInitializationException on
  /// first use rather than as a missing row.
  /// </summary>
  private static readonly ImageTagSetterPacketAdapter _ImageTag = new(
    _ImageTagFileTypeHint,
    ImageTagFields.All.Select(_ImageTagEditorField).ToArray(),
    "Updates every place the photo already stores a field; adds the main place when none.");

  private static readonly ImageTagSetterPacketAdapter _Xmp = new(
    // Edit tips drop sentences that repeat under the heading below; catalog tips stay full
    // for UI generate-row text (see _EditorTip and _TrimTrailingSentence).
    "Read and write on JPEG and PNG. " + _ExplorerShowsXmpTitleFirst,
    new XmpTagSetterFilter().PacketFieldKeys
      .Select(_XmpEditorField)
      .ToArray());

  private static readonly ImageTagSetterPacketAdapter _Exif = new(
    "Read on JPEG, PNG, TIFF, WebP, and HEIF/HEIC. Write on JPEG. " + _ExplorerShowsXmpTitleFirst,
    new ExifTagSetterFilter().PacketFieldKeys
      .Select(_ExifEditorField)
      .ToArray());

  private static readonly ImageTagSetterPacketAdapter _Png = new(
    "Read and write on PNG.",
    new PngTagSetterFilter().PacketFieldKeys
      .Select(_PngEditorField)
      .ToArray());

  // Image Comment Setter writes one Comment value to the JPEG comment, the GIF comment and the PNG Comment text.
  private static readonly ImageTagSetterPacketAdapter _Comment = new(
    "Read and write on JPEG, GIF, and PNG.",
    [new ImageTagSetterEditorField(ImageCommentSetterFilter.CommentFieldKey, "Comment", string.Empty, "Tagged via ZENTEREL", Multiline: true)]);

  /// <summary>
  /// Private, so the five static instances are the only adapters; only _ImageTag passes an
  /// extraHint, and the others keep the empty default.
  /// </summary>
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

  public static ImageTagSetterPacketAdapter For(Zenterel.Models.Filters.BaseFilter filter)
  {
    // The first matching arm wins, so if one of these types derived from another, the more
    // specific arm would need to come first.
    return filter switch {
      ImageTagSetterFilter => _ImageTag,
      XmpTagSetterFilter => _Xmp,
      ExifTagSetterFilter => _Exif,
      PngTagSetterFilter => _Png,
      ImageCommentSetterFilter => _Comment,
      _ => throw new ArgumentException($"Unsupported image-tag setter '{filter.GetType().Name}'.", nameof(filter)),
    };
  }

  // Load and save share this adapter so setter-specific catalogs cannot drift out of sync.
  public void Load(
    Zenterel.Models.Filters.BaseFilter filter,
    Action<string, ImageTagStringFieldOptions?> loadRow)
  {
    ArgumentNullException.ThrowIfNull(filter);
    ArgumentNullException.ThrowIfNull(loadRow);

    // Packet keys that are not in Fields are ignored, and loadRow runs once per field, in catalog
    // order.
    var packet = _Setter(filter).ReadPacketOptions();
    foreach (var field in Fields)
    {
      // A key missing from the packet leaves options null, so its row is loaded as unset rather
      // than skipped.
      packet.TryGetValue(field.FieldKey, out var options);
      loadRow(field.FieldKey, options);
    }
  }

  public Zenterel.Models.Filters.BaseFilter WithOptions(
    Zenterel.Models.Filters.BaseFilter filter,
    Func<string, ImageTagStringFieldOptions?> toSpec)
  {
    ArgumentNullException.ThrowIfNull(filter);
    ArgumentNullException.ThrowIfNull(toSpec);

    // Every catalog key gets an entry even when toSpec returns null, so the setter always receives
    // a packet covering the whole catalog.
    var packet = new Dictionary<string, ImageTagStringFieldOptions?>(StringComparer.Ordinal);
    foreach (var field in Fields)
    {
      packet[field.FieldKey] = toSpec(field.FieldKey);
    }
    return _Setter(filter).WithPacketOptions(packet);
  }

  private static ImageTagSetterEditorField _ImageTagEditorField(ImageTagFieldInfo field)
  {
    var tip = _ImageTagEditorTip(field);
    // The fifth argument marks Caption and Comment as multiline, and the last two flags mark
    // rating and date-taken rows by field kind.
    return new ImageTagSetterEditorField(
      field.Key,
      field.Label,
      tip,
      _ImageTagWatermark(field.Field),
      field.Field is ImageTagField.Caption or ImageTagField.Comment,
      field.Kind == ImageTagFieldKind.Rating,
      field.Kind == ImageTagFieldKind.DateTaken);
  }

  private static ImageTagSetterEditorField _XmpEditorField(string fieldKey)
  {
    if (!XmpTagFields.TryGet(fieldKey, out var xmp))
    {
      throw new InvalidOperationException($"XMP setter field '{fieldKey}' is not in XmpTagFields.");
    }

    // Packet editors are XMP-only; Title also mentions Explorer/EXIF but that
    // warning belongs on EXIF and generic Tag Setter rows.
    var tip = _EditorTip(xmp.Tip, "Read and write on JPEG and PNG.");
    // For example, the tip "Read and write on JPEG and PNG. Sets the title. Explorer shows this as
    // Title (ahead of Windows Title)." first loses its prefix and then its last sentence, leaving
    // "Sets the title."
    if (xmp.Key == "Title")
    {
      tip = _TrimTrailingSentence(tip, _ExplorerShowsXmpTitleAhead);
    }

    return new ImageTagSetterEditorField(
      xmp.Key,
      xmp.Label,
      tip,
      _XmpWatermark(xmp.Key),
      xmp.Key == "Comment",
      xmp.Kind == XmpTagFieldKind.Rating,
      xmp.Kind == XmpTagFieldKind.DateTaken);
  }

  private static ImageTagSetterEditorField _ExifEditorField(string fieldKey)
  {
    if (!ExifTagFields.TryGet(fieldKey, out var exif))
    {
      throw new InvalidOperationException($"EXIF setter field '{fieldKey}' is not in ExifTagFields.");
    }

    var tip = _EditorTip(exif.Tip, "Read on JPEG, PNG, TIFF, WebP, and HEIF/HEIC. Write on JPEG.");

    // EXIF rows never set the rating flag; Comment and WindowsComments are the multiline ones.
    return new ImageTagSetterEditorField(
      exif.Key,
      exif.Label,
      tip,
      _ExifWatermark(exif.Key),
      exif.Key is "Comment" or "WindowsComments",
      false,
      exif.Kind == ExifTagFieldKind.DateTime);
  }

  private static ImageTagSetterEditorField _PngEditorField(string fieldKey)
  {
    if (!PngTextFields.TryGet(fieldKey, out var png))
    {
      throw new InvalidOperationException($"PNG setter field '{fieldKey}' is not in PngTextFields.");
    }

    // Unlike the other builders, the PNG date flag comes from the key "DateTaken", not from a
    // field kind.
    return new ImageTagSetterEditorField(
      png.Key,
      png.Label,
      _EditorTip(png.Tip, "Read and write on PNG."),
      _PngWatermark(png.Key),
      png.Key == "Comment",
      false,
      png.Key == "DateTaken");
  }

  private static string _ImageTagEditorTip(ImageTagFieldInfo field)
  {
    // The DateTaken tip passes through untouched, and any enum value not listed throws.
    var tip = field.Field switch {
      ImageTagField.Comment => _EditorTip(
        field.Tip,
        "Read and write on JPEG, GIF, and PNG."),
      ImageTagField.DateTaken => field.Tip,
      ImageTagField.Title
        or ImageTagField.Caption
        or ImageTagField.Author
        or ImageTagField.Keywords
        or ImageTagField.Copyright
        or ImageTagField.Rating => _EditorTip(field.Tip, "Read and write on JPEG and PNG."),
      _ => throw new ArgumentOutOfRangeException(nameof(field), field.Field, null),
    };

    // Catalog tip keeps "Explorer shows XMP Title first." for the Catalog grid; drop the
    // clause for Title.
    if (field.Field is ImageTagField.Title)
    {
      tip = _TrimTrailingSentence(tip, _ExplorerShowsXmpTitleFirstCatalog);
    }

    return tip;
  }

  /// <summary>
  /// Removes the sentence only when it is the whole tip or ends the tip after a single space. "A.
  /// B." with sentence "B." gives "A."; the same sentence in the middle, or with no space before
  /// it, leaves the tip unchanged.
  /// </summary>
  private static string _TrimTrailingSentence(string tip, string sentence)
  {
    if (string.IsNullOrEmpty(tip))
    {
      return tip;
    }
    if (tip.Equals(sentence, StringComparison.Ordinal))
    {
      return string.Empty;
    }
    var suffix = " " + sentence;
    if (tip.EndsWith(suffix, StringComparison.Ordinal))
    {
      return tip[..^suffix.Length];
    }
    return tip;
  }

  private static string _EditorTip(string catalogTip, string redundantPrefix)
  {
    // Every catalog tip must be non-blank. A blank one throws here, and because this runs during
    // static initialization, the whole adapter type then fails to load.
    ArgumentException.ThrowIfNullOrWhiteSpace(catalogTip);
    ArgumentException.ThrowIfNullOrWhiteSpace(redundantPrefix);

    // Details already names the supported file types; keep catalog tips unchanged for
    // generic Tag Setter while trimming only this editor's repeated note.
    if (catalogTip.Equals(redundantPrefix, StringComparison.Ordinal))
    {
      return string.Empty;
    }

    // Strips the prefix only when a space follows it, so "Read and write on PNG. Stores text."
    // becomes "Stores text.", while a tip that exactly equals the prefix became empty above.
    var prefix = redundantPrefix + " ";
    return catalogTip.StartsWith(prefix, StringComparison.Ordinal)
      ? catalogTip[prefix.Length..]
      : catalogTip;
  }

  private static string _ImageTagWatermark(ImageTagField field)
  {
    return field switch {
      ImageTagField.Title => "<file-name>",
      ImageTagField.Caption => "Tagged via ZENTEREL",
      ImageTagField.Comment => "Tagged via ZENTEREL",
      ImageTagField.Keywords => "Holiday; keyword",
      ImageTagField.DateTaken => "yyyy-MM-dd HH:mm:ss",
      ImageTagField.Rating => "0-5",
      ImageTagField.Author => string.Empty,
      ImageTagField.Copyright => string.Empty,
      _ => throw new ArgumentOutOfRangeException(nameof(field), field, null),
    };
  }

  private static string _XmpWatermark(string fieldKey)
  {
    // Keys without a sample value fall back to no watermark.
    return fieldKey switch {
      "Title" => "<file-name>",
      "Keywords" => "Holiday; keyword",
      "DateTaken" => "yyyy-MM-dd HH:mm:ss",
      "Rating" => "0-5",
      "Comment" => "Tagged via ZENTEREL",
      _ => string.Empty,
    };
  }

  private static string _ExifWatermark(string fieldKey)
  {
    // Non-text EXIF fields take their watermark from the kind and number style. For an integer
    // field with IntegerMin 1 and IntegerMax 8, the watermark is "1-8"; a rational field with
    // style None throws.
    if (ExifTagFields.TryGet(fieldKey, out var exif) && exif.Kind != ExifTagFieldKind.Text)
    {
      return exif.Kind switch {
        ExifTagFieldKind.DateTime => "yyyy-MM-dd HH:mm:ss",
        ExifTagFieldKind.Integer => exif.CameraNumberStyle == ExifCameraNumberStyle.Millimetres
          ? "50 mm"
          : $"{exif.IntegerMin}-{exif.IntegerMax}",
        ExifTagFieldKind.Rational => exif.CameraNumberStyle switch {
          ExifCameraNumberStyle.Exposure => "1/60",
          ExifCameraNumberStyle.FNumber => "f/8",
          ExifCameraNumberStyle.Millimetres => "50 mm",
          ExifCameraNumberStyle.None => throw new ArgumentOutOfRangeException(
            "spec",
            exif.CameraNumberStyle,
            "Unrecognized camera number style."),
          _ => throw new ArgumentOutOfRangeException(
            "spec",
            exif.CameraNumberStyle,
            "Unrecognized camera number style."),
        },
        _ => throw new ArgumentOutOfRangeException("spec", exif.Kind, "Unrecognized EXIF field kind."),
      };
    }
    // Text fields, and keys that ExifTagFields does not know, are matched by key here.
    return fieldKey switch {
      "WindowsTitle" => "<file-name>",
      "WindowsKeywords" => "Holiday; keyword",
      "Comment" or "WindowsComments" => "Tagged via ZENTEREL",
      _ => string.Empty,
    };
  }

  private static string _PngWatermark(string fieldKey)
  {
    return fieldKey switch {
      "Title" => "<file-name>",
      "DateTaken" => "yyyy-MM-dd HH:mm:ss",
      "Comment" => "Tagged via ZENTEREL",
      _ => string.Empty,
    };
  }

  private static ImageTagSetterFilterBase _Setter(Zenterel.Models.Filters.BaseFilter filter)
  {
    // Load and WithOptions accept any BaseFilter, so the cast is checked again here; a filter that
    // does not derive from ImageTagSetterFilterBase throws ArgumentException.
    return filter as ImageTagSetterFilterBase
      ?? throw new ArgumentException($"Unsupported image-tag setter '{filter.GetType().Name}'.", nameof(filter));
  }
}
