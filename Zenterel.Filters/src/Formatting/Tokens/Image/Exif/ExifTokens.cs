/*
 * Declares one concrete token per EXIF catalog field. Each class only pairs a token name with a
 * catalog field key and hands both to its base. Because the base resolves the key at construction,
 * every key here must exist both in the EXIF tag catalog and among the editable JPEG rename-list
 * fields, or building the token throws. The two date tokens derive from a separate date base, and
 * their default usage carries a format argument.
 */
using Zenterel.Filters.Formatting;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters.Formatting.Tokens.Image.Exif;

/// <summary>
/// EXIF catalog tokens that mirror <c>image-tags.get</c> overlay fields.
/// Underlying EXIF only changes when processing and the final save completes.
/// </summary>

[FormatTokenInfo(DefaultUsage: "exif-windows-title")]
internal sealed class ExifWindowsTitleToken : ExifOverlayFieldTokenBase
{
  /// <summary>
  /// The key is case-sensitive in the JPEG field match, so it must be spelled exactly as in the
  /// catalog.
  /// </summary>
  public ExifWindowsTitleToken()
    : base(["exif-windows-title"], "WindowsTitle")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-windows-subject")]
internal sealed class ExifWindowsSubjectToken : ExifOverlayFieldTokenBase
{
  public ExifWindowsSubjectToken()
    : base(["exif-windows-subject"], "WindowsSubject")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-windows-author")]
internal sealed class ExifWindowsAuthorToken : ExifOverlayFieldTokenBase
{
  /// <summary>
  /// The token name and the key differ only in form; the key, not the name, selects the field.
  /// </summary>
  public ExifWindowsAuthorToken()
    : base(["exif-windows-author"], "WindowsAuthor")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-windows-keywords")]
internal sealed class ExifWindowsKeywordsToken : ExifOverlayFieldTokenBase
{
  public ExifWindowsKeywordsToken()
    : base(["exif-windows-keywords"], "WindowsKeywords")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-windows-comments")]
internal sealed class ExifWindowsCommentsToken : ExifOverlayFieldTokenBase
{
  public ExifWindowsCommentsToken()
    : base(["exif-windows-comments"], "WindowsComments")
  {
  }
}

/// <summary>
/// Rating goes through the same text path as the other fields; any number formatting belongs to the
/// catalog display.
/// </summary>
[FormatTokenInfo(DefaultUsage: "exif-windows-rating")]
internal sealed class ExifWindowsRatingToken : ExifOverlayFieldTokenBase
{
  public ExifWindowsRatingToken()
    : base(["exif-windows-rating"], "WindowsRating")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-artist")]
internal sealed class ExifArtistToken : ExifOverlayFieldTokenBase
{
  public ExifArtistToken()
    : base(["exif-artist"], "Artist")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-copyright")]
internal sealed class ExifCopyrightToken : ExifOverlayFieldTokenBase
{
  public ExifCopyrightToken()
    : base(["exif-copyright"], "Copyright")
  {
  }
}

/// <summary>
/// "Comment" is a separate key from "WindowsComments" above, so these two tokens read different
/// catalog rows.
/// </summary>
[FormatTokenInfo(DefaultUsage: "exif-comment")]
internal sealed class ExifCommentToken : ExifOverlayFieldTokenBase
{
  public ExifCommentToken()
    : base(["exif-comment"], "Comment")
  {
  }
}

/// <summary>
/// Camera model comes from the overlay catalog, while Make is an ExifPropertyTokenBase token, so
/// the two map their columns differently.
/// </summary>
[FormatTokenInfo(DefaultUsage: "exif-model")]
internal sealed class ExifModelToken : ExifOverlayFieldTokenBase
{
  public ExifModelToken()
    : base(["exif-model"], "Model")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-software")]
internal sealed class ExifSoftwareToken : ExifOverlayFieldTokenBase
{
  public ExifSoftwareToken()
    : base(["exif-software"], "Software")
  {
  }
}

/// <summary>
/// As with every key here, a missing catalog row or JPEG column throws when the token is built.
/// </summary>
[FormatTokenInfo(DefaultUsage: "exif-image-number")]
internal sealed class ExifImageNumberToken : ExifOverlayFieldTokenBase
{
  public ExifImageNumberToken()
    : base(["exif-image-number"], "ImageNumber")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-exposure")]
internal sealed class ExifExposureToken : ExifOverlayFieldTokenBase
{
  public ExifExposureToken()
    : base(["exif-exposure"], "Exposure")
  {
  }
}

/// <summary>
/// The key "FNumber" differs in case from the token name "exif-fnumber"; only the key must match
/// the catalog.
/// </summary>
[FormatTokenInfo(DefaultUsage: "exif-fnumber")]
internal sealed class ExifFNumberToken : ExifOverlayFieldTokenBase
{
  public ExifFNumberToken()
    : base(["exif-fnumber"], "FNumber")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-iso")]
internal sealed class ExifIsoToken : ExifOverlayFieldTokenBase
{
  /// <summary>
  /// "Iso" must keep this exact casing to match the catalog row.
  /// </summary>
  public ExifIsoToken()
    : base(["exif-iso"], "Iso")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-focal")]
internal sealed class ExifFocalToken : ExifOverlayFieldTokenBase
{
  /// <summary>
  /// The short token name maps to the longer key "FocalLength".
  /// </summary>
  public ExifFocalToken()
    : base(["exif-focal"], "FocalLength")
  {
  }
}

[FormatTokenInfo(DefaultUsage: "exif-focal-35")]
internal sealed class ExifFocal35Token : ExifOverlayFieldTokenBase
{
  /// <summary>
  /// "FocalLength35mm" is a separate key from "FocalLength", giving a separate value.
  /// </summary>
  public ExifFocal35Token()
    : base(["exif-focal-35"], "FocalLength35mm")
  {
  }
}

/// <summary>
/// Unlike the tokens above, the default usage adds ":yyyy-MM-dd" as an argument, which the date
/// base receives.
/// </summary>
[FormatTokenInfo(
  displayName: "DateTime",
  Description: "EXIF DateTime (file date). Not Date Taken. Editable on JPEG; read-only on other image types.",
  DefaultUsage: "exif-datetime:yyyy-MM-dd")]
internal sealed class ExifDateTimeToken : ExifOverlayDateTokenBase
{
  public ExifDateTimeToken()
    : base(["exif-datetime"], "DateTime")
  {
  }
}

[FormatTokenInfo(
  displayName: "DateTimeDigitized",
  Description: "EXIF DateTimeDigitized. Not Date Taken. Editable on JPEG; read-only on other image types.",
  DefaultUsage: "exif-datetime-digitized:yyyy-MM-dd")]
internal sealed class ExifDateTimeDigitizedToken : ExifOverlayDateTokenBase
{
  /// <summary>
  /// This uses the same date base and default format as DateTime, but a different catalog key.
  /// </summary>
  public ExifDateTimeDigitizedToken()
    : base(["exif-datetime-digitized"], "DateTimeDigitized")
  {
  }
}
