using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Replace;

/// <summary>
/// Editor view for the Replace step (find / replace), hosted inside a
/// <see cref="Zenterel.App.Ui.Views.FormatEditor.FormatTokenPickerPane"/>. It shows the mode
/// fieldset first. A "Find / Replace" group follows, laid out by
/// <see cref="Zenterel.App.Ui.Views.Controls.FilterEditorLabeledRow"/> in a shared-size scope so
/// the rows share one label column. The match options fieldset comes last. The "Replace"
/// editor is a <see cref="Zenterel.App.Ui.Views.FormatEditor.FormatEditor"/> (any text plus
/// <c>{token}</c> references).
/// </summary>
public partial class ReplacerFilterEditorView : UserControl
{
    /// <summary>
    /// Initializes the view.
    /// </summary>
    public ReplacerFilterEditorView()
    {
        // Loads the markup. The compiled bindings expect a ReplacerFilterEditorViewModel as
        // DataContext, and both fieldsets rebind to its Filter property.
        InitializeComponent();
    }
}
