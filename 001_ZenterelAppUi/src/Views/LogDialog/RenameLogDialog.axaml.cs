using System;
using System.Diagnostics.CodeAnalysis;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

using Zenterel.App.Ui.Services.Session;
using Zenterel.App.Ui.ViewModels.LogDialog;

namespace Zenterel.App.Ui.Views.LogDialog;

/// <summary>
/// Resizable window that lists past rename logs and lets the user view details,
/// prepare an undo of a run, or erase a log from history.
/// </summary>
public class RenameLogDialog : Window
{
  public RenameLogDialog()
  {
    InitializeComponent();

    ModalDialogKeyboard.Attach(this);

    DialogSession.Attach(this, "renameLog", DialogGeometryMode.SizeAndPosition);
  }

  public RenameLogDialog(RenameLogDialogViewModel viewModel)
    : this()
  {
    ArgumentNullException.ThrowIfNull(viewModel);

    DataContext = viewModel;
    viewModel.CloseRequested = (accepted) => Close(accepted);
    viewModel.ShowErrorAsync = async (title, message) => await new OkMessageDialog(title, message).ShowDialog(this).ConfigureAwait(true);
  }

  /// <summary>
  /// Routes the Delete key press on the logs list to the Erase command, mirroring
  /// the keyboard-equivalent of the Erase button.
  /// </summary>
  private void _OnLogsListKeyDown(object? sender, KeyEventArgs e)
  {
    if (e.Key != Key.Delete)
    {
      return;
    }

    if (DataContext is not RenameLogDialogViewModel viewModel)
    {
      return;
    }

    if (!viewModel.EraseCommand.CanExecute(null))
    {
      return;
    }

    viewModel.EraseCommand.Execute(null);
    e.Handled = true;
  }

  [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1300:Element should begin with upper-case letter", Justification = "Following naming style of avalonia framework")]
  internal Button? CloseButton;

  [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1300:Element should begin with upper-case letter", Justification = "Following naming style of avalonia framework")]
  internal Button? UndoButton;

  [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1300:Element should begin with upper-case letter", Justification = "Following naming style of avalonia framework")]
  internal Button? EraseButton;

  [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1300:Element should begin with upper-case letter", Justification = "Following naming style of avalonia framework")]
  internal ListBox? LogsList;

  [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1300:Element should begin with upper-case letter", Justification = "Following naming style of avalonia framework")]
  internal TextBox? DetailsBox;

  [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Required by the avalonia XAML pipeline")]
  [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1300:Element should begin with upper-case letter", Justification = "Following naming style of avalonia framework")]
  [MemberNotNull(nameof(CloseButton), nameof(UndoButton), nameof(EraseButton), nameof(LogsList), nameof(DetailsBox))]
  [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.1.2.0")]
  [ExcludeFromCodeCoverage]
  public void InitializeComponent(bool loadXaml = true)
  {
    if (loadXaml)
    {
      Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }

    var nameScope = this.FindNameScope();
    CloseButton = nameScope?.Find<Button>("CloseButton");
    UndoButton = nameScope?.Find<Button>("UndoButton");
    EraseButton = nameScope?.Find<Button>("EraseButton");
    LogsList = nameScope?.Find<ListBox>("LogsList");
    DetailsBox = nameScope?.Find<TextBox>("DetailsBox");
  }
}
