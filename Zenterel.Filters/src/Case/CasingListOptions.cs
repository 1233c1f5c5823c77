namespace Zenterel.Filters.Case;

/// <summary>
/// Words whose exact casing wins wherever they occur (matched case-insensitively), and whether each sentence start is
/// upper-cased afterwards.
/// </summary>
public sealed record CasingListOptions(IReadOnlyList<string> Words, bool AlwaysUppercaseSentenceStart);
