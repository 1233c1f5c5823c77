using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Space;

/// <summary>Space Character editor (DataContext: SpaceCharacterFilterEditorViewModel).</summary>
public partial class SpaceCharacterFilterEditorView : UserControl
{
    public SpaceCharacterFilterEditorView() => InitializeComponent();
}
