using Zenterel.Filters;
using Zenterel.Models.Filters;
using Zenterel.Models.Tags.Audio.Xiph;
using Zenterel.Models.Tags.Image;

namespace Zenterel.App.Ui.ViewModels.StepsGrid;

/// <summary>One node of the "apply to" tree in a step's <c>ApplyToGroupComboBox</c>: a folder, or a target to pick.</summary>
public sealed record ApplyToTreeNode(string Label, IReadOnlyList<ApplyToTreeNode> Children, FilterTargetOption? Option)
{
    public bool IsTarget => Option is not null;
}

/// <summary>
/// The text targets a string filter step can be applied to, grouped (by backslash group paths) into the tree the
/// steps grid shows; and the label of a step's current target.
/// </summary>
public static class ApplyToTargets
{
    private static readonly IReadOnlyList<(string Label, string Id)> s_id3v2Frames =
    [
        ("Title", "TIT2"), ("Artist", "TPE1"), ("Album", "TALB"), ("Album artist", "TPE2"), ("Track", "TRCK"),
        ("Genre", "TCON"), ("Year", "TDRC"), ("Composer", "TCOM"),
    ];

    /// <summary>The leaf groups, each with its group path and its targets (in display order).</summary>
    public static IReadOnlyList<FilterTargetGroupOption> Groups { get; } =
    [
        new("File", [
            new("Name", new FileNameTarget()),
            new("Extension", new FileExtensionTarget()),
            new("Name and extension", new FullNameTarget()),
            new("Parent folder", new AncestorFolderTarget(1)),
            new("Grandparent folder", new AncestorFolderTarget(2)),
        ]),
        new(@"Tags\Image", [
            .. Enum.GetValues<ImageTagField>().Select(f => new FilterTargetOption(f.ToString(), new ImageTagFieldTarget(f))),
            new("JPEG comment", new JpegCommentTarget()),
            new("GIF comment", new GifCommentTarget()),
        ]),
        new(@"Tags\Audio\ID3v2", [.. s_id3v2Frames.Select(f => new FilterTargetOption($"{f.Label} ({f.Id})", new Id3v2FrameTarget(f.Id)))]),
        new(@"Tags\Audio\Vorbis comment", [.. XiphKeyLabels.KnownKeys.Select(k => new FilterTargetOption(XiphKeyLabels.For(k), new XiphFieldTarget(k), XiphKeyLabels.Tip(k)))]),
    ];

    /// <summary>The tree of <see cref="Groups"/>, nested by <see cref="GroupPathTree"/>.</summary>
    public static IReadOnlyList<ApplyToTreeNode> Tree { get; } =
        [.. GroupPathTree.Nest(Groups, g => g.GroupPath, FilterTargetGroupOption.Folder, g => g, _SortKey, lastSegmentIsLeaf: true)
            .SelectMany(_ToNodes)];

    /// <summary>What the closed combo shows for <paramref name="target"/>.</summary>
    public static string LabelOf(FilterTarget target)
    {
        FilterTargetOption? option = Groups.SelectMany(g => g.Targets).FirstOrDefault(o => o.Prototype.Equals(target))
            ?? Groups.SelectMany(g => g.Targets).FirstOrDefault(o => o.Matches(target) && target is not AncestorFolderTarget);
        return option?.Label ?? target switch
        {
            AncestorFolderTarget folder => $"Folder {folder.Level} up",
            Id3v2FrameTarget frame => frame.FrameId,
            _ => target.GetType().Name.Replace("Target", string.Empty, StringComparison.Ordinal),
        };
    }

    // "File" first, then the tag folders.
    private static string _SortKey(FilterTargetGroupOption group) => group.GroupPath == "File" ? " " : group.Label;

    // A leaf group becomes a folder node (titled by its last path segment) holding its targets.
    private static IEnumerable<ApplyToTreeNode> _ToNodes(FilterTargetGroupOption node) => node.IsFolder
        ? [new ApplyToTreeNode(node.Label, [.. node.Children.SelectMany(_ToNodes)], null)]
        : node.Targets.Count == 0
            ? []
            : [new ApplyToTreeNode(node.Label, [.. node.Targets.Select(t => new ApplyToTreeNode(t.Label, [], t))], null)];
}
