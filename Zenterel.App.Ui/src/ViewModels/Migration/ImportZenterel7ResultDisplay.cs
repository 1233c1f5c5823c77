/*
 * Turns a migration result into data for the import result screen: the result's own summary lines,
 * plus its warnings grouped by preset name. From splits each warning into a quoted preset name and
 * a reason. It then groups reasons case-insensitively, keeping groups in the order their names
 * first appear. Only the first 12 reasons are shown, and any further warnings become an "…and N
 * more" line.
 */
using Zenterel.Engine.Migration;

namespace Zenterel.App.Ui.ViewModels.Migration;

/// <summary>
/// Groups import warnings by preset name for display in the result screen.
/// </summary>
public sealed class ImportZenterel7NoteGroup
{
    public ImportZenterel7NoteGroup(string presetName, IReadOnlyList<string> reasons)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(presetName);
        ArgumentNullException.ThrowIfNull(reasons);

        PresetName = presetName;
        Reasons = reasons;
    }

    public string PresetName
    {
        get;
    }

    public IReadOnlyList<string> Reasons
    {
        get;
    }
}

/// <summary>
/// Prepared import result data for the import dialog.
/// </summary>
public sealed class ImportZenterel7ResultDisplay
{
    public ImportZenterel7ResultDisplay(
        IReadOnlyList<string> summaryLines,
        IReadOnlyList<ImportZenterel7NoteGroup> noteGroups,
        string? moreNotesText = null)
    {
        ArgumentNullException.ThrowIfNull(summaryLines);
        ArgumentNullException.ThrowIfNull(noteGroups);

        SummaryLines = summaryLines;
        NoteGroups = noteGroups;
        MoreNotesText = moreNotesText;
    }

    public IReadOnlyList<string> SummaryLines
    {
        get;
    }

    public IReadOnlyList<ImportZenterel7NoteGroup> NoteGroups
    {
        get;
    }

    public string? MoreNotesText
    {
        get;
    }

    public bool HasNotes => NoteGroups.Count > 0;

    public bool HasMoreNotes => !string.IsNullOrEmpty(MoreNotesText);

    public static ImportZenterel7ResultDisplay From(Zenterel7MigrationResult result)
    {
        ArgumentNullException.ThrowIfNull(result);

        (IReadOnlyList<ImportZenterel7NoteGroup> groups, string? more) = GroupNotes(result.Warnings, maxReasons: 12);
        return new ImportZenterel7ResultDisplay(
            result.BuildSummaryLines(),
            groups,
            more);
    }

    private static (IReadOnlyList<ImportZenterel7NoteGroup> Groups, string? More) GroupNotes(
        IReadOnlyList<string> warnings,
        int maxReasons)
    {
        // With no warnings the display gets no groups and no extra text, so HasNotes and
        // HasMoreNotes are both false.
        if (warnings.Count == 0)
        {
            return (Array.Empty<ImportZenterel7NoteGroup>(), null);
        }

        // Names are compared ignoring case, so "Lead" and "lead" share one group under the
        // spelling seen first, and nameOrder fixes the group order.
        var nameToReasons = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        var nameOrder = new List<string>();
        var shown = 0;
        var hidden = 0;

        foreach (var warning in warnings)
        {
            ParseWarning(warning, out var name, out var reason);

            // The cap counts reasons, not groups; for example, 15 warnings give 12 shown reasons
            // and "…and 3 more".
            if (shown >= maxReasons)
            {
                hidden++;
                continue;
            }

            if (!nameToReasons.TryGetValue(name, out var reasons))
            {
                reasons = [];
                nameToReasons[name] = reasons;
                nameOrder.Add(name);
            }

            reasons.Add(reason);
            shown++;
        }

        var groups = nameOrder
            .Select(name => new ImportZenterel7NoteGroup(name, nameToReasons[name]))
            .ToArray();

        var more = hidden > 0 ? $"…and {hidden} more" : null;
        return (groups, more);
    }

    private static void ParseWarning(string warning, out string name, out string reason)
    {
        // Expected shape: "Preset Name": Reason text
        if (warning.Length >= 4 && warning[0] == '"')
        {
            // The name runs from after the opening quote to the first quote-colon-space, so
            // "\"Pad\": Missing sample" gives Pad and "Missing sample".
            var closeQuote = warning.IndexOf("\": ", StringComparison.Ordinal);
            // An index of 0 or 1 would mean the marker overlaps the opening quote or the name is
            // empty, so those fall through.
            if (closeQuote > 1)
            {
                name = warning.Substring(1, closeQuote - 1);
                reason = warning.Substring(closeQuote + 3);
                if (name.Length > 0)
                {
                    return;
                }
            }
        }

        // Any warning not in the quoted shape is kept whole under the "Other" group.
        name = "Other";
        reason = warning;
    }
}
