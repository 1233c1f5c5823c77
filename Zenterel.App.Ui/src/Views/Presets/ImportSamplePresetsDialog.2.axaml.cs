using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Styling;
using Zenterel.App.Ui.Themes;
using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels.Presets;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.Presets;

/// <summary>Multi-select dialog for importing curated sample presets into the library.</summary>
public partial class ImportSamplePresetsDialog : Window
{
  /// <summary>Creates the dialog without a bound view model.</summary>
  public ImportSamplePresetsDialog()
  {
    InitializeComponent();
    ModalDialogKeyboard.Attach(this);
    DialogSession.Attach(this, "importSamplePresets", DialogGeometryMode.SizeAndPosition);
    // Footer is only assigned by InitializeComponent, so this must stay after it; the accept
    // button lives inside the footer control, so its automation id is set here.
    AutomationProperties.SetAutomationId(Footer.AcceptButton, "ui.import-samples-ok");
  }

  /// <summary>Creates the dialog bound to the preset sample import view model.</summary>
  /// <param name="viewModel">Dialog view model for sample import.</param>
  public ImportSamplePresetsDialog(ImportSamplePresetsDialogViewModel viewModel)
    : this()
  {
    ArgumentNullException.ThrowIfNull(viewModel);
    DataContext = viewModel;
  }

  private void _OnSelectAllClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    // Without a bound view model, as after the parameterless constructor, the click is ignored
    // rather than failing.
    if (DataContext is ImportSamplePresetsDialogViewModel vm)
    {
      vm.SelectAll();
    }
  }

  private void _OnSelectNoneClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
  {
    if (DataContext is ImportSamplePresetsDialogViewModel vm)
    {
      vm.SelectNone();
    }
  }
}
