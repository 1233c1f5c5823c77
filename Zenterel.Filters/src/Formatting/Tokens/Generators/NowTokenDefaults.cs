namespace Zenterel.Filters.Formatting.Tokens.Generators;

/// <summary>Default <see cref="System.DateTime.ToString(string, System.IFormatProvider?)"/> pattern when <c>{now(...)}</c> omits a format.</summary>
public static class NowTokenDefaults
{
    /// <summary>
    /// It uses hyphens and an underscore rather than colons, so the expanded text is valid in
    /// Windows file names.
    /// </summary>
    public const string Format = "yyyy-MM-dd_HH-mm-ss";
}
