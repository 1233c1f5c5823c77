/*
 * Edits a parent-folder token whose argument is a single level number, not named options.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>Parent folder token: <c>parent-folder:level</c> (1 = the containing folder, up to 99).</summary>
internal sealed partial class ParentFolderFormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    [ObservableProperty] private decimal _level = 1;

    public ParentFolderFormatTokenEditorViewModel(string? args)
        : base("Parent Folder", "parent-folder")
    {
        // Missing or non-numeric args keep level 1. Numbers outside 1–99 are clamped, so 0 becomes
        // 1 and 250 becomes 99.
        if (int.TryParse(args?.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int level))
            Level = Math.Clamp(level, 1, 99);
    }

    /// <summary>
    /// Any fraction in the level box is dropped by the int cast.
    /// </summary>
    public override string BuildInnerText() => CanonicalName + ":" + NamedFormatOptionsBuilder.FormatInt((int)Level);
}
