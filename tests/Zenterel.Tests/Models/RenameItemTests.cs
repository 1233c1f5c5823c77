/*
 * Checks how a RenameItem keeps its preview apart from its original, holds overrides per field key
 * and keeps them through ResetState, and records one metadata load attempt and error per
 * requirement flag.
 */
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;

namespace Zenterel.Tests.Models;

public class RenameItemTests
{
    [Fact]
    public void PreviewOverridesAndResetState()
    {
        var item = new RenameItem(new FileMeta("/photos/a.jpg") { LastWriteTime = new DateTime(2024, 1, 2) });
        // A new item's preview matches its original, so nothing counts as changed.
        Assert.False(item.HasPreviewChanges());

        item.Preview.FullPath = "/photos/b.jpg";
        item.Preview.UpdateTimestamp(Zenterel.Models.Media.TimestampField.Modified, d => d.AddDays(1));
        Assert.True(item.HasPreviewChanges());
        // Edits to Preview never touch Original.
        Assert.Equal("/photos/a.jpg", item.Original.FullPath);

        var key = RenameListFieldKey.Preview("Xmp", "Title");
        item.SetOverride(key, "Hand edit");
        Assert.True(item.TryGetOverride(key, out string value));
        Assert.Equal("Hand edit", value);
        // Overrides are keyed on the whole key, so a Preview key's override doesn't count for the
        // Original key of the same field.
        Assert.False(item.IsOverridden(RenameListFieldKey.Original("Xmp", "Title")));

        item.Status = RenameStatus.PreviewError;
        // ResetState drops preview edits and sets Status back to Init, but keeps overrides; only
        // SetOverride with null removes one.
        item.ResetState();
        Assert.False(item.HasPreviewChanges());
        Assert.Equal(RenameStatus.Init, item.Status);
        Assert.True(item.IsOverridden(key));
        item.SetOverride(key, null);
        Assert.False(item.IsOverridden(key));
    }

    [Fact]
    public void MetadataBucketsTakeExactlyOneFlag()
    {
        var item = new RenameItem(new FileMeta("/a.pdf"));
        // Recording a load error also marks the Pdf load as attempted.
        item.SetPdfLoadError(new IOException("broken"));
        Assert.True(item.WasMetadataLoadAttempted(RenameListMetadataRequirement.Pdf));
        Assert.IsType<IOException>(item.GetMetadataLoadError(RenameListMetadataRequirement.Pdf));
        // A value combining two flags throws, so each lookup takes exactly one flag.
        Assert.Throws<ArgumentOutOfRangeException>(() =>
            item.WasMetadataLoadAttempted(RenameListMetadataRequirement.Pdf | RenameListMetadataRequirement.Epub));
    }
}
