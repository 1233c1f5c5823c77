/*
 * Exposes the main window's status bar values, license menu header, three pane view models and the
 * commands bound to its menus and toolbars. Several commands are not stored here. Each read
 * forwards them from the filter chain or palette view model, so bindings get the same command
 * instances, and the same CanExecute state, as those panes. The counts and status text are
 * generated observable properties that notify bindings only when a new value differs from the old
 * one.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.FilterPalette;

namespace Zenterel.App.Ui.ViewModels.MainWindow;

public sealed partial class MainWindowViewModel : ObservableObject
{
    [ObservableProperty]
    private string _statusText = "Ready";

    [ObservableProperty]
    private int _itemCount;

    [ObservableProperty]
    private int _filterCount;

    [ObservableProperty]
    private int _changeCount;

    private bool _hasPreviewErrors;

    /// <summary>
    /// Bindings can only read this value, and only code in this class can set it. SetProperty
    /// raises a change notification only when the value actually changes.
    /// </summary>
    public bool HasPreviewErrors
    {
        get => _hasPreviewErrors;
        private set => SetProperty(ref _hasPreviewErrors, value);
    }

    [ObservableProperty]
    private int _previewErrorCount;

    [ObservableProperty]
    private StyledTextDisplay _statusHint = StyledTextDisplay.Plain;

    [ObservableProperty]
    private string? _licenseMenuHeader;

    public FilterPaletteViewModel FilterPaletteViewModel { get; }
    public FilterChainViewModel FilterChainViewModel { get; }
    public FilterEditors.FilterEditorViewModel FilterEditorViewModel { get; }

    public IAsyncRelayCommand OpenFilesCommand { get; }
    /// <summary>
    /// This getter forwards rather than stores, so a menu item bound here runs and enables exactly
    /// like the filter chain pane's own command.
    /// </summary>
    public IRelayCommand OpenSelectedFilterHelpCommand => FilterChainViewModel.OpenSelectedFilterHelpCommand;
    public IAsyncRelayCommand CheckForUpdatesCommand { get; }
    public IRelayCommand CopyPortableSettingsCommand { get; }
    public IRelayCommand ShowPresetsCommand { get; }
    public IRelayCommand OpenFilterWikiCommand { get; }
    public IRelayCommand ShowTipsCommand { get; }
    public IRelayCommand ShowAboutCommand { get; }
    public IRelayCommand ShowUnlockProCommand { get; }
    public IRelayCommand OpenWebSiteCommand { get; }
    public IAsyncRelayCommand GenerateRenameScriptCommand { get; }
    public IRelayCommand ShowConsoleCommandCommand { get; }
    public IRelayCommand ResetConfigurationCommand { get; }
    /// <summary>
    /// Takes a list of step indices to remove. It is forwarded from the filter chain view model in
    /// the same way as the commands below it.
    /// </summary>
    public IRelayCommand<IReadOnlyList<int>> RemoveStepsAtIndicesCommand => FilterChainViewModel.RemoveStepsAtIndicesCommand;
    public IRelayCommand ResetSelectedToDefaultsCommand => FilterChainViewModel.ResetSelectedToDefaultsCommand;
    public IRelayCommand SaveSelectedAsDefaultCommand => FilterChainViewModel.SaveSelectedAsDefaultCommand;
    public IRelayCommand AddSelectedFilterFromPaletteCommand => FilterPaletteViewModel.AddSelectedFilterFromPaletteCommand;
}
