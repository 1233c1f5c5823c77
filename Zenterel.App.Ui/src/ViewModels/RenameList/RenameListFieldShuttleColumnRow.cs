using Zenterel.Models.RenameList;

namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>
/// Display-only view of one entry in the column shuttle dialog's list of shown columns.
/// Carries the entry's index and visible-column identity; field metadata is resolved from
/// the catalog by the column's key.
/// </summary>
public sealed record RenameListFieldShuttleColumnRow(int Index, RenameListVisibleColumn Column)
{
    /// <summary>Catalog metadata for the entry's column, resolved on demand.</summary>
    public RenameListField Field => RenameListFieldCatalog.GetField(Column.Key);

    /// <summary>Short display name for the column.</summary>
    public string DisplayName => Field.DisplayName;

    /// <summary>Longer help text describing the column; also supplies each item's tooltip. May be empty.</summary>
    public string Tip => Field.Tip;

    /// <summary>Whether this slot is the Preview column.</summary>
    public bool IsPreview => Column.Key.IsPreview;
}
