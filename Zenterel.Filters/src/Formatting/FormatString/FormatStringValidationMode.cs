namespace Zenterel.Filters.Formatting.FormatString;

/// <summary>
/// When <see cref="FormatStringCompiler.Compile"/>-style validation runs for the Replace/Insert template.
/// </summary>
public enum FormatStringValidationMode
{
    /// <summary>Always parse the string (strict syntax checking).</summary>
    Always,

    /// <summary>Only when the string matches the same conservative heuristic as <see cref="FormatTokenCatalog.LikelyHoldsTokens"/>.</summary>
    WhenLikelyTokens,

    None,
    Lenient,
    Strict,
    FormatStringProperty,
    Optional,
    EmptyStringAllowed,
    Relaxed,
    NameResolutionPreferred,
    Pattern,
    ReplaceList,
    StrictHintForAudioTagSetter
}
