/*
 * Edits a checksum token. The constructor parses comma-separated arguments for algorithm, length
 * and case into bindable properties. Choosing an algorithm resets MaxLength to that algorithm's
 * hex length and clamps Length to it. BuildInnerText writes back the shortest text that keeps the
 * settings, leaving out trailing parts that match the md5, full-length, lower-case defaults.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using Zenterel.Metadata.Hash;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

internal sealed partial class FileHashFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
  public FileHashFormatTokenEditorViewModel(string args)
    : base("Checksum", "checksum")
  {
    if (string.IsNullOrWhiteSpace(args))
      return;

    var segments = args.Split(',', StringSplitOptions.TrimEntries);
    // Any empty segment, as in "md5,,upper", discards the whole argument string and leaves all
    // defaults.
    if (segments.Any(p => p.Length == 0))
      return;

    // Setting Algorithm runs OnAlgorithmChanged first, so MaxLength already fits the parsed
    // algorithm when the length is capped below.
    Algorithm = _ResolveAlgorithm(segments[0]);
    if (segments.Length > 1
      && int.TryParse(segments[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var parsedLength)
      && parsedLength >= 0)
    {
      // Zero means the full hash. Other values are capped, e.g. 99 with a MaxLength of 40 becomes
      // 40.
      Length = parsedLength == 0 ? 0 : Math.Min(parsedLength, MaxLength);
    }

    if (segments.Length > 2)
      Case = _ResolveCase(segments[2]);
  }

  public override string BuildInnerText()
  {
    var isMd5 = string.Equals(Algorithm.Value, "md5", StringComparison.OrdinalIgnoreCase);
    var algoHexLen = _HexLengthForKeyword(Algorithm.Value);
    var length = Math.Max(0, (int)Length);
    // A length of 0, or one at least the full hex length, is treated as the full hash.
    var lengthIsAll = length == 0 || length >= algoHexLen;
    var caseIsLower = string.Equals(Case.Value, "lower", StringComparison.OrdinalIgnoreCase);

    // All defaults collapse to the bare name "checksum".
    if (isMd5 && lengthIsAll && caseIsLower)
      return CanonicalName;

    var algo = Algorithm.Value;
    if (caseIsLower)
    {
      return lengthIsAll
        ? $"{CanonicalName}:{algo}"
        : $"{CanonicalName}:{algo},{NamedFormatOptionsBuilder.FormatInt(length)}";
    }

    // For upper case, a full length is written as "0" so that case stays the third segment, e.g.
    // "checksum:sha256,0,upper".
    var lengthToken = lengthIsAll ? "0" : NamedFormatOptionsBuilder.FormatInt(length);
    return $"{CanonicalName}:{algo},{lengthToken},{Case.Value}";
  }

  private static FormatTokenChoice _ResolveAlgorithm(string algoArg)
  {
    return AlgorithmChoices.FirstOrDefault(c => string.Equals(c.Value, algoArg, StringComparison.OrdinalIgnoreCase))
      ?? AlgorithmChoices[0];
  }

  private static FormatTokenChoice _ResolveCase(string caseArg)
  {
    return CaseChoices.FirstOrDefault(c => string.Equals(c.Value, caseArg, StringComparison.OrdinalIgnoreCase))
      ?? CaseChoices[0];
  }

  private static int _HexLengthForKeyword(string algoKeyword)
  {
    // Keywords that TryParseKeyword rejects fall back to MD5's hex length.
    return FileHashAlgorithms.TryParseKeyword(algoKeyword, out var algorithm)
      ? FileHashReader.HexLength(algorithm)
      : FileHashReader.HexLength(FileHashAlgorithm.Md5);
  }

  public static IReadOnlyList<FormatTokenChoice> AlgorithmChoices { get; } =
  [
    new FormatTokenChoice("md5", "MD5"),
    new FormatTokenChoice("sha1", "SHA-1"),
    new FormatTokenChoice("sha256", "SHA-256"),
    new FormatTokenChoice("crc32", "CRC-32"),
  ];

  public static IReadOnlyList<FormatTokenChoice> CaseChoices { get; } =
  [
    new FormatTokenChoice("lower", "Lower"),
    new FormatTokenChoice("upper", "Upper"),
  ];

  [ObservableProperty]
  private decimal _length;

  [ObservableProperty]
  private FormatTokenChoice _algorithm = AlgorithmChoices[0];

  [ObservableProperty]
  private int _maxLength = FileHashReader.HexLength(FileHashAlgorithm.Md5);

  [ObservableProperty]
  private FormatTokenChoice _case = CaseChoices[0];

  partial void OnAlgorithmChanged(FormatTokenChoice value)
  {
    MaxLength = _HexLengthForKeyword(value.Value);
    if ((int)Length > MaxLength)
      Length = MaxLength;
  }
}
