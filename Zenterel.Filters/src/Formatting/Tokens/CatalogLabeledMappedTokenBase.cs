/*
 * Holds a bare token's fixed metadata (aliases, catalog label and tip, rename-list group and
 * property key) and compiles the token into a Formatter that calls the subclass's Format for each
 * item.
 */
using Zenterel.Models.Rename;

namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>Shared <see cref="IFormatToken"/> metadata and compile for fixed-alias tokens (bare <c>%name%</c>).</summary>
internal abstract class CatalogLabeledMappedTokenBase : IFormatToken, IRenameListMappedFormatToken, ICatalogLabeledFormatToken
{
    private readonly string _renameListGroupId;

    protected CatalogLabeledMappedTokenBase(
        IReadOnlyList<string> names,
        string catalogLabel,
        string catalogTip,
        string renameListGroupId,
        string renameListPropertyKey)
    {
        _renameListGroupId = renameListGroupId;
        Names = names;
        CatalogLabel = catalogLabel;
        CatalogTip = catalogTip;
        RenameListPropertyKey = renameListPropertyKey;
    }

    public IReadOnlyList<string> Names { get; }

    public string CatalogLabel { get; }

    public string CatalogTip { get; }

    protected string RenameListPropertyKey { get; }

    /// <summary>
    /// Always returns true, because every token of this kind maps to exactly the group and property
    /// key passed to the constructor.
    /// </summary>
    public bool TryGetFixedField(out string groupId, out string propertyKey)
    {
        groupId = _renameListGroupId;
        propertyKey = RenameListPropertyKey;
        return true;
    }

    /// <summary>
    /// Passes the argument text and the token's display name to RequireNoArgument before wrapping
    /// Format as the Formatter. Derived classes may override this to accept arguments.
    /// </summary>
    public virtual Formatter Compile(string tokenArgs)
    {
        FormatOptionsParsing.RequireNoArgument(tokenArgs, FormatOptionsParsing.TokenDisplayName(this));
        return new Formatter(Format);
    }

    protected abstract string Format(RenameItem item);
}
