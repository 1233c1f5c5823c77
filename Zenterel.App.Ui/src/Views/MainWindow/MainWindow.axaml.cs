using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels;

namespace Zenterel.App.Ui.Views.MainWindow;

/// <summary>
/// The main window: menu, toolbar, the five panes in splitter grids (File List | Rename List over
/// Filter Palette | Filter Chain | Filter Editor) and the status bar. Its layout and the settings are saved on close.
/// </summary>
public partial class MainWindow : Window
{
  public static readonly StyledProperty<StyledTextDisplay?> StatusHintProperty =
    AvaloniaProperty.Register<MainWindow, StyledTextDisplay?>(nameof(StatusHint));

  public MainWindow()
  {
    InitializeComponent();
    Opened += _OnOpened;
    Closing += (_, _) =>
    {
      UiSessionPersistence.Save(this, GetPaneGrids());
      (DataContext as ViewModels.MainWindow.MainWindowViewModel)?.SaveConfig(); // with the last folder the File List opened
    };
  }

  /// <summary>The rich status hint (bound to the view model's StatusHint) shown at the status bar's right.</summary>
  public StyledTextDisplay? StatusHint
  {
    get => GetValue(StatusHintProperty);
    set => SetValue(StatusHintProperty, value);
  }

  /// <summary>On Opened, offer the previous version's presets (unless <see cref="SkipMigrationOfferThisLaunch"/>).</summary>
  public bool RunMigrationOfferOnOpened { get; set; }

  /// <summary>On Opened, check for updates when the option says so.</summary>
  public bool RunStartupUpdateCheckOnOpened { get; set; }

  /// <summary>Set when the command line asked for something: no migration offer this launch.</summary>
  public bool SkipMigrationOfferThisLaunch { get; set; }

  /// <summary>The grids whose row/column sizes are saved with the session, outermost first.</summary>
  public IReadOnlyList<Grid> GetPaneGrids() => [MainPaneGrid, TopPaneGrid, BottomPaneGrid];

  protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
  {
    base.OnPropertyChanged(change);
    // The theme variant changes while the base constructor runs, before the named controls exist.
    if ((change.Property == StatusHintProperty || change.Property == ActualThemeVariantProperty) && StatusHintText is not null)
      StyledTextInlines.Apply(this, StatusHintText, StatusHint);
  }

  private void _OnOpened(object? sender, EventArgs e)
  {
    Opened -= _OnOpened;
    _RunOpenedOffers();
  }

  /// <summary>The migration offer and the start-up update check (MainWindow.Opened.cs, with the engine).</summary>
  partial void _RunOpenedOffers();

  private void _OnExitClick(object? sender, RoutedEventArgs e) => Close();
}
