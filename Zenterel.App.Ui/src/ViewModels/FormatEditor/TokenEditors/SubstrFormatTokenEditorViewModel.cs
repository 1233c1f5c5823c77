/*
 * Edits a substr token: start and end positions, each with an anchor from
 * StringScopeAnchorOption.All, and a source format that defaults to the file-name token. Anchors
 * are read and written by their Label, matched ignoring case, so the label text is the token's
 * argument value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.App.Ui.ViewModels.FilterChainPane;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Substring token: <c>substr:from=1,fromAnchor=left,to=3,toAnchor=left,source=&lt;file-name&gt;</c>.</summary>
internal sealed partial class SubstrFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    private const string DefaultSource = "<file-name>";

    [ObservableProperty] private decimal _fromPosition = 1;
    [ObservableProperty] private decimal _toPosition = 3;
    [ObservableProperty] private StringScopeAnchorOption _selectedFromAnchor = StringScopeAnchorOption.All[0];
    [ObservableProperty] private StringScopeAnchorOption _selectedToAnchor = StringScopeAnchorOption.All[0];
    [ObservableProperty] private string _sourceFormat = DefaultSource;

    public SubstrFormatTokenEditorViewModel(string? args)
        : base("Substring", "substr")
    {
        // Unreadable or empty args keep the field defaults: from 1 to 3, with both anchors on the
        // first option.
        if (!NamedFormatOptionsBuilder.TryParse(args, out var options) || options.Count == 0)
            return;
        FromPosition = NamedFormatOptionsBuilder.GetInt(options, "from", 1);
        // A token without the to key loads as position 1, not the field default of 3.
        ToPosition = NamedFormatOptionsBuilder.GetInt(options, "to", 1);
        SelectedFromAnchor = _Anchor(NamedFormatOptionsBuilder.GetString(options, "fromAnchor", "left"));
        SelectedToAnchor = _Anchor(NamedFormatOptionsBuilder.GetString(options, "toAnchor", "left"));
        SourceFormat = NamedFormatOptionsBuilder.GetString(options, "source", DefaultSource);
    }

    public IReadOnlyList<StringScopeAnchorOption> AnchorOptions => StringScopeAnchorOption.All;

    public override string BuildInnerText() =>
        CanonicalName + ":" + NamedFormatOptionsBuilder.Join(
            ("from", NamedFormatOptionsBuilder.FormatInt((int)FromPosition)),
            ("fromAnchor", SelectedFromAnchor.Label),
            ("to", NamedFormatOptionsBuilder.FormatInt((int)ToPosition)),
            ("toAnchor", SelectedToAnchor.Label),
            ("source", string.IsNullOrWhiteSpace(SourceFormat) ? DefaultSource : SourceFormat));

    /// <summary>
    /// A missing anchor label, or one not in the list, falls back to the first option.
    /// </summary>
    private static StringScopeAnchorOption _Anchor(string label) =>
        StringScopeAnchorOption.All.FirstOrDefault(o => string.Equals(o.Label, label, StringComparison.OrdinalIgnoreCase)) ?? StringScopeAnchorOption.All[0];
}
