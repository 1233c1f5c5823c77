/*
 * Builds PDF, EPUB and Word files in a SampleFiles folder with their own writers, then checks that
 * the program's readers return the same document fields. The PDF comes from PdfPig and the DOCX
 * from the Open XML SDK. The EPUB is a hand-made ZIP holding a mimetype entry, container.xml and
 * an OPF package. Only the Office case also writes: it applies an edited record and expects the
 * reread to equal it.
 */
using System.IO.Compression;
using System.Text;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

using UglyToad.PdfPig.Writer;

using Zenterel.Metadata.Documents;
using Zenterel.Models.Media;

namespace Zenterel.Tests.Metadata;

public class DocumentInfoTests
{
    [Fact]
    public void PdfDocumentInfoIsRead()
    {
        using var files = new SampleFiles();
        var builder = new PdfDocumentBuilder();
        builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4);
        builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4);
        builder.DocumentInformation.Title = "Annual Report";
        builder.DocumentInformation.Author = "Ann Example";
        // Two pages were added, so PageCount must be 2.
        string path = files.Write("report.pdf", builder.Build());

        PdfDocumentInfo info = PdfFileReader.Read(path);
        Assert.Equal(("Annual Report", "Ann Example", 2), (info.Title, info.Author, info.PageCount));
    }

    [Fact]
    public void EpubDocumentInfoIsRead()
    {
        using var files = new SampleFiles();
        string path = Path.Combine(files.Folder, "novel.epub");
        // The using block closes the archive before the reader opens the path, because a
        // ZipArchive in Create mode finishes writing the file only when disposed.
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            void Entry(string name, string text)
            {
                using Stream s = zip.CreateEntry(name).Open();
                s.Write(Encoding.UTF8.GetBytes(text));
            }

            Entry("mimetype", "application/epub+zip");
            // container.xml points to OEBPS/content.opf, which the reader must follow to reach the
            // metadata.
            Entry("META-INF/container.xml",
                """<container version="1.0" xmlns="urn:oasis:names:tc:opendocument:xmlns:container"><rootfiles><rootfile full-path="OEBPS/content.opf" media-type="application/oebps-package+xml"/></rootfiles></container>""");
            Entry("OEBPS/content.opf",
                """<package xmlns="http://www.idpf.org/2007/opf" version="3.0"><metadata xmlns:dc="http://purl.org/dc/elements/1.1/"><dc:title>The Quiet Sea</dc:title><dc:creator>Ann Example</dc:creator><dc:language>en</dc:language><dc:subject>Sea</dc:subject><dc:subject>Boats</dc:subject><dc:date>2020-01-02</dc:date></metadata></package>""");
        }

        EpubDocumentInfo info = EpubFileReader.Read(path);
        // The two dc:subject elements are joined with "; " into one Subject string.
        Assert.Equal(("The Quiet Sea", "Ann Example", "en", "Sea; Boats", "2020-01-02"),
            (info.Title, info.Author, info.Language, info.Subject, info.Date));
    }

    [Fact]
    public void OfficeCorePropertiesAreWrittenAndReadBack()
    {
        using var files = new SampleFiles();
        string path = Path.Combine(files.Folder, "letter.docx");
        // As with the ZIP, the package must be disposed and saved before OfficeDocumentInfoIo
        // reads it.
        using (WordprocessingDocument doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
        {
            doc.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
            doc.PackageProperties.Title = "Letter";
            doc.PackageProperties.Creator = "Ann Example";
        }

        OfficeDocumentInfo original = OfficeDocumentInfoIo.Read(path);
        Assert.Equal(("Letter", "Ann Example"), (original.Title, original.Author));

        // Changes Title, adds Keywords and sets Category to null. Apply gets the original as well
        // as the preview, and the reread must equal the preview under record value equality.
        OfficeDocumentInfo preview = original with { Title = "Reply", Keywords = "mail; reply", Category = null };
        OfficeDocumentInfoIo.Apply(path, original, preview);
        Assert.Equal(preview, OfficeDocumentInfoIo.Read(path));
    }
}
