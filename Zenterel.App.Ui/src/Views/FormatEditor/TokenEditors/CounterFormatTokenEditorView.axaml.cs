/*
 * Code-behind for an Avalonia user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class CounterFormatTokenEditorView : UserControl
{
    public CounterFormatTokenEditorView()
    {
        InitializeComponent();
    }
}
