/*
 * Backs the options dialog with one observable property per preference: UI scale, window and
 * folder memory, update checks, hidden files, folder-adding choices, column display, rename log
 * retention and the place-name lookup account. The field initialisers are the values a new
 * instance starts with. Two aliases tell apart the engine's and the UI's update settings types,
 * which share a name. The two Can-change flags and the suppressed-confirmations summary have
 * private setters, so only this class decides them.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Zenterel.Engine.Update;
using EngUpdateSettings = Zenterel.Engine.Update.UpdateSettings;
using UiUpdateSettings = Zenterel.App.Ui.Models.UpdateSettings;

namespace Zenterel.App.Ui.ViewModels.Options;

public sealed partial class OptionsDialogViewModel : ObservableObject
{
    [ObservableProperty]
    private int _uiScalePercent = UiScaleConstants.DefaultPercent;

    /// <summary>
    /// This has no stored field and is computed on each read. It is true for any scale other than
    /// UiScaleConstants.DefaultPercent.
    /// </summary>
    public bool ShowUiScaleRestartNote => UiScalePercent != UiScaleConstants.DefaultPercent;
    [ObservableProperty]
    private bool _rememberWindowState = true;

    [ObservableProperty]
    private bool _autoCheckUpdates;

    private string _suppressedConfirmationsSummary = "None";

    public string SuppressedConfirmationsSummary
    {
        get => _suppressedConfirmationsSummary;
        private set => SetProperty(ref _suppressedConfirmationsSummary, value);
    }

    public IRelayCommand ResetConfirmationsCommand { get; }

    [ObservableProperty]
    private bool _rememberLastFolder = true;

    [ObservableProperty]
    private bool _includeHidden;

    [ObservableProperty]
    private bool _doubleClickAddsToRenameList;

    [ObservableProperty]
    private bool _addFilesInside = true;

    /// <summary>
    /// This starts as true, while the matching flag for adding the folder itself starts as false.
    /// </summary>
    private bool _canChangeAddFilesInside = true;

    public bool CanChangeAddFilesInside
    {
        get => _canChangeAddFilesInside;
        private set => SetProperty(ref _canChangeAddFilesInside, value);
    }

    [ObservableProperty]
    private bool _addFolderItself;

    private bool _canChangeAddFolderItself;

    public bool CanChangeAddFolderItself
    {
        get => _canChangeAddFolderItself;
        private set => SetProperty(ref _canChangeAddFolderItself, value);
    }

    [ObservableProperty]
    private bool _addFolderContents;

    [ObservableProperty]
    private bool _rememberColumnWidths = true;

    [ObservableProperty]
    private bool _useFixedWidthFont;

    [ObservableProperty]
    private bool _showGroupNamesInColumnHeaders = true;

    [ObservableProperty]
    private RenameLogRetentionMode _renameLogRetentionMode = RenameLogRetentionMode.NoCleanup;

    /// <summary>
    /// A decimal that starts at 10.
    /// </summary>
    [ObservableProperty]
    private decimal _renameLogLimitedCount = 10;

    [ObservableProperty]
    private string _geoNamesUsername = string.Empty;

    [ObservableProperty]
    private string _geoNamesLanguage = "en";

    public IRelayCommand OpenGeoNamesUsernameHelpCommand { get; }

    /// <summary>
    /// This is read once, when the instance is created, and is true only when the app runs on
    /// Windows.
    /// </summary>
    public bool ShowExplorerContextMenuOptions { get; } = OperatingSystem.IsWindows();
}
