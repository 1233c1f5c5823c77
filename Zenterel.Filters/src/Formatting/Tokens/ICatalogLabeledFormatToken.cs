namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>
/// First-class token shown in the Replace/Insert <c>...</c> catalog. <see cref="IFormatToken.Names"/> includes synonyms;
/// these properties give a single friendly label and description for that row.
/// </summary>
internal interface ICatalogLabeledFormatToken
{
    /// <summary>
    /// Each catalog row has a single label even when the token has several synonym names.
    /// </summary>
    string CatalogLabel { get; }

    /// <summary>Hover text for the catalog row.</summary>
    string CatalogTip { get; }
}
