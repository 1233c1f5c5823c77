using System.Globalization;

using Zenterel.Metadata.Audio.Tags;
using Zenterel.Models.Tags.Audio;
using Zenterel.Utils;

namespace Zenterel.Metadata.Audio;

/// <summary>
/// Opens an audio tag-setter edit on a normalized projection of an
/// existing file's tags — the inbound half of the audio tag-setter round trip.
/// </summary>
/// <remarks>
/// Reads only; writing the edited values back to the file is handled elsewhere.
/// </remarks>
public static class AudioTagSetterSeedReader
{
    /// <summary>
    /// Reads <paramref name="absolutePath"/>'s native tags into audio-tag-setter seed values.
    /// </summary>
    /// <param name="absolutePath">The absolute path of an existing local audio file.</param>
    /// <param name="values">
    /// On <see cref="AudioTagSetterSeedStatus.Ok"/> the populated seed; otherwise
    /// <see langword="null"/>.
    /// </param>
    /// <returns>The outcome of the read.</returns>
    public static AudioTagSetterSeedStatus TryRead(string absolutePath, out AudioTagSetterSeedValues values)
    {
        // Set first so that every non-Ok return, including the catch paths, leaves the out value
        // null.
        values = null;

        // Blank or relative paths are reported as NotAudio instead of throwing, and the file is
        // never touched.
        if (string.IsNullOrWhiteSpace(absolutePath) || !Path.IsPathRooted(absolutePath))
        {
            return AudioTagSetterSeedStatus.NotAudio;
        }

        // Open and read failures become statuses: argument, unsupported-format and I/O errors map
        // to NotAudio, and corrupt files map to NoValidTag. Any other exception propagates.
        try
        {
            using TagLib.File file = TagLibFileAccess.OpenExisting(absolutePath);

            // A file that TagLib# flags as possibly corrupt is not read at all.
            if (file.PossiblyCorrupt)
            {
                return AudioTagSetterSeedStatus.NoValidTag;
            }

            AudioContainerFormat format = AudioTagContainerDetector.DetectFrom(file);

            // TagLib# opened the file, but its container is not one the setter handles.
            if (format is AudioContainerFormat.Unknown)
            {
                return AudioTagSetterSeedStatus.NotAudio;
            }

            SemanticAudioTag semantic = SemanticAudioTag.FromOverlay(AudioTagPersistence.ReadFrom(file));
            // The native genre list, joined whole, is preferred so a multi-genre file isn't
            // reduced to the single semantic genre. Otherwise the semantic genre is used, then
            // empty.
            string joinedGenre = file.Tag.Genres.JoinOrNull() ?? semantic.Genre ?? string.Empty;
            values = FromSemantic(semantic, joinedGenre);

            return AudioTagSetterSeedStatus.Ok;
        }
        catch (ArgumentException)
        {
            return AudioTagSetterSeedStatus.NotAudio;
        }
        catch (TagLib.UnsupportedFormatException)
        {
            return AudioTagSetterSeedStatus.NotAudio;
        }
        catch (TagLib.CorruptFileException)
        {
            return AudioTagSetterSeedStatus.NoValidTag;
        }
        catch (IOException)
        {
            return AudioTagSetterSeedStatus.NotAudio;
        }
    }

    /// <summary>
    /// Shapes a semantic tag into the setter's text fields — track default
    /// <c>1</c>, missing year &rarr; <c>0</c>, and newline flattening of the comment.
    /// </summary>
    /// <param name="semantic">The native tag's semantic projection.</param>
    /// <param name="genreJoined">
    /// The native tag's whole joined genre list; falls back to the semantic genre when null.
    /// </param>
    /// <returns>The form fields; never null, and no field is null.</returns>
    public static AudioTagSetterSeedValues FromSemantic(SemanticAudioTag semantic, string genreJoined = null)
    {
        ArgumentNullException.ThrowIfNull(semantic);

        // The setter's UI model is a defaulted numeric field,
        // so a file with no track number seeds 1 rather than leaving the field empty.
        uint trackNumber = semantic.Track > 0 ? semantic.Track.Value : 1;
        // A missing year seeds "0", matching the documented field default.
        uint year = semantic.Year ?? 0;
        // Same fallback order as TryRead, so direct callers that pass no joined genre get
        // identical results.
        string genre = genreJoined ?? semantic.Genre ?? string.Empty;

        return new AudioTagSetterSeedValues(
            Performers: semantic.Performers ?? string.Empty,
            Album: semantic.Album ?? string.Empty,
            Title: semantic.Title ?? string.Empty,
            Comment: _FlattenNewlines(semantic.Comment),
            Track: trackNumber.ToString(CultureInfo.InvariantCulture),
            Year: year.ToString(CultureInfo.InvariantCulture),
            Genre: genre);
    }

    private static string _FlattenNewlines(string comment)
    {
        // Null and empty both become empty, which keeps the never-null field contract.
        if (string.IsNullOrEmpty(comment))
        {
            return string.Empty;
        }

        // "\r\n" is replaced first so a Windows line break becomes one space, not two. For
        // example, "a\r\nb" becomes "a b".
        return comment
            .Replace("\r\n", " ", StringComparison.Ordinal)
            .Replace('\r', ' ')
            .Replace('\n', ' ');
    }
}
