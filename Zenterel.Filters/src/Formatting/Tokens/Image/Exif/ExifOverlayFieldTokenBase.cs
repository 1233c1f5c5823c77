/*
 * Turns a field key into an image overlay token. The constructor looks the key up in the EXIF tag
 * catalog and passes the key, label and tip to the overlay base, along with the "Jpeg" group and
 * the matching JPEG rename-list property key. If either lookup fails, it throws
 * InvalidOperationException, so a bad key fails when the token is built. Formatting loads the
 * item's image data, then renders the overlay and preview EXIF for the key.
 */
using System;
using System.Collections.Generic;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList.Fields.Jpeg;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters.Formatting.Tokens.Image.Exif;

/// <summary>
/// Base for <c>{exif-...}</c> tokens backed by the same field catalog as <c>image-tags.get</c>.
/// </summary>
internal abstract class ExifOverlayFieldTokenBase : ImageOverlayFieldTokenBase
{
  /// <summary>
  /// The private constructor takes the resolved row, so the catalog is queried once and that single
  /// row supplies every base argument.
  /// </summary>
  protected ExifOverlayFieldTokenBase(IReadOnlyList<string> names, string fieldKey)
    : this(names, _RequireField(fieldKey))
  {
  }

  private ExifOverlayFieldTokenBase(IReadOnlyList<string> names, ExifTagField field)
    : base(
        names,
        field.Key,
        field.Label,
        field.Tip,
        "Jpeg",
        _MapPropertyKey(field.Key))
  {
  }

  protected override string Format(RenameItem item)
  {
    // Both loads must run before the Preview overlay and EXIF are read.
    item.EnsureImagePropertiesLoaded();
    item.EnsureImageTagsLoaded();
    return ExifTagFieldDisplay.Format(
      item.Preview.ImageTagOverlay,
      item.Preview.Exif,
      FieldKey);
  }

  private static ExifTagField _RequireField(string key)
  {
    if (!ExifTagFields.TryGet(key, out var field))
      throw new InvalidOperationException($"Missing EXIF catalog row '{key}'.");
    return field;
  }

  private static string _MapPropertyKey(string fieldKey)
  {
    // Takes the first editable JPEG EXIF field with this key; a missing field or a null
    // PropertyKey both throw.
    if (JpegRenameListFields.All.OfType<JpegExifEditableRenameListField>().FirstOrDefault(f => f.FieldKey == fieldKey)?.PropertyKey is not { } propertyKey)
      throw new InvalidOperationException($"Missing EXIF column for overlay key '{fieldKey}'.");
    return propertyKey;
  }
}
