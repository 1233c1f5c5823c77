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
using Zenterel.App.Ui.Services.Shell;
using Zenterel.Engine.Config;
using Zenterel.Models.Config;
using Zenterel.Models.Media;

namespace Zenterel.App.Ui.ViewModels.Options;

public sealed partial class OptionsDialogViewModel : ObservableObject
{
    public const decimal MinLimitedCount = 1;

    public const decimal MaxLimitedCount = 1000;

    private const string GeoNamesUsernameHelpUrl = "https://www.geonames.org/login";

    private readonly IExplorerContextMenuRegistration _explorerRegistration;
    private readonly IFileShellOpener _shellOpener;
    private readonly string? _exePath = Environment.ProcessPath;
    private bool _resetConfirmationsOnApply;

    /// <summary>Loads every option the dialog shows from ConfigStore; <see cref="Apply"/> writes them back.</summary>
    public OptionsDialogViewModel(IExplorerContextMenuRegistration? explorerRegistration = null, IFileShellOpener? shellOpener = null)
    {
        _explorerRegistration = explorerRegistration ?? ExplorerContextMenuRegistration.CreateDefault();
        _shellOpener = shellOpener ?? FileShellOpener.CreateDefault();
        var options = ConfigStore.Options;
        UiScalePercent = UiScale.NormalizePercent(options.UiScalePercent);
        RememberWindowState = options.RememberWindowState;
        AutoCheckUpdates = ConfigStore.Update.AutoCheck;
        SuppressedConfirmationsSummary = options.SuppressedConfirmations.Count == 0 ? "None" : string.Join(", ", options.SuppressedConfirmations);
        RememberLastFolder = options.RememberLastFolder;
        IncludeHidden = options.IncludeHidden;
        DoubleClickAddsToRenameList = options.DoubleClickAddsToRenameList;
        AddFilesInside = options.AddMode.IncludesFiles();
        AddFolderItself = options.AddMode.IncludesFolders();
        AddFolderContents = options.AddFolderContents;
        RememberColumnWidths = options.RememberColumnWidths;
        UseFixedWidthFont = options.UseFixedWidthFont;
        ShowGroupNamesInColumnHeaders = options.ShowGroupNamesInHeaders;
        RenameLogRetentionMode = (RenameLogRetentionMode)options.RenameLogRetention;
        RenameLogLimitedCount = Math.Clamp(options.RenameLogLimitedCount, MinLimitedCount, MaxLimitedCount);
        GeoNamesUsername = options.GeoNamesUsername;
        GeoNamesLanguage = options.GeoNamesLanguage;
        ResetConfirmationsCommand = new RelayCommand(_ResetConfirmations, () => options.SuppressedConfirmations.Count > 0 && !_resetConfirmationsOnApply);
        OpenGeoNamesUsernameHelpCommand = new RelayCommand(() => _shellOpener.OpenWithDefaultApp(GeoNamesUsernameHelpUrl));
        ToggleExplorerContextMenuCommand = new AsyncRelayCommand(_ToggleExplorerContextMenuAsync, () => CanChangeExplorerContextMenu);
        _UpdateCanChangeAddMode();
        _RefreshExplorerContextMenu();
    }

