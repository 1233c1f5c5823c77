using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Case;

/// <summary>
/// View for editing CharacterListFilter in a filter chain.
/// </summary>
public partial class CharacterListFilterEditorView : UserControl
{
    public CharacterListFilterEditorView()
    {
        // Loads the AXAML layout; CharsBox and its bindings exist only after this.
        InitializeComponent();
    }
}
