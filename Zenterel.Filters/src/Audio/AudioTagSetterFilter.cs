/*
 * Fills audio tag fields in each rename item's preview overlay from templates. _Setup compiles the
 * non-null options once into _fields. ApplyCore then runs every field over the target blocks, gets
 * each block's key from AudioTagSetterKeys.KeyIn, and reads and writes through _Get and _Set,
 * which keep Apple atoms in their own sorted list. The track and disc text fields come after the
 * numeric ones, so in the same pass their write replaces the numeric one.
 */
using System.Globalization;
using Zenterel.Filters.Formatting;
using Zenterel.Filters.Formatting.FormatString;
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Apple;

namespace Zenterel.Filters.Audio;

/// <summary>
/// Writes the configured fields (templates) into every tag block the file has, or into the container's main block
/// when it has none. Only-if-empty is judged per block. With auto-increment the track is the template's number plus
/// the item's Rename List index, clamped to 0..255. A blank result removes the field.
/// </summary>
[FilterPalette(FilterGroup.Audio, "Audio Tag Setter")]
public sealed record AudioTagSetterFilter(AudioTagSetterOptions Options) : BaseFilter, IFixedApplyToFilter
{
    private const int MaxTrackNumber = 255;

    /// <summary>
    /// Filled by _Setup; while it is empty, ApplyCore returns at once.
    /// </summary>
    private IReadOnlyList<(AudioTagSetterKeys Keys, AudioTagStringFieldOptions Spec, Formatter Formatter, bool IsTrackNumber)> _fields = [];

    public AudioTagSetterFilter()
        : this(new AudioTagSetterOptions(
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            AutoIncrementTrackNumber: false))
    {
    }

    public override string Type => "AudioTagSetter";

    public string FixedApplyToLabel => "Audio tags";

    protected override void _Setup()
    {
        (AudioTagSetterKeys, AudioTagStringFieldOptions?, bool)[] fields =
        [
            (AudioTagSetterKeys.Artist, Options.Artist, false), (AudioTagSetterKeys.AlbumArtist, Options.AlbumArtist, false),
            (AudioTagSetterKeys.Title, Options.Title, false), (AudioTagSetterKeys.Album, Options.Album, false),
            (AudioTagSetterKeys.Genre, Options.Genre, false), (AudioTagSetterKeys.Comment, Options.Comment, false),
            (AudioTagSetterKeys.Publisher, Options.Publisher, false), (AudioTagSetterKeys.Copyright, Options.Copyright, false),
            (AudioTagSetterKeys.Composer, Options.Composer, false), (AudioTagSetterKeys.Conductor, Options.Conductor, false),
            (AudioTagSetterKeys.Language, Options.Language, false), (AudioTagSetterKeys.Year, Options.Year, false),
            (AudioTagSetterKeys.Bpm, Options.Bpm, false), (AudioTagSetterKeys.Track, Options.TrackNumber, true),
            (AudioTagSetterKeys.Disc, Options.DiscNumber, false), (AudioTagSetterKeys.Track, Options.TrackText, false),
            (AudioTagSetterKeys.Disc, Options.DiscText, false),
        ];
        // Null options drop out here, so an unset field is never touched, and each template is
        // compiled once per setup rather than once per item.
        _fields = [.. fields.Where(f => f.Item2 is not null)
            .Select(f => (f.Item1, f.Item2!, FormatStringCompiler.CompileOrLiteral(f.Item2!.Text), f.Item3))];
    }

    protected internal override void ApplyCore(RenameItem item)
    {
        // Returning before EnsureAudioTagsLoaded means a filter with no fields skips loading the
        // tags.
        if (_fields.Count == 0)
        {
            return;
        }

        item.EnsureAudioTagsLoaded();
        AudioTagOverlay overlay = item.Preview.AudioTagOverlay;
        List<AudioTagBlockKind> blocks = [.. overlay.PresentBlockKinds];
        // A file with no tag blocks gets its container's main block; if that is null too, blocks
        // stays empty and nothing is written.
        if (blocks.Count == 0 && item.MainAudioTagBlock() is { } main)
        {
            blocks.Add(main);
        }

        foreach ((AudioTagSetterKeys keys, AudioTagStringFieldOptions spec, Formatter formatter, bool isTrackNumber) in _fields)
        {
            string? value = null;
            foreach (AudioTagBlockKind kind in blocks)
            {
                // Skipped: a format with no key for this field (for example Track in an Apple
                // block without a matching key) and, with only-if-empty, a block whose current
                // value is not blank.
                if (keys.KeyIn(overlay, kind) is not { } key
                    || spec.OnlyIfEmpty && !string.IsNullOrWhiteSpace(_Get(overlay, kind, key)))
                {
                    continue;
                }

                // The template is expanded lazily and at most once per field. So every block gets
                // the same text, and an item whose blocks are all skipped never runs the formatter
                // or the track parse.
                value ??= isTrackNumber && Options.AutoIncrementTrackNumber
                    ? _IncrementedTrack(formatter(item), item.Preview.RenameListIndex)
                    : formatter(item);
                _Set(overlay, kind, key, string.IsNullOrWhiteSpace(value) ? null : value);
            }
        }
    }

    /// <summary>The leading number of <paramref name="text"/> plus the list index, clamped to 0..255.</summary>
    private static string _IncrementedTrack(string text, int listIndex)
    {
        // Example: "07/12" at list index 2 gives digits "07", start 7 and result "9"; anything
        // after the leading digits is dropped.
        string digits = new([.. text.TrimStart().TakeWhile(char.IsAsciiDigit)]);
        // With no leading digit, digits is empty and TryParse rejects it, as it does a digit run
        // too long for a long; either way ApplyCore throws.
        if (!long.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out long start))
        {
            throw new FormatException($"Audio Tag Setter track number must start with a number. Got '{text}'.");
        }

        // Clamp example: "250" at index 10 gives 260, which is written as "255".
        return Math.Clamp(start + listIndex, 0, MaxTrackNumber).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Apple keys are the atom type as hex; an atom with several values reads as those values
    /// joined with "; ".
    /// </summary>
    private static string? _Get(AudioTagOverlay overlay, AudioTagBlockKind kind, string key) =>
        kind == AudioTagBlockKind.Apple
            ? overlay.Apple?.Atoms.FirstOrDefault(row => AppleAtomKeys.ToHex(row.AtomType.AsSpan()) == key) is { } row
                ? string.Join("; ", row.Values)
                : null
            : overlay.GetField(kind, key);

    private static void _Set(AudioTagOverlay overlay, AudioTagBlockKind kind, string key, string? value)
    {
        // Every other format is edited in place through the overlay.
        if (kind != AudioTagBlockKind.Apple)
        {
            overlay.SetField(kind, key, value);
            return;
        }

        // The Apple list is rebuilt. The old row for this key is dropped, and a new one is added
        // unless value is null, so null removes the atom.
        IEnumerable<AppleAtomRow> rows = (overlay.Apple?.Atoms ?? []).Where(row => AppleAtomKeys.ToHex(row.AtomType.AsSpan()) != key);
        if (value is not null)
        {
            rows = rows.Append(new AppleAtomRow { AtomType = [.. Convert.FromHexString(key)], Values = [value] });
        }

        // Rows are re-sorted with AppleAtomRow.Compare, and a new AppleTagData replaces the old
        // one, so this also works when overlay.Apple was null.
        overlay.Apple = new AppleTagData { Atoms = [.. rows.Order(Comparer<AppleAtomRow>.Create(AppleAtomRow.Compare))] };
    }
}
