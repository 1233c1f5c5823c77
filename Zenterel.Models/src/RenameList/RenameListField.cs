using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Models.RenameList;

/// <summary>One metadata column of the Rename List: how it reads a <see cref="FileMeta"/>, sorts, and where edits go.</summary>
public abstract class RenameListField(
    string groupId,
    string groupPath,
    string propertyKey,
    string displayName,
    int? defaultWidth,
    bool isWriteSupported,
    bool isSortable,
    RenameListMetadataRequirement metadataRequirement,
    FilterTarget? writeTarget,
    string? tip)
{
    public string GroupId { get; } = groupId;

    /// <summary>Backslash-separated folder path of the column in the column picker (e.g. "Image\EXIF").</summary>
    public string GroupPath { get; } = groupPath;

    public string PropertyKey { get; } = propertyKey;

    public string DisplayName { get; } = displayName;

    public int? DefaultWidth { get; } = defaultWidth;

    /// <summary>Edits of the Preview cell are written back through <see cref="WriteTarget"/>.</summary>
    public bool IsWriteSupported { get; } = isWriteSupported;

    public bool IsSortable { get; } = isSortable;

    public RenameListMetadataRequirement MetadataRequirement { get; } = metadataRequirement;

    public FilterTarget? WriteTarget { get; } = writeTarget;

    /// <summary>Help text for the column; may be empty.</summary>
    public string Tip { get; } = tip ?? string.Empty;

    public RenameListFieldKey OriginalKey => RenameListFieldKey.Original(GroupId, PropertyKey);

    public RenameListFieldKey PreviewKey => RenameListFieldKey.Preview(GroupId, PropertyKey);

    public abstract string Resolve(FileMeta meta);

    /// <summary>Orders two rows by this column; text compares in the current culture, ignoring case.</summary>
    public virtual int CompareForSort(FileMeta left, FileMeta right) =>
        StringComparer.CurrentCultureIgnoreCase.Compare(Resolve(left), Resolve(right));
}

public static class RenameListFieldSortCompare
{
    public static int DateTime(System.DateTime left, System.DateTime right) => left.CompareTo(right);

    public static int Int32(int left, int right) => left.CompareTo(right);

    public static int Double(double left, double right) => left.CompareTo(right);

    /// <summary>Numbers compare by value; text that is not a number sorts before every number.</summary>
    public static int ParsedInt64(string left, string right)
    {
        bool leftIsNumber = long.TryParse(left, out long l);
        bool rightIsNumber = long.TryParse(right, out long r);
        if (leftIsNumber && rightIsNumber)
        {
            return l.CompareTo(r);
        }

        return leftIsNumber.CompareTo(rightIsNumber);
    }
}
