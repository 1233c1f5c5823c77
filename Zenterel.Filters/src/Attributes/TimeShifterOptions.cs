/*
 * JSON settings with a timestamp field, an integer Amount and a TimeShiftUnit.
 */
using Zenterel.Models.Media;
using System.Text.Json.Serialization;

namespace Zenterel.Filters.Attributes;

public sealed record TimeShifterOptions(
    [property: JsonPropertyName("timestampField")]
    TimestampField TimestampField,
    [property: JsonPropertyName("amount")]
    int Amount,
    [property: JsonPropertyName("unit")]
    TimeShiftUnit Unit);
