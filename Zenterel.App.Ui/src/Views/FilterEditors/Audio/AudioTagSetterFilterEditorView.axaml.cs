/*
 * Seeds the audio tag setter's view model either from the Rename List, on a push click, or from a
 * dropped item. A dropped item is a Rename List sample or local files. Both routes pass the view
 * model's result to _HandleFillFromResultAsync, which turns three failure results into a titled
 * message. That message goes to ShowFillFromMessageAsync when it is set. Otherwise it opens as a
 * modal OK dialog over the owning window.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.Views.DragAndDrop;
using Zenterel.App.Ui.Views.RenameList;
using Zenterel.App.Ui.ViewModels.FilterEditors.Audio;

namespace Zenterel.App.Ui.Views.FilterEditors.Audio;

public partial class AudioTagSetterFilterEditorView : UserControl
{
    public AudioTagSetterFilterEditorView()
    {
        InitializeComponent();

        // Handlers are attached after InitializeComponent, which creates FillFromDropTarget.
        // Without AllowDrop the target receives no drag events.
        DragDrop.SetAllowDrop(FillFromDropTarget, true);
        FillFromDropTarget.AddHandler(DragDrop.DragOverEvent, _OnFillFromDragOver);
        FillFromDropTarget.AddHandler(DragDrop.DropEvent, _OnFillFromDrop);
    }

    /// <summary>
    /// When set, it replaces the modal dialog for fill-from messages and receives the title first,
    /// then the message.
    /// </summary>
    internal Func<string, string, Task>? ShowFillFromMessageAsync { get; set; }

    private async void _OnPushClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not AudioTagSetterFilterEditorViewModel viewModel)
        {
            return;
        }

        await _HandleFillFromResultAsync(viewModel.PushFromRenameList()).ConfigureAwait(true);
    }

    private void _OnFillFromDragOver(object? sender, DragEventArgs e)
    {
        e.DragEffects = _CanAcceptFillFromDrop(e)
            ? DragDropEffects.Copy
            : DragDropEffects.None;
        // The effect is Copy only for payloads that _CanAcceptFillFromDrop recognises. Marking the
        // event handled stops it routing further.
        e.Handled = true;
    }

    private async void _OnFillFromDrop(object? sender, DragEventArgs e)
    {
        // This is set first so that every early return below still consumes the drop.
        e.Handled = true;

        if (DataContext is not AudioTagSetterFilterEditorViewModel viewModel)
        {
            return;
        }

        var path = _TryResolveFillFromPath(e);
        if (path is null)
        {
            // The None effect tells the drag source that nothing was taken.
            e.DragEffects = DragDropEffects.None;
            return;
        }

        e.DragEffects = DragDropEffects.Copy;
        await _HandleFillFromResultAsync(viewModel.SeedFromPath(path)).ConfigureAwait(true);
    }

    private async Task _HandleFillFromResultAsync(AudioTagSetterFillFromResult result)
    {
        string? title = null;
        string? message = null;

        // Any result not listed here leaves title null, so nothing is shown.
        switch (result)
        {
            case AudioTagSetterFillFromResult.EmptyRenameList:
                title = "Audio Tag Setter";
                message = "Rename List is empty.";
                break;
            case AudioTagSetterFillFromResult.NotAudio:
                title = "Audio Tag Setter";
                message = "The file is not a supported audio format (for example MP3, FLAC, M4A, WMA, or WAV).";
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

        // Without a hosting Window, the message is silently dropped.
        if (TopLevel.GetTopLevel(this) is not Window owner)
        {
            return;
        }

        await new OkMessageDialog(title, message).ShowDialog(owner).ConfigureAwait(true);
    }

    private static bool _CanAcceptFillFromDrop(DragEventArgs e)
    {
        // A Rename List sample takes precedence over file data carried in the same drop.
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

        var paths = LocalFileDrop.ReadLocalPaths(e);
        // Only the first path is used, so dropping three files seeds from the first one. An empty
        // list gives null, and the drop is refused.
        return paths.Count > 0 ? paths[0] : null;
    }
}
