using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Trimming;

/// <summary>
/// Trimming count filter editor: a standard fieldset with a "Number of characters" label and a number field, above the shared
/// trim behaviour helper.
/// </summary>
public class CountFilterEditorView : UserControl
{
    /// <summary>
    /// Markup limits this to whole numbers from 0 to 9999.
    /// </summary>
    internal CompactNumericUpDown CountSpinner;
    internal VisualTrimHelperView TrimHelper;

    public CountFilterEditorView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Looked-up names must match the x:Name values in the markup.
    /// </summary>
    [MemberNotNull(nameof(CountSpinner))]
    [MemberNotNull(nameof(TrimHelper))]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
        CountSpinner = this.FindControl<CompactNumericUpDown>("CountSpinner");
        TrimHelper = this.FindControl<VisualTrimHelperView>("TrimHelper");
    }
}
