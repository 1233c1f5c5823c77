/*
 * Reads EPUB metadata by opening the file as a zip and loading META-INF/container.xml. The
 * full-path of the first rootfile names the package file, which is loaded next. Fields come from
 * Dublin Core elements under that file's first element whose local name is metadata. Zip and XML
 * errors, including missing entries, are rethrown as UserException.
 */
using System.IO.Compression;
using System.Xml.Linq;

using Zenterel.Models;
using Zenterel.Models.Media;
using Zenterel.Utils;

namespace Zenterel.Metadata.Documents;

/// <summary>Reads the Dublin Core metadata of an EPUB package (container.xml, then the OPF file it names).</summary>
public static class EpubFileReader
{
    private static readonly XNamespace s_container = "urn:oasis:names:tc:opendocument:xmlns:container";
    private static readonly XNamespace s_dc = "http://purl.org/dc/elements/1.1/";

    public static EpubDocumentInfo Read(string absolutePath)
    {
        absolutePath.RequireExistingRegularFile();
        // The extension is checked before the archive is opened.
        MediaExtensionPolicy.EnsureSupported(MediaExtensionFamily.Epub, absolutePath.ExtensionWithoutDot());

        try
        {
            using ZipArchive zip = ZipFile.OpenRead(absolutePath);
            // Only the first rootfile is used. If there is none or it lacks full-path, the
            // UserException below is raised.
            string? opfPath = _Load(zip, "META-INF/container.xml")
                .Descendants(s_container + "rootfile").Select(e => (string?)e.Attribute("full-path")).FirstOrDefault();
            // The metadata element is matched by local name, so any namespace works. If it is
            // absent, every field is built from no elements.
            XElement? metadata = _Load(zip, opfPath ?? throw new UserException($"'{absolutePath}' names no EPUB package file."))
                .Descendants().FirstOrDefault(e => e.Name.LocalName == "metadata");

            // Collects every Dublin Core element of the given name, normalizes each, and merges
            // them with DelimitedText.JoinOrNull. For example, two creator elements yield one
            // Author string.
            string? Dc(string name) => DelimitedText.JoinOrNull(
                metadata?.Elements(s_dc + name).Select(e => e.Value.NormalizeMetadataText()) ?? []);

            return new EpubDocumentInfo
            {
                Title = Dc("title"),
                Author = Dc("creator"),
                Publisher = Dc("publisher"),
                Language = Dc("language"),
                Subject = Dc("subject"),
                Description = Dc("description"),
                Date = Dc("date"),
            };
        }
        catch (Exception e) when (e is InvalidDataException or System.Xml.XmlException)
        {
            throw new UserException($"'{absolutePath}' is not a readable EPUB file: {e.Message}", e);
        }
    }

    private static XDocument _Load(ZipArchive zip, string entryPath)
    {
        // The leading '/' is stripped because zip entry names have none. A missing entry throws
        // InvalidDataException, which Read turns into a UserException.
        ZipArchiveEntry entry = zip.GetEntry(entryPath.TrimStart('/'))
            ?? throw new InvalidDataException($"missing '{entryPath}'");
        using Stream stream = entry.Open();
        return XDocument.Load(stream);
    }
}
