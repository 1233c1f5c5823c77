using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Zenterel.App.Ui.ViewModels.FilterChainPane;
using Zenterel.App.Ui.ViewModels.Presets;
using Zenterel.Models.Config;
using Zenterel.Models.Filters;

namespace Zenterel.App.Ui.Views.Presets;

/// <summary>Filters ▸ Presets: the saved filter chains; Load puts one in the Filter Chain, Save stores the chain under a
/// name, Delete removes a preset (after a confirmation), Import Samples adds chosen sample presets.</summary>
public class PresetsDialog : Window
{
  private readonly FilterChainViewModel _chain;
  private readonly ListBox _list = new() { Name = "PresetsList", MinHeight = 220 };

  public PresetsDialog(FilterChainViewModel chain)
  {
    _chain = chain;
    Title = "Presets";
    Width = 600;
    SizeToContent = SizeToContent.Height;
    ShowInTaskbar = false;
    WindowStartupLocation = WindowStartupLocation.CenterOwner;
    var load = new Button { Name = "LoadButton", Content = "Load", IsDefault = true };
    var save = new Button { Name = "SaveButton", Content = "Save Current Chain…" };
    var delete = new Button { Name = "DeleteButton", Content = "Delete…" };
    var samples = new Button { Name = "ImportSamplesButton", Content = "Import Samples…" };
    var close = new Button { Content = "Close", IsCancel = true };
    samples.Click += async (_, _) =>
    {
      var viewModel = new ImportSamplePresetsDialogViewModel(_chain.PresetManager);
      if (await new ImportSamplePresetsDialog(viewModel).ShowDialog<bool>(this).ConfigureAwait(true))
        viewModel.Import();
      _Refresh();
    };
    load.Click += (_, _) => LoadSelected();
    save.Click += async (_, _) =>
    {
      var name = await new TextInputDialog("Save Preset", "Save the current Filter Chain as the preset named:", _chain.LastLoaded?.Name ?? "")
        .ShowDialog<string?>(this).ConfigureAwait(true);
      if (name is null)
        return;
      _chain.SaveAsPresetCommand.Execute(name);
      _Refresh();
    };
    delete.Click += async (_, _) =>
    {
      if (_list.SelectedItem is not FilterPreset preset
          || !await ConfirmDialog.AskAsync(this, ConfirmationKind.DeletePreset, "Delete Preset", $"Delete the preset \"{preset.Name}\"?", "Delete").ConfigureAwait(true))
        return;
      _chain.PresetManager.Remove(preset.Name);
      _Refresh();
    };
    close.Click += (_, _) => Close();
    _list.ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<FilterPreset>(
      (preset, _) => new TextBlock { Text = preset is null ? "" : $"{preset.Name}  ({preset.Chain.Steps.Count} filter(s))" });
    _list.DoubleTapped += (_, _) => LoadSelected();
    Content = new DockPanel
    {
      Margin = new Thickness(12),
      Children =
      {
        new StackPanel
        {
          [DockPanel.DockProperty] = Dock.Bottom, Orientation = Orientation.Horizontal, Spacing = 8,
          HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0),
          Children = { load, save, delete, samples, close },
        },
        _list,
      },
    };
    _Refresh();
    ModalDialogKeyboard.Attach(this);
  }

  /// <summary>Replaces the Filter Chain with the selected preset and closes.</summary>
  public void LoadSelected()
  {
    if (_list.SelectedItem is not FilterPreset preset)
      return;
    _chain.LoadPresetCommand.Execute(preset);
    Close();
  }

  private void _Refresh()
  {
    _list.ItemsSource = _chain.PresetManager.Presets.ToList();
    _list.SelectedIndex = _list.ItemCount > 0 ? 0 : -1;
  }
}