    /// <summary>OK: every option back into ConfigStore, saved to its file (the UI scale takes effect on the next start).</summary>
    public void Apply()
    {
        var options = ConfigStore.Options;
        options.UiScalePercent = UiScalePercent;
        options.RememberWindowState = RememberWindowState;
        ConfigStore.Update.AutoCheck = AutoCheckUpdates;
        if (_resetConfirmationsOnApply)
            options.SuppressedConfirmations.Clear();
        options.RememberLastFolder = RememberLastFolder;
        options.IncludeHidden = IncludeHidden;
        options.DoubleClickAddsToRenameList = DoubleClickAddsToRenameList;
        options.AddMode = options.AddMode.WithIncludes(AddFilesInside, AddFolderItself) ?? options.AddMode;
        options.AddFolderContents = AddFolderContents;
        options.RememberColumnWidths = RememberColumnWidths;
        options.UseFixedWidthFont = UseFixedWidthFont;
        options.ShowGroupNamesInHeaders = ShowGroupNamesInColumnHeaders;
        options.RenameLogRetention = (RenameLogRetention)RenameLogRetentionMode;
        options.RenameLogLimitedCount = (int)Math.Clamp(RenameLogLimitedCount, MinLimitedCount, MaxLimitedCount);
        options.GeoNamesUsername = GeoNamesUsername.Trim();
        options.GeoNamesLanguage = string.IsNullOrWhiteSpace(GeoNamesLanguage) ? GeoNamesDefaults.Language : GeoNamesLanguage.Trim();
        ConfigStore.Save();
    }

    /// <summary>Shows an Explorer registration failure (the view sets it).</summary>
    public Func<string, Task>? ShowExplorerContextMenuErrorAsync { get; set; }

    [ObservableProperty]
    private string _explorerContextMenuStatus = string.Empty;

    public string ExplorerContextMenuAdminHint => "Adding or removing the Explorer menu needs administrator rights.";

    public bool IsExplorerContextMenuAdminHintVisible => ShowExplorerContextMenuOptions && !Environment.IsPrivilegedProcess;

    [ObservableProperty]
    private string _explorerContextMenuActionText = string.Empty;

    public bool CanChangeExplorerContextMenu => ShowExplorerContextMenuOptions && Environment.IsPrivilegedProcess && _exePath is not null;

    public IAsyncRelayCommand ToggleExplorerContextMenuCommand { get; }

    private bool _IsExplorerContextMenuRegistered() => _exePath is not null && _explorerRegistration.IsRegistered(_exePath);

    private void _RefreshExplorerContextMenu()
    {
        bool registered = ShowExplorerContextMenuOptions && _IsExplorerContextMenuRegistered();
        ExplorerContextMenuStatus = registered ? "\"Rename with ZENTEREL 8\" is in the Explorer menu." : "\"Rename with ZENTEREL 8\" is not in the Explorer menu.";
        ExplorerContextMenuActionText = registered ? "Remove from Explorer" : "Add to Explorer";
    }

    private async Task _ToggleExplorerContextMenuAsync()
    {
        try
        {
            if (_IsExplorerContextMenuRegistered())
                _explorerRegistration.Unregister();
            else
                _explorerRegistration.Register(_exePath!);
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or System.Security.SecurityException or IOException or ArgumentException)
        {
            if (ShowExplorerContextMenuErrorAsync is not null)
                await ShowExplorerContextMenuErrorAsync(ex.Message).ConfigureAwait(true);
        }

        _RefreshExplorerContextMenu();
    }

    private void _ResetConfirmations()
    {
        _resetConfirmationsOnApply = true;
        SuppressedConfirmationsSummary = "None (after OK)";
        ResetConfirmationsCommand.NotifyCanExecuteChanged();
    }

    partial void OnAddFilesInsideChanged(bool value) => _UpdateCanChangeAddMode();

    partial void OnAddFolderItselfChanged(bool value) => _UpdateCanChangeAddMode();

    /// <summary>At least one of "files inside" and "folder itself" stays ticked: a box can be unticked only while the other is ticked.</summary>
    private void _UpdateCanChangeAddMode()
    {
        CanChangeAddFilesInside = !AddFilesInside || AddFolderItself;
        CanChangeAddFolderItself = !AddFolderItself || AddFilesInside;
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowUiScaleRestartNote))]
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
    private RenameLogRetentionMode _renameLogRetentionMode = RenameLogRetentionMode.Unlimited;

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

/// <summary>The rename-log retention choices of the dialog (same order as the engine's RenameLogRetention).</summary>
public enum RenameLogRetentionMode
{
    Disabled,
    Limited,
    Unlimited,
}
