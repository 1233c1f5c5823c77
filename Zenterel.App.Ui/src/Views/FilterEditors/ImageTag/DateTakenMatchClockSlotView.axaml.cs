/*
 * Lets the user choose one photo for a match-editor slot, either with a file picker or by dropping
 * a rename-list sample or local files onto a drop target, and passes the chosen path to the slot
 * view model. The view model comes in as the DataContext. Each time it changes, the view caches
 * it, sets automation names and ids on the child controls, and asks it to refresh its rename
 * items. Attaching to the visual tree triggers that refresh again. During a drag the view offers
 * Copy only for payloads the drop handler can read.
 */
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Zenterel.App.Ui.Services;
using Zenterel.App.Ui.ViewModels.FilterEditors.ImageTag;
using Zenterel.App.Ui.Views.DragAndDrop;
using Zenterel.App.Ui.Views.RenameList;
using System;
using System.Collections.Generic;

namespace Zenterel.App.Ui.Views.FilterEditors.ImageTag;

/// <summary>
/// Correct and Wrong file slot for the Date Taken (Match) editor.
/// </summary>
public partial class DateTakenMatchClockSlotView : UserControl
{
    /// <summary>
    /// Cached by the DataContext handler and null when the context is another type. Only the attach
    /// handler reads it; the click and drop handlers check DataContext again themselves.
    /// </summary>
    private DateTakenMatchClockSlotViewModel? _slot;

    public DateTakenMatchClockSlotView()
    {
        InitializeComponent();
        DataContextChanged += _OnDataContextChanged;
        AttachedToVisualTree += _OnAttachedToVisualTree;

        // Because handledEventsToo is false, drag events already marked handled by a child never
        // reach these handlers.
        DragDrop.SetAllowDrop(DropTarget, true);
        DropTarget.AddHandler(DragDrop.DragOverEvent, _OnDragOver,
            RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: false);
        DropTarget.AddHandler(DragDrop.DropEvent, _OnDrop,
            RoutingStrategies.Direct | RoutingStrategies.Bubble, handledEventsToo: false);
    }

    private void _OnAttachedToVisualTree(object? sender, Avalonia.VisualTreeAttachmentEventArgs e)
    {
        _slot?.RefreshRenameItems();
    }

    private void _OnDataContextChanged(object? sender, EventArgs e)
    {
        _slot = DataContext as DateTakenMatchClockSlotViewModel;
        _ApplyAutomationIds(_slot);
        _slot?.RefreshRenameItems();
    }

    private void _ApplyAutomationIds(DateTakenMatchClockSlotViewModel? slot)
    {
        if (slot is null)
        {
            return;
        }

        // UIA ids for the tutorial: ui.match-right-* / ui.match-wrong-*
        var side = slot.Title.StartsWith("Correct", StringComparison.OrdinalIgnoreCase)
            ? "right"
            : "wrong";

        AutomationProperties.SetName(DropTarget, $"Drop ({slot.Title})");
        AutomationProperties.SetAutomationId(DropTarget, $"ui.match-{side}-drop");

        AutomationProperties.SetName(DateTakenText, $"Date Taken ({slot.Title})");
        AutomationProperties.SetAutomationId(DateTakenText, $"ui.match-{side}-date");

        AutomationProperties.SetName(BrowseButton, $"Browse ({slot.Title})");
        AutomationProperties.SetAutomationId(BrowseButton, $"ui.match-{side}-browse");

        AutomationProperties.SetName(PreviousButton, $"Previous ({slot.Title})");
        AutomationProperties.SetAutomationId(PreviousButton, $"ui.match-{side}-prev");

        AutomationProperties.SetName(NextButton, $"Next ({slot.Title})");
        AutomationProperties.SetAutomationId(NextButton, $"ui.match-{side}-next");
    }

    private async void _OnBrowseClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not DateTakenMatchClockSlotViewModel slot)
        {
            return;
        }

        // A null result ends the method without changing the slot; the filter offers only .jpg,
        // .jpeg and .png files.
        var path = await FileOpenPicker.PickOpenFileAsync(
            this,
            new OpenFilePickOptions
            {
                Title = $"Choose a photo for {slot.Title}",
                FileTypes =
                [
                    new OpenFilePickType(
                        "JPEG and PNG images",
                        ["*.jpg", "*.jpeg", "*.png"])
                ]
            });

        if (path is null)
        {
            return;
        }

        // The boolean result is ignored here, unlike in the drop handler.
        slot.SeedFromPath(path);
    }

    private void _OnDragOver(object? sender, DragEventArgs e)
    {
        e.DragEffects = _CanAcceptDrop(e) ? DragDropEffects.Copy : DragDropEffects.None;
        // Always marked handled, including when the effect is None.
        e.Handled = true;
    }

    private void _OnDrop(object? sender, DragEventArgs e)
    {
        if (DataContext is not DateTakenMatchClockSlotViewModel slot)
        {
            return;
        }

        // A rename-list payload takes precedence. When one is present, dropped files are never
        // read, even if the view model rejects the path, and the event then stays unhandled.
        var renameList = RenameListSampleDragPayload.TryRead(e.DataTransfer);
        if (renameList is not null)
        {
            if (slot.TryApplyRenameListDrop(renameList.FullPath))
            {
                e.Handled = true;
            }

            return;
        }

        // Only the first path is used; any further dropped files are ignored.
        IReadOnlyList<string> files = LocalFileDrop.ReadLocalPaths(e);
        if (files.Count == 0)
        {
            return;
        }

        if (slot.SeedFromPath(files[0]))
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Mirrors the two sources the drop handler reads, so drag-over advertises Copy exactly when a
    /// drop would attempt to seed the slot.
    /// </summary>
    private static bool _CanAcceptDrop(DragEventArgs e) =>
        RenameListSampleDragPayload.TryRead(e.DataTransfer) is not null
        || LocalFileDrop.HasFiles(e);
}
