/*
 * Checks the date-time setter and the image tag setters, each run through a filter chain on real
 * files from FilterTestFiles. Each test reads the item's Preview to see what the filters wrote. It
 * reads Original to confirm the file as found was left alone. Tags land in an overlay of metadata
 * blocks, and a setter only touches the block kinds the file already has.
 */
using Zenterel.Filters.Attributes;
using Zenterel.Filters.ImageTag;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Tests.Filters;

public class ExistingFiltersTests
{
    [Fact]
    public void Date_time_setter_sets_last_write_time_and_drops_an_out_of_range_date()
    {
        using var files = new FilterTestFiles();
        RenameItem inRange = files.Item("a.txt");
        RenameItem outOfRange = files.Item("b.txt");
        DateTime before = outOfRange.Original.LastWriteTime;

        // The date "2021-06-15" and time "08:30" combine into 2021-06-15 08:30:00.
        FilterTestFiles.Run([inRange], new DateTimeSetterFilter(new DateTimeSetterOptions(TimestampField.Modified, true, "2021-06-15", true, "08:30")));
        // The year 1500 is out of range, so the date part is dropped without an error. Only the
        // time 08:30:05 is applied onto the date the file already had.
        FilterTestFiles.Run([outOfRange], new DateTimeSetterFilter(new DateTimeSetterOptions(TimestampField.Modified, true, "1500-01-01", true, "08:30:05")));

        Assert.Equal(new DateTime(2021, 6, 15, 8, 30, 0), inRange.Preview.LastWriteTime);
        Assert.Equal(before.Date.Add(new TimeSpan(8, 30, 5)), outOfRange.Preview.LastWriteTime);
        Assert.Null(outOfRange.PreviewError);
    }

    [Fact]
    public void Image_tag_and_xmp_setters_write_the_jpeg_overlay_and_leave_the_original()
    {
        using var files = new FilterTestFiles();
        RenameItem photo = files.Jpeg("beach.jpg");

        // The keyword text " sea ;sand;; " comes back as "sea; sand": entries are trimmed, empty
        // ones are dropped, and the rest are joined with "; ".
        FilterTestFiles.Run(
            [photo],
            new ImageTagSetterFilter(new ImageTagSetterOptions(Title: new("Beach"))),
            new XmpTagSetterFilter(new XmpTagSetterOptions(Keywords: new(" sea ;sand;; "))));

        Assert.Null(photo.PreviewError);
        Assert.Equal("Beach", ImageTagFieldValues.GetField(photo.Preview.ImageTagOverlay, ImageTagField.Title));
        Assert.Equal("sea; sand", ImageOverlayTargetIo.GetTargetString(photo.Preview.ImageTagOverlay, new Zenterel.Models.Filters.XmpFieldTarget("Keywords")));
        // The Original overlay keeps its empty title, so setters write only to the Preview.
        Assert.Equal("", ImageTagFieldValues.GetField(photo.Original.ImageTagOverlay, ImageTagField.Title));
    }

    [Fact]
    public void Exif_and_png_setters_each_write_only_the_file_kind_that_has_their_block()
    {
        using var files = new FilterTestFiles();
        RenameItem jpeg = files.Jpeg("a.jpg");
        RenameItem png = files.Png("b.png");

        // Both setters run on both files. The EXIF setter writes nothing into the PNG and the PNG
        // text setter writes nothing into the JPEG, and neither case is reported as an error.
        FilterTestFiles.Run(
            [jpeg, png],
            new ExifTagSetterFilter(new ExifTagSetterOptions(Artist: new("Ann"))),
            new PngTagSetterFilter(new PngTagSetterOptions(Title: new("Sun"))));

        Assert.Null(jpeg.PreviewError);
        Assert.Null(png.PreviewError);
        Assert.Equal("Ann", ImageOverlayTargetIo.GetTargetString(jpeg.Preview.ImageTagOverlay, new Zenterel.Models.Filters.ExifFieldTarget("Artist")));
        Assert.Null(jpeg.Preview.ImageTagOverlay.PngText);
        Assert.Equal("Sun", ImageOverlayTargetIo.GetTargetString(png.Preview.ImageTagOverlay, new Zenterel.Models.Filters.PngTextFieldTarget("Title")));
        Assert.Null(png.Preview.ImageTagOverlay.Exif);
    }

    [Fact]
    public void Image_tag_remover_clears_the_chosen_block_and_refuses_a_text_file()
    {
        using var files = new FilterTestFiles();
        RenameItem photo = files.Jpeg("p.jpg");
        RenameItem text = files.Item("notes.txt");

        // The remover runs last and drops the XMP block. The title set just before it then reads
        // empty, while the JPEG comment survives.
        FilterTestFiles.Run(
            [photo, text],
            new ImageCommentSetterFilter(new ImageCommentSetterOptions(new("hello"))),
            new ImageTagSetterFilter(new ImageTagSetterOptions(Title: new("T"))),
            new ImageTagRemoverFilter(new ImageTagRemoverOptions(Blocks: [ImageTagBlockKind.Xmp])));

        Assert.Equal("hello", photo.Preview.ImageTagOverlay.JpegComment?.Comment);
        Assert.Equal("", ImageTagFieldValues.GetField(photo.Preview.ImageTagOverlay, ImageTagField.Title));
        // A plain text file cannot hold image tags, so the chain reports an error on it instead of
        // skipping it.
        Assert.NotNull(text.PreviewError);
    }
}
