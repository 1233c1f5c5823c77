/*
 * Avalonia user control whose constructor only loads its markup layout through
 * InitializeComponent.
 */
using Avalonia.Controls;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Case;

public partial class CasingListFilterEditorView : UserControl
{
    public CasingListFilterEditorView() => InitializeComponent();
}
