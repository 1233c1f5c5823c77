using System.Buffers;
using System.Globalization;
using Zenterel.Models.Tags.Image;
using Zenterel.Utils;
using XmpCore;
using XmpCore.Options;

namespace Zenterel.Metadata.Image.Tags;

/// <summary>
/// Reads XMP packets into <see cref="XmpTagBlock"/>, and writes back by patching only the keys that
/// the caller changed. When nothing changed, the packet is written back byte-for-byte; otherwise
/// it is re-serialized by XmpCore, keeping the properties that aren't modeled here.
/// </summary>
public static class XmpPacketIo
{
    /// <summary>
    /// XMP packet size ceiling for JPEG APP1 segments. Only enforced when passed to
    /// <see cref="Apply"/> as its size limit.
    /// </summary>
    public const int MaxJpegXmpPacketBytes = 65504;

    /// <summary>
    /// Parses the tags modeled here out of an XMP packet, keeping the raw packet bytes as-is for
    /// round-trip.
    /// </summary>
    /// <remarks>
    /// A packet that doesn't parse is returned as a raw-only block — keeping <see
    /// cref="XmpTagBlock.RawPacket"/> for round-trip and exposing no modeled fields. A
    /// <paramref name="packet"/> that is empty, or holds nothing but a UTF-8 BOM, throws
    /// <see cref="ArgumentException"/>. A single leading UTF-8 BOM is stripped before parsing.
    /// </remarks>
    public static XmpTagBlock Read(ReadOnlySpan<byte> packet)
    {
        if (packet.IsEmpty)
        {
            throw new ArgumentException("XMP packet is empty.", nameof(packet));
        }

        var trimmed = StripUtf8Bom(packet);

        if (trimmed.IsEmpty)
        {
            throw new ArgumentException("XMP packet is empty.", nameof(packet));
        }

        var raw = trimmed.ToArray();

        IXmpMeta meta;

        try
        {
            meta = XmpMetaFactory.ParseFromBuffer(raw, null);
        }
        catch (XmpException)
        {
            return new XmpTagBlock { RawPacket = raw };
        }

        var block = new XmpTagBlock { RawPacket = raw };

        foreach (var field in XmpTagFields.All)
        {
            block = field.Kind switch
            {
                XmpTagFieldKind.LocalizedText => XmpTagFields.WithText(block, field.Key,
                    _LocalizedOrNull(meta, field.SchemaNs, field.PropertyName)),
                XmpTagFieldKind.UnorderedArray or XmpTagFieldKind.OrderedArray =>
                    XmpTagFields.WithText(block, field.Key,
                        _JoinArray(meta, field.SchemaNs, field.PropertyName)),
                XmpTagFieldKind.DateTaken => XmpTagFields.WithDateTaken(block, field.Key,
                    _ReadCreateDate(meta, field.SchemaNs, field.PropertyName)),
                XmpTagFieldKind.Rating => XmpTagFields.WithRating(block, field.Key,
                    _ReadRatingStars(meta, field.SchemaNs, field.PropertyName)),
                _ => throw new ArgumentOutOfRangeException(nameof(field), field.Kind,
                    "Unrecognized XMP field kind."),
            };
        }

        return block;
    }

    /* Strip one leading "EF BB BF" (UTF-8 BOM) if present. Other byte patterns pass through
     * untouched so a truly invalid sequence still surfaces a real parse error to the caller. */
    private static ReadOnlySpan<byte> StripUtf8Bom(ReadOnlySpan<byte> packet)
    {
        if (packet.Length >= 3
            && packet[0] == 0xEF && packet[1] == 0xBB && packet[2] == 0xBF
        )
        {
            return packet[3..];
        }

        return packet;
    }

    /* Use the "x-default" lang alt only — no enumeration of all other languages. Returns null
     * when the property is absent or its x-default value is empty. */
    private static string? _LocalizedOrNull(IXmpMeta meta, string schemaNs, string name)
    {
        if (!meta.DoesPropertyExist(schemaNs, name)) return null;

        try
        {
            return meta.GetLocalizedText(schemaNs, name, null, "x-default")?.Value.TrimmedOrNull();
        }
        catch (XmpException)
        {
            return null;
        }
    }

