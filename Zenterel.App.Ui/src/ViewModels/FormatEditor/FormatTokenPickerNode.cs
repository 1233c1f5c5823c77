using Zenterel.Filters;
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.App.Ui.ViewModels.FormatEditor;

/// <summary>A node of the token picker tree: a group folder, or a token (<see cref="Entry"/> set).</summary>
internal sealed class FormatTokenPickerNode
{
    private FormatTokenPickerNode(string label, FormatTokenCatalogEntry? entry, IReadOnlyList<FormatTokenPickerNode> children)
    {
        Label = label;
        Entry = entry;
        Children = children;
    }

    public string Label { get; }

    /// <summary>The token of a leaf; null for a group.</summary>
    public FormatTokenCatalogEntry? Entry { get; }

    public IReadOnlyList<FormatTokenPickerNode> Children { get; }

    /// <summary>Tooltip: the token as it is inserted and its description.</summary>
    public string? Tip => Entry is { } entry ? $"<{entry.Initial}>\n{entry.Description}".TrimEnd() : null;

    public override string ToString() => Label;

    /// <summary>The whole catalog nested by group path.</summary>
    public static IReadOnlyList<FormatTokenPickerNode> BuildCatalogTree() =>
        GroupPathTree.Nest<FormatTokenCatalogEntry, FormatTokenPickerNode>(
            FormatTokenCatalog.Entries,
            entry => entry.GroupPath,
            (title, children) => new FormatTokenPickerNode(title, null, children),
            entry => new FormatTokenPickerNode(entry.DisplayName, entry, []),
            entry => entry.DisplayName);
}
