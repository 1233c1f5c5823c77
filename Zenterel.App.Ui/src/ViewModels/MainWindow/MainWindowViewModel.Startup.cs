/*
 * Builds the main window view model from its services and pane view models, then wires the panes
 * to one another through this view model. Each pane raises events or calls delegates, and the
 * wiring forwards them: file paths go to the Rename List, palette filters go to the chain, and
 * chain changes go to the preview. Rename List counts are copied into the status bar properties.
 * The menu commands wrap the bodies in the Commands part. The licence menu header and the Free
 * hint are set last.
 */
using CommunityToolkit.Mvvm.Input;

using Zenterel.App.Ui.Services.Update;
using Zenterel.App.Ui.ViewModels.About;
using Zenterel.App.Ui.ViewModels.FileList;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.FilterPalette;
using Zenterel.App.Ui.ViewModels.RenameList;
using Zenterel.Engine.License;
using Zenterel.Engine.Presets;
using Zenterel.Metadata.GeoNames;

namespace Zenterel.App.Ui.ViewModels.MainWindow;

/// <summary>
/// The constructor App calls: the pane view models, the services the commands use, the licence
/// menu header and the Free status hint. The command bodies live in MainWindowViewModel.Commands.cs.
/// </summary>
public sealed partial class MainWindowViewModel
{
  public MainWindowViewModel(LicenseService licenseService,
                             string? seedFolder,
                             FilterDefaultsStore defaults,
                             PresetManager presetManager,
                             GeoNamesClient geoNamesClient,
                             IUpdateChecker updateChecker)
  {
    LicenseService = licenseService;
    PresetManager = presetManager;
    UpdateChecker = updateChecker;
    FileListViewModel = new FileListViewModel(seedFolder);
    // The filter editor takes the chain and Rename List built just above, so the order of
    // construction matters.
    RenameListViewModel = new RenameListViewModel(geoNamesClient);
    FilterPaletteViewModel = new FilterPaletteViewModel(defaults);
    FilterChainViewModel = new FilterChainViewModel(presetManager, defaults);
    FilterEditorViewModel = new FilterEditors.FilterEditorViewModel(FilterChainViewModel, RenameListViewModel);
    // Runs only after every pane exists, because it links them to each other.
    _JoinPanes();

    // Async bodies use AsyncRelayCommand. The synchronous ones either finish at once or start
    // their dialog without awaiting it.
    OpenFilesCommand = new AsyncRelayCommand(_OpenFilesAsync);
    CheckForUpdatesCommand = new AsyncRelayCommand(_CheckForUpdatesAsync);
    CopyPortableSettingsCommand = new RelayCommand(_CopyPortableSettings);
    ShowPresetsCommand = new RelayCommand(_ShowPresets);
    OpenFilterWikiCommand = new RelayCommand(_OpenFilterWiki);
    ShowTipsCommand = new RelayCommand(_ShowTips);
    ShowAboutCommand = new AsyncRelayCommand(_ShowAboutAsync);
    ShowUnlockProCommand = new AsyncRelayCommand(ShowUnlockProAsync);
    OpenWebSiteCommand = new RelayCommand(_OpenWebSite);
    GenerateRenameScriptCommand = new AsyncRelayCommand(_GenerateRenameScriptAsync);
    ShowConsoleCommandCommand = new RelayCommand(_ShowConsoleCommand);
    ResetConfigurationCommand = new RelayCommand(_ResetConfiguration);

    // Comes last and overwrites StatusHint with the licence hint.
    RefreshLicenseState();
  }

  public LicenseService LicenseService { get; }

  public PresetManager PresetManager { get; }

  public IUpdateChecker UpdateChecker { get; }

  public FileListViewModel FileListViewModel { get; }

  public RenameListViewModel RenameListViewModel { get; }

  /// <summary>The panes talk through the main window: File List adds to the Rename List, the palette adds to the chain,
  /// the chain re-runs the preview, GO checks the licence, and the Rename List's counts fill the status bar.</summary>
  private void _JoinPanes()
  {
    // Paths chosen in the File List are handed straight to the Rename List.
    FileListViewModel.AddPathsToRenameList = RenameListViewModel.AddPathsAsync;
    FilterPaletteViewModel.AddFilterRequested += FilterChainViewModel.AddStep;
    // Each chain change updates the filter count and re-runs the Rename List preview with the new
    // chain.
    FilterChainViewModel.ChainChanged += chain =>
    {
      FilterCount = chain.Steps.Count;
      RenameListViewModel.ApplyChain(chain);
    };
    FilterChainViewModel.HelpMissing += _ShowHelpMissing;
    // These handlers are on static events, so they keep this view model referenced for as long as
    // the handlers stay subscribed.
    FormatEditor.FormatTokenHelp.HelpMissing += (_, page) => _ShowHelpMissing(page);
    FilterEditors.Groups.Replace.RegexHelp.HelpMissing += (_, page) => _ShowHelpMissing(page);
    // Read on every call, so the Rename List sees an entitlement changed by Unlock or Clear
    // without being rewired.
    RenameListViewModel.EntitlementProvider = () => LicenseService.Entitlement;
    RenameListViewModel.ShowUnlockProAsync = ShowUnlockProAsync;
    // Any property change on the Rename List copies all four counts.
    RenameListViewModel.PropertyChanged += (_, _) =>
    {
      ItemCount = RenameListViewModel.ItemCount;
      ChangeCount = RenameListViewModel.ChangeCount;
      PreviewErrorCount = RenameListViewModel.PreviewErrorCount;
      HasPreviewErrors = RenameListViewModel.HasPreviewErrors;
      // An empty StatusText leaves the previous status text in place.
      if (!string.IsNullOrEmpty(RenameListViewModel.StatusText))
        StatusText = RenameListViewModel.StatusText;
    };
  }

  private void _ShowHelpMissing(string page) => StatusHint = StatusBarText.Warning("The help page could not be opened: " + page);

  /// <summary>Menu header and status hint follow the entitlement (after start-up and after Unlock/Clear).</summary>
  public void RefreshLicenseState()
  {
    // Pro gets a plain, empty hint and Free gets the Free hint. Both overwrite any warning shown
    // before.
    var isPro = LicenseService.Entitlement.IsPro;
    LicenseMenuHeader = LicenseTierText.FormatLicenseMenuHeader(isPro);
    StatusHint = isPro ? StyledTextDisplay.Plain : LicenseTierText.FormatFreeStatusHint();
  }
}
