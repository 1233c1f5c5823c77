/*
 * Checks that image-tag fields set as text on an ImageTagOverlay read back unchanged, that the
 * date and EXIF rational helpers parse and format as expected, and that DateTaken falls back to a
 * date from the reader. It also checks that the rename-list catalog resolves and sorts FileMeta by
 * these overlay fields.
 */
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Tests.Models;

public class ImageTagFieldTests
{
    [Fact]
    public void FieldWrittenToOverlayIsReadAndFormatted()
    {
        var overlay = new ImageTagOverlay { FileKind = ImageTagFileKind.Jpeg };
        // Every field is set as text, including the numeric rating and the semicolon-separated
        // keyword list, and comes back as the same text.
        ImageTagFieldValues.SetField(overlay, ImageTagField.Title, "Harbour");
        ImageTagFieldValues.SetField(overlay, ImageTagField.Rating, "4");
        ImageTagFieldValues.SetField(overlay, ImageTagField.Keywords, "sea; boats");

        Assert.Equal("Harbour", ImageTagFieldValues.GetField(overlay, ImageTagField.Title));
        Assert.Equal("4", ImageTagFieldValues.GetField(overlay, ImageTagField.Rating));
        Assert.Equal("sea; boats", ImageTagFieldValues.GetField(overlay, ImageTagField.Keywords));
        Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), ImageTagFieldText.ParseDateTaken("2020-05-06 07:08:09"));
        // An exposure of 1/250 is shown as its fraction with a "sec" suffix.
        Assert.Equal("1/250 sec", ImageTagFieldText.FormatRationalColumn(new ExifRational(1, 250), ExifCameraNumberStyle.Exposure));
    }

    [Fact]
    public void DateTakenFallsBackToTheReaderDate()
    {
        var overlay = new ImageTagOverlay { FileKind = ImageTagFileKind.Jpeg };
        var readerDate = new DateTime(2019, 1, 1, 12, 0, 0);
        // With no DateTaken on the overlay, TryGet returns the date it was given; once one is set,
        // the overlay's value wins.
        Assert.Equal(readerDate, DateTakenOverlayRead.TryGet(overlay, readerDate));

        ImageTagFieldValues.SetField(overlay, ImageTagField.DateTaken, "2021-03-04 05:06:07");
        Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), DateTakenOverlayRead.TryGet(overlay, readerDate));
    }

    [Fact]
    public void RenameListFieldResolvesAndSortsFileMeta()
    {
        // Builds a FileMeta whose JPEG overlay carries the given date and title.
        FileMeta Meta(string path, string dateTaken, string title)
        {
            var meta = new FileMeta(path) { ImageTagOverlay = new ImageTagOverlay { FileKind = ImageTagFileKind.Jpeg } };
            ImageTagFieldValues.SetField(meta.ImageTagOverlay, ImageTagField.DateTaken, dateTaken);
            ImageTagFieldValues.SetField(meta.ImageTagOverlay, ImageTagField.Title, title);
            return meta;
        }

        // Path order (/a before /b) and title order run against date order, so each comparison
        // below can only pass if the field compares its own value.
        var early = Meta("/b.jpg", "2001-01-01 00:00:00", "zebra");
        var late = Meta("/a.jpg", "2022-01-01 00:00:00", "apple");
        var dateField = RenameListFieldCatalog.GetField(RenameListFieldKey.Original("ImageTag", "DateTaken"));
        var titleField = RenameListFieldCatalog.GetField(RenameListFieldKey.Original("ImageTag", "Title"));

        // Resolve formats the date with DateTimeValueDisplay.FormatColumn, here for midnight on
        // 2001-01-01.
        Assert.Equal(DateTimeValueDisplay.FormatColumn(new DateTime(2001, 1, 1)), dateField.Resolve(early));
        Assert.True(dateField.CompareForSort(early, late) < 0);
        Assert.True(titleField.CompareForSort(early, late) > 0);
        Assert.True(RenameListFieldCatalog.IsSortableKey(titleField.PreviewKey));
        // A key that the catalog doesn't know is not sortable.
        Assert.False(RenameListFieldCatalog.IsSortableKey(RenameListFieldKey.Preview("Nope", "Nope")));
        // With "x" not parsing as a number and "3" parsing, the comparison gives -1.
        Assert.Equal(-1, RenameListFieldSortCompare.ParsedInt64("x", "3"));
    }
}
