/*
 * Edits a token token, which picks one part of a source value split by a separator. It holds the
 * part number, the separator, two flags that keep the neighbouring parts, and the source format.
 * All five keys are always written back, so a partial token gains the missing keys with their
 * defaults.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>
/// Token token (one part of a value split by a separator):
/// <c>token:number=1,separator=_,includePrevious=false,includeNext=false,source=&lt;file-name&gt;</c>.
/// </summary>
internal sealed partial class TokenFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    private const string DefaultSource = "<file-name>";

    [ObservableProperty] private decimal _tokenNumber = 1;
    [ObservableProperty] private string _separator = "_";
    [ObservableProperty] private bool _includePrevious;
    [ObservableProperty] private bool _includeNext;
    [ObservableProperty] private string _sourceFormat = DefaultSource;

    public TokenFormatTokenEditorViewModel(string? args)
        : base("Token", "token")
    {
        if (!NamedFormatOptionsBuilder.TryParse(args, out var options) || options.Count == 0)
            return;
        TokenNumber = NamedFormatOptionsBuilder.GetInt(options, "number", 1);
        Separator = NamedFormatOptionsBuilder.GetString(options, "separator", "_");
        // The flags accept true or false in any case, or 1, 0, yes and no; anything else gives
        // false.
        IncludePrevious = NamedFormatOptionsBuilder.GetBool(options, "includePrevious", false);
        IncludeNext = NamedFormatOptionsBuilder.GetBool(options, "includeNext", false);
        SourceFormat = NamedFormatOptionsBuilder.GetString(options, "source", DefaultSource);
    }

    public override string BuildInnerText() =>
        CanonicalName + ":" + NamedFormatOptionsBuilder.Join(
            ("number", NamedFormatOptionsBuilder.FormatInt((int)TokenNumber)),
            ("separator", Separator ?? string.Empty),
            ("includePrevious", NamedFormatOptionsBuilder.FormatBool(IncludePrevious)),
            ("includeNext", NamedFormatOptionsBuilder.FormatBool(IncludeNext)),
            ("source", string.IsNullOrWhiteSpace(SourceFormat) ? DefaultSource : SourceFormat));
}
