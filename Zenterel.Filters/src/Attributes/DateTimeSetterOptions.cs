/*
 * JSON settings for DateTimeSetterFilter: the timestamp field to change, plus a flag and a
 * template string for the date and for the time.
 */
using Zenterel.Models.Media;
using System.Text.Json.Serialization;

namespace Zenterel.Filters.Attributes;

public sealed record DateTimeSetterOptions(
    [property: JsonPropertyName("timestampField")]
    TimestampField TimestampField,
    [property: JsonPropertyName("setDate")]
    bool SetDate,
    [property: JsonPropertyName("date")]
    string Date,
    [property: JsonPropertyName("setTime")]
    bool SetTime,
    [property: JsonPropertyName("time")]
    string Time);
