/*
 * Reads a file's native tags into per-format key/value blocks and writes changes back by diffing
 * two such overlays. ReadFrom walks the block table, skips tags not present on disk, and turns
 * each tag into key/value pairs with _ReadBlock and _ReadFrame; Apple atoms go through
 * AppleTagFields. ApplyTo walks the same table: it removes blocks the preview lacks, creates the
 * ones it needs, and lets TagFieldDiff call _Write for removed keys and then for new or changed
 * keys. On the write path a null value always means delete. Apply opens the file, runs ApplyTo and
 * saves, and skips all of this when the overlays are equal.
 */
using System.Globalization;

using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Id3v2;
using Zenterel.Models.Tags.Audio.RiffInfo;
using Zenterel.Utils;

using TagLib;
using Id3v2 = TagLib.Id3v2;

namespace Zenterel.Metadata.Audio.Tags;

/// <summary>
/// Reads a file's native audio tags into an <see cref="AudioTagOverlay"/> (one key/value block per tag format) and
/// writes the difference between two overlays back through TagLib#. Multiple values of one field are joined with "; ".
/// </summary>
public static class AudioTagPersistence
{
    /// <summary>
    /// Both ReadFrom and ApplyTo iterate this table. A tag format missing from it is neither read
    /// nor written, and Apple tags are handled apart from it.
    /// </summary>
    private static readonly (AudioTagBlockKind Kind, TagTypes Type)[] s_blocks =
    [
        (AudioTagBlockKind.Id3v1, TagTypes.Id3v1),
        (AudioTagBlockKind.Id3v2, TagTypes.Id3v2),
        (AudioTagBlockKind.Xiph, TagTypes.Xiph),
        (AudioTagBlockKind.Ape, TagTypes.Ape),
        (AudioTagBlockKind.RiffInfo, TagTypes.RiffInfo),
        (AudioTagBlockKind.Asf, TagTypes.Asf),
    ];

    /// <summary>
    /// The order must match the v1Values array in _ReadBlock, because Zip pairs the two by
    /// position.
    /// </summary>
    private static readonly string[] s_id3v1Keys = ["Title", "Artist", "Album", "Comment", "Year", "Track", "Genre"];

    public static AudioTagOverlay ReadFrom(TagLib.File file)
    {
        ArgumentNullException.ThrowIfNull(file);
        // Apple atoms are read through AppleTagFields rather than the block loop, so they live in
        // overlay.Apple and never in a keyed block.
        AudioTagOverlay overlay = new() { Apple = AppleTagFields.Read(file) };

        foreach ((AudioTagBlockKind kind, TagTypes type) in s_blocks)
        {
            // Both conditions must hold. TagTypesOnDisk filters out the empty tags TagLib# creates
            // in memory on open, and create: false keeps reading from adding a tag.
            if ((file.TagTypesOnDisk & type) == 0 || file.GetTag(type, create: false) is not { } tag)
            {
                continue;
            }

            // The block exists even when it holds no text field: SetField creates it, and removing the
            // placeholder key leaves it empty.
            overlay.SetField(kind, "", "");
            overlay.SetField(kind, "", null);
            foreach ((string key, string value) in _ReadBlock(tag))
            {
                overlay.SetField(kind, key, value);
            }
        }

        return overlay;
    }

    /// <summary>Opens the file, writes what differs between <paramref name="original"/> and <paramref name="preview"/>, and saves.</summary>
    public static void Apply(string absolutePath, AudioTagOverlay original, AudioTagOverlay preview)
    {
        ArgumentNullException.ThrowIfNull(original);
        ArgumentNullException.ThrowIfNull(preview);
        // When the overlays are equal the file is never opened, so neither its content nor its
        // timestamp changes.
        if (original.Equals(preview))
        {
            return;
        }

        using TagLib.File file = TagLibFileAccess.OpenExisting(absolutePath);
        ApplyTo(file, original, preview);
        // Save runs only after ApplyTo returns. An exception from ApplyTo, such as the
        // UserException for an unsupported block, leaves the file on disk unchanged.
        file.Save();
    }

