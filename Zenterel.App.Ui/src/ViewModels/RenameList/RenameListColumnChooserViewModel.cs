using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Models.RenameList;

namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>
/// The column chooser: a tree of the catalog's field groups (folders from each field's GroupPath), the fields of the
/// chosen group, and the ordered list of shown columns (an <see cref="OrderedDraft{TKey,TItem}"/>) with add, remove
/// and move up/down. <see cref="Result"/> goes back to <see cref="RenameListViewModel.ApplyColumns"/>.
/// </summary>
public sealed partial class RenameListColumnChooserViewModel : ObservableObject
{
    private readonly OrderedDraft<RenameListFieldKey, RenameListVisibleColumn> _draft;

    public RenameListColumnChooserViewModel(IReadOnlyList<RenameListVisibleColumn> shown)
    {
        _draft = new OrderedDraft<RenameListFieldKey, RenameListVisibleColumn>(shown, column => column.Key);
        Groups = _BuildGroups();
        _Publish();
    }

    public IReadOnlyList<RenameListFieldGroupOption> Groups { get; }

    [ObservableProperty]
    private RenameListFieldGroupOption? _selectedGroup;

    [ObservableProperty]
    private IReadOnlyList<RenameListField> _groupFields = [];

    [ObservableProperty]
    private IReadOnlyList<RenameListFieldShuttleColumnRow> _shownRows = [];

    public IReadOnlyList<RenameListVisibleColumn> Result => [.. _draft.Items];

    /// <summary>Adds a field's Original or Preview (new value) column below the selection; false when it is shown already.</summary>
    public bool Add(RenameListField field, bool preview)
    {
        bool added = _draft.TryInsertAt(_draft.GetInsertIndexBelow(), new RenameListVisibleColumn(preview ? field.PreviewKey : field.OriginalKey));
        _Publish();
        return added;
    }

    public void Select(IReadOnlyList<int> indices) => _draft.SetSelection(indices, indices.Count > 0 ? indices[^1] : -1);

    public void RemoveSelected()
    {
        _draft.TryRemoveAtIndices(_draft.SelectedIndices);
        _Publish();
    }

    /// <summary>Moves the selected columns one place up (-1) or down (1).</summary>
    public bool Move(int offset)
    {
        bool moved = _draft.TryMoveBlock(offset);
        _Publish();
        return moved;
    }

    public IReadOnlyList<int> SelectedIndices => _draft.SelectedIndices;

    partial void OnSelectedGroupChanged(RenameListFieldGroupOption? value) =>
        GroupFields = value is { IsFolder: false } ? [.. RenameListFieldCatalog.All.Where(f => f.GroupId == value.GroupId)] : [];

    private void _Publish() => ShownRows = [.. _draft.Items.Select((column, index) => new RenameListFieldShuttleColumnRow(index, column))];

    /// <summary>One leaf per GroupId, under folders named by the segments of its GroupPath before the last.</summary>
    private static IReadOnlyList<RenameListFieldGroupOption> _BuildGroups()
    {
        var paths = RenameListFieldCatalog.All
            .GroupBy(f => f.GroupId)
            .Select(g => (GroupId: g.Key, Segments: g.First().GroupPath.Split('\\', StringSplitOptions.RemoveEmptyEntries)))
            .ToList();
        return _Level(paths, 0);
    }

    private static List<RenameListFieldGroupOption> _Level(List<(string GroupId, string[] Segments)> paths, int depth)
    {
        var nodes = new List<RenameListFieldGroupOption>();
        foreach (var group in paths.GroupBy(p => p.Segments.Length > depth + 1 ? p.Segments[depth] : null))
        {
            if (group.Key is null)
            {
                nodes.AddRange(group.Select(p => RenameListFieldGroupOption.Leaf(p.GroupId, p.Segments.Length > depth ? p.Segments[depth] : p.GroupId)));
            }
            else
            {
                nodes.Add(RenameListFieldGroupOption.Folder(group.Key, _Level([.. group], depth + 1)));
            }
        }

        return nodes;
    }
}
