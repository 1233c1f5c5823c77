/*
 * Connects a Date Taken match clock slot control to its view model. The constructor subscribes to
 * data-context and visual-tree events and registers direct and bubbling drag handlers on the drop
 * target. Each data-context change caches the slot, derives automation names and ids from its
 * title, and refreshes its rename items; attaching to the visual tree refreshes them again. Drops
 * and the Browse button both end in the slot's seeding methods, with Rename List payloads taking
 * priority over plain local files.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Zenterel.App.Ui.Services;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.ImageTag;
using Zenterel.App.Ui.Views.DragAndDrop;
using Zenterel.App.Ui.Views.RenameList;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.ImageTag;

/// <summary>
/// Drop target, Rename List stepping, and Browse wiring for a Date Taken match clock slot.
/// </summary>
public partial class DateTakenMatchClockSlotView : UserControl
{
    /// <summary>
    /// Null whenever the data context is another type, so the refresh calls that read it do nothing
    /// then; the Browse and drop handlers re-read DataContext instead.
    /// </summary>
    private DateTakenMatchClockSlotViewModel? _slot;
    public DateTakenMatchClockSlotView()
    {
        InitializeComponent();
        DataContextChanged += _OnDataContextChanged;
        AttachedToVisualTree += _OnAttachedToVisualTree;

        DragDrop.SetAllowDrop(DropTarget, true);
        DropTarget.AddHandler(DragDrop.DragOverEvent, _OnDragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        DropTarget.AddHandler(DragDrop.DropEvent, _OnDrop, RoutingStrategies.Direct | RoutingStrategies.Bubble);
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

        // Titles beginning with "Correct" in any letter case map to "right" and every other title
        // to "wrong", so "correct clock" yields ids such as ui.match-right-drop.
        string side = slot.Title.StartsWith("Correct", StringComparison.OrdinalIgnoreCase) ? "right" : "wrong";
        Avalonia.Automation.AutomationProperties.SetName(DropTarget, $"Drop ({slot.Title})");
        Avalonia.Automation.AutomationProperties.SetAutomationId(DropTarget, $"ui.match-{side}-drop");
        Avalonia.Automation.AutomationProperties.SetName(DateTakenText, $"Date Taken ({slot.Title})");
        Avalonia.Automation.AutomationProperties.SetAutomationId(DateTakenText, $"ui.match-{side}-date");
        Avalonia.Automation.AutomationProperties.SetName(BrowseButton, $"Browse ({slot.Title})");
        Avalonia.Automation.AutomationProperties.SetAutomationId(BrowseButton, $"ui.match-{side}-browse");
        Avalonia.Automation.AutomationProperties.SetName(PreviousButton, $"Previous ({slot.Title})");
        Avalonia.Automation.AutomationProperties.SetAutomationId(PreviousButton, $"ui.match-{side}-prev");
        Avalonia.Automation.AutomationProperties.SetName(NextButton, $"Next ({slot.Title})");
        Avalonia.Automation.AutomationProperties.SetAutomationId(NextButton, $"ui.match-{side}-next");
    }

    private async void _OnBrowseClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (DataContext is not DateTakenMatchClockSlotViewModel slot)
        {
            return;
        }

        // ConfigureAwait(true) keeps the continuation on the captured context, so SeedFromPath
        // runs where the handler started; a null result ends the handler without touching the
        // slot.
        string? path = await FileOpenPicker.PickOpenFileAsync(this, new OpenFilePickOptions
        {
            Title = "Choose a photo for " + slot.Title,
            FileTypes =
            [
                new OpenFilePickType(
                    "JPEG and PNG images",
                    ["*.jpg", "*.jpeg", "*.png"])
            ]
        }).ConfigureAwait(true);

        if (path is null)
        {
            return;
        }

        slot.SeedFromPath(path);
    }

    private void _OnDragOver(object? sender, DragEventArgs e)
    {
        // Copy is offered only for the same two sources _OnDrop can read; marking the event
        // handled stops it routing further.
        e.DragEffects = _CanAcceptDrop(e) ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void _OnDrop(object? sender, DragEventArgs e)
    {
        if (DataContext is not DateTakenMatchClockSlotViewModel slot)
        {
            return;
        }

        // A Rename List payload wins outright: once one is read, local file paths are never
        // consulted, even when the slot rejects the payload's path.
        RenameListSampleDragPayload? renamePayload = RenameListSampleDragPayload.TryRead(e.DataTransfer);
        if (renamePayload is not null)
        {
            if (slot.TryApplyRenameListDrop(renamePayload.FullPath))
            {
                e.Handled = true;
            }

            return;
        }

        var paths = LocalFileDrop.ReadLocalPaths(e);
        if (paths.Count == 0)
        {
            return;
        }

        // Only the first dropped path is used and any others are ignored; the event is marked
        // handled only when the slot accepts that path.
        if (slot.SeedFromPath(paths[0]!))
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Checks the same two sources in the same order as _OnDrop.
    /// </summary>
    private static bool _CanAcceptDrop(DragEventArgs e)
    {
        if (RenameListSampleDragPayload.TryRead(e.DataTransfer) is not null)
        {
            return true;
        }

        return LocalFileDrop.HasFiles(e);
    }
}
