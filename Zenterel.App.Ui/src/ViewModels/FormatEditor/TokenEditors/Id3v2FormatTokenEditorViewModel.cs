/*
 * Edits an id3v2 token: a frame ID from a fixed list and, for the three frames that take one, a
 * description. The frame read from the token is upper-cased. If the fixed list lacks it, Frames
 * appends it so the combo box can still show the selection.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.ViewModels.FormatEditor.TokenEditors;

/// <summary>ID3v2 frame token: <c>id3v2:frame=TIT2</c>, or with <c>description=…</c> for TXXX, COMM and USLT.</summary>
internal sealed partial class Id3v2FormatTokenEditorViewModel : FormatTokenEditorViewModelBase
{
    public static IReadOnlyList<string> FrameIds { get; } =
        ["TIT2", "TPE1", "TPE2", "TALB", "TRCK", "TPOS", "TYER", "TDRC", "TCON", "TCOM", "TCOP", "TBPM", "TXXX", "COMM", "USLT"];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDescriptionVisible))]
    private string _selectedFrame = FrameIds[0];

    [ObservableProperty] private string _description = string.Empty;

    public Id3v2FormatTokenEditorViewModel(string? args)
        : base("ID3v2 Frame", "id3v2")
    {
        // An empty option set is handled like unreadable args, keeping TIT2 and no description.
        if (!NamedFormatOptionsBuilder.TryParse(args, out var options) || options.Count == 0)
            return;
        // Upper-casing lets "tit2" select the list entry TIT2.
        SelectedFrame = NamedFormatOptionsBuilder.GetString(options, "frame", FrameIds[0]).ToUpperInvariant();
        Description = NamedFormatOptionsBuilder.GetString(options, "description", string.Empty);
    }

    /// <summary>The frame list, with a frame read from the token that the list does not hold.</summary>
    public IReadOnlyList<string> Frames => FrameIds.Contains(SelectedFrame) ? FrameIds : [.. FrameIds, SelectedFrame];

    public bool IsDescriptionVisible => SelectedFrame is "TXXX" or "COMM" or "USLT";

    /// <summary>
    /// A description is written only for TXXX, COMM or USLT, and only when it is non-empty. TIT2
    /// with a leftover description therefore writes just frame=TIT2.
    /// </summary>
    public override string BuildInnerText() =>
        CanonicalName + ":" + (IsDescriptionVisible && !string.IsNullOrEmpty(Description)
            ? NamedFormatOptionsBuilder.Join(("frame", SelectedFrame), ("description", Description))
            : NamedFormatOptionsBuilder.Join(("frame", SelectedFrame)));
}
