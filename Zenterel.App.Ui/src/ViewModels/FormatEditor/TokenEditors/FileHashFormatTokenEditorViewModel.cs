/*
 * Edits a checksum token made of an algorithm, a truncation length and a letter case. The
 * constructor parses comma-separated args, and the generated Algorithm change hook keeps MaxLength
 * and Length consistent. BuildInnerText writes the shortest text that still states every
 * non-default choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Zenterel.Metadata.Hash;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>
/// Checksum token: algorithm + optional truncation length + lower/upper.
/// </summary>
internal sealed partial class FileHashFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    /// <summary>
    /// Matching ignores case, and an unknown keyword resolves to the first choice, md5.
    /// </summary>
    private static FormatTokenChoice _ResolveAlgorithm(string algoArg) =>
        AlgorithmChoices.FirstOrDefault(c =>
            string.Equals(c.Value, algoArg, StringComparison.OrdinalIgnoreCase)) ?? AlgorithmChoices[0];

    private static FormatTokenChoice _ResolveCase(string caseArg) =>
        CaseChoices.FirstOrDefault(c =>
            string.Equals(c.Value, caseArg, StringComparison.OrdinalIgnoreCase)) ?? CaseChoices[0];

    private static int _HexLengthForKeyword(string algoKeyword)
    {
        // An unparseable keyword uses the hex length of the enum's default value.
        if (FileHashAlgorithms.TryParseKeyword(algoKeyword, out var algo))
            return FileHashReader.HexLength(algo);
        return FileHashReader.HexLength(default);
    }

    public FileHashFormatTokenEditorViewModel(string args)
        : base("Checksum", "checksum")
    {
        if (string.IsNullOrWhiteSpace(args))
            return;

        var parts = args.Split(',', StringSplitOptions.TrimEntries);
        // An empty part such as "sha1,,upper" stops parsing, so none of the parts are applied, not
        // even the algorithm.
        if (parts.Any(p => p.Length == 0))
            return;

        // Algorithm is set before Length so that OnAlgorithmChanged has already updated MaxLength
        // before the clamp below reads it.
        Algorithm = _ResolveAlgorithm(parts[0]);

        // A negative or non-numeric length is ignored, zero keeps the full length, and a larger
        // value is capped, so "sha1,9999" gives sha1's full hex length.
        if (parts.Length > 1 && int.TryParse(parts[1], System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out var lenParsed) && lenParsed >= 0)
            Length = lenParsed == 0 ? 0m : Math.Min(lenParsed, (decimal)MaxLength);

        if (parts.Length > 2)
            Case = _ResolveCase(parts[2]);
    }

    public override string BuildInnerText()
    {
        var algo = Algorithm.Value;
        var md5 = string.Equals(algo, "md5", StringComparison.OrdinalIgnoreCase);
        var hexLen = _HexLengthForKeyword(algo);
        var specLen = Math.Max(0, (int)Length);
        // A length of zero, or one at least as long as the full hex string, means the hash is not
        // truncated.
        var lengthTrivial = specLen == 0 || specLen >= hexLen;
        var isLower = string.Equals(
            Case.Value,
            "lower",
            StringComparison.OrdinalIgnoreCase);

        // The defaults collapse to the bare name, so "md5,0,lower" becomes "checksum".
        if (md5 && lengthTrivial && isLower)
            return CanonicalName;

        if (isLower)
        {
            if (lengthTrivial)
                return $"{CanonicalName}:{algo}";
            // Lower case omits the case part, so sha256 truncated to 8 becomes
            // "checksum:sha256,8".
            return $"{CanonicalName}:{algo}," + NamedFormatOptionsBuilder.FormatInt(specLen);
        }

        // Upper case needs all three positions, so an untruncated length is written as "0", as in
        // "checksum:crc32,0,upper".
        var lenStr = lengthTrivial ? "0" : NamedFormatOptionsBuilder.FormatInt(specLen);
        return $"{CanonicalName}:{algo},{lenStr},{Case.Value}";
    }

    public static IReadOnlyList<FormatTokenChoice> AlgorithmChoices { get; } =
    [
        new("md5", "MD5"),
        new("sha1", "SHA-1"),
        new("sha256", "SHA-256"),
        new("crc32", "CRC-32"),
    ];

    public static IReadOnlyList<FormatTokenChoice> CaseChoices { get; } =
    [
        new("lower", "Lower"),
        new("upper", "Upper"),
    ];

    [ObservableProperty]
    private decimal _length;

    [ObservableProperty] private FormatTokenChoice _algorithm = AlgorithmChoices[0];

    [ObservableProperty]
    private int _maxLength = FileHashReader.HexLength(default);

    [ObservableProperty] private FormatTokenChoice _case = CaseChoices[0];

    partial void OnAlgorithmChanged(FormatTokenChoice value)
    {
        // Switching to an algorithm with a shorter hex length lowers Length to the new MaxLength.
        MaxLength = _HexLengthForKeyword(value.Value);
        if ((int)Length > MaxLength)
            Length = MaxLength;
    }
}
