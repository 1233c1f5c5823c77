/*
 * Supplies the File List's mask defaults: the match-everything mask, four quick-filter categories,
 * and a test of whether a typed mask equals one of them.
 */
namespace Zenterel.App.Ui.Services.FileList;

/// <summary>The File List's default mask and its quick-filter categories.</summary>
public static class FileListMaskPresets
{
    public const string AllFilesMask = "*";

    /// <summary>
    /// Each entry pairs a semicolon-separated mask with its tooltip, automation id and icon
    /// template key.
    /// </summary>
    public static IReadOnlyList<FileListQuickFilterCategory> Categories { get; } =
    [
        new("*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.tiff;*.webp;*.heic;*.dng;*.cr2;*.nef;*.arw",
            "Show only images", "ui.quick-filter-images", "QuickFilterImagesIconTemplate"),
        new("*.mp3;*.flac;*.ogg;*.opus;*.m4a;*.aac;*.wav;*.wma;*.ape;*.aiff",
            "Show only audio files", "ui.quick-filter-audio", "QuickFilterAudioIconTemplate"),
        new("*.mp4;*.mkv;*.avi;*.mov;*.wmv;*.webm;*.m4v;*.mpg;*.mpeg",
            "Show only videos", "ui.quick-filter-video", "QuickFilterVideoIconTemplate"),
        new("*.pdf;*.epub;*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx;*.odt;*.ods;*.odp;*.txt;*.rtf",
            "Show only documents", "ui.quick-filter-documents", "QuickFilterDocumentsIconTemplate"),
    ];

    /// <summary>Whether <paramref name="currentMask"/> is the category <paramref name="mask"/> (the same parts, in any order and case).</summary>
    public static bool MatchesCategory(string? currentMask, string mask)
    {
        var current = FileListPath.SplitMask(currentMask);
        var category = FileListPath.SplitMask(mask);
        // Parts are trimmed, empty ones are dropped, and duplicates in the current mask collapse,
        // so "*.PNG; *.jpg;*.jpg" matches "*.jpg;*.png". A blank current mask never matches.
        return current.Count > 0 && current.ToHashSet(StringComparer.OrdinalIgnoreCase).SetEquals(category);
    }
}
