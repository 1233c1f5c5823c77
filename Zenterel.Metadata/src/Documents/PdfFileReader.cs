using System.Diagnostics.CodeAnalysis;

using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Utils;

using UglyToad.PdfPig;

namespace Zenterel.Metadata.Documents;

/// <summary>
/// Reads conventional PDF document properties from the catalog <c>/Info</c>
/// dictionary plus total page count.
/// </summary>
/// <remarks>
/// Surfaces <c>/Title</c>, <c>/Author</c>, <c>/Subject</c>, <c>/Keywords</c>,
/// <c>/Creator</c> and <c>/Producer</c> as normalized text, <c>/CreationDate</c>
/// and <c>/ModDate</c> as date-time offsets, and the document's page count,
/// all as parsed by PdfPig.
/// </remarks>
public static class PdfFileReader
{
    /// <summary>
    /// Reads the PDF document-information-dictionary fields and the
    /// total page count from an existing local .pdf file.
    /// </summary>
    /// <param name="absolutePath">
    /// A rooted path to an existing file with a supported PDF extension.
    /// </param>
    /// <returns>The mapped <see cref="PdfDocumentInfo"/>.</returns>
    public static PdfDocumentInfo Read(string absolutePath)
    {
        // Both checks run before PdfPig opens the file, so a missing path or a non-PDF extension
        // is rejected without any parsing.
        absolutePath.RequireExistingRegularFile();
        MediaExtensionPolicy.EnsureSupported(
            MediaExtensionFamily.Pdf,
            absolutePath.ExtensionWithoutDot());

        using PdfDocument document = PdfDocument.Open(absolutePath);

        // Mapping runs inside the using scope because Information and NumberOfPages are read from
        // the open document before it is disposed.
        return _MapFrom(document);
    }

    private static PdfDocumentInfo _MapFrom(PdfDocument document)
    {
        UglyToad.PdfPig.Content.DocumentInformation info = document.Information;

        return new PdfDocumentInfo
        {
            Title = info.Title.NormalizeMetadataText(),
            Author = info.Author.NormalizeMetadataText(),
            Subject = info.Subject.NormalizeMetadataText(),
            Keywords = info.Keywords.NormalizeMetadataText(),
            Creator = info.Creator.NormalizeMetadataText(),
            Producer = info.Producer.NormalizeMetadataText(),
            Created = info.GetCreatedDateTimeOffset(),
            Modified = info.GetModifiedDateTimeOffset(),
            PageCount = document.NumberOfPages,
        };
    }
}
