namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>
/// One file-table column header's current sort state — its column's 1-based position in the
/// sort hierarchy, plus direction.
/// </summary>
/// <param name="Priority">
/// This column's 1-based position in the sort order (1 = primary key, sorted first;
/// 2 = first tie-breaker, and so on), or <c>null</c> when the column isn't part of the active sort.
/// </param>
/// <param name="IsDescending">
/// Whether this column sorts descending.
/// </param>
public readonly record struct RenameListColumnSortState(int? Priority, bool IsDescending)
{
    /// <summary>Whether this column is part of the effective sort (i.e. <see cref="Priority"/> is non-null).</summary>
    public bool IsActive => Priority is not null;

    /// <summary>
    /// Unicode arrow for the direction this column sorts — an up-arrow for ascending, a
    /// down-arrow for descending — ready to drop into a header glyph string without a
    /// separate converter layer.
    /// </summary>
    public string DirectionGlyph => IsDescending ? "↓" : "↑";
}
