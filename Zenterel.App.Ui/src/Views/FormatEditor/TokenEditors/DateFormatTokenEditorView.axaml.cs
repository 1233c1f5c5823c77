using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

/// <summary>
///     Date format string picker with examples.
/// </summary>
public partial class DateFormatTokenEditorView : UserControl
{
    public DateFormatTokenEditorView ()
    {
        // Loads the XAML layout; without it the panel shows nothing.
        InitializeComponent();
    }
}
