/*
 * Produces the current UTC time as text, using the token argument as a format string or a fixed
 * default pattern.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenterel.Filters.Formatting.Tokens.Generators;

/// <summary>
/// Inserts the current UTC timestamp.
/// </summary>
[FormatTokenInfo("Now", "General", "Current UTC time (yyyy-MM-dd_HH-mm-ss, or custom format)", "now")]
internal sealed class NowToken : IFormatToken
{
  public Formatter Compile(string? tokenArgs)
  {
    var format = string.IsNullOrWhiteSpace(tokenArgs) ? "yyyy-MM-dd_HH-mm-ss" : tokenArgs;
    // UtcNow is read each time the returned formatter runs, not at compile time, so items
    // formatted seconds apart get different text.
    return item => DateTimeOffset.UtcNow.ToString(format, CultureInfo.InvariantCulture);
  }

  // IFormatToken interface
  public IReadOnlyList<string> Names { get; } = ["now"];
}
