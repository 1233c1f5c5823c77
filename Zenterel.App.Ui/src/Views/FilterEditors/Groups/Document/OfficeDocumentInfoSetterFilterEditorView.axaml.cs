using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Document;

/// <summary>Editor for Document "Office info" set filters.</summary>
public partial class OfficeDocumentInfoSetterFilterEditorView : UserControl
{
    public OfficeDocumentInfoSetterFilterEditorView()
    {
        // Loads the XAML layout; named controls stay null until this runs.
        InitializeComponent();
    }
}
