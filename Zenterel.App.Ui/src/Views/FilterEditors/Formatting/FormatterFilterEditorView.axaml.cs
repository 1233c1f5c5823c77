/*
 * Code-behind for an Avalonia user control whose content and layout come entirely from its paired
 * markup.
 */
using Avalonia.Controls;
using Zenterel.App.Ui.Views.FilterEditors;
using Zenterel.App.Ui.Views.FormatEditor;
using Zenterel.Filters.Formatting;

namespace Zenterel.App.Ui.Views.FilterEditors.Formatting;

public partial class FormatterFilterEditorView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the paired .axaml markup; skipping it leaves the control without
    /// its defined content.
    /// </summary>
    public FormatterFilterEditorView() => InitializeComponent();
}
