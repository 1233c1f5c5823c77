using Zenterel.Models.Rename;

namespace Zenterel.App.Ui.ViewModels.FilterEditors;

/// <summary>
/// The Rename List as the filter editors see it: the items they preview against (the factory's
/// <c>resolveSampleRenameItems</c>) and an item found by its full path (<c>resolveRenameItemByFullPath</c>,
/// for a row dropped onto an editor). RenameListViewModel implements it.
/// </summary>
public interface IRenameListSamples
{
    /// <summary>The Rename List's items, selected ones first (empty when the list is empty).</summary>
    IReadOnlyList<RenameItem> GetSampleRenameItems();

    /// <summary>The item whose original full path is <paramref name="fullPath"/>, or null.</summary>
    RenameItem? FindItemByFullPath(string fullPath);
}
