using System.Globalization;
using Zenterel.Engine.Errors;
using Zenterel.Models.Rename;
using Zenterel.Utils;

namespace Zenterel.Engine.RenameList;

/// <summary>
/// One item of a run: a move from <see cref="OldPath"/> to <see cref="NewPath"/> (paths as they were at that step) and
/// the other properties it set (timestamps, attributes) with their old and new logged values.
/// </summary>
public sealed record RenameRunEntry(string OldPath, string NewPath, bool IsDirectory, IReadOnlyList<RenamePropertyChange> Changes)
{
    public RenameRunEntry Inverse() =>
        new(NewPath, OldPath, IsDirectory, [.. Changes.Select(c => new RenamePropertyChange(c.PropertyName, c.NewValue, c.OldValue))]);
}

/// <summary>What one GO did, in the order it did it; kept for Undo and in the rename log.</summary>
public sealed record RenameRun(DateTime Time, string? PresetName, IReadOnlyList<RenameRunEntry> Entries)
{
    /// <summary>The run that puts everything back: the entries reversed, each one inverted.</summary>
    public RenameRun Inverse() => new(DateTime.Now, PresetName, [.. Entries.Reverse().Select(e => e.Inverse())]);

    /// <summary>Carries out every entry; each one is done whole or not at all. Stops at the first error unless told to go on.</summary>
    public IReadOnlyList<RenameResultItem> Execute(bool continueOnError = true)
    {
        var results = new List<RenameResultItem>();
        bool stopped = false;
        foreach (RenameRunEntry entry in Entries)
        {
            if (stopped)
            {
                results.Add(new(entry.OldPath, entry.NewPath, RenameStatus.NoChangeError, RenameErrors.NotAttempted));
                continue;
            }

            try
            {
                RenameRunEntryApplier.Apply(entry);
                results.Add(new(entry.OldPath, entry.NewPath, RenameStatus.Success));
            }
            catch (Exception ex) when (RenameErrors.IsFileSystemError(ex))
            {
                results.Add(new(entry.OldPath, entry.NewPath, RenameStatus.Error, ex.Message));
                stopped = !continueOnError;
            }
        }

        return results;
    }
}

/// <summary>Applies one <see cref="RenameRunEntry"/> to disk; on failure, undoes what it did of it and rethrows.</summary>
internal static class RenameRunEntryApplier
{
    public const string CreationTime = "CreationTime";
    public const string LastWriteTime = "LastWriteTime";
    public const string LastAccessTime = "LastAccessTime";
    public const string Attributes = "Attributes";

    private const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

    public static string FormatDate(DateTime value) => value.ToString(DateFormat, CultureInfo.InvariantCulture);

    /// <summary><paramref name="afterMove"/> (GO's tag writing) runs on the new path before the timestamps; it is not undone.</summary>
    public static void Apply(RenameRunEntry entry, Action<string>? afterMove = null)
    {
        bool moved = false;
        var applied = new List<RenamePropertyChange>();
        try
        {
            if (!string.Equals(entry.OldPath, entry.NewPath, StringComparison.Ordinal))
            {
                Move(entry.OldPath, entry.NewPath, entry.IsDirectory);
                moved = true;
            }

            afterMove?.Invoke(entry.NewPath);

            // Attributes last: a read-only bit set first would block the timestamps.
            foreach (RenamePropertyChange change in entry.Changes.OrderBy(c => c.PropertyName == Attributes))
            {
                _Set(entry.NewPath, change.PropertyName, change.NewValue);
                applied.Add(change);
            }
        }
        catch
        {
            foreach (RenamePropertyChange change in Enumerable.Reverse(applied))
            {
                _TryQuietly(() => _Set(entry.NewPath, change.PropertyName, change.OldValue));
            }

            if (moved)
            {
                _TryQuietly(() => Move(entry.NewPath, entry.OldPath, entry.IsDirectory));
            }

            throw;
        }
    }

    internal static void Move(string source, string destination, bool isDirectory)
    {
        if (!(isDirectory ? Directory.Exists(source) : File.Exists(source)))
        {
            throw new FileNotFoundException($"{source} is no longer there.", source);
        }

        if ((File.Exists(destination) || Directory.Exists(destination)) && !PathRelations.IsSamePath(source, destination))
        {
            throw new IOException($"{destination} already exists.");
        }

        if (isDirectory)
        {
            Directory.Move(source, destination);
        }
        else
        {
            File.Move(source, destination);
        }
    }

    private static void _Set(string path, string property, string? value)
    {
        if (value is null)
        {
            return;
        }

        switch (property)
        {
            case CreationTime:
                File.SetCreationTime(path, RenamePropertyNames.ParseLoggedOptionalDate(value)!.Value);
                break;
            case LastWriteTime:
                File.SetLastWriteTime(path, RenamePropertyNames.ParseLoggedOptionalDate(value)!.Value);
                break;
            case LastAccessTime:
                File.SetLastAccessTime(path, RenamePropertyNames.ParseLoggedOptionalDate(value)!.Value);
                break;
            case Attributes:
                FileAttributes attributes = Enum.Parse<FileAttributes>(value) & ~FileAttributes.Directory;
                File.SetAttributes(path, attributes == 0 ? FileAttributes.Normal : attributes);
                break;
        }
    }

    private static void _TryQuietly(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex) when (RenameErrors.IsFileSystemError(ex))
        {
        }
    }
}
