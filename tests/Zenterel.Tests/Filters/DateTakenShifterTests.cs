/*
 * Checks the filter that shifts a photo's EXIF date taken by a signed amount of a time unit. One
 * JPEG gets a date written into its tags on disk and the other has none. Both go through one
 * filter chain, which shifts the dated one and marks the undated one with a preview error.
 */
using Zenterel.Filters.ImageTag;
using Zenterel.Metadata.Image.Tags;
using Zenterel.Models.Media;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Tests.Filters;

public class DateTakenShifterTests
{
    [Fact]
    public void Shifts_the_exif_date_of_a_photo_and_reports_a_photo_without_one()
    {
        using var files = new FilterTestFiles();
        RenameItem undated = files.Jpeg("undated.jpg");
        RenameItem written = files.Jpeg("dated.jpg");
        ImageTagOverlay original = ImageTagPersistence.Read(written.Original.FullPath);
        ImageTagOverlay withDate = original.Clone();
        // The date is written to disk, and then a fresh item is built from the new bytes, so that
        // its Original overlay holds the date.
        ImageTagFieldValues.SetField(withDate, ImageTagField.DateTaken, "2020-01-01 10:00:00");
        ImageTagPersistence.Apply(written.Original.FullPath, original, withDate);
        RenameItem dated = files.Item("dated.jpg", File.ReadAllBytes(written.Original.FullPath));

        // A shift of -90 minutes takes 2020-01-01 10:00 to 08:30 the same day.
        FilterTestFiles.Run([dated, undated], new DateTakenShifterFilter(new DateTakenShifterOptions(-90, TimeShiftUnit.Minute)));

        Assert.Null(dated.PreviewError);
        Assert.Equal(new DateTime(2020, 1, 1, 8, 30, 0), DateTakenOverlayRead.TryGet(dated.Preview.ImageTagOverlay));
        Assert.NotNull(dated.Preview.ImageTagOverlay.Exif);
        Assert.Equal(new DateTime(2020, 1, 1, 10, 0, 0), DateTakenOverlayRead.TryGet(dated.Original.ImageTagOverlay));
        // A photo with no date taken gets a preview error status rather than being passed through
        // unchanged.
        Assert.Equal(RenameStatus.PreviewError, undated.Status);
        Assert.Contains(DateTakenShifterFilter.NoDateTakenMessage, undated.PreviewError!.DisplayMessage);
    }
}
