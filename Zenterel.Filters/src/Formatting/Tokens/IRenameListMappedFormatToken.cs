
namespace Zenterel.Filters.Formatting.Tokens;

/// <summary>
/// Format tokens that correspond to a field slot in <see cref="RenameListOptions"/>.
/// </summary>
internal interface IRenameListMappedFormatToken
{
    /// <summary>Returns the target field's group id and property key when the token is bound to a fixed field.</summary>
    bool TryGetFixedField(out string groupId, out string propertyKey);
}
