#nullable enable

using Zenterel.Utils;

namespace Zenterel.Models.Tags.Image;

/// <summary>
/// Field-level get/set on Image Tags using end-user text formats (Date Taken, Rating, etc.).
/// </summary>
public static class ImageTagFieldValues
{
    /// <summary>Gets a field as end-user text (empty when unset).</summary>
    /// <param name="semantic">Semantic Image Tags.</param>
    /// <param name="field">Which field to format.</param>
    /// <returns>Formatted field text.</returns>
    public static string Format(SemanticImageTag semantic, ImageTagField field)
    {
        ArgumentNullException.ThrowIfNull(semantic);

        var info = ImageTagFields.For(field);

        switch (info.Kind)
        {
            case ImageTagFieldKind.Text:
                return _GetText(semantic, field) ?? string.Empty;
            case ImageTagFieldKind.DateTaken:
                return ImageTagFieldText.FormatDateTaken(semantic.DateTaken);
            case ImageTagFieldKind.Rating:
                return ImageTagFieldText.FormatRating(semantic.Rating);
            default:
                throw new System.Diagnostics.UnreachableException(
                    $"Unexpected Image Tag field kind '{info.Kind}'.");
        }
    }

    /// <summary>Gets a field from an overlay as end-user text.</summary>
    /// <param name="overlay">Image Tag overlay.</param>
    /// <param name="field">Which field to read.</param>
    /// <param name="metadataExtractorDateTaken">
    /// Optional Date Taken read by MetadataExtractor.
    /// </param>
    /// <returns>Formatted field text.</returns>
    public static string GetField(
        ImageTagOverlay overlay,
        ImageTagField field,
        DateTime? metadataExtractorDateTaken = null)
    {
        ArgumentNullException.ThrowIfNull(overlay);

        var semantic = SemanticImageTag.FromOverlay(overlay, metadataExtractorDateTaken);
        return Format(semantic, field);
    }

    /// <summary>Sets one field from user text, applying to populated slots (or creating main slots when empty).</summary>
    /// <param name="overlay">Image Tag overlay to mutate.</param>
    /// <param name="field">Which field to write.</param>
    /// <param name="fieldString">End-user text for that field (empty clears where applicable).</param>
    /// <exception cref="System.ArgumentNullException">
    /// <paramref name="overlay" /> or <paramref name="fieldString" /> is <see langword="null" />.
    /// </exception>
    public static void SetField(ImageTagOverlay overlay, ImageTagField field, string fieldString)
    {
        ImageTagSemanticMerge.SetField(overlay, field, fieldString);
    }

    private static string? _GetText(SemanticImageTag semantic, ImageTagField field)
    {
        switch (field)
        {
            case ImageTagField.Title:
                return semantic.Title;
            case ImageTagField.Caption:
                return semantic.Caption;
            case ImageTagField.Comment:
                return semantic.Comment;
            case ImageTagField.Author:
                return semantic.Author;
            case ImageTagField.Keywords:
                return semantic.Keywords;
            case ImageTagField.Copyright:
                return semantic.Copyright;
            case ImageTagField.DateTaken:
            case ImageTagField.Rating:
                throw new System.Diagnostics.UnreachableException(
                    $"Image Tag field '{field}' is not a text slot.");
            default:
                throw new ArgumentOutOfRangeException(nameof(field), field, null);
        }
    }
}
