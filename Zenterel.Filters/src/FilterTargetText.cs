/*
 * Reads and writes the string a `FilterTarget` names on a rename item's preview. `Get` and `Set`
 * switch over the same target kinds in the same order. Name targets rebuild `Preview.FullPath`
 * from the directory, stem and extension. Image targets pass through `ImageOverlayTargetIo` after
 * a support check. Audio targets resolve to a tag block kind and key; Apple atoms are kept apart
 * as a sorted list of rows keyed by the hex of their atom type. Other target kinds throw
 * `NotSupportedException`.
 */
using Zenterel.Models.Filters;
using Zenterel.Models.Rename;
using Zenterel.Models.Tags.Audio;
using Zenterel.Models.Tags.Audio.Apple;
using Zenterel.Models.Tags.Audio.Id3v2;
using Zenterel.Models.Tags.Image;

namespace Zenterel.Filters;

/// <summary>
/// Reads and writes the text a <see cref="FilterTarget"/> names on an item's Preview: parts of the name and path,
/// image tag fields (through <see cref="ImageOverlayTargetIo"/>) and audio tag fields. Tag targets load and check
/// the item's tags first, so an unsupported file fails with the loader's message.
/// </summary>
public static class FilterTargetText
{
    public static string Get(RenameItem item, FilterTarget target)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(target);
        FileMeta preview = item.Preview;
        switch (target)
        {
            case FileNameTarget:
                // For Name "song.mp3" with Extension ".mp3", this returns "song".
                return _Stem(preview);
            case FileExtensionTarget:
                // The dot is dropped here and `Set` adds it back, so a get-then-set round trip
                // keeps the name.
                return preview.Extension.TrimStart('.');
            case FullNameTarget:
                return preview.Name;
            case AncestorFolderTarget folder:
                // For "/a/b/c.txt" at level 1, the ancestor is "/a/b" and the result is "b". A
                // level above the root gives "".
                return _AncestorPath(preview.FullPath, folder.Level) is { } ancestor ? Path.GetFileName(ancestor) : string.Empty;
            case IImageOverlayFilterTarget image:
                _EnsureImageTarget(item, image);
                // The fallback date is used only for the Date Taken field; other fields get null.
                return ImageOverlayTargetIo.GetTargetString(preview.ImageTagOverlay, image, _DateTakenFallback(item, image));
            case IAudioOverlayFilterTarget audio:
                (AudioTagBlockKind kind, string key) = _AudioBlockAndKey(audio);
                item.EnsureAudioTagBlockSupported(kind);
                // An Apple atom can hold several values, which are joined with "; ". A missing
                // atom reads as "".
                return kind == AudioTagBlockKind.Apple
                    ? string.Join("; ", _AppleRow(preview.AudioTagOverlay, key)?.Values ?? [])
                    : preview.AudioTagOverlay.GetField(kind, key) ?? string.Empty;
            default:
                throw new NotSupportedException($"'{target.GetType().Name}' is not a text target.");
        }
    }

    public static void Set(RenameItem item, FilterTarget target, string text)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(target);
        ArgumentNullException.ThrowIfNull(text);
        FileMeta preview = item.Preview;
        switch (target)
        {
            case FileNameTarget:
                // Text becomes the new stem and the current extension is kept.
                preview.FullPath = Path.Join(preview.DirectoryPath, text + preview.Extension);
                break;
            // Empty text drops the extension and its dot, so "a.txt" becomes "a".
            case FileExtensionTarget when !preview.IsDirectory:
                preview.FullPath = Path.Join(preview.DirectoryPath, _Stem(preview) + (text.Length == 0 ? "" : "." + text));
                break;
            // A directory's extension target changes nothing.
            case FileExtensionTarget:
                break;
            case FullNameTarget:
                // Text replaces the whole name, extension included.
                preview.FullPath = Path.Join(preview.DirectoryPath, text);
                break;
            case AncestorFolderTarget folder:
                string ancestor = _AncestorPath(preview.FullPath, folder.Level)
                    ?? throw new InvalidOperationException($"The path has no folder {folder.Level} level(s) up.");
                // For "/a/b/c.txt" at level 1, the ancestor is "/a/b". Joining "/a" with "x" and
                // appending the slice "/c.txt" gives "/a/x/c.txt".
                preview.FullPath = Path.Join(Path.GetDirectoryName(ancestor), text) + preview.FullPath[ancestor.Length..];
                break;
            case IImageOverlayFilterTarget image:
                _EnsureImageTarget(item, image);
                ImageOverlayTargetIo.SetTargetString(preview.ImageTagOverlay, image, text);
                break;
            case IAudioOverlayFilterTarget audio:
                (AudioTagBlockKind kind, string key) = _AudioBlockAndKey(audio);
                item.EnsureAudioTagBlockSupported(kind);
                // Empty text becomes null, which removes the field rather than storing "".
                string? value = text.Length == 0 ? null : text;
                if (kind == AudioTagBlockKind.Apple)
                {
                    _SetApple(preview.AudioTagOverlay, key, value);
                }
                else
                {
                    preview.AudioTagOverlay.SetField(kind, key, value);
                }

                break;
            default:
                throw new NotSupportedException($"'{target.GetType().Name}' is not a text target.");
        }
    }

    /// <summary>
    /// Assumes Name ends with Extension; the slice just cuts that many characters off the end.
    /// </summary>
    private static string _Stem(FileMeta meta) => meta.Name[..(meta.Name.Length - meta.Extension.Length)];

    /// <summary>The folder <paramref name="level"/> steps up (at least 1); null above the root.</summary>
    private static string? _AncestorPath(string fullPath, int level)
    {
        string? path = fullPath;
        // A level of zero or less counts as 1. The loop stops early once GetDirectoryName runs out
        // of parents.
        for (int i = 0; i < Math.Max(1, level) && !string.IsNullOrEmpty(path); i++)
        {
            path = Path.GetDirectoryName(path);
        }

        // A root such as "/" has an empty file name, so a root is treated as "no folder" and gives
        // null.
        return string.IsNullOrEmpty(path) || Path.GetFileName(path).Length == 0 ? null : path;
    }

    private static void _EnsureImageTarget(RenameItem item, IImageOverlayFilterTarget target)
    {
        // Semantic tag fields need general image tag support; block-specific targets check only
        // their own block kind.
        if (target is ImageTagFieldTarget)
        {
            item.EnsureImageTagsSupported();
        }
        else
        {
            item.EnsureImageTagBlockSupported(ImageOverlayTargetIo.GetBlockKind(target));
        }
    }

    /// <summary>The semantic Date Taken falls back to the date the image reader found.</summary>
    private static DateTime? _DateTakenFallback(RenameItem item, IImageOverlayFilterTarget target)
    {
        if (target is not ImageTagFieldTarget { Field: ImageTagField.DateTaken })
        {
            return null;
        }

        item.EnsureImagePropertiesLoaded();
        // Null when the image reader found no date.
        return item.Preview.Exif?.DateTaken;
    }

    private static (AudioTagBlockKind Kind, string Key) _AudioBlockAndKey(IAudioOverlayFilterTarget target) => target switch
    {
        Id3v2FrameTarget frame => (AudioTagBlockKind.Id3v2, Id3v2FrameIdentity.ToExactKey(frame.FrameId, frame.Language, frame.Description)),
        XiphFieldTarget xiph => (AudioTagBlockKind.Xiph, xiph.Key),
        ApeFieldTarget ape => (AudioTagBlockKind.Ape, ape.Key),
        RiffInfoFieldTarget riff => (AudioTagBlockKind.RiffInfo, riff.Key),
        AsfFieldTarget asf => (AudioTagBlockKind.Asf, asf.Key),
        AppleFieldTarget apple => (AudioTagBlockKind.Apple, apple.Key),
        _ => throw new NotSupportedException($"Unsupported audio filter target '{target.GetType().Name}'."),
    };

    /// <summary>
    /// Atom types are compared as hex strings, and the first matching row wins.
    /// </summary>
    private static AppleAtomRow? _AppleRow(AudioTagOverlay overlay, string hexKey) =>
        overlay.Apple?.Atoms.FirstOrDefault(row => AppleAtomKeys.ToHex(row.AtomType.AsSpan()) == hexKey);

    /// <summary>Replaces (or, for null, removes) one Apple text atom, keeping the rows sorted.</summary>
    private static void _SetApple(AudioTagOverlay overlay, string hexKey, string? value)
    {
        // Every row with this key is removed, so duplicates collapse into at most one row.
        IEnumerable<AppleAtomRow> rows = (overlay.Apple?.Atoms ?? []).Where(row => AppleAtomKeys.ToHex(row.AtomType.AsSpan()) != hexKey);
        if (value is not null)
        {
            rows = rows.Append(new AppleAtomRow { AtomType = [.. Convert.FromHexString(hexKey)], Values = [value] });
        }

        List<AppleAtomRow> sorted = [.. rows];
        sorted.Sort(AppleAtomRow.Compare);
        // Always assigns a new block, so removing a key on an item with no Apple data still leaves
        // an Apple block with no atoms.
        overlay.Apple = new AppleTagData { Atoms = [.. sorted] };
    }
}
