/*
 * Turns each Vorbis comment key listed by XiphKeyLabels.KnownKeys into a Rename List column, and
 * names the Xiph group and its picker path.
 */
using Zenterel.Models.Tags.Audio.Xiph;

namespace Zenterel.Models.RenameList.Fields.Xiph;

public static class XiphRenameListFields
{
    public const string Group = "Xiph";
    public const string GroupLabel = "Xiph";
    public const string GroupPath = "Audio\\Xiph";

    /// <summary>
    /// Built once on first use, with the columns in KnownKeys order.
    /// </summary>
    public static IReadOnlyList<RenameListField> All { get; } =
        [.. XiphKeyLabels.KnownKeys.Select(key => new XiphRenameListField(key))];
}
