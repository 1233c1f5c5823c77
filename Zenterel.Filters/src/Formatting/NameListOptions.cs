using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting;

/// <summary>Options for SortNameList formatter.</summary>
public sealed record NameListOptions(
    IReadOnlyList<string>? Entries = null,
    string Prefix = "",
    string Suffix = "");
