using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Case;

/// <summary>
/// Options UI for the letters case filter.
/// </summary>
public partial class LettersCaseFilterEditorView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LettersCaseFilterEditorView"/> class.
    /// </summary>
    public LettersCaseFilterEditorView()
    {
        // Loads the AXAML layout; without it the panel has no controls or bindings.
        InitializeComponent();
    }
}
