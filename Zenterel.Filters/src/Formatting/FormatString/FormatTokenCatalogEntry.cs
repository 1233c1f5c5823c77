using Zenterel.Filters.Formatting.Tokens;

namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>One token row of the catalog: what the picker, the help and the compiler know about a token.</summary>
public sealed class FormatTokenCatalogEntry
{
    internal FormatTokenCatalogEntry(IFormatToken token, string displayName, string groupPath, string description, string initial)
    {
        Token = token;
        DisplayName = displayName;
        GroupPath = groupPath;
        Description = description;
        Initial = initial;
    }

    /// <summary>The first of the token's names, lower-case.</summary>
    public string CanonicalName => Token.Names[0];

    /// <summary>All names the token answers to, canonical first.</summary>
    public IReadOnlyList<string> Names => Token.Names;

    public string DisplayName { get; }

    /// <summary>Picker group path, segments separated by '\' (e.g. <c>File Properties</c>, <c>Image\Exif</c>).</summary>
    public string GroupPath { get; }

    public string Description { get; }

    /// <summary>Inner text the picker inserts between the angle brackets (e.g. <c>exif-datetime:yyyy-MM-dd</c>).</summary>
    public string Initial { get; }

    internal IFormatToken Token { get; }
}