    /// <summary>
    /// ApplyTo does not save. The caller owns the opened file and decides when to persist it.
    /// </summary>
    internal static void ApplyTo(TagLib.File file, AudioTagOverlay original, AudioTagOverlay preview)
    {
        foreach ((AudioTagBlockKind kind, TagTypes type) in s_blocks)
        {
            IReadOnlyDictionary<string, string>? before = original.GetBlock(kind);
            IReadOnlyDictionary<string, string>? after = preview.GetBlock(kind);
            if (after is null)
            {
                // Also drops the empty tags TagLib# adds on open (e.g. ID3v2 in WAV), so that saving
                // does not write blocks the overlay does not hold.
                file.RemoveTags(type);
                continue;
            }

            // create: true adds the block when the preview holds it but the file lacks it. A null
            // result means the container cannot carry that tag type at all.
            TagLib.Tag tag = file.GetTag(type, create: true)
                ?? throw new Models.UserException($"A {file.MimeType} file cannot hold a {kind} tag.");
            // Fields are indexed by ordinal key and compared with ordinal value equality, so a
            // change of case alone counts as a change. A missing original block counts as empty,
            // so every preview field is then written as new.
            TagFieldDiff.Apply(
                _Index(before ?? new Dictionary<string, string>()),
                _Index(after),
                static (prior, field) => string.Equals(prior.Value, field.Value, StringComparison.Ordinal),
                key => _Write(tag, key, null),
                (_, field) => _Write(tag, field.Key, field.Value));
        }

        // The Apple tag is removed only when the preview dropped it and the original had it. Every
        // other combination, including both being null, goes to AppleTagFields.Apply.
        if (preview.Apple is null && original.Apple is not null)
        {
            file.RemoveTags(TagTypes.Apple);
        }
        else
        {
            AppleTagFields.Apply(file, original.Apple, preview.Apple);
        }
    }

    /// <summary>
    /// Maps one TagLib# tag to key/value pairs by its runtime type. Each result is a deferred LINQ
    /// sequence that ReadFrom enumerates at once while the file is still open, and unknown tag
    /// types yield nothing.
    /// </summary>
    private static IEnumerable<(string Key, string Value)> _ReadBlock(TagLib.Tag tag)
    {
        switch (tag)
        {
            case TagLib.Id3v1.Tag v1:
                // A zero year or track becomes "" so that the blank filter below drops it. For
                // example, Year 0 with Track 5 yields only Track "5".
                string[] v1Values =
                [
                    v1.Title, v1.FirstPerformer, v1.Album, v1.Comment,
                    v1.Year == 0 ? "" : v1.Year.ToString(CultureInfo.InvariantCulture),
                    v1.Track == 0 ? "" : v1.Track.ToString(CultureInfo.InvariantCulture), v1.FirstGenre,
                ];
                return s_id3v1Keys.Zip(v1Values).Where(pair => !pair.Second.IsBlank()).Select(pair => (pair.First, pair.Second.Trim()));
            case Id3v2.Tag v2:
                // Frames that _ReadFrame cannot map come back with an empty key and are filtered
                // out here.
                return v2.GetFrames().Select(_ReadFrame).Where(pair => pair.Key.Length > 0);
            case TagLib.Ogg.XiphComment xiph:
                // Every Xiph field name becomes one key, with all of its values merged into one
                // string by _Join.
                return xiph.Select(key => (key, _Join(xiph.GetField(key))));
            case TagLib.Ape.Tag ape:
                // Only text items are kept, so binary and locator APE items are neither read nor
                // later diffed.
                return ape.Select(key => (Key: key, Item: ape.GetItem(key)))
                    .Where(entry => entry.Item?.Type == TagLib.Ape.ItemType.Text)
                    .Select(entry => (entry.Key, _Join(entry.Item.ToStringArray())));
            case TagLib.Riff.InfoTag info:
                // Only the ids in RiffInfoKnownKeys are queried, each sent as a Latin-1
                // ByteVector. Other INFO chunks are ignored, and ids with no value are dropped.
                return RiffInfoKnownKeys.All
                    .Select(key => (key, _Join(info.GetValuesAsStrings(ByteVector.FromString(key, StringType.Latin1)))))
                    .Where(pair => pair.Item2.Length > 0);
            case TagLib.Asf.Tag asf:
                (string, string?)[] described =
                [
                    ("Title", asf.ContentDescriptionObject?.Title),
                    ("Author", asf.ContentDescriptionObject?.Author),
                    ("Copyright", asf.ContentDescriptionObject?.Copyright),
                ];
                // The three content-description fields are kept when not blank. Every extended
                // descriptor is appended except byte-typed ones, using its ToString text.
                return described.Where(pair => !pair.Item2.IsBlank()).Select(pair => (pair.Item1, pair.Item2!))
                    .Concat(asf.Where(d => d.Type != TagLib.Asf.DataType.Bytes).Select(d => (d.Name, d.ToString())));
            default:
                return [];
        }
    }

