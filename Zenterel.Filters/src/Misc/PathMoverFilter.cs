using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Misc;

/// <summary>
/// Where the item goes: into <see cref="RootFolder"/> (the item's own folder when empty; a relative root is taken from
/// there) and below it into <see cref="SubFolder"/>, a format string.
/// </summary>
public sealed record PathMoverOptions(string RootFolder, string SubFolder);

/// <summary>Moves the preview path into RootFolder/SubFolder, keeping the name; both empty leaves it.</summary>
[FilterPalette(FilterGroup.Misc, "Path Mover")]
public sealed record PathMoverFilter(PathMoverOptions Options) : BaseFilter
{
    private Formatter _subFolder = FormatStringCompiler.EmptyFormatter;

    public PathMoverFilter()
        : this(new PathMoverOptions("", ""))
    {
    }

    public override string Type => "PathMover";

    protected override void _Setup() => _subFolder = FormatStringCompiler.CompileOrLiteral(Options.SubFolder);

    protected internal override void ApplyCore(RenameItem item)
    {
        string root = (Options.RootFolder ?? "").Trim();
        string sub = _subFolder(item).Trim();
        if (root.Length == 0 && sub.Length == 0)
        {
            return;
        }

        FileMeta preview = item.Preview;
        string folder = Path.GetFullPath(Path.Join(root.Length == 0 ? "" : root, sub), preview.DirectoryPath);
        preview.FullPath = Path.Join(folder, preview.Name);
    }
}
