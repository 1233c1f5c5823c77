/*
 * Avalonia user control whose constructor loads its markup-defined layout through
 * InitializeComponent.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Zenterel.App.Ui.Views.FilterEditors.Formatting;

public partial class CounterFilterEditorView : UserControl
{
    public CounterFilterEditorView() => this.InitializeComponent();
}
