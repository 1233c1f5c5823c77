/*
 * Avalonia user control whose only code is the constructor that loads its markup.
 */
using Avalonia.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Case;

public partial class LettersCaseFilterEditorView : UserControl
{
    /// <summary>
    /// Without InitializeComponent, the markup-defined child controls would not be created.
    /// </summary>
    public LettersCaseFilterEditorView()
        => InitializeComponent();
}
