namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>
/// One <c>&lt;name&gt;</c> or <c>&lt;name:args&gt;</c> token found in a format string. <see cref="Start"/> and
/// <see cref="Length"/> cover the whole token including its angle brackets. <see cref="CanonicalName"/> is the
/// catalog's canonical name for an alias, or the written name lower-cased when the catalog does not know it.
/// </summary>
public sealed class FormatTokenSpan(int start, int length, string name, string canonicalName, string? args)
{
    public int Start { get; } = start;

    public int Length { get; } = length;

    /// <summary>The name as written.</summary>
    public string Name { get; } = name;

    public string CanonicalName { get; } = canonicalName;

    /// <summary>Raw text after the first colon; null when the token has no colon.</summary>
    public string? Args { get; } = args;
}
