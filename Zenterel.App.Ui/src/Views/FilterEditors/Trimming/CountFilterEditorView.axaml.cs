/*
 * Avalonia user control whose visual layout comes from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Zenterel.App.Ui.Views.FilterEditors.Trimming;

public partial class CountFilterEditorView : UserControl
{
    public CountFilterEditorView()
    {
        // Loads that XAML layout; without this call the control shows nothing.
        InitializeComponent();
    }
}
