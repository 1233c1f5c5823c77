/*
 * Picks the editor for a parsed token by its canonical name and gives it the token's raw args,
 * which each editor parses in its own way. Any name outside the switch gives null, and callers
 * must then treat the token as having no editor.
 */
using Zenterel.Filters.Formatting.FormatString;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Maps a token found in a format string to the editor for it (null when the token has no editor).</summary>
internal static class FormatTokenEditorFactory
{
    public static FormatTokenEditorViewModelBase? TryCreate(FormatTokenSpan token)
    {
        // A null span throws, so it is never confused with a token that simply has no editor.
        ArgumentNullException.ThrowIfNull(token);
        string? args = token.Args;
        // The match is an exact, case-sensitive comparison on the canonical name. Constructors
        // that take a non-null string get an empty one when args is null. The three EXIF date
        // names share one editor class and differ only in title; each gets its canonical name so
        // it writes that name back. The track-number editor is also given the name so it can write
        // it back. For "if", null is returned when its args cannot be read.
        return token.CanonicalName switch
        {
            "counter" => new CounterFormatTokenEditorViewModel(args),
            "now" => new NowFormatTokenEditorViewModel(args),
            "file-size" => new FileSizeFormatTokenEditorViewModel(args),
            "file-date" => new FileDateFormatTokenEditorViewModel(args),
            "parent-folder" => new ParentFolderFormatTokenEditorViewModel(args),
            "checksum" => new FileHashFormatTokenEditorViewModel(args ?? string.Empty),
            "exif-date" => new DateFormatTokenEditorViewModel("Date Taken", token.CanonicalName, args ?? string.Empty),
            "exif-datetime" => new DateFormatTokenEditorViewModel("Date/Time", token.CanonicalName, args ?? string.Empty),
            "exif-datetime-digitized" => new DateFormatTokenEditorViewModel("Date/Time Digitized", token.CanonicalName, args ?? string.Empty),
            "xiph-track-number" => new TrackPadFormatTokenEditorViewModel(token.CanonicalName, args),
            "if" => IfFormatTokenEditorViewModel.TryCreate(args, out var ifEditor) ? ifEditor : null,
            "substr" => new SubstrFormatTokenEditorViewModel(args),
            "token" => new TokenFormatTokenEditorViewModel(args),
            "random-char" => new RandomCharFormatTokenEditorViewModel(args),
            "geo-nearby" => new GeoNearbyFormatTokenEditorViewModel(args),
            "id3v2" => new Id3v2FormatTokenEditorViewModel(args),
            "default" => new DefaultFormatTokenEditorViewModel(args ?? string.Empty),
            "isempty" => new IsEmptyFormatTokenEditorViewModel(args ?? string.Empty),
            "equals" => new EqualsFormatTokenEditorViewModel(args ?? string.Empty),
            "contains" => new ContainsFormatTokenEditorViewModel(args ?? string.Empty),
            "startswith" => new StartsWithFormatTokenEditorViewModel(args ?? string.Empty),
            _ => null,
        };
    }
}
