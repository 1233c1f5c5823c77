/*
 * Avalonia user control code-behind; its constructor only builds the visual tree declared in
 * markup.
 */
using Avalonia.Controls;
using Zenterel.App.Ui.ViewModels.FilterEditors.Groups.Attributes;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Attributes;

public partial class TimeShifterFilterEditorView : UserControl
{
    public TimeShifterFilterEditorView()
    {
        // Without this generated call the control stays empty and its named elements stay unset.
        InitializeComponent();
    }
}
