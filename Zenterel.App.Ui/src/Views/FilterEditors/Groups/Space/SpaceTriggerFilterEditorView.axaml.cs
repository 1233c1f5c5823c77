/*
 * Avalonia code-behind for a user control whose layout comes from its markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Space;

public partial class SpaceTriggerFilterEditorView : UserControl
{
    public SpaceTriggerFilterEditorView()
    {
        // Builds the markup-defined layout; named child controls exist only after this call.
        InitializeComponent();
    }
}
