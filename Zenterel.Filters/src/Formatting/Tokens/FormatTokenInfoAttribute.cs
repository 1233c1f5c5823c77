namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>
/// Allows one per class and is not inherited, so each concrete token class must declare its own
/// catalog entry.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public sealed class FormatTokenInfoAttribute : Attribute
{
    /// <param name="displayName">Canonical alias string.</param>
    /// <param name="group">Token browser category (Mp3tag-style bucket name).</param>
    /// <param name="shortDescription">One-liner for catalogs and UI tooltips.</param>
    /// <param name="initial">Example literal showing the output of <see cref="DisplayName"/> alone.</param>
    public FormatTokenInfoAttribute(
        string? displayName,
        string? group,
        string? shortDescription,
        string? initial)
    {
        DisplayName = displayName;
        Group = group;
        ShortDescription = shortDescription;
        Initial = initial;
    }

    /// <summary>
    /// Shorthand for tokens that have no browser group. Group stays null. <paramref name="displayName"/> is the display label; null parts
    /// fall back to the token's catalog label, tip and canonical name.
    /// </summary>
    public FormatTokenInfoAttribute(string? displayName = null, string? Description = null, string? DefaultUsage = null)
        : this(displayName, group: null, Description, DefaultUsage)
    {
    }

    public string? DisplayName { get; }
    public string? Group { get; }

    public string? ShortDescription { get; }

    public string? Initial { get; }
}
