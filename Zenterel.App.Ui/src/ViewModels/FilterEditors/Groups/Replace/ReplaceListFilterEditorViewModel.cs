using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Replace;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Replace;

/// <summary>Replace List: one "search =&gt; replacement" pair per line (a lone search removes), and the match options.</summary>
internal sealed partial class ReplaceListFilterEditorViewModel : FilterOptionsEditorViewModel
{
    private const string Arrow = "=>";

    [ObservableProperty]
    private string _entriesText = string.Empty;

    public ReplaceListFilterEditorViewModel(FilterChainStepViewModel step) : base(step)
    {
        Options = new ReplacerMatchOptionsViewModel(_Apply);
        SyncFromFilter();
    }

    public ReplacerMatchOptionsViewModel Options { get; }

    public string EntriesWatermark => "a => b";

    protected override void SyncFromFilter()
    {
        if (Step.Filter is ReplaceListFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                EntriesText = string.Join(Environment.NewLine, (filter.Options.Entries ?? [])
                    .Select(e => e.Replace.Length == 0 ? e.Search : $"{e.Search} {Arrow} {e.Replace}"));
                Options.Load(filter.Options.Match);
            });
        }
    }

    /// <summary>The pairs of <paramref name="text"/>: each non-blank line split at its first "=&gt;", both sides trimmed.</summary>
    public static IReadOnlyList<ReplaceListEntry> ParseEntries(string text) =>
    [
        .. text.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(line => line.IndexOf(Arrow, StringComparison.Ordinal) is var at and >= 0
                ? new ReplaceListEntry(line[..at].Trim(), line[(at + Arrow.Length)..].Trim())
                : new ReplaceListEntry(line, string.Empty)),
    ];

    partial void OnEntriesTextChanged(string value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not ReplaceListFilter filter)
        {
            return;
        }

        IReadOnlyList<ReplaceListEntry> entries = ParseEntries(EntriesText ?? string.Empty);
        var options = new ReplaceListOptions(entries.SequenceEqual(filter.Options.Entries ?? []) ? filter.Options.Entries : entries, Options.ToOptions());
        ApplyIfChanged(filter, filter with { Options = options });
    }
}
