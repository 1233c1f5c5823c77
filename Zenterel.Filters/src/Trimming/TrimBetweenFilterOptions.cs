namespace Zenterel.Filters.Trimming;

/// <summary>The inclusive range Trim Between deletes; reversed ends are swapped.</summary>
public sealed record TrimBetweenFilterOptions(Position From, Position To);