    /// <summary>
    /// The TXXX case must come before TextInformationFrame because UserTextInformationFrame derives
    /// from it. TXXX, COMM and USLT keys include description and language through ToExactKey, so
    /// several such frames stay distinct. Plain text frames are keyed by their four-character id.
    /// </summary>
    private static (string Key, string Value) _ReadFrame(Id3v2.Frame frame) => frame switch
    {
        Id3v2.UserTextInformationFrame txxx =>
            (Id3v2FrameIdentity.ToExactKey("TXXX", null, txxx.Description), _Join(txxx.Text)),
        Id3v2.TextInformationFrame text => (text.FrameId.ToString(StringType.Latin1), _Join(text.Text)),
        Id3v2.CommentsFrame comm => (Id3v2FrameIdentity.ToExactKey("COMM", comm.Language, comm.Description), comm.Text ?? ""),
        Id3v2.UnsynchronisedLyricsFrame uslt =>
            (Id3v2FrameIdentity.ToExactKey("USLT", uslt.Language, uslt.Description), uslt.Text ?? ""),
        _ => ("", ""),
    };

    /// <summary>Sets one field of a native tag; a null value removes it.</summary>
    private static void _Write(TagLib.Tag tag, string key, string? value)
    {
        // Dispatches on the tag's runtime type. A tag type with no case here is left untouched.
        switch (tag)
        {
            case TagLib.Id3v1.Tag v1:
                _WriteId3v1(v1, key, value);
                break;
            case Id3v2.Tag v2:
                _WriteId3v2(v2, key, value);
                break;
            case TagLib.Ogg.XiphComment xiph when value is null:
                xiph.RemoveField(key);
                break;
            case TagLib.Ogg.XiphComment xiph:
                xiph.SetField(key, value);
                break;
            case TagLib.Ape.Tag ape when value is null:
                ape.RemoveItem(key);
                break;
            case TagLib.Ape.Tag ape:
                ape.SetValue(key, value);
                break;
            case TagLib.Riff.InfoTag info when value is null:
                info.RemoveValue(ByteVector.FromString(key, StringType.Latin1));
                break;
            case TagLib.Riff.InfoTag info:
                info.SetValue(ByteVector.FromString(key, StringType.Latin1), value);
                break;
            case TagLib.Asf.Tag asf:
                _WriteAsf(asf, key, value);
                break;
        }
    }

