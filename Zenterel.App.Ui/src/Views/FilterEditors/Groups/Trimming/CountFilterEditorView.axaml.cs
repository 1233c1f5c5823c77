using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Trimming;

/// <summary>
/// Trimming count filter editor: a standard fieldset with a "Number of characters" label and a number field, above the shared
/// trim behaviour helper.
/// </summary>
public partial class CountFilterEditorView : UserControl
{
    public CountFilterEditorView()
    {
        InitializeComponent();
    }
}