    /* Walk every array item in the property and join the non-empty ones. Returns null when the
     * property is absent or every item is empty. */
    private static string? _JoinArray(IXmpMeta meta, string schemaNs, string name)
    {
        if (!meta.DoesPropertyExist(schemaNs, name)) return null;

        int count;

        try
        {
            count = meta.CountArrayItems(schemaNs, name);
        }
        catch (XmpException)
        {
            return null;
        }

        if (count <= 0) return null;

        var items = new List<string>(count);

        for (var i = 1; i <= count; i++)
        {
            var item = meta.GetArrayItem(schemaNs, name, i)?.Value.TrimmedOrNull();

            if (item is not null) items.Add(item);
        }

        return DelimitedText.JoinOrNull(items);
    }

    /* Invariant-parsed, RoundtripKind, DateTime-kind coerced to Unspecified: any timezone offset
     * in the serialized value is discarded rather than converted. */
    private static DateTime? _ReadCreateDate(IXmpMeta meta, string schemaNs, string name)
    {
        if (!meta.DoesPropertyExist(schemaNs, name)) return null;

        string? serialized;

        try
        {
            serialized = meta.GetPropertyString(schemaNs, name).TrimmedOrNull();
        }
        catch (XmpException)
        {
            return null;
        }

        return serialized is not null
            && DateTimeOffset.TryParse(serialized, CultureInfo.InvariantCulture,
                   DateTimeStyles.RoundtripKind, out var dto)
                ? DateTime.SpecifyKind(dto.DateTime, DateTimeKind.Unspecified)
                : null;
    }

    /// <summary>
    /// Stars from canonical or Microsoft Photo Rating/RatingPercent, preferring existing 1–5 stars.
    /// </summary>
    private static int? _ReadRatingStars(IXmpMeta meta, string schemaNs, string name)
    {
        var canonical = _ReadRating(meta, schemaNs, name);

        if (canonical is > 0) return canonical;

        const string ns = "http://ns.microsoft.com/photo/1.0/";
        var photo = _ReadRating(meta, ns, "Rating") ?? _ReadRating(meta, ns, "RatingPercent");

        return photo is null ? null : WindowsPhotoRating.FromStored(photo.Value);
    }

