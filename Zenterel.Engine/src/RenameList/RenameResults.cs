using System.Text.Json.Serialization;
using Zenterel.Models.Rename;
using Zenterel.Models.RenameList;

namespace Zenterel.Engine.RenameList;

/// <summary>One sort column of the Rename List.</summary>
public sealed record RenameListSortKey(RenameListFieldKey FieldKey, bool Descending = false);

/// <summary>What GO (or undo) did with one item.</summary>
public sealed record RenameResultItem(
    string OriginalPath,
    string NewPath,
    [property: JsonConverter(typeof(JsonStringEnumConverter<RenameStatus>))] RenameStatus Status,
    string? Message = null);

/// <summary>The results file of a run (<see cref="RenameResultJsonWriter"/>).</summary>
public sealed record RenameResultSummary(
    string? PresetName,
    bool DryRun,
    int Total,
    int Successes,
    int NoChanges,
    int Errors,
    IReadOnlyList<RenameResultItem> Results);

/// <summary>How items are added: the Options' add mode, Subfolders, hidden files and exclude masks.</summary>
public sealed record RenameListAddOptions(
    Zenterel.Models.Config.RenameListAddMode AddMode,
    bool IncludeSubfolders = false,
    bool IncludeHidden = false,
    IReadOnlyList<string>? ExcludeMasks = null)
{
    public static RenameListAddOptions FromConfig()
    {
        var options = Config.ConfigStore.Options;
        return new(options.AddMode, options.AddFolderContents, options.IncludeHidden,
            options.ExcludeMasksEnabled ? [.. options.ExcludeMasks] : []);
    }
}

public sealed record RenameListAddResult(IReadOnlyList<RenameItem> AddedItems, int Duplicates, IReadOnlyList<string> Missing, bool Cancelled);

/// <summary>GO settings: go on after a failed item or stop; a dry run touches nothing; Confirm (when set) asks per item.</summary>
public sealed record RenameCommitOptions(
    bool ContinueOnError = false,
    bool DryRun = false,
    string? PresetName = null,
    Func<RenameItem, bool>? Confirm = null);

public sealed record RenameCommitResult(IReadOnlyList<RenameResultItem> Results, RenameRun? Run, string? LogId)
{
    public int Successes => Results.Count(r => r.Status == RenameStatus.Success);

    public int Errors => Results.Count(r => r.Status is RenameStatus.Error or RenameStatus.NoChangeError);
}
