using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>
/// Resolves a template token like <c>{index(5,10,2)}</c> against the current
/// <see cref="RenameItem"/> at apply-time. <see cref="Names"/> drives both
/// compile-time token recognition and the catalog rows in the UI.
/// </summary>
internal interface IFormatToken
{
    /// <summary>Token aliases in catalog order.</summary>
    IReadOnlyList<string> Names { get; }

    /// <summary>
    /// Compiles the token into a <see cref="Formatter"/>.
    /// <paramref name="tokenArgs"/> is the raw text inside <c>{name(...)}</c> (empty if none).
    /// </summary>
    Formatter Compile(string tokenArgs);
}
