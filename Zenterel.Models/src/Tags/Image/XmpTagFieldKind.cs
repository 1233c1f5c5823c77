/*
 * Lists the value shapes an XMP tag field can hold.
 */
using System.Text.Json.Serialization;

namespace Zenterel.Models.Tags.Image;

public enum XmpTagFieldKind
{
    LocalizedText,
    OrderedArray,
    UnorderedArray,
    DateTaken,
    Rating
}