    /* Null when the property is absent or isn't an integer. */
    private static int? _ReadRating(IXmpMeta meta, string schemaNs, string name)
    {
        if (!meta.DoesPropertyExist(schemaNs, name)) return null;

        try
        {
            return meta.GetPropertyInteger(schemaNs, name);
        }
        catch (XmpException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the packet to write for <paramref name="preview"/>. When it equals
    /// <paramref name="original"/>, the original <see cref="XmpTagBlock.RawPacket"/> is returned
    /// unchanged (or null if there is none); otherwise the original packet (or a new one) gets each
    /// modeled field that changed patched and is re-serialized. Returns null when
    /// <paramref name="preview"/> is null.
    /// </summary>
    /// <remarks>
    /// <paramref name="maxPacketBytes"/> is the carrier's size ceiling (JPEG APP1 →
    /// <see cref="MaxJpegXmpPacketBytes"/>); pass null to skip the check.
    /// </remarks>
    public static byte[]? Apply(XmpTagBlock? original, XmpTagBlock? preview, int? maxPacketBytes = null)
    {
        /* Structural equality, not reference; reference equality short-circuits first. A block
           with no packet has nothing to write back. */
        if (ReferenceEquals(original, preview) || original is not null && preview is not null && original == preview)
        {
            var existingPacket = original?.RawPacket;

            if (existingPacket is not { Length: > 0 })
            {
                return null;
            }

            return existingPacket;
        }

        if (preview is null)
        {
            return null;
        }

        /* An existing packet that doesn't parse is a caller bug, not a recoverable decode — wrap
         * it so XmpException itself isn't what propagates. */
        IXmpMeta meta;

        var originalPacket = original?.RawPacket;

        if (originalPacket is { Length: > 0 })
        {
            try
            {
                meta = XmpMetaFactory.ParseFromBuffer(originalPacket);
            }
            catch (XmpException exception)
            {
                throw new
                    InvalidOperationException(
                        "Cannot write XMP because the existing packet does not parse.", exception);
            }
        }
        else
        {
            meta = XmpMetaFactory.Create();
        }

        foreach (var field in XmpTagFields.All)
        {
            switch (field.Kind)
            {
                case XmpTagFieldKind.LocalizedText:
                {
                    _PatchLocalized(meta, field.SchemaNs, field.PropertyName,
                            original is null ? null : XmpTagFields.GetText(original, field.Key),
                            XmpTagFields.GetText(preview, field.Key)
                    );
                    break;
                }
                case XmpTagFieldKind.UnorderedArray or XmpTagFieldKind.OrderedArray:
                {
                    _PatchArray(meta, field.SchemaNs, field.PropertyName,
                            original is null ? null : XmpTagFields.GetText(original, field.Key),
                            XmpTagFields.GetText(preview, field.Key), isOrdered: field.Kind == XmpTagFieldKind.OrderedArray
                    );
                    break;
                }
                case XmpTagFieldKind.DateTaken:
                {
                    _PatchCreateDate(meta, field.SchemaNs, field.PropertyName, original?.DateTaken, preview.DateTaken);
                    break;
                }
                case XmpTagFieldKind.Rating:
                {
                    _PatchRating(meta, field.SchemaNs, field.PropertyName, original?.Rating, preview.Rating);
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException(nameof(field), field.Kind,
                        "Unrecognized XMP field kind.");
                }
            }
        }

        /* The returned packet carries no UTF-8 BOM. */
        var packet = StripUtf8Bom(XmpMetaFactory.SerializeToBuffer(meta, new SerializeOptions())).ToArray();

        if (maxPacketBytes is { } maxPacket && packet.Length > maxPacket)
        {
            throw new InvalidOperationException(
                $"XMP packet is {packet.Length} bytes; JPEG allows at most {maxPacket} bytes."
            );
        }

        return packet;
    }

    private static void _PatchLocalized(IXmpMeta meta, string schemaNs, string name, string? original,
        string? preview)
    {
        if (string.Equals(original, preview, StringComparison.Ordinal))
        {
            return;
        }

        if (preview is null)
        {
            meta.DeleteProperty(schemaNs, name);

            return;
        }

        /* "x-default", matching Read's GetLocalizedText. */
        meta.SetLocalizedText(schemaNs, name, null, "x-default", preview);
    }

    private static void _PatchArray(IXmpMeta meta, string schemaNs, string name, string? original,
        string? preview, bool isOrdered)
    {
        if (DelimitedText.SameList(original, preview))
        {
            return;
        }

        if (meta.DoesPropertyExist(schemaNs, name))
        {
            meta.DeleteProperty(schemaNs, name);
        }

        var options = new PropertyOptions { IsArray = true, IsArrayOrdered = isOrdered };

        foreach (var value in DelimitedText.Split(preview))
        {
            meta.AppendArrayItem(schemaNs, name, options, value, null);
        }
    }

    /* A single typed property; any existing value is replaced outright. */
    private static void _PatchCreateDate(IXmpMeta meta, string schemaNs, string name, DateTime? original,
        DateTime? preview)
    {
        if (original == preview)
        {
            return;
        }

        if (preview is null)
        {
            meta.DeleteProperty(schemaNs, name);

            return;
        }

        /* Written without offset or fractional seconds. */
        meta.SetProperty(schemaNs, name, preview.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
    }

    private static void _PatchRating(IXmpMeta meta, string schemaNs, string name, int? original, int? preview)
    {
        if (original == preview)
        {
            /* The value is unchanged, but the Microsoft Photo mirror may still be out of sync. */
            if (preview is > 0)
            {
                _SyncMicrosoftPhotoRating(meta, preview);
            }

            return;
        }

        if (preview is null or 0)
        {
            meta.DeleteProperty(schemaNs, name);
            _SyncMicrosoftPhotoRating(meta, null);

            return;
        }

        meta.SetPropertyInteger(schemaNs, name, preview.Value);

        _SyncMicrosoftPhotoRating(meta, preview);
    }

    /*
     * Mirror star ratings into the Microsoft Photo Rating/RatingPercent pair; 0 or no rating
     * removes both.
     */
    private static void _SyncMicrosoftPhotoRating(IXmpMeta meta, int? stars)
    {
        const string namespaceUri = "http://ns.microsoft.com/photo/1.0/";

        XmpMetaFactory.SchemaRegistry.RegisterNamespace(namespaceUri, "MicrosoftPhoto");

        if (stars is null or 0)
        {
            if (meta.DoesPropertyExist(namespaceUri, "Rating"))
            {
                meta.DeleteProperty(namespaceUri, "Rating");
            }

            if (meta.DoesPropertyExist(namespaceUri, "RatingPercent"))
            {
                meta.DeleteProperty(namespaceUri, "RatingPercent");
            }

            return;
        }

        var stored = WindowsPhotoRating.ToStored(stars.Value);

        meta.SetPropertyInteger(namespaceUri, "Rating", stored);
        meta.SetPropertyInteger(namespaceUri, "RatingPercent", stored);
    }
}
