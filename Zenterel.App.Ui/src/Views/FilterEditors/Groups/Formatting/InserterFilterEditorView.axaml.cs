/*
 * Code-behind for an Avalonia user control whose content comes from XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Formatting;

public partial class InserterFilterEditorView : UserControl
{
    public InserterFilterEditorView()
    {
        // Builds the XAML-defined controls for this view.
        InitializeComponent();
    }
}
