/*
 * Avalonia user control that builds its content from its paired XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Misc;

public partial class FixLeadingZerosFilterEditorView : UserControl
{
    /// <summary>
    /// InitializeComponent loads the XAML layout; skipping it leaves the markup unapplied.
    /// </summary>
    public FixLeadingZerosFilterEditorView() => InitializeComponent();
}
