/*
 * Fills the audio tag setter editor from a button press or from something dropped on a drop
 * target, then shows a message for the three failure results. A drop is accepted as a rename list
 * sample payload first, and otherwise as local files, taking the first path. Messages go through
 * an injectable callback when one is set, and otherwise through a modal OK dialog owned by the
 * enclosing window. Clicks and drops do nothing unless the data context is the audio tag setter
 * view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Audio;
using Zenterel.App.Ui.Views.DragAndDrop;
using Zenterel.App.Ui.Views.RenameList;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Audio;

public partial class AudioTagSetterFilterEditorView : UserControl
{
    public AudioTagSetterFilterEditorView()
    {
        this.InitializeComponent(loadXaml: true);
        DragDrop.SetAllowDrop(this.FillFromDropTarget, true);
        // Direct plus Bubble lets drag events raised on the target or on its children reach these
        // handlers.
        this.FillFromDropTarget.AddHandler(DragDrop.DragOverEvent, this._OnFillFromDragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        this.FillFromDropTarget.AddHandler(DragDrop.DropEvent, this._OnFillFromDrop, RoutingStrategies.Direct | RoutingStrategies.Bubble);
    }

    /// <summary>
    /// When set, it replaces the built-in dialog and receives the title, then the message.
    /// </summary>
    internal Func<string, string, Task>? ShowFillFromMessageAsync { get; set; }

    private async void _OnPushClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not AudioTagSetterFilterEditorViewModel vm)
        {
            return;
        }

        await this._HandleFillFromResultAsync(vm.PushFromRenameList()).ConfigureAwait(true);
    }

    private void _OnFillFromDragOver(object? sender, DragEventArgs e)
    {
        // Uses the same payload-then-files test as the drop path, so the cursor matches what a
        // drop would accept.
        e.DragEffects = _CanAcceptFillFromDrop(e)
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        e.Handled = true;
    }

    private async void _OnFillFromDrop(object? sender, DragEventArgs e)
    {
        // Marked handled before the data context check, so an ignored drop still stops bubbling.
        e.Handled = true;
        if (DataContext is not AudioTagSetterFilterEditorViewModel vm)
        {
            return;
        }

        string? path = _TryResolveFillFromPath(e);
        if (path is null)
        {
            e.DragEffects = DragDropEffects.None;
            return;
        }

        e.DragEffects = DragDropEffects.Copy;
        await this._HandleFillFromResultAsync(vm.SeedFromPath(path)).ConfigureAwait(true);
    }

    private async Task _HandleFillFromResultAsync(AudioTagSetterFillFromResult result)
    {
        string? title = null;
        string? message = null;

        // Any other result value leaves title and message null, so nothing is shown.
        switch (result)
        {
            case AudioTagSetterFillFromResult.EmptyRenameList:
                title = "Audio Tag Setter";
                message = "Rename List is empty.";
                break;
            case AudioTagSetterFillFromResult.NotAudio:
                title = "Audio Tag Setter";
                message = "The file is not a supported audio format " +
                    "(for example MP3, FLAC, M4A, WMA, or WAV).";
                break;
            case AudioTagSetterFillFromResult.NoValidTag:
                title = "Audio Tag Setter";
                message = "No valid tag in the selected file.";
                break;
        }

        if (title is null || message is null)
        {
            return;
        }

        if (ShowFillFromMessageAsync is not null)
        {
            await ShowFillFromMessageAsync(title, message).ConfigureAwait(true);
            return;
        }

        // With no hosting Window, the message is dropped without notice.
        if (TopLevel.GetTopLevel(this) is not Window owner)
        {
            return;
        }

        await new OkMessageDialog(title, message).ShowDialog(owner).ConfigureAwait(true);
    }

    private static bool _CanAcceptFillFromDrop(DragEventArgs e)
    {
        if (RenameListSampleDragPayload.TryRead(e.DataTransfer) is not null)
        {
            return true;
        }

        return LocalFileDrop.HasFiles(e);
    }

    private static string? _TryResolveFillFromPath(DragEventArgs e)
    {
        if (RenameListSampleDragPayload.TryRead(e.DataTransfer) is { } sample)
        {
            return sample.FullPath;
        }

        IReadOnlyList<string> paths = LocalFileDrop.ReadLocalPaths(e);
        // When several files are dropped, only the first is used; an empty list gives null, which
        // the drop handler answers with None.
        return paths.Count > 0 ? paths[0] : null;
    }
}
