using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.StepsGrid;
using Zenterel.App.Ui.Views.FilterPalette;

namespace Zenterel.App.Ui.Views.FilterChainPane;

/// <summary>
/// The Filter Chain pane (DataContext: FilterChainViewModel): the steps grid with its toolbar and preset row.
/// Palette entries dropped here are added; steps dragged within the list are moved.
/// </summary>
public partial class FilterChainView : UserControl
{
    private static readonly DataFormat<FilterChainStepViewModel> s_stepFormat =
        DataFormat.CreateInProcessFormat<FilterChainStepViewModel>("zenterel-filter-chain-step");

    private readonly PendingDrag _drag;

    public FilterChainView()
    {
        InitializeComponent();
        _drag = new PendingDrag(this, 6);
        StepsList.AddHandler(DragDrop.DragOverEvent, _OnStepsDragOver);
        StepsList.AddHandler(DragDrop.DropEvent, _OnStepsDrop);
    }

    private FilterChainViewModel? ViewModel => DataContext as FilterChainViewModel;

    private void _OnRemoveClick(object? sender, RoutedEventArgs e) => _RemoveSelected();

    private void _OnStepsKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Delete)
        {
            _RemoveSelected();
            e.Handled = true;
        }
    }

    private void _RemoveSelected()
    {
        if (ViewModel is { } vm && StepsList.Selection.SelectedIndexes is { Count: > 0 } indexes)
        {
            vm.RemoveStepsAtIndicesCommand.Execute(indexes.ToList());
        }
    }

    private void _OnApplyToTreeSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is not TreeView { SelectedItem: ApplyToTreeNode { Option: { } option } } tree
            || tree.FindLogicalAncestorOfType<ApplyToGroupComboBox>() is not { DataContext: FilterChainStepViewModel step } combo)
        {
            return;
        }

        step.SetApplyTo(option);
        combo.IsDropDownOpen = false;
    }

    private void _OnStepPointerPressed(object? sender, PointerPressedEventArgs e) =>
        _drag.Press = e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && e.Source is not CheckBox ? e : null;

    private async void _OnStepPointerMoved(object? sender, PointerEventArgs e)
    {
        if (sender is not Control { DataContext: FilterChainStepViewModel step } || _drag.TakeIfMoved(e) is not { } press)
        {
            return;
        }

        var data = new DataTransfer();
        data.Add(DataTransferItem.Create(s_stepFormat, step));
        await DragDrop.DoDragDropAsync(press, data, DragDropEffects.Move);
    }

    private void _OnStepsDragOver(object? sender, DragEventArgs e)
    {
        e.DragEffects = e.DataTransfer.Contains(FilterPaletteView.EntryFormat) ? DragDropEffects.Copy
            : e.DataTransfer.Contains(s_stepFormat) ? DragDropEffects.Move
            : DragDropEffects.None;
    }

    private void _OnStepsDrop(object? sender, DragEventArgs e)
    {
        if (ViewModel is not { } vm)
        {
            return;
        }

        if (e.DataTransfer.TryGetValue(FilterPaletteView.EntryFormat) is { } entry)
        {
            vm.AddStepWithDefaults(entry.FilterClass);
        }
        else if (e.DataTransfer.TryGetValue(s_stepFormat) is { } step)
        {
            int to = (e.Source as Control)?.FindAncestorOfType<ListBoxItem>(includeSelf: true)?.DataContext is FilterChainStepViewModel target
                ? vm.Steps.IndexOf(target)
                : vm.Steps.Count - 1;
            vm.MoveStep(vm.Steps.IndexOf(step), to);
        }
    }
}
