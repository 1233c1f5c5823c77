/*
 * Edits a name list filter: the entries appear one per line in a text box and are split back into
 * a list on each edit, while prefix and suffix pass through as strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.Filters.Formatting;

namespace Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Formatting;

/// <summary>Name List: the new names (one per line, in Rename List order) and the prefix and suffix templates.</summary>
internal sealed partial class NameListFilterEditorViewModel : FilterOptionsEditorViewModel
{
    [ObservableProperty]
    private string _entries = string.Empty;

    [ObservableProperty]
    private string _prefix = string.Empty;

    [ObservableProperty]
    private string _suffix = string.Empty;

    public NameListFilterEditorViewModel(FilterChainStepViewModel step) : base(step) => SyncFromFilter();

    protected override void SyncFromFilter()
    {
        if (Step.Filter is NameListFilter filter)
        {
            LoadWithoutApplying(() =>
            {
                // Null entries show as an empty box; lines are joined with the platform newline.
                Entries = string.Join(Environment.NewLine, filter.Options.Entries ?? []);
                Prefix = filter.Options.Prefix;
                Suffix = filter.Options.Suffix;
            });
        }
    }

    partial void OnEntriesChanged(string value) => _Apply();

    partial void OnPrefixChanged(string value) => _Apply();

    partial void OnSuffixChanged(string value) => _Apply();

    private void _Apply()
    {
        if (IsLoading || Step.Filter is not NameListFilter filter)
        {
            return;
        }

        // CRLF is turned into LF before splitting, so Windows line breaks leave no trailing
        // carriage return. Blank lines stay as empty entries and keep their place: "a\n\nb" gives
        // ["a", "", "b"].
        List<string> entries = [.. (Entries ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n')];
        // An empty box splits into one empty string, which becomes no entries; a single line break
        // still gives two empty entries.
        if (entries is [""])
        {
            entries = [];
        }

        // Null current entries compare as empty, so an empty box with null stored keeps null; a
        // matching list keeps the current instance.
        IReadOnlyList<string>? kept = entries.SequenceEqual(filter.Options.Entries ?? []) ? filter.Options.Entries : entries;
        ApplyIfChanged(filter, filter with { Options = new NameListOptions(kept, Prefix ?? string.Empty, Suffix ?? string.Empty) });
    }
}
