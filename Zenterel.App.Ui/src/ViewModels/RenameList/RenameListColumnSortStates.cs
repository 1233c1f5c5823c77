using Zenterel.Models.RenameList;

namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>
/// Sort state for every orderable visible column, keyed by <see cref="RenameListFieldKey"/>.
/// Each column's state exposes its 1-based position in the effective sort hierarchy
/// (<c>null</c> while that column isn't part of the sort) plus direction.
/// </summary>
public sealed class RenameListColumnSortStates
{
    private readonly IReadOnlyDictionary<RenameListFieldKey, RenameListColumnSortState> _fieldKeyToState;

    /// <summary>
    /// Keys missing from the map read as the default state: a null priority, so inactive, and
    /// ascending.
    /// </summary>
    public RenameListColumnSortStates(IReadOnlyDictionary<RenameListFieldKey, RenameListColumnSortState> fieldKeyToState)
    {
        ArgumentNullException.ThrowIfNull(fieldKeyToState);
        // The dictionary is kept without copying, so the indexer reads whatever it holds later.
        _fieldKeyToState = fieldKeyToState;
    }

    /// <summary>State for one column, or the default (inactive) state for an unknown key.</summary>
    public RenameListColumnSortState this[RenameListFieldKey fieldKey]
        => _fieldKeyToState.GetValueOrDefault(fieldKey);

    /// <summary>A shared "every column inactive" instance, reused when there is no sorting at all.</summary>
    public static RenameListColumnSortStates Inactive { get; } = new(new Dictionary<RenameListFieldKey, RenameListColumnSortState>());
}
