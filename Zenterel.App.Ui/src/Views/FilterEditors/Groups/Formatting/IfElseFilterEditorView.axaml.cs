/*
 * Avalonia user control whose constructor loads its markup-defined layout through
 * InitializeComponent.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Formatting;

public partial class IfElseFilterEditorView : UserControl {
    public IfElseFilterEditorView() {
        InitializeComponent();
    }
}
