using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;

namespace Zenterel.App.Ui.ViewModels.RenameList;

/// <summary>What the legend explains: how a row stands after the last preview, GO or undo.</summary>
public enum RenameListRowState
{
    Unchanged,
    Changed,
    Success,
    Conflict,
    Error,
}

/// <summary>One legend entry: the row state, its label and what it means.</summary>
public sealed record RenameListLegendEntry(RenameListRowState State, string Label, string Tip);

/// <summary>
/// One Rename List row over a <see cref="RenameItem"/>: original and new name, folder, state and message, and the
/// metadata cells read through the indexer by column id (see <see cref="ColumnId"/>). Setting an editable Preview
/// cell stores an override through the owner.
/// </summary>
public sealed partial class RenameListRowViewModel : ObservableObject
{
    private readonly RenameListViewModel _owner;

    public RenameListRowViewModel(RenameListViewModel owner, RenameItem item)
    {
        _owner = owner;
        RenameItem = item;
    }

    public RenameItem RenameItem { get; }

    public string OriginalName => RenameItem.Original.Name;

    public string NewName => RenameItem.Preview.Name;

    public string Folder => RenameItem.Original.DirectoryPath;

    public string FullPath => RenameItem.Original.FullPath;

    [ObservableProperty]
    private RenameListRowState _state;

    /// <summary>The preview or commit error of the row, or the result message of the last GO; empty when none.</summary>
    [ObservableProperty]
    private string _message = "";

    /// <summary>Column id of a field key, as the view binds it: "Group|Property|O" or "…|P" (a space as '+': a binding path ends an indexer argument at one).</summary>
    public static string ColumnId(RenameListFieldKey key) => $"{key.GroupId}|{key.PropertyKey}|{(key.IsPreview ? "P" : "O")}".Replace(' ', '+');

    public static RenameListFieldKey KeyOf(string columnId)
    {
        string[] parts = columnId.Replace('+', ' ').Split('|');
        return new RenameListFieldKey(parts[0], parts[1], parts[2] == "P");
    }

    public string this[string columnId]
    {
        get => GetCellText(KeyOf(columnId));
        set => _owner.SetCellOverride(this, KeyOf(columnId), value);
    }

    /// <summary>The cell text: an override when one is set, otherwise the field read from the row's Original or Preview.</summary>
    public string GetCellText(RenameListFieldKey key)
    {
        if (RenameItem.TryGetOverride(key, out string text))
        {
            return text;
        }

        if (!RenameListFieldCatalog.TryGetField(key, out RenameListField field))
        {
            return "";
        }

        try
        {
            // Reading the field's target loads the tags it needs (once per row; a failure is remembered by the item).
            if (field.WriteTarget is { } target)
            {
                string value = FilterTargetText.Get(RenameItem, target);
                if (key.IsPreview)
                {
                    return value;
                }
            }
            else if (field.MetadataRequirement.HasFlag(RenameListMetadataRequirement.ImageProperties))
            {
                RenameItem.EnsureImagePropertiesLoaded();
            }

            return field.Resolve(key.IsPreview ? RenameItem.Preview : RenameItem.Original);
        }
        catch (Exception ex) when (ex is InvalidOperationException or IOException or UnauthorizedAccessException or NotSupportedException or FormatException or Zenterel.Models.UserException)
        {
            return "";
        }
    }

    /// <summary>Reads the item again after a preview, GO or undo.</summary>
    public void Refresh(bool isConflict)
    {
        State = RenameItem.Status switch
        {
            RenameStatus.Success => RenameListRowState.Success,
            RenameStatus.Ready => RenameListRowState.Changed,
            RenameStatus.PreviewError when isConflict => RenameListRowState.Conflict,
            RenameStatus.PreviewError or RenameStatus.CommitError or RenameStatus.Error or RenameStatus.NoChangeError => RenameListRowState.Error,
            _ => RenameListRowState.Unchanged,
        };
        Message = RenameItem.CommitError?.DisplayMessage ?? RenameItem.PreviewError?.DisplayMessage ?? "";
        OnPropertyChanged(nameof(OriginalName));
        OnPropertyChanged(nameof(NewName));
        OnPropertyChanged(nameof(Folder));
        OnPropertyChanged(nameof(FullPath));
        OnPropertyChanged("Item[]");
    }
}
