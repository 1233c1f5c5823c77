/*
 * User control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

#pragma warning disable XAML1002, AVLN3001

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

public partial class CounterFormatTokenEditorView : UserControl
{
    public CounterFormatTokenEditorView()
    {
        // Generated from the paired XAML; without this call the control has no content.
        InitializeComponent();
    }
}
