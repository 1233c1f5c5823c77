using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Zenterel.Models.Tags.Image
{
    /// <summary>
    /// One XMP tag exposed in the Tag Panel, bridging a stable key to its
    /// defining XMP namespace and property name, with the label and tip
    /// shown for it.
    /// </summary>
    public sealed record XmpTagField(
        string Key,
        string SchemaNs,
        string PropertyName,
        XmpTagFieldKind Kind,
        string Label,
        string Tip);

    /// <summary>
    /// Catalog of the XMP tags exposed in the Tag Panel, mirroring
    /// <see cref="PngTextFields" />.
    /// </summary>
    public static partial class XmpTagFields
    {
        /// <summary>
        /// These must stay constants, because XmpPropertyPrefix switches on them as case labels.
        /// </summary>
        public const string DublinCoreNs = "http://purl.org/dc/elements/1.1/";
        public const string XmpNs = "http://ns.adobe.com/xap/1.0/";

        /// <summary>
        /// Each key equals its constant's name, so a key like "DateTaken" differs from the label
        /// "Date Taken".
        /// </summary>
        public const string Title = nameof(Title);
        public const string Creator = nameof(Creator);
        public const string Keywords = nameof(Keywords);
        public const string Comment = nameof(Comment);
        public const string Copyright = nameof(Copyright);
        public const string DateTaken = nameof(DateTaken);
        public const string Rating = nameof(Rating);

        /// <summary>The catalog of XMP fields surfaced in the Tag Panel.</summary>
        public static System.Collections.Generic.IReadOnlyList<XmpTagField> All { get; } =
        [
            new XmpTagField(
                Title, XmpTagFields.DublinCoreNs, "title", XmpTagFieldKind.LocalizedText,
                "Title", "Read and write on JPEG and PNG. XMP Title. Explorer shows this as Title (ahead of Windows Title)."),
            new XmpTagField(
                Creator, XmpTagFields.DublinCoreNs, "creator", XmpTagFieldKind.OrderedArray,
                "Creator", "Read and write on JPEG and PNG. XMP Creator. Explorer shows this as Authors."),
            new XmpTagField(
                Keywords, XmpTagFields.DublinCoreNs, "subject", XmpTagFieldKind.UnorderedArray,
                "Keywords", "Read and write on JPEG and PNG. XMP Keywords, separated with ;."),
            new XmpTagField(
                Comment, XmpTagFields.DublinCoreNs, "description", XmpTagFieldKind.LocalizedText,
                "Comment", "Read and write on JPEG and PNG. XMP Comment (photo description)."),
            new XmpTagField(
                Copyright, XmpTagFields.DublinCoreNs, "rights", XmpTagFieldKind.LocalizedText,
                "Copyright", "Read and write on JPEG and PNG. XMP Copyright."),
            new XmpTagField(
                DateTaken, XmpTagFields.XmpNs, "CreateDate", XmpTagFieldKind.DateTaken,
                "Date Taken", "Read and write on JPEG and PNG. XMP Date Taken (CreateDate). Use yyyy-MM-dd HH:mm:ss or ISO 8601."),
            new XmpTagField(
                Rating, XmpTagFields.XmpNs, "Rating", XmpTagFieldKind.Rating,
                "Rating", "Read and write on JPEG and PNG. XMP Rating, stars 0-5. Empty or 0 clears."),
        ];

        /// <summary>
        /// ToDictionary throws while the type initializes if two catalog entries share a key.
        /// Lookups are case-sensitive, so "title" is not found.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, XmpTagField> KeyToField =
            All.ToDictionary(field => field.Key, StringComparer.Ordinal);

        /// <summary>Looks up a catalog entry by its key.</summary>
        public static bool TryGet(string key, [NotNullWhen(true)] out XmpTagField? field) =>
            KeyToField.TryGetValue(key, out field);

        /// <summary>True when the block has no XMP packet at all and no modeled field.</summary>
        public static bool IsEmpty(XmpTagBlock block)
        {
            ArgumentNullException.ThrowIfNull(block);
            // An empty block needs both an empty raw packet and no set catalog field, so a packet
            // that holds only unmodeled properties is not empty.
            return block.RawPacket.Length == 0 && ModeledFieldsAreEmpty(block);
        }

        /// <summary>
        /// True when no catalog field is set, regardless of whether the block
        /// has a raw packet.
        /// </summary>
        public static bool ModeledFieldsAreEmpty(XmpTagBlock block)
        {
            ArgumentNullException.ThrowIfNull(block);

            // This stops at the first set field.
            foreach (var field in All)
            {
                if (IsSet(block, field))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads a <see cref="XmpTagFieldKind.LocalizedText"/>,
        /// <see cref="XmpTagFieldKind.OrderedArray"/> or
        /// <see cref="XmpTagFieldKind.UnorderedArray"/> field's text value,
        /// or <c>null</c> if absent.
        /// </summary>
        public static string? GetText(XmpTagBlock block, string key)
        {
            ArgumentNullException.ThrowIfNull(block);

            // This rejects unknown keys and the DateTaken and Rating keys, so the switch default
            // below is hit only by a text-kind catalog entry that has no arm.
            if ((!TryGet(key, out var field)
                 || field.Kind is XmpTagFieldKind.DateTaken or XmpTagFieldKind.Rating))
            {
                throw new ArgumentException($"Unrecognized XMP field '{key}'.", nameof(key));
            }

            // Every text-kind key in All needs an arm here and in WithText, or reading it throws.
            return key switch
            {
                Title => block.Title,
                Creator => block.Creator,
                Keywords => block.Keywords,
                Comment => block.Comment,
                Copyright => block.Copyright,
                _ => throw new ArgumentException($"Unrecognized XMP field '{key}'.", nameof(key))
            };
        }

        /// <summary>
        /// Reads a <see cref="XmpTagFieldKind.DateTaken"/> field's parsed
        /// value, or <c>null</c> if absent.
        /// </summary>
        public static DateTime? GetDateTaken(XmpTagBlock block, string key)
        {
            ArgumentNullException.ThrowIfNull(block);
            // The key is only validated, and the value always comes from the block's single
            // DateTaken property.
            RequireKind(key, XmpTagFieldKind.DateTaken);
            return block.DateTaken;
        }

        /// <summary>
        /// Reads a <see cref="XmpTagFieldKind.Rating"/> field's value
        /// (0-5), or <c>null</c> if absent.
        /// </summary>
        public static int? GetRating(XmpTagBlock block, string key)
        {
            ArgumentNullException.ThrowIfNull(block);
            RequireKind(key, XmpTagFieldKind.Rating);
            return block.Rating;
        }

        /// <summary>
        /// Returns a copy of <paramref name="block"/> with a text field
        /// set to the given text.
        /// </summary>
        public static XmpTagBlock WithText(XmpTagBlock block, string key, string? text)
        {
            ArgumentNullException.ThrowIfNull(block);

            if ((!TryGet(key, out var field)
                 || field.Kind is XmpTagFieldKind.DateTaken or XmpTagFieldKind.Rating))
            {
                throw new ArgumentException($"Unrecognized XMP field '{key}'.", nameof(key));
            }

            // The other fields carry over unchanged. A null text leaves the field absent, as
            // GetText reports it.
            return new XmpTagBlock
            {
                RawPacket = block.RawPacket.ToArray(),
                Title = key == Title ? text : block.Title,
                Creator = key == Creator ? text : block.Creator,
                Keywords = key == Keywords ? text : block.Keywords,
                Comment = key == Comment ? text : block.Comment,
                Copyright = key == Copyright ? text : block.Copyright,
                DateTaken = block.DateTaken,
                Rating = block.Rating
            };
        }

        /// <summary>
        /// Returns a copy of <paramref name="block"/> with a
        /// "DateTaken" field set to the given value.
        /// </summary>
        public static XmpTagBlock WithDateTaken(XmpTagBlock block, string key, DateTime? value)
        {
            ArgumentNullException.ThrowIfNull(block);
            RequireKind(key, XmpTagFieldKind.DateTaken);

            return new XmpTagBlock
            {
                RawPacket = block.RawPacket.ToArray(),
                Title = block.Title,
                Creator = block.Creator,
                Keywords = block.Keywords,
                Comment = block.Comment,
                Copyright = block.Copyright,
                DateTaken = value,
                Rating = block.Rating
            };
        }

        /// <summary>
        /// Returns a copy of <paramref name="block"/> with a
        /// "Rating" field set to the given value (0-5) or cleared.
        /// </summary>
        public static XmpTagBlock WithRating(XmpTagBlock block, string key, int? value)
        {
            ArgumentNullException.ThrowIfNull(block);
            RequireKind(key, XmpTagFieldKind.Rating);

            return new XmpTagBlock
            {
                RawPacket = block.RawPacket.ToArray(),
                Title = block.Title,
                Creator = block.Creator,
                Keywords = block.Keywords,
                Comment = block.Comment,
                Copyright = block.Copyright,
                DateTaken = block.DateTaken,
                Rating = value
            };
        }

        /// <summary>
        /// Every field key whose value differs, field by field, between
        /// <paramref name="original"/> and <paramref name="preview"/>.
        /// </summary>
        public static IReadOnlyList<string> DifferingKeys(
            XmpTagBlock original,
            XmpTagBlock preview)
        {
            ArgumentNullException.ThrowIfNull(original);
            ArgumentNullException.ThrowIfNull(preview);

            var differing = new List<string>();
            // The keys come out in catalog order, not in the order they changed.
            foreach (var field in All)
            {
                if (ValuesDiffer(original, preview, field))
                {
                    differing.Add(field.Key);
                }
            }

            return differing;
        }

        /// <summary>True when <paramref name="field"/> reads differently between the two blocks.</summary>
        public static bool ValuesDiffer(XmpTagBlock original, XmpTagBlock preview, XmpTagField field)
        {
            ArgumentNullException.ThrowIfNull(original);
            ArgumentNullException.ThrowIfNull(preview);
            ArgumentNullException.ThrowIfNull(field);

            // A null original date counts as differing only when the preview has a date. A null
            // preview against a set original compares unequal through the nullable operator.
            return field.Kind switch
            {
                XmpTagFieldKind.DateTaken =>
                    GetDateTaken(original, field.Key) is not { } originalDateTaken
                        ? GetDateTaken(preview, field.Key) is not null
                        : GetDateTaken(preview, field.Key) != originalDateTaken,
                XmpTagFieldKind.Rating =>
                    GetRating(original, field.Key) != GetRating(preview, field.Key),
                XmpTagFieldKind.LocalizedText
                    or XmpTagFieldKind.OrderedArray
                    or XmpTagFieldKind.UnorderedArray =>
                    !string.Equals(GetText(original, field.Key), GetText(preview, field.Key), StringComparison.Ordinal),
                _ => throw new ArgumentOutOfRangeException(nameof(field), field.Kind, "Unrecognized XMP field kind.")
            };
        }

        /// <summary>
        /// The field's value rendered as the string used for filtering
        /// (<see cref="ImageTagFieldText.FormatDateTaken" />/<see cref="ImageTagFieldText.FormatRating" />
        /// for typed fields, the plain text otherwise).
        /// </summary>
        public static string FormatFilterString(XmpTagBlock block, XmpTagField field)
        {
            ArgumentNullException.ThrowIfNull(block);
            ArgumentNullException.ThrowIfNull(field);

            return field.Kind switch
            {
                XmpTagFieldKind.DateTaken =>
                    ImageTagFieldText.FormatDateTaken(GetDateTaken(block, field.Key)),
                XmpTagFieldKind.Rating =>
                    ImageTagFieldText.FormatRating(GetRating(block, field.Key)),
                XmpTagFieldKind.LocalizedText or XmpTagFieldKind.OrderedArray or XmpTagFieldKind.UnorderedArray =>
                    GetText(block, field.Key) ?? string.Empty,
                _ => throw new ArgumentOutOfRangeException(nameof(field), field.Kind, "Unrecognized XMP field kind.")
            };
        }

        /// <summary>
        /// Maps an XMP property path (e.g. <c>dc:title</c> or
        /// <c>xmp:Rating</c>) back to the catalog <c>Key</c> it belongs to.
        /// Returns false for a property path that no catalog field owns.
        /// </summary>
        public static bool TryGetKeyFromXmpPropertyPath(string propertyPath, [NotNullWhen(true)] out string? key)
        {
            // Null, empty or whitespace paths throw instead of returning false.
            ArgumentException.ThrowIfNullOrWhiteSpace(propertyPath);

            // The first catalog entry whose prefix matches wins. The prefixes are distinct because
            // each pairs a namespace with a different property name.
            foreach (var field in All)
            {
                var prefix = XmpPropertyPrefix(field);
                // A path matches when it equals the prefix or continues with "[" or "/", so
                // "dc:subject[2]" and "dc:title/x" both match, while "dc:titles" does not, even
                // though it starts with "dc:title".
                if (propertyPath.Equals(prefix, StringComparison.Ordinal)
                    || propertyPath.StartsWith(prefix + "[", StringComparison.Ordinal)
                    || propertyPath.StartsWith(prefix + "/", StringComparison.Ordinal))
                {
                    key = field.Key;
                    return true;
                }
            }

            // This is checked only after no catalog prefix matched, and any path that
            // WindowsPhotoRating recognizes is reported as Rating.
            if (WindowsPhotoRating.IsXmpPropertyPath(propertyPath))
            {
                key = Rating;
                return true;
            }

            key = null;
            return false;
        }

        private static void RequireKind(string key, XmpTagFieldKind kind)
        {
            // An unknown key and a key of the wrong kind raise the same error, so Rating passed to
            // GetDateTaken is reported as unrecognized.
            if (!TryGet(key, out var field) || field.Kind != kind)
            {
                throw new ArgumentException($"Unrecognized XMP field '{key}'.", nameof(key));
            }
        }

        /// <summary>
        /// Only the Dublin Core and XMP namespaces have a prefix, so a catalog entry in any other
        /// namespace throws here when paths are mapped.
        /// </summary>
        private static string XmpPropertyPrefix(XmpTagField field) =>
            field.SchemaNs switch
            {
                DublinCoreNs => $"dc:{field.PropertyName}",
                XmpNs => $"xmp:{field.PropertyName}",
                _ => throw new UnreachableException($"Unexpected XMP schema '{field.SchemaNs}'.")
            };
    }
}
