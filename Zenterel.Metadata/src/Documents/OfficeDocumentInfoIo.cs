/*
 * Maps the core properties of Office packages to and from OfficeDocumentInfo. _Open picks the
 * package type from the extension; Read copies the properties with text normalized, and Apply
 * writes back only the properties whose values differ before saving. Failures while opening a
 * package become UserException.
 */
using DocumentFormat.OpenXml.Packaging;

using Zenterel.Models;
using Zenterel.Models.Media;
using Zenterel.Utils;

namespace Zenterel.Metadata.Documents;

/// <summary>Reads and writes the core properties (docProps/core.xml) of Word, Excel and PowerPoint files.</summary>
public static class OfficeDocumentInfoIo
{
    public static OfficeDocumentInfo Read(string absolutePath)
    {
        using OpenXmlPackage package = _Open(absolutePath, editable: false);
        IPackageProperties p = package.PackageProperties;
        return new OfficeDocumentInfo
        {
            Title = p.Title.NormalizeMetadataText(),
            Author = p.Creator.NormalizeMetadataText(),
            Subject = p.Subject.NormalizeMetadataText(),
            Keywords = p.Keywords.NormalizeMetadataText(),
            Category = p.Category.NormalizeMetadataText(),
            Description = p.Description.NormalizeMetadataText(),
            LastModifiedBy = p.LastModifiedBy.NormalizeMetadataText(),
            Created = p.Created,
            Modified = p.Modified,
        };
    }

    /// <summary>Writes the fields that differ between <paramref name="original"/> and <paramref name="preview"/>; null clears a field.</summary>
    public static void Apply(string absolutePath, OfficeDocumentInfo original, OfficeDocumentInfo preview)
    {
        ArgumentNullException.ThrowIfNull(original);
        ArgumentNullException.ThrowIfNull(preview);
        // When the two are equal the package is never opened for writing, so the file is left as
        // it was.
        if (original == preview)
        {
            return;
        }

        using OpenXmlPackage package = _Open(absolutePath, editable: true);
        IPackageProperties p = package.PackageProperties;
        // Each property is set only when it changed. Read normalizes text, so writing every field
        // would replace stored text with its normalized form even when the user changed nothing.
        if (original.Title != preview.Title) p.Title = preview.Title;
        // The Author field is stored in the package's Creator property.
        if (original.Author != preview.Author) p.Creator = preview.Author;
        if (original.Subject != preview.Subject) p.Subject = preview.Subject;
        if (original.Keywords != preview.Keywords) p.Keywords = preview.Keywords;
        if (original.Category != preview.Category) p.Category = preview.Category;
        if (original.Description != preview.Description) p.Description = preview.Description;
        if (original.LastModifiedBy != preview.LastModifiedBy) p.LastModifiedBy = preview.LastModifiedBy;
        // Created and Modified are compared and written like the text fields. The package save
        // does not set them from the edit itself.
        if (original.Created != preview.Created) p.Created = preview.Created;
        if (original.Modified != preview.Modified) p.Modified = preview.Modified;
        package.Save();
    }

    private static OpenXmlPackage _Open(string absolutePath, bool editable)
    {
        absolutePath.RequireExistingRegularFile();
        string extension = absolutePath.ExtensionWithoutDot();
        MediaExtensionPolicy.EnsureSupported(MediaExtensionFamily.Office, extension);
        try
        {
            // The extension is lower-cased, so "DOCX" opens as Word. Any supported extension
            // outside the Word and Excel lists opens as a presentation, for example "pptx".
            return extension.ToLowerInvariant() switch
            {
                "docx" or "docm" or "dotx" => WordprocessingDocument.Open(absolutePath, editable),
                "xlsx" or "xlsm" or "xltx" => SpreadsheetDocument.Open(absolutePath, editable),
                _ => PresentationDocument.Open(absolutePath, editable),
            };
        }
        catch (Exception e) when (e is OpenXmlPackageException or InvalidDataException or FileFormatException)
        {
            // Only the three listed exception types are converted; any other error from opening
            // propagates unchanged.
            throw new UserException($"'{absolutePath}' is not a readable Office file: {e.Message}", e);
        }
    }
}
