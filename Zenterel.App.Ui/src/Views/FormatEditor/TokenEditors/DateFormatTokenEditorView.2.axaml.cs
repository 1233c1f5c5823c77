using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Zenterel.App.Ui.Views.Controls;

namespace Zenterel.App.Ui.Views.FormatEditor.TokenEditors;

/// <summary>
/// Date-format editor view. The affordance is a <see cref="ComboBox"/> bound to
/// <c>Draft.FormatString</c>: <see cref="ComboBox.ItemsSource"/> is the curated format examples, and because
/// <see cref="ComboBox.IsEditable"/> is on, typing a custom format works at the same time.
/// The format <em>help</em> (a link to the date and time format strings help) stays below
/// the ComboBox.
/// </summary>
public class DateFormatTokenEditorView : UserControl
{
    internal FilterEditorHint FormatDocsHint;

    /// <summary>Initialise the token editor view.</summary>
    public DateFormatTokenEditorView()
    {
        InitializeComponent();
    }

    #region init
    [MemberNotNull(nameof(FormatDocsHint))]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        this.FormatDocsHint = this.FindControl<FilterEditorHint>("FormatDocsHint");
    }
    #endregion
}
