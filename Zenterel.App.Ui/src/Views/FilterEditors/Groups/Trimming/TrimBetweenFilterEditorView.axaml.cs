/*
 * Avalonia user control code-behind whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Trimming;

public partial class TrimBetweenFilterEditorView : UserControl
{
    public TrimBetweenFilterEditorView()
    {
        InitializeComponent();
    }
}
