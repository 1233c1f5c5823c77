namespace Zenterel.Models.RenameList;

/// <summary>The metadata buckets a column, token or filter needs loaded; each bucket loads once per row.</summary>
[Flags]
public enum RenameListMetadataRequirement
{
    None = 0,
    TagLib = 1 << 0,
    ImageProperties = 1 << 1,
    ImageTags = 1 << 2,
    Pdf = 1 << 3,
    Epub = 1 << 4,
    Office = 1 << 5,
    GeoNames = 1 << 6,
}

public static class RenameListMetadataBuckets
{
    /// <summary>Throws unless <paramref name="bucket"/> is exactly one flag.</summary>
    public static void RequireSingle(RenameListMetadataRequirement bucket)
    {
        int bits = (int)bucket;
        if (bits == 0 || (bits & (bits - 1)) != 0)
        {
            throw new ArgumentOutOfRangeException(nameof(bucket), bucket, "Exactly one metadata bucket is expected.");
        }
    }
}

/// <summary>Identifies one Rename List cell column: the field and whether it is the Original or the Preview side.</summary>
public readonly record struct RenameListFieldKey(string GroupId, string PropertyKey, bool IsPreview)
{
    public static RenameListFieldKey Preview(string groupId, string propertyKey) => new(groupId, propertyKey, true);

    public static RenameListFieldKey Original(string groupId, string propertyKey) => new(groupId, propertyKey, false);
}
