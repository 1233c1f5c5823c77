/*
 * Edits a file-date token: a kind picked from three choices and a free-text date format, both read
 * from named options and written back as kind then format.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>File date token: <c>file-date:kind=modified|creation|access,format=yyyy-MM-dd</c>.</summary>
internal sealed partial class FileDateFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    private const string DefaultFormat = "yyyy-MM-dd";

    public static IReadOnlyList<FormatTokenChoice> KindChoices { get; } =
        [new("modified", "Modified"), new("creation", "Created"), new("access", "Last access")];

    [ObservableProperty] private string _format = DefaultFormat;
    [ObservableProperty] private FormatTokenChoice _kind = KindChoices[0];

    public FileDateFormatTokenEditorViewModel(string? args)
        : base("File Date", "file-date")
    {
        if (!NamedFormatOptionsBuilder.TryParse(args, out var options))
            return;
        // Reuses the counter editor's case-insensitive lookup, so an unknown kind becomes
        // modified.
        Kind = CounterFormatTokenEditorViewModel._Choice(KindChoices, NamedFormatOptionsBuilder.GetString(options, "kind", "modified"));
        Format = NamedFormatOptionsBuilder.GetString(options, "format", DefaultFormat);
    }

    public override string BuildInnerText()
    {
        // A blank format box writes yyyy-MM-dd rather than an empty value, and surrounding spaces
        // are trimmed, so " dd.MM.yyyy " becomes "dd.MM.yyyy".
        string format = string.IsNullOrWhiteSpace(Format) ? DefaultFormat : Format.Trim();
        return CanonicalName + ":" + NamedFormatOptionsBuilder.Join(("kind", Kind.Value), ("format", format));
    }
}
