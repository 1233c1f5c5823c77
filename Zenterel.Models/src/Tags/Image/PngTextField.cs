/*
 * Describes one PNG text field: its lookup key, stored keyword, display label and tooltip.
 */
namespace Zenterel.Models.Tags.Image;

public sealed record PngTextField(string Key, string Keyword, string Label, string Tip);
