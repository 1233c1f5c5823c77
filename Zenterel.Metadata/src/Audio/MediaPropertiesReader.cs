using System.Diagnostics;

using Zenterel.Models.Media;
using Zenterel.Utils;

using TagLib;
using Mpeg = TagLib.Mpeg;
using Mpeg4 = TagLib.Mpeg4;

namespace Zenterel.Metadata.Audio;

/// <summary>
/// Maps TagLib# Properties / File fields into the consumer
/// <see cref="MediaProperties"/> record.
/// </summary>
/// <remarks>
/// Reads the format-independent subset TagLib# exposes (MIME type, duration,
/// media types, description, audio and video properties), the MPEG-4 movie header
/// dates for MPEG-4 files, and MPEG audio header details when an MPEG audio codec is present.
/// </remarks>
public static class MediaPropertiesReader
{
    /// <summary>
    /// Reads audio / media consumer-grade properties from an existing local file.
    /// </summary>
    /// <param name="absolutePath">A rooted path to an existing audio / media file.</param>
    /// <returns>The mapped record; fields default to their type defaults when TagLib# surfaces no value.</returns>
    public static MediaProperties Read(string absolutePath)
    {
        using TagLib.File file = TagLibFileAccess.OpenExisting(absolutePath);

        // The using disposes the file only after ReadFrom has built the record.
        return ReadFrom(file);
    }

    internal static MediaProperties ReadFrom(TagLib.File file)
    {
        ArgumentNullException.ThrowIfNull(file);

        // Dates are read before the Properties check, so MPEG-4 movie dates survive even when
        // TagLib# gives no Properties.
        var (created, modified) = _TryReadMpeg4MovieDates(file);
        TagLib.Properties tagLibProperties = file.Properties;

        // Without Properties, only MIME type, corruption flag and dates are set, and every other
        // field keeps its type default.
        if (tagLibProperties == null)
        {
            return new MediaProperties
            {
                MimeType = file.MimeType.TrimmedOrNull(),
                PossiblyCorrupt = file.PossiblyCorrupt,
                Created = created,
                Modified = modified,
            };
        }

        TagLib.MediaTypes mediaTypes = tagLibProperties.MediaTypes;
        string mediaTypesString = null;

        // None maps to null rather than the text "None". Combined flags format as a list, for
        // example "Audio, Video".
        if (mediaTypes is not TagLib.MediaTypes.None)
        {
            mediaTypesString = mediaTypes.ToString();
        }

        return new MediaProperties
        {
            MimeType = file.MimeType.TrimmedOrNull(),
            PossiblyCorrupt = file.PossiblyCorrupt,
            Duration = tagLibProperties.Duration,
            MediaTypes = mediaTypesString,
            Description = tagLibProperties.Description.TrimmedOrNull(),
            AudioBitrate = tagLibProperties.AudioBitrate,
            AudioSampleRate = tagLibProperties.AudioSampleRate,
            BitsPerSample = tagLibProperties.BitsPerSample,
            AudioChannels = tagLibProperties.AudioChannels,
            VideoWidth = tagLibProperties.VideoWidth,
            VideoHeight = tagLibProperties.VideoHeight,
            Created = created,
            Modified = modified,
            Mp3 = _TryMapMp3(tagLibProperties),
        };
    }

    // Created/Modified come only from the MPEG-4 movie header (mvhd) of MPEG-4 files;
    // every other file yields no dates.
    private static (DateTime? Created, DateTime? Modified) _TryReadMpeg4MovieDates(TagLib.File file)
    {
        if (file is not Mpeg4.File)
        {
            return (null, null);
        }

        // Parses the box tree again through the already-open file to reach the mvhd box.
        Mpeg4.FileParser parser = new(file);
        parser.ParseTagAndProperties();

        Mpeg4.IsoMovieHeaderBox movieHeader = parser.MovieHeaderBox;

        // An MPEG-4 file without a movie header yields no dates.
        if (movieHeader is null)
        {
            return (null, null);
        }

        DateTime? created = _MapMovieHeaderTime(movieHeader.CreationTime);
        DateTime? modified = _MapMovieHeaderTime(movieHeader.ModificationTime);

        return (created, modified);
    }

    // QuickTime epoch anchor.
    private static readonly DateTime QuickTimeEpoch = new(1904, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

    // A movie header time equal to the QuickTime epoch means the time is unset,
    // so it maps to null rather than to a real media date.
    private static DateTime? _MapMovieHeaderTime(DateTime value)
    {
        // DateTime equality compares ticks only, so an epoch value matches whatever Kind it was
        // parsed with.
        return value == QuickTimeEpoch ? null : value;
    }

    private static Mp3AudioProperties _TryMapMp3(TagLib.Properties properties)
    {
        if (properties.Codecs is null)
        {
            return null;
        }

        // Only the first MPEG audio header is mapped; other codecs are skipped, and null is
        // returned when none is found.
        foreach (TagLib.ICodec codec in properties.Codecs)
        {
            if (codec is Mpeg.AudioHeader header)
            {
                // Either a Xing or a VBRI header marks the stream as VBR.
                bool isVbr = header.XingHeader.Present || header.VBRIHeader.Present;

                return new Mp3AudioProperties
                {
                    Bitrate = header.AudioBitrate,
                    IsCopyrighted = header.IsCopyrighted,
                    Duration = header.Duration,
                    IsVbr = isVbr,
                    SampleRate = header.AudioSampleRate,
                    Layer = header.AudioLayer,
                    MpegVersion = _FormatMpegVersion(header.Version),
                    ChannelMode = header.ChannelMode.ToString(),
                    IsOriginal = header.IsOriginal,
                    IsProtected = header.IsProtected,
                };
            }
        }

        return null;
    }

    // Exhaustive switch on the four explicit Mpeg.Version constants — an unexpected
    // value throws UnreachableException as a contract-violation tripwire.
    private static string _FormatMpegVersion(Mpeg.Version version)
    {
        // Unknown yields an empty string rather than null.
        return version switch
        {
            Mpeg.Version.Version1 => "1",
            Mpeg.Version.Version2 => "2",
            Mpeg.Version.Version25 => "2.5",
            Mpeg.Version.Unknown => string.Empty,
            _ => throw new UnreachableException($"Unexpected MPEG version '{version}'."),
        };
    }
}
