using System.Text.Json.Serialization;

namespace Zenterel.Models.Filters;

/// <summary>How many characters the Extract/Trim Left/Right filters keep or remove.</summary>
public sealed record CountFilterOptions([property: JsonPropertyName("count")] int Count);
