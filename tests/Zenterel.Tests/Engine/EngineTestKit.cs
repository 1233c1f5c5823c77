/*
 * Shared test helpers: two small filters whose output is easy to predict, and a temporary folder
 * that creates files by relative path and deletes itself on Dispose. Chain wraps filters into a
 * chain where every step is enabled, and AddAll is the widest add option, used by the rename-list
 * tests.
 */
using Zenterel.Engine.RenameList;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Tests.Engine;

/// <summary>Test-only filter: upper-cases the name; names containing "bad" fail.</summary>
public sealed record UpperNameTestFilter : BaseFilter
{
    public override string Type => "TestUpperName";

    protected internal override void ApplyCore(RenameItem item)
    {
        // Checks the preview name, which earlier steps in a chain may already have changed; the
        // ordinal match means an upper-case "BAD" does not fail.
        if (item.Preview.Name.Contains("bad", StringComparison.Ordinal))
        {
            throw new InvalidOperationException("bad name");
        }

        item.Preview.FullPath = Path.Combine(item.Preview.DirectoryPath, item.Preview.Name.ToUpperInvariant());
    }
}

/// <summary>Test-only filter with options: appends a suffix, or gives every item one fixed name.</summary>
public sealed record SuffixTestFilter : BaseFilter
{
    public string Suffix { get; init; } = "_x";

    public string? FixedName { get; init; }

    public FilterTarget? Target { get; init; }

    public override string Type => "TestSuffix";

    /// <summary>
    /// When FixedName is set it replaces the whole name, so several items collide; otherwise the
    /// suffix goes after the full name and extension, e.g. a.txt becomes a.txt_x.
    /// </summary>
    protected internal override void ApplyCore(RenameItem item) =>
        item.Preview.FullPath = Path.Combine(item.Preview.DirectoryPath, FixedName ?? item.Preview.Name + Suffix);
}

public sealed class TempFolder : IDisposable
{
    public TempFolder()
    {
        Path = Directory.CreateTempSubdirectory("zenterel-engine-").FullName;
    }

    public string Path { get; }

    /// <summary>
    /// Creates any missing parent folders first and returns the full path, so callers can pass
    /// nested paths such as "dir/deep/g.txt".
    /// </summary>
    public string File(string relative, string text = "x")
    {
        string full = System.IO.Path.Combine(Path, relative);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full)!);
        System.IO.File.WriteAllText(full, text);
        return full;
    }

    /// <summary>
    /// Uses forward slashes so expected values read the same on every platform; the root itself
    /// comes back as ".".
    /// </summary>
    public string Rel(string full) => System.IO.Path.GetRelativePath(Path, full).Replace('\\', '/');

    public void Dispose() => Directory.Delete(Path, recursive: true);

    public static FilterChain Chain(params BaseFilter[] filters) => new([.. filters.Select(f => new FilterChainStep(true, f))]);

    public static RenameListAddOptions AddAll => new(RenameListAddMode.FilesAndFolders, IncludeSubfolders: true);
}
