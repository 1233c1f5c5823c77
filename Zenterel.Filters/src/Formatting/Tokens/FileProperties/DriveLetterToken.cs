using System;
using System.Collections.Generic;
using System.IO;

namespace Zenterel.Filters.Formatting.Tokens.FileProperties;

/// <summary>
/// Returns the drive letter for the item's directory root.
/// </summary>
[FormatTokenInfo("Drive Letter", "File Properties", "Use the drive letter on which the file is located", "drive-letter")]
internal sealed class DriveLetterToken() : IFormatToken
{
  public Formatter Compile(string? tokenArgs)
  {
    FormatOptionsParsing.RequireNoArgument(tokenArgs, FormatOptionsParsing.TokenDisplayName(this));
    return item =>
    {
      // A relative or empty directory gives an empty root, which returns an empty string.
      var root = Path.GetPathRoot(item.Original.DirectoryPath) ?? string.Empty;
      if (root.Length == 0) return string.Empty;
      // UNC root: no drive letter.
      if (root.StartsWith(@"\\", StringComparison.Ordinal)) return string.Empty;
      // The letter is upper-cased, so a root of "c:\" gives "C".
      return char.ToUpperInvariant(root[0]).ToString();
    };
  }

  // IFormatToken interface
  public IReadOnlyList<string> Names { get; } = ["drive-letter"];
}