    private static void _WriteId3v1(TagLib.Id3v1.Tag tag, string key, string? value)
    {
        // NumberStyles.None accepts only bare digits: "2024" gives 2024, while "3/12", " 7" or
        // null give 0. _ReadBlock treats 0 as absent.
        uint number = uint.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out uint parsed) ? parsed : 0;
        // ID3v1 has only these seven fields, so any other key is ignored.
        switch (key)
        {
            case "Title": tag.Title = value; break;
            // A null value becomes an empty array, which clears the performer or genre list.
            case "Artist": tag.Performers = value is null ? [] : [value]; break;
            case "Album": tag.Album = value; break;
            case "Comment": tag.Comment = value; break;
            case "Year": tag.Year = number; break;
            case "Track": tag.Track = number; break;
            case "Genre": tag.Genres = value is null ? [] : [value]; break;
        }
    }

    private static void _WriteId3v2(Id3v2.Tag tag, string key, string? value)
    {
        // Keys that do not parse as exact ID3v2 keys are skipped rather than written.
        if (!Id3v2FrameIdentity.TryParseExactKey(key, out string frameId, out string? language, out string description))
        {
            return;
        }

        switch (frameId)
        {
            case "TXXX" when value is null:
                // Get with create false returns the matching frame or null, so removal happens
                // only when a frame exists.
                if (Id3v2.UserTextInformationFrame.Get(tag, description, false) is { } oldTxxx)
                {
                    tag.RemoveFrame(oldTxxx);
                }

                break;
            case "TXXX":
                // Get with create true makes the frame if it is missing; its text is then replaced
                // by the single new value.
                Id3v2.UserTextInformationFrame.Get(tag, description, true).Text = [value];
                break;
            case "COMM" when value is null:
                if (Id3v2.CommentsFrame.Get(tag, description, language, false) is { } oldComm)
                {
                    tag.RemoveFrame(oldComm);
                }

                break;
            case "COMM":
                Id3v2.CommentsFrame.Get(tag, description, language, true).Text = value;
                break;
            case "USLT" when value is null:
                if (Id3v2.UnsynchronisedLyricsFrame.Get(tag, description, language, false) is { } oldUslt)
                {
                    tag.RemoveFrame(oldUslt);
                }

                break;
            case "USLT":
                Id3v2.UnsynchronisedLyricsFrame.Get(tag, description, language, true).Text = value;
                break;
            // Any other frame id starting with 'T' is handled as a plain text frame. Non-text ids
            // other than the three above fall through and are not written.
            case not null when frameId[0] == 'T':
                ByteVector id = ByteVector.FromString(frameId, StringType.Latin1);
                if (value is null)
                {
                    // RemoveFrames deletes every frame carrying this id, not just the first.
                    tag.RemoveFrames(id);
                }
                else
                {
                    tag.SetTextFrame(id, value);
                }

                break;
        }
    }

    private static void _WriteAsf(TagLib.Asf.Tag tag, string key, string? value)
    {
        switch (key)
        {
            // The content-description fields take "" in place of null, so removing a field stores
            // an empty string.
            case "Title": tag.ContentDescriptionObject.Title = value ?? ""; break;
            case "Author": tag.ContentDescriptionObject.Author = value ?? ""; break;
            case "Copyright": tag.ContentDescriptionObject.Copyright = value ?? ""; break;
            default:
                // Keys other than the three content-description fields are extended descriptors.
                // Note that SetDescriptorString takes the value first and the name second.
                if (value is null)
                {
                    tag.RemoveDescriptors(key);
                }
                else
                {
                    tag.SetDescriptorString(value, key);
                }

                break;
        }
    }

    /// <summary>
    /// Each key maps to its whole pair, so the equality delegate can compare Value and the write
    /// delegate can read Key.
    /// </summary>
    private static Dictionary<string, KeyValuePair<string, string>> _Index(IReadOnlyDictionary<string, string> block) =>
        block.ToDictionary(pair => pair.Key, pair => pair, StringComparer.Ordinal);

    /// <summary>
    /// A null join result becomes "", so every read value is a non-null string.
    /// </summary>
    private static string _Join(IEnumerable<string>? values) => DelimitedText.JoinOrNull(values) ?? "";
}
